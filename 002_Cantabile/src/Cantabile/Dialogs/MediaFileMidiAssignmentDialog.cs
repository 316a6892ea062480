/*
 * Lets the user edit one MIDI port assignment of a media player: which MIDI file track feeds it
 * and which of the player's MIDI ports it targets. The constructor fills two combo boxes from the
 * MIDI player's tracks and the media player's ports, and preselects the assignment's current
 * values. The assignment object is written only in OnOK, so cancelling leaves it unchanged.
 */
using Cantabile.Core;
using Cantabile.Gui;
using System;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    using static Translation;

    public class MediaFileMidiAssignmentDialog : Dialog
    {
        /// <summary>
        /// Edited in place: its SourceTrack and PortName are overwritten only when the dialog is
        /// confirmed.
        /// </summary>
        Racks.MediaPlayerMidiPortAssignment _assignment;
        Racks.MediaPlayer _mediaPlayer;
        MidiPlayer _midiPlayer;
        /// <summary>
        /// Items are zero-based indices into _midiPlayer.Tracks rather than track names; the
        /// visible text comes from FormatItem.
        /// </summary>
        ComboBox<int> _sourceTrack;
        /// <summary>
        /// Items are port names, led by a null entry that stands for no port and is shown as
        /// "(None)".
        /// </summary>
        ComboBox<string> _targetPort;

        public MediaFileMidiAssignmentDialog(Racks.MediaPlayer mediaPlayer, MidiPlayer midiPlayer, Racks.MediaPlayerMidiPortAssignment assignment)
        {
            _assignment = assignment;
            _mediaPlayer = mediaPlayer;
            _midiPlayer = midiPlayer;
            Title = T("MIDI Assignment");

            Content = new LinearLayout
            {
                Spacing = 8,
                Padding = new EdgeInsets(10),
                InitSubViews = new View[]
                {
                    new GridLayout
                    {
                        Columns = new GridMetrics[] { new GridMetrics { size = -2 }, new GridMetrics { size = -2} },
                        ColumnSpacing = 10,
                        RowSpacing = 10,
                        Height = -2,
                        InitSubViews = new View[]
                        {
                            new Label(T("Source Track:")),
                            _sourceTrack = new ComboBox<int>
                            {
                                Width = 180,
                                MinWidth = 200,
                                FormatItem = item =>
                                {
                                    // Shows one-based numbers: a track at index 0 named Bass gives
                                    // "Track 1: Bass", and an unnamed track at index 0 gives just
                                    // "Track 1".
                                    var name = _midiPlayer.Tracks[item].Name;
                                    if (string.IsNullOrEmpty(name))
                                        return string.Format("Track {0}", item + 1);
                                    else
                                        return string.Format("Track {0}: {1}", item + 1, name);
                                },
                                LoadItems = Enumerable.Range(0, _midiPlayer.Tracks.Count),
                                SelectedItem = assignment.SourceTrack,
                            },

                            new Label(T("Target Port: ")),
                            _targetPort = new ComboBox<string>
                            {
                                Width = 180,
                                FormatItem = item => item==null ? T("(None)") : item,
                                LoadItems = Enumerable.Repeat((string)null, 1).Concat(_mediaPlayer.MidiPorts.Select(x=> x.Name)),
                                SelectedItem = assignment.PortName,
                            },
                        }
                    },

                    new OKCancelButtons(Orientation.Horizontal) { MarginTop = 10 }
                }
            };

            if (_assignment.SourceTrack >= 0 && _assignment.SourceTrack < _midiPlayer.Tracks.Count && _midiPlayer.Tracks[_assignment.SourceTrack].ShouldRoute && _assignment.PortName == null)
            {
                if (_targetPort.Items.Count > 0)
                {
                    _targetPort.SelectedIndex = 0;
                }
            }
        }

        protected override void OnOK()
        {
            // Both values are copied straight from the combos, so choosing the "(None)" entry
            // stores a null PortName on the assignment.
            _assignment.SourceTrack = _sourceTrack.SelectedItem;
            _assignment.PortName = _targetPort.SelectedItem;
            base.OnOK();
        }
    }
}
