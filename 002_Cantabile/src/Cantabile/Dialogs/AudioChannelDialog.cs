/*
 * Edits one audio port channel: its name and the list of assignments that route it to other
 * channels. ShowSelectedAssignment loads the selected list item into the channel, mix level, pan
 * and fade editors. UpdateAssignment copies those editor values back into the same assignment
 * object and redraws its row. OnOK writes the trimmed name and the whole list back to the channel
 * with _config. The pan and fade combos may be null, and every use of them checks this first.
 */
using Cantabile.Plugins;
using Cantabile.Ports;
using Cantabile.Gui.Controls;
using System;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class AudioChannelDialog : Topten.GuiKit.Dialog
    {
        /// <summary>
        /// True while a null placeholder sits at index 0 of _assignedChannel for an assigned Id
        /// that is not in _channels.
        /// </summary>
        bool _haveMissingEntry;
        IAudioPortChannelAssignment _selectedAssignment;
        /// <summary>
        /// Set while ShowSelectedAssignment fills the editors, so UpdateAssignment does not write
        /// half-loaded values back.
        /// </summary>
        bool _ignoreUpdates;
        IAudioPort _port;
        IAudioPortChannel _channel;
        AssignableChannel[] _channels;
        object _config;
        ListBox<IAudioPortChannelAssignment> _listView;
        ComboBox<AssignableChannel> _assignedChannel;
        TextField _mixLevel;
        ComboBox<PanPlacement> _panPlacement;
        ComboBox<FadePlacement> _fadePlacement;
        TextField _name;

        void addAssignment() 
        {
            // A new assignment defaults to the first channel, so none can be made when the array
            // is empty.
            if (_channels.Length == 0)
            {
                Topten.GuiKit.MessageBox.Information(Translation.T("Sorry, but there are no assignable channels available"));
                return;
            }

            var assignment = _channel.CreateAssignment();
            assignment.AssignedChannel = _channels[0].Id;
            // A level of 1 is shown in the editor as 100.0.
            assignment.MixLevel = 1;
            _listView.Items.Add(assignment);
            _listView.SelectedIndex = _listView.Items.Count-1;
        }

        void removeAssignment()
        {
            // The index is kept so that, after the removal, the selection lands on the item that
            // moved into that slot.
            int index = _listView.SelectedIndex;
            if (index >= 0)
            {
                _listView.Items.RemoveAt(_listView.SelectedIndex);
                _listView.SelectedIndex = index;
            }
        }

        void ShowSelectedAssignment()
        {
            _ignoreUpdates = true;
            try
            {
                _selectedAssignment = _listView.SelectedItem;

                // Drops the placeholder left by the previous selection before deciding whether
                // this one needs its own.
                if (_haveMissingEntry)
                {
                    _assignedChannel.Items.RemoveAt(0);
                    _haveMissingEntry = false;
                }

                _assignedChannel.Enabled = _selectedAssignment != null;
                _mixLevel.Enabled = _selectedAssignment != null;
                if (_panPlacement != null)
                    _panPlacement.Enabled = _selectedAssignment != null;
                if (_fadePlacement != null)
                    _fadePlacement.Enabled = _selectedAssignment != null;

                if (_selectedAssignment == null)
                {
                    _assignedChannel.SelectedIndex = -1;
                    _mixLevel.Text = "";
                    if (_fadePlacement != null)
                        _fadePlacement.SelectedIndex = -1;
                    if (_panPlacement != null)
                        _panPlacement.SelectedIndex = -1;
                    return;
                }

                // For example, an assignment to an Id absent from _channels gives -1, so a null
                // entry goes in at 0, and DisplayNameFor shows it as "<id> (missing)".
                int index = _channels.IndexWhere(x => x.Id == _selectedAssignment.AssignedChannel);
                if (index < 0)
                {
                    _haveMissingEntry = true;
                    _assignedChannel.Items.Insert(0, null);
                    _assignedChannel.SelectedIndex = 0;
                }
                else
                {
                    // No placeholder is present here, so list positions match _channels positions.
                    _assignedChannel.SelectedIndex = index;
                }
                // For example, a MixLevel of 0.5 is shown as "50.0".
                _mixLevel.Text = (_selectedAssignment.MixLevel*100).ToString("N1");

                if (_panPlacement!=null)
                    _panPlacement.SelectedItem = _selectedAssignment.PanPlacement;
                if (_fadePlacement != null)
                    _fadePlacement.SelectedItem = _selectedAssignment.FadePlacement;
            }
            finally
            {
                _ignoreUpdates = false;
            }

        }

        void UpdateAssignment()
        {
            if (_selectedAssignment == null || _ignoreUpdates)
                return;

            // When the placeholder is selected, the unknown Id is kept, because that entry's item
            // is null and has no Id.
            if (!_haveMissingEntry || _assignedChannel.SelectedIndex != 0)
                _selectedAssignment.AssignedChannel = _assignedChannel.SelectedItem.Id;

            float level;
            // Text that does not parse counts as 100, so "abc" stores 1.0 and "75" stores 0.75.
            if (!float.TryParse(_mixLevel.Text, out level))
                level = 100.0f;
            _selectedAssignment.MixLevel = level / 100.0f;

            if (_fadePlacement!=null)
                _selectedAssignment.FadePlacement = _fadePlacement.SelectedItem;

            if (_panPlacement != null)
                _selectedAssignment.PanPlacement = _panPlacement.SelectedItem;

            // Redraws the row so GetItemString shows the new channel name and percentage.
            _listView.UpdateItemAt(_listView.SelectedIndex);
        }

        protected override void OnOK()
        {
            _name.Validate(!string.IsNullOrWhiteSpace(_name.Text), Translation.T("Please enter a name for the channel"));

            _channel.Name = _name.Text.Trim();
            _channel.SetAssignments(_config, _listView.Items);
            base.OnOK();
        }

        /// <summary>
        /// Column 0 shows the channel's display name, "(None)" for a null Id, or the raw Id with "
        /// (missing)". Any other column shows the level as a percentage, or is blank when the Id is
        /// null.
        /// </summary>
        string GetItemString(IAudioPortChannelAssignment item, int pos)
        {
            if (item.AssignedChannel == null)
            {
                if (pos == 0)
                    return Translation.T("(None)");
                return "";
            }

            if (pos == 0)
            {
                var channel = _channels.FirstOrDefault(x => x.Id == item.AssignedChannel);

                if (channel != null)
                    return channel.DisplayName;
                else
                    return item.AssignedChannel + Translation.T(" (missing)");
            }
            else
            {
                return string.Format("{0:N1}%", item.MixLevel * 100);
            }
        }

        /// <summary>
        /// A null item is the missing-channel placeholder, so it is named after the selected
        /// assignment's unknown Id.
        /// </summary>
        string DisplayNameFor(AssignableChannel item)
        {
            return item != null ? item.DisplayName : string.Format(Translation.T("{0} (missing)"), _selectedAssignment.AssignedChannel);
        }
    }
}
