using System.Collections.Generic;
using Cantabile;
using Cantabile.Core;

// Catches midi note input and returns a controller value...
//    - looks for the first note played
//    - doesn't return until the second note is played...use the difference between
//      the first and second note numbers as the controller value

public sealed class NoteTriggerWindow : MessagePopup2
{
    public NoteTriggerWindow()
    {
        var srcs = AppHost.GetInstance().GetMidiInputPorts();
        foreach (var src in srcs)
        {
            // Adds one note hook per MIDI route so a note from any route can answer. Each hook is
            // kept in _filters so OnDidClose can remove it again.
            var f = new MidiHook();
            f.SetEventKind(MidiCompositeEventKind.Note);
            f.SetCallback(e => OnEvent(e));
            src.GetRootChain().GetItems().Add(f);
            _filters.Add(f);

        }

        SetMessage(Resources.MidiTools.MidiInputControllerWizardWindow_Title);
        ShowBriefly();
    }

    protected override void OnDidClose()
    {
        // Cleanup
        foreach (var f in _filters)
        {
            // Each hook is removed from its owner's filter list, so no callback reaches a window
            // that has been closed.
            f.GetOwner().GetItems().Remove(f);
        }

        base.OnDidClose();
    }

    List<MidiHook> _filters = new List<MidiHook>();
    uint _signalId;
    int? _firstNote;

    /// <summary>
    /// Each distinct signal id is handled only once, so one event seen through several MIDI routes
    /// counts as one note.
    /// </summary>
    void OnNote(int noteNumber, uint signalId)
    {
        if (signalId == _signalId)
            return;

        _signalId = signalId;

        if (!_firstNote.HasValue)
        {
            _firstNote = noteNumber;
            SetMessage(Resources.MidiTools.MidiSignalControllerWizardWindow_Title2);
            ShowBriefly();
            return;
        }

        // The song's transpose becomes the second note minus the first, so it is negative if the
        // second note is lower; for example, notes 60 then 67 give 7. Nothing is set when no song
        // is loaded.
        AppHost.GetInstance().GetCurrentSong()?.GetMainInput().SetTranspose(noteNumber - _firstNote.Value);
        Close();
    }

    void OnEvent(NoteEvent e)
    {
        OnNote(e.Number, e.SignalID);
    }
}
