/*
 * Learns a MIDI route's key range from two note-on events seen on the route's monitor. The notes
 * may come in either order. The handler subscribed in the constructor is removed in OnDidClose.
 */
using Cantabile.Core;
using Cantabile.Racks;
using System;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class LearnKeyRangePopup : LearnPopup
    {
		public LearnKeyRangePopup(MidiRoute route)
		{
            _route = route;
            _route.Monitor += OnMidiEvent;

            PopupText = Translation.T("Play first note of key range");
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
            // Events that are not note-on are ignored, so releasing the first key does not count
            // as the second note.
            if (e.IsNoteOn)
            {
                if (!_firstNote.HasValue)
                {
                    // First note
                    _firstNote = e.NoteNumber;
                    PopupText = Translation.T("Play second note of key range");
                    Open();
                }
                else
                {
                    // Playing 72 then 60 gives min 60 and max 72. The same note played twice gives
                    // a single-key range.
                    var minNote = Math.Min(_firstNote.Value, e.NoteNumber);
                    var maxNote = Math.Max(_firstNote.Value, e.NoteNumber);

                    _route.KeyRangeMin = minNote;
                    _route.KeyRangeMax = maxNote;
                    this.Close();
                }
            }
        }
    }
}
