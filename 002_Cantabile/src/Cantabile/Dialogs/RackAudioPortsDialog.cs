/*
 * Edits a rack's audio ports by hosting an AudioPortsEditor and acting as its site, which the
 * editor queries for ports, fixed capability answers and new port instances. The editor receives a
 * copy of the rack's port list. The result is assigned back to the rack only in OnOK, so
 * cancelling leaves the rack's list as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

using Cantabile.Core;
using Cantabile.Gui;
using Cantabile.Utilities;
using Cantabile.Racks;
using Cantabile.Utils;
using Cantabile.Ports;
using System.IO;

namespace Cantabile.Dialogs
{
    public class RackAudioPortsDialog : Dialog, AudioPortsEditor.ISite
	{
        public RackAudioPortsDialog(Rack rack)
        {
            _rack = rack;
            _editor = new AudioPortsEditor();

            Resizeable = true;
            Title = string.Format(Translation.T("Edit Audio Ports - {0}"), Path.GetFileNameWithoutExtension(rack.FileName));
            MinimumSize = new Size(540, 300);
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 10,
                InitSubViews =
                {
                    _editor.CreateLayout(this),
                    new OKCancelButtons(Orientation.Horizontal)
                }
            };

            // Runs after CreateLayout has built the editor's views with this dialog as their site.
            _editor.InitLayout(null);
        }

        /// <summary>
        /// Casts every port from the editor to RackAudioPort; ports created by CreatePort here are
        /// of that type, and a port of any other type would make the cast throw.
        /// </summary>
        protected override void OnOK()
        {
            _rack.AudioPorts = _editor.GetPorts().Cast<RackAudioPort>().ToList();
            base.OnOK();
        }

        Rack _rack;
        AudioPortsEditor _editor;

        #region AudioPortsEditor.ISite implementation

        public bool HasInputs
        {
            get { return true; }
        }

        public bool HasOutputs
        {
            get { return true; }
        }

        public bool HasAssignments
        {
            get { return false; }
        }

        /// <summary>
        /// Returns a new list, so ports added or removed in the editor don't change the rack's list
        /// itself.
        /// </summary>
        public IEnumerable<IAudioPort> GetPorts()
        {
            return _rack.AudioPorts.ToList();
        }

        /// <summary>
        /// New ports are RackAudioPorts flagged by direction, where input true makes an input port.
        /// </summary>
        public IAudioPort CreatePort(bool input)
        {
            return new RackAudioPort()
            {
                IsInput = input
            };
        }

        /// <summary>
        /// Yields no channels, which matches HasAssignments returning false.
        /// </summary>
        public IEnumerable<AssignableChannel> GetAssignableChannels(bool forInputPort)
        {
            yield break;
        }

        public bool DynamicAssignableChannels
        {
            get { return true; }
        }

        public bool ShouldCreateAutomaticAssignments
        {
            get { return false; }
        }

        public string ClipboardFormatName
        {
            get { return "RackAudioPorts"; }
        }

        public Type PortType
        {
            get { return typeof(RackAudioPort);  }
        }
        public Type ChannelType
        {
            get { return typeof(RackAudioPortChannel); }
        }

        #endregion
    }
}
