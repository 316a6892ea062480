/// <summary>
/// What a settings dialog brings forward when it is shown: nothing in particular, or one of its
/// sections.
/// </summary>
public enum ActivationMode
{
    Nothing,
    Default,
    Rack,
    RackSets,
    RackJumps,
    RackNotes,
    General,
    Name,
    Source,
    Target,
    Mapper,
    Modal,
}
