/*
 * Learns a song-wide transpose from two played notes. A NoteOn hook entry is added to every MIDI
 * input port in the environment, and the first note is taken as the reference. The second note
 * sets the song's input-port transpose to the difference between the two. The entries are kept so
 * that OnDidClose can remove each one from the hook that owns it.
 */
using Cantabile.Core;
using System;
using System.Collections.Generic;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class LearnGlobalTransposePopup : LearnPopup
    {
		public LearnGlobalTransposePopup()
		{
            // Hook all active MIDI in ports
            foreach (var inPort in CantabileApp.Instance.Environment.MidiInputPorts)
            {
                var hookEntry = new MidiControllerHookEntry()
                {
                    Kind = MidiControllerEventKind.NoteOn,
                    Callback = (ce) =>
                    {
                        OnMidiNote(ce.Value, ce.TimeStampMS);
                    },
                };
                inPort.MidiControllerHook.Entries.Add(hookEntry);
                _hookEntries.Add(hookEntry);
            }

            PopupText = Translation.T("Play any note in the current key");
            // Open, from LearnPopup, shows the prompt and starts its auto-close timer.
            Open();
		}

        List<MidiControllerHookEntry> _hookEntries = new List<MidiControllerHookEntry>();

        protected override void OnDidClose()
        {
            foreach (var entry in _hookEntries)
            {
                entry.Owner.Entries.Remove(entry);
            }

            base.OnDidClose();
        }

        uint _lastTimeStamp;
        int? _firstNote;

        void OnMidiNote(int noteNumber, uint timeStamp)
        {
            // A note with the same timestamp as the previous one is dropped.
            if (timeStamp == _lastTimeStamp)
            {
                // glitch with two different MIDI devices using the 
                // same port name (wth?)
                return;
            }
            _lastTimeStamp = timeStamp;

            if (!_firstNote.HasValue)
            {
                // First note
                _firstNote = noteNumber;
                PopupText = Translation.T("Play the equivalent note in the new key");
                // Reopening with the new text restarts the timeout and repositions the popup.
                Open();
            }
            else
            {
                if (CantabileApp.Instance.Song != null)
                    CantabileApp.Instance.Song.InputPorts.Transpose = noteNumber - _firstNote.Value;
                this.Close();
            }
        }
    }
}
