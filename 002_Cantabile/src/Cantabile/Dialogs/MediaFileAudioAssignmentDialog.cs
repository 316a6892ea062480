/*
 * Edits one existing media player audio channel assignment: the combo boxes pick a source channel,
 * a target port and a channel on that port, and pan and fade placement, and a text field takes the
 * mix level as a percentage. Changing the target port rebuilds the channel list for that port. The
 * assignment object is only written when OK is pressed, so cancelling leaves it unchanged.
 */
using Cantabile.Racks;
using Cantabile.Core;
using Cantabile.Controllers;
using Cantabile.Maps;
using Cantabile.Model;
using System.Collections.Generic;
using System.Linq;
using Topten.RichTextKit;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class MediaFileAudioAssignmentDialog : Dialog
    {
        MediaPlayerAudioPortChannelAssignment _assignment;
        MediaPlayer _mediaPlayer;
        AudioPlayer _audioPlayer;

        ComboBox<int> _sourceChannel;
        ComboBox<string> _targetPort;
        ComboBox<string> _targetChannel;
        TextField _mixLevel;
        ComboBox<PanPlacement> _panPlacement;
        ComboBox<FadePlacement> _fadePlacement;

        /// <summary>
        /// Finds the selected port by name among the media player's audio ports, refills the
        /// channel combo with that port's channel names and then reselects the given name; if no
        /// port matches, the channel list is left empty.
        /// </summary>
        void SetupTargetChannel(string selectChannel)
        {
            string portName = _targetPort.SelectedItem;
            MediaPlayerAudioPort port = _mediaPlayer.AudioPorts.FirstOrDefault(x => x.Name == portName);
            if (port == null)
            {
                _targetChannel.Items.Clear();
            }
            else
            {
                _targetChannel.Items.Clear();
                _targetChannel.Items.AddRange(port.Channels.Select(x => x.Name));
                _targetChannel.SelectedItem = selectChannel;
            }
        }

        protected override void OnOK()
        {
            // Mix level is typed as a percentage and stored as a fraction, so "50" becomes 0.5,
            // and text that does not parse falls back to 100, which is stored as 1.
            float mixLevelPercent = 100;
            if (!float.TryParse(_mixLevel.Text, out mixLevelPercent))
                mixLevelPercent = 100;

            _assignment.SourceChannel = _sourceChannel.SelectedItem;
            _assignment.PortName = _targetPort.SelectedItem;
            _assignment.PortChannel = _targetChannel.SelectedItem;
            _assignment.MixLevel = mixLevelPercent / 100;
            _assignment.PanPlacement = _panPlacement.SelectedItem;
            _assignment.FadePlacement = _fadePlacement.SelectedItem;

            base.OnOK();
        }

        void OnTargetPortChanged()
        {
            // Passes the current channel name so that the same channel stays selected when the
            // newly chosen port has a channel with that name.
            SetupTargetChannel(_targetChannel.SelectedItem);
        }
    }
}
