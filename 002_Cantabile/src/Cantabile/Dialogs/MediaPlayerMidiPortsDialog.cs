/*
 * Hosts a shared MIDI ports editor for a media player and serves as that editor's site. The editor
 * loads ports from CloneMidiPortsForEditing and makes new ones through CreatePort. On OK, the
 * edited ports are cast back to MediaPlayerMidiPort and committed to the player. The site flags
 * limit the editor to source ports only, with no targets, defaults, aliases, assignments or
 * enabled switches.
 */
using System;
using Topten.GuiKit;
using Cantabile.Racks;
using Cantabile.Ports;
using System.Linq;
using System.Collections.Generic;

namespace Cantabile.Dialogs
{
    public class MediaPlayerMidiPortsDialog : Dialog, MidiPortsEditor.ISite
    {
        MediaPlayer _player;
        MidiPortsEditor _editor;

        public MediaPlayerMidiPortsDialog(MediaPlayer player)
        {
            _player = player;
            _editor = new MidiPortsEditor();

            Resizeable = true;
            Title = String.Format(Translation.T("Edit MIDI Ports - {0}"), player.Name);
            MinimumSize = new Size(540, 300);
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 10,
                InitSubViews = new View[]
                {
                    _editor.CreateLayout(this),
                    new OKCancelButtons(Orientation.Horizontal)
                }
            };
            // Runs after CreateLayout(this) has built the editor's views.
            _editor.InitLayout(null);
        }

        protected override void OnOK()
        {
            // The cast throws if the editor returns any other port type; CreatePort and PortType
            // both use MediaPlayerMidiPort.
            _player.CommitMidiPortEdits(_editor.GetPorts().Cast<MediaPlayerMidiPort>().ToList());
            base.OnOK();
        }

        public bool IsInternal => true;

        public bool HasSources => true;

        public bool HasTargets => false;

        public bool HasDefaults(bool source) => false;

        public bool HasAliases => false;

        public bool HasAssignments => false;

        public bool HasEnabled => false;

        /// <summary>
        /// Hands the editor clones, so Cancel leaves the player's ports untouched.
        /// </summary>
        public IEnumerable<IMidiPort> GetPorts()
        {
            return _player.CloneMidiPortsForEditing();
        }

        public IMidiPort CreatePort(bool source)
        {
            return new MediaPlayerMidiPort();
        }

        /// <summary>
        /// Assignments are off, so there are no items to offer.
        /// </summary>
        public IEnumerable<string> GetAssignableItems(bool source)
        {
            return Enumerable.Empty<string>();
        }

        public string GetAssignableItemName(bool source, string id)
        {
            return null;
        }

        public string ClipboardFormatName => "MediaPlayerMidiPorts";

        public Type PortType => typeof(MediaPlayerMidiPort);
    }
}
