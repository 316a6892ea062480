/*
 * Learns a MIDI route's transpose from two note-on events seen on the route's monitor. The first
 * note is the reference, and the second sets Transpose to the difference and closes the popup. The
 * monitor handler is removed in OnDidClose.
 */
using Cantabile.Core;
using Cantabile.Racks;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class LearnTransposePopup : LearnPopup
    {
        public LearnTransposePopup(MidiRoute route)
		{
            _route = route;
            _route.Monitor += OnMidiEvent;

            PopupText = Translation.T("Play any note in the current key");
            Open();
		}

        protected override void OnDidClose()
        {
            _route.Monitor -= OnMidiEvent;
            _route = null;

            base.OnDidClose();
        }

        MidiRoute _route;
        int? _firstNote;

        void OnMidiEvent(MidiEvent e)
        {
            // Other events, such as note-off from releasing the first key, are ignored.
            if (e.IsNoteOn)
            {
                if (!_firstNote.HasValue)
                {
                    // First note
                    _firstNote = e.NoteNumber;
                    PopupText = Translation.T("Play the equivalent note in the new key");
                    Open();
                }
                else
                {
                    // Playing 60 then 55 gives a transpose of -5; playing the same note twice
                    // gives 0.
                    _route.Transpose = e.NoteNumber - _firstNote.Value;
                    this.Close();
                }
            }
        }
    }
}
