/*
 * Edits a media player's audio output ports through a shared AudioPortsEditor, with the dialog
 * itself acting as the editor's site. The editor takes its starting ports from GetPorts and builds
 * new ones through CreatePort. Only OnOK hands the edited list back to the player.
 */
using Cantabile.Ports;
using Cantabile.Racks;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    using static Translation;

    public class MediaPlayerAudioPortsDialog : Dialog, AudioPortsEditor.ISite
    {
        public MediaPlayerAudioPortsDialog(MediaPlayer player)
        {
            _player = player;
            _editor = new AudioPortsEditor();

            // Dialog setup
            Resizeable = true;
            Title = string.Format(T("Edit Audio Ports - {0}"), _player.Name);
            MinimumSize = new Size(540, 300);

            Content = new LinearLayout()
            {
                Padding = new EdgeInsets(10),
                Spacing = 10,
                InitSubViews = new View[]
                {
                    _editor.CreateLayout(this),
                    new OKCancelButtons(Orientation.Horizontal),
                },
            };

            // Setup UI
            _editor.InitLayout(null);
        }

        MediaPlayer _player;
        AudioPortsEditor _editor;

        protected override void OnOK()
        {
            // The cast expects every port in the editor to be a MediaPlayerAudioPort, which is the
            // type CreatePort produces.
            _player.CommitAudioPortEdits(_editor.GetPorts().Cast<MediaPlayerAudioPort>().ToList());
            base.OnOK();
        }

        // AudioPortsEditor.ISite
        public bool HasInputs => false;
        public bool HasOutputs => true;
        public bool HasAssignments => false;
        /// <summary>
        /// The editor works on what CloneAudioPortsForEditing returns; the player sees the result
        /// only through CommitAudioPortEdits in OnOK.
        /// </summary>
        public IEnumerable<IAudioPort> GetPorts() => _player.CloneAudioPortsForEditing();
        public IAudioPort CreatePort(bool input)
        {
            // Input ports are refused because this site reports HasInputs as false.
            if (input)
                throw new InvalidOperationException();
            return new MediaPlayerAudioPort();
        }

        public IEnumerable<AssignableChannel> GetAssignableChannels(bool forInputPort)
        {
            // Yields nothing, so this site offers no channel choices.
            yield break;
        }

        public bool DynamicAssignableChannels => true;

        public bool ShouldCreateAutomaticAssignments => false;

        public string ClipboardFormatName => "MediaPlayerAudioPort";
        public Type PortType => typeof(MediaPlayerAudioPort);
        public Type ChannelType => typeof(MediaPlayerAudioPortChannel);
    }
}
