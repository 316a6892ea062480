/*
 * Edits a rack's MIDI ports by hosting a MidiPortsEditor and serving as its site. The site answers
 * the editor's capability questions with fixed values: sources, targets and aliases are supported,
 * while defaults, assignments and enabled flags are not. It gives the editor a copy of the rack's
 * port list and builds new RackMidiPort objects on request. OnOK replaces the rack's list with the
 * edited one, so cancelling leaves the list as it was.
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
    public class RackMidiPortsDialog : Dialog, MidiPortsEditor.ISite
    {
        public RackMidiPortsDialog(Rack rack)
        {
            _rack = rack;
            _editor = new MidiPortsEditor();

            Resizeable = true;
            Title = string.Format(Translation.T("Edit MIDI Ports - {0}"), Path.GetFileNameWithoutExtension(rack.FileName));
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

            // Called after CreateLayout has built the editor's views with this dialog as their
            // site.
            _editor.InitLayout(null);
        }

        protected override void OnOK()
        {
            // Casting each port to RackMidiPort throws if the editor returns a port of any other
            // type; ports made by CreatePort here are of that type.
            _rack.MidiPorts = _editor.GetPorts().Cast<RackMidiPort>().ToList();
            base.OnOK();
        }

        Rack _rack;
        MidiPortsEditor _editor;

        #region MidiPortsEditor.ISite implementation
        public bool IsInternal
        {
            get
            {
                return false;
            }
        }

        public bool HasSources
        {
            get { return true; }
        }

        public bool HasTargets
        {
            get { return true; }
        }

        public bool HasDefaults(bool source)
        {
            return false;
        }

        public bool HasAliases
        {
            get { return true; }
        }
        public bool HasAssignments
        {
            get { return false; }
        }
        public bool HasEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Returns a new list, so additions and removals in the editor don't alter the rack's list
        /// until OnOK assigns the result.
        /// </summary>
        public IEnumerable<IMidiPort> GetPorts()
        {
            return _rack.MidiPorts.ToList();
        }

        /// <summary>
        /// Maps the editor's source/target wording onto IsInput, where source true gives an input
        /// port.
        /// </summary>
        public IMidiPort CreatePort(bool source)
        {
            return new RackMidiPort()
            {
                IsInput = source
            };
        }

        /// <summary>
        /// Yields no items, consistent with HasAssignments returning false.
        /// </summary>
        public IEnumerable<string> GetAssignableItems(bool source)
        {
            yield break;
        }

        /// <summary>
        /// Returns null for any id, since GetAssignableItems offers no items to name.
        /// </summary>
        public string GetAssignableItemName(bool source,string id)
        {
            return null;
        }

        public string ClipboardFormatName
        {
            get { return "RackMidiPorts"; }
        }

        public Type PortType
        {
            get { return typeof(RackMidiPort); }
        }

        #endregion
    }
}
