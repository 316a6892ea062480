/// <summary>
/// What asked for a song or state to be loaded.
/// </summary>
public enum LoadTarget
{
    None,
    Default,
    User,
    UserAction,
    Manual,
    Api,
    Midi,
    Song,
    SetList,
    Current,
    Pending,
    Preview,
    Immediate,
    OnDemand,
    SetListRequestSave,
    MidiFileRequestSave,
}
