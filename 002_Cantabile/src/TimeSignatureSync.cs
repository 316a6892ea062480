/// <summary>
/// Exposes a song's metronome time signature as an editable item tied to the app's time-signature
/// target. The constructor subscribes to the metronome, and every change is pushed to the target.
/// Save pushes the current signature and activates the target, while Revert only deactivates it.
/// IsDirty always returns true.
/// </summary>
public sealed class TimeSignatureSync : IEditableItem
{
    Song _song;

    public TimeSignatureSync(Song song)
    {
        _song = song;
        _song.Metronome.TimeSignatureChanged += OnTimeSignatureChanged;
    }

    bool IEditableItem.IsDirty()
    {
        return true;
    }

    ActivatableHandle IEditableItem.GetEditor()
    {
        return AppHost.GetInstance().GetTimeSignatureTarget();
    }

    string IEditableItem.GetName()
    {
        return StringDecoder.GetString(1409936457);
    }

    string IEditableItem.GetDescription()
    {
        return Localizer.Translate(StringDecoder.GetString(1409936473), null);
    }

    void IEditableItem.Save()
    {
        AppHost.GetInstance().GetTimeSignatureTarget().SetTimeSignature(_song.Metronome.TimeSignature);
        AppHost.GetInstance().GetTimeSignatureTarget().SetActive(true);
    }

    void IEditableItem.Revert()
    {
        AppHost.GetInstance().GetTimeSignatureTarget().SetActive(false);
    }

    void OnTimeSignatureChanged()
    {
        AppHost.GetInstance().GetTimeSignatureTarget().SetTimeSignature(_song.Metronome.TimeSignature);
    }
}
