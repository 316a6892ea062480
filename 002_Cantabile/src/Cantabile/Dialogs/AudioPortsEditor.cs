/*
 * Edits a host's audio ports and their channels in one list, where each port row is followed
 * directly by its channel rows. The user can add, duplicate, edit, delete, reorder, cut, copy and
 * paste ports and channels, and can assign each channel against a config object. The host supplies
 * ports, factories, assignable channels and clipboard and type information through ISite.
 * CreateLayout must run first because it stores the site and builds the views; InitLayout then
 * fills the list, and GetPorts writes each port's edited channel list back. Assignable channel
 * lists and the menus built from them are fetched lazily and cached. Those caches are dropped when
 * the config changes and, if the site reports dynamic channels, after each edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Ports;
using Cantabile.Utils;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

namespace Cantabile.Dialogs
{
    using static Translation;

    /// <summary>
    /// Holds the site, the current config and the view references. These carry state from
    /// CreateLayout through InitLayout to the user's edits and the final GetPorts call.
    /// </summary>
    public class AudioPortsEditor
    {
        /// <summary>
        /// Contract the host implements. HasInputs and HasOutputs hide the matching add-port menu
        /// items. HasAssignments switches channel editing between a plain rename and the assignment
        /// dialog, and turns the Assignment column text and the context menu on or off.
        /// </summary>
        public interface ISite
        {
            bool HasInputs { get; }
            bool HasOutputs { get; }
            bool HasAssignments { get; }

            IEnumerable<IAudioPort> GetPorts();
            IAudioPort CreatePort(bool input);
            /// <summary>
            /// Called with the port's IsInput flag. The editor caches the result per direction in
            /// its own GetAssignableChannels, except in CreateDefaultAssignments, which queries the
            /// site directly.
            /// </summary>
            IEnumerable<AssignableChannel> GetAssignableChannels(bool forInputPort);
            /// <summary>
            /// When true, the cached assignable lists and menus are dropped after every add, paste,
            /// delete, move or edit, so the next lookup asks the site again.
            /// </summary>
            bool DynamicAssignableChannels { get; }
            bool ShouldCreateAutomaticAssignments { get; }
            /// <summary>
            /// Copied ports go to the clipboard under this name; copied channels use this name with
            /// "Channels" appended, so paste can tell the two apart.
            /// </summary>
            string ClipboardFormatName { get; }
            /// <summary>
            /// PortType and ChannelType give the element type of the List&lt;&gt; that paste builds
            /// at runtime for JSON parsing.
            /// </summary>
            Type PortType { get; }
            Type ChannelType { get; }
        }

        // Site
        ISite _site;

        // Cached assign channels (initialized on demand not during layout)
        List<AssignableChannel> _assignableInputChannels;
        /// <summary>
        /// A null value means "not fetched yet". GetAssignableChannels fills these on first use and
        /// DiscardAssignableChannels resets them.
        /// </summary>
        List<AssignableChannel> _assignableOutputChannels;

        // Config being used for assignments
        object _config;

        // Views
        ListBox<Info> _listView;
        /// <summary>
        /// The Edit, Delete and move buttons have their enabled state set by the list's
        /// SelectionChanged handler.
        /// </summary>
        Button _editButton;
        Button _deleteButton;
        Button _moveUpButton;
        Button _moveDownButton;
        /// <summary>
        /// Created hidden and exposed through ConfigLabel, so the host decides when to show it and
        /// what text to put in it.
        /// </summary>
        TextView _configLabel;

        // Cached assignment menus
        Menu _inputMenu;
        /// <summary>
        /// Each menu is built on the first context-menu request for its direction. Both are nulled
        /// together with the assignable lists because their items come from those lists.
        /// </summary>
        Menu _outputMenu;

        const float ColumnWidth = 140;
        const float DoubleColumnWidth = 285;

        public AudioPortsEditor()
        {
        }

        /// <summary>
        /// Applies default assignments for _config to the site's current ports. Nothing happens if
        /// automatic assignment is off or any channel already has an assignment.
        /// </summary>
        public void CreateDefaultAssignment()
        {
            CreateDefaultAssignments(_site.GetPorts().ToList());
        }

        /// <summary>
        /// Needs CreateLayout to have run, because it uses _site and _listView. Rows are added in
        /// the order the site returns the ports, each PortInfo followed by one ChannelInfo per
        /// channel.
        /// </summary>
        public void InitLayout(object config)
        {
            _config = config;

            var ports = _site.GetPorts().ToList();

            // Defaults are applied before the rows are built, so the Assignment column shows them
            // on first display.
            CreateDefaultAssignments(ports);

            foreach (var port in ports.Select(x => new PortInfo(x)))
            {
                _listView.Items.Add(port);
                _listView.Items.AddRange(port.Channels.Select(y => new ChannelInfo(port, y)));
            }

            // Invokes the handler directly so the button states match the initial, empty
            // selection.
            _listView.SelectionChanged();
        }

        /// <summary>
        /// Drops all cached lists and menus whatever DynamicAssignableChannels says. Before
        /// CreateLayout the list is null, so only the config is stored and the caches are cleared.
        /// </summary>
        public void SetConfig(object config)
        {
            _config = config;
            DiscardAssignableChannels();
            if (_listView != null)
            {
                CreateDefaultAssignments(_listView.Items.OfType<PortInfo>().Select(x => x.Port));
                // Clearing the rows and re-adding the same items makes every row reformat its
                // Assignment text against the new config.
                var items = _listView.Items.ToArray();
                _listView.Items.Clear();
                _listView.Items.AddRange(items);
            }
        }

        /// <summary>
        /// Null until CreateLayout has built the views.
        /// </summary>
        public TextView ConfigLabel
        {
            get { return _configLabel; }
        }

        /// <summary>
        /// Pairs channels with assignable channels by position for each port's direction. For
        /// example, a stereo input port with 4 assignable inputs gets channel 0 on assignable[0]
        /// and channel 1 on assignable[1]. Each port starts again from index 0, so two stereo input
        /// ports both receive assignable[0] and assignable[1].
        /// </summary>
        void CreateDefaultAssignments(IEnumerable<IAudioPort> ports)
        {
            if (!_site.ShouldCreateAutomaticAssignments)
                return;

            // Anything already configured?
            if (ports.SelectMany(x => x.AllChannels).SelectMany(x => x.GetAssignments(_config)).Any())
                return;

            // Create default port assignments
            foreach (var port in ports)
            {
                // Get I/O ports that we can assign to
                var assignable = _site.GetAssignableChannels(port.IsInput).ToList();

                // Get the channels belonging to this port
                var channels = port.AllChannels.ToList();

                // Stops at the shorter list. With 2 channels and 1 assignable entry, channel 1
                // stays unassigned.
                for (int i = 0; i < Math.Min(channels.Count, assignable.Count); i++)
                {
                    var a = channels[i].CreateAssignment();
                    a.AssignedChannel = assignable[i].Id;
                    // Replaces the channel's assignments for this config with the single new one.
                    channels[i].SetAssignments(_config, Enumerable.Repeat(a, 1));
                }
            }
        }

        /// <summary>
        /// Yields lazily, in list order. AllChannels is overwritten only as the caller enumerates,
        /// so the caller must iterate to the end for every port to receive its edited channel list.
        /// </summary>
        public IEnumerable<IAudioPort> GetPorts()
        {
            // The configs in the subitems could have been changed so let's iterate
            // them out 
            var ports = _listView.Items.OfType<PortInfo>();
            foreach (var portInfo in ports)
            {
                // Copy the channels from the port info and return
                portInfo.Port.AllChannels = portInfo.Channels;
                yield return portInfo.Port;
            }
        }

        /// <summary>
        /// Adds to the port that owns the selected row, whether the port row itself or one of its
        /// channels is selected. The new channel only enters the list if the dialog is accepted.
        /// </summary>
        void onAddChannel()
        {
            var port = SelectedPort;
            if (port == null)
                return;

            EditChannel(port, port.Port.CreateChannel());
        }

        /// <summary>
        /// The site creates the port, but it is only added to the list if EditPort's dialog is
        /// accepted. The stereo flag picks the channels it is seeded with.
        /// </summary>
        void onAddInputPort(bool stereo)
        {
            EditPort(new PortInfo(_site.CreatePort(true)), stereo);
        }

        void onAddOutputPort(bool stereo)
        {
            EditPort(new PortInfo(_site.CreatePort(false)), stereo);
        }

        /// <summary>
        /// Json.Clone copies the port through serialization, so the copy shares no channel objects
        /// with the original. Because the clone is not in the list, EditPort treats it as new. It
        /// already has channels, so no Left/Right or Signal channels are seeded, and the false
        /// stereo argument has no effect.
        /// </summary>
        void onDuplicate()
        {
            var p = _listView.SelectedItem as PortInfo;
            if (p != null)
            {
                var np = Json.Clone(p.Port);
                // Clearing Default keeps the original port as the default. The user can still set
                // it in the dialog, and EditPort then clears the others.
                if (np.Default)
                    np.Default = false;
                EditPort(new PortInfo(np), false);
                return;
            }

            var c = _listView.SelectedItem as ChannelInfo;
            if (c != null)
            {
                // The cloned channel is not in the port's channel list, so EditChannel inserts it
                // after the selected row on accept.
                EditChannel(SelectedPort, Json.Clone(c.Channel));
                return;
            }
        }

        /// <summary>
        /// Reached from double-click and from the Edit button.
        /// </summary>
        void onEdit()
        {
            // Must have one and only one selection
            if (_listView.SelectedCount != 1)
                return;

            // Port or channel?
            var p = _listView.SelectedItem as PortInfo;
            if (p != null)
            {
                EditPort(p, false);
                return;
            }

            var c = _listView.SelectedItem as ChannelInfo;
            if (c != null)
            {
                EditChannel(SelectedPort, c.Channel);
                return;
            }
        }

        /// <summary>
        /// The copy must run first because delete removes the selected rows that copy reads.
        /// </summary>
        void onCut()
        {
            onCopy();
            onDelete();
        }

        /// <summary>
        /// Ports take precedence. If any port row is selected, only ports are copied and any
        /// selected channel rows are ignored.
        /// </summary>
        void onCopy()
        {
            // Ports
            var ports = _listView.SelectedItems.OfType<PortInfo>().Select(x => x.Port);
            if (ports.Any())
            {
                var data = new DataBundle();
                var s = Json.Format(ports, JsonOptions.None);
                data.Add(_site.ClipboardFormatName, s);
                data.SetClipboard();
                return;
            }

            // Channels
            var channels = _listView.SelectedItems.OfType<ChannelInfo>().Select(x => x.Channel);
            if (channels.Any())
            {
                var data = new DataBundle();
                var s = Json.Format(channels, JsonOptions.None);
                data.Add(_site.ClipboardFormatName + "Channels", s);
                data.SetClipboard();
                return;
            }
        }

        /// <summary>
        /// The port format is checked before the channel format. The clipboard contents are parsed
        /// into new objects, so a paste never shares instances with the rows that were copied.
        /// </summary>
        void onPaste()
        {
            // Get the clipboard data
            IDataBundle data = DataBundle.FromClipboard();

            if (data.QueryFormat(_site.ClipboardFormatName))
            {
                // Parse the ports
                var ports = Json.Parse(data.GetData<string>(_site.ClipboardFormatName), typeof(List<>).MakeGenericType(_site.PortType), JsonOptions.None) as IEnumerable<IAudioPort>;

                // Current ports as list
                var currentPortList = _listView.Items.OfType<PortInfo>().ToList();

                // Pasted ports
                List<PortInfo> pastedPorts = new List<PortInfo>();

                // Add to list
                foreach (var port in ports)
                {
                    // Pasted ports never arrive as the default, so an existing default port keeps
                    // that role.
                    if (port.SupportsDefault)
                        port.Default = false;

                    // Rename until unquie
                    port.Name = UniqueName.Find(port.Name, x => !currentPortList.Any(y => y.Port.Name == x));

                    var pi = new PortInfo(port);
                    pastedPorts.Add(pi);

                    // Add to list
                    var pos = PortInsertPos(currentPortList, pi);
                    if (pos >= currentPortList.Count)
                    {
                        AddPortToList(_listView.Items.Count, pi);
                    }
                    else
                    {
                        AddPortToList(_listView.Items.IndexOf(currentPortList[pos]), pi);
                    }

                    // Record in ports sorted list
                    currentPortList.Insert(pos, pi);
                }

                // Select pasted ports
                _listView.SelectedItems = pastedPorts;

                DiscardDynamicAssignableChannels();
            }
            else if (data.QueryFormat(_site.ClipboardFormatName + "Channels"))
            {
                // Channels go into the port that owns the selected row, starting at the row just
                // after the selection.
                var port = SelectedPort;
                if (port == null)
                    return;

                // Parse the channels
                var channels = Json.Parse(data.GetData<string>(_site.ClipboardFormatName + "Channels"), typeof(List<>).MakeGenericType(_site.ChannelType), JsonOptions.None) as IEnumerable<IAudioPortChannel>;

                List<ChannelInfo> pastedChannels = new List<ChannelInfo>();

                // pos is a row index in the list, not an index into the port's channel list.
                int pos = _listView.SelectedIndex + 1;
                foreach (var ch in channels)
                {
                    var ci = new ChannelInfo(port, ch);
                    pastedChannels.Add(ci);
                    _listView.Items.Insert(pos, ci);

                    // The channel index is the row index minus the port's row minus 1. For
                    // example, with the port at row 3 and the selection on row 5, the first pasted
                    // channel goes to row 6, which is index 6-3-1=2. If the port row itself is
                    // selected, the index is 0.
                    port.Channels.Insert(pos - _listView.Items.IndexOf(port) - 1, ch);

                    pos++;
                }

                // Select pasted channels
                _listView.SelectedItems = pastedChannels;
                DiscardDynamicAssignableChannels();
            }
        }

        /// <summary>
        /// Ports are removed first, each with all of its channel rows. ToList takes a snapshot so
        /// that removing rows does not disturb the enumeration.
        /// </summary>
        void onDelete()
        {
            // Delete ports
            foreach (var portInfo in _listView.SelectedItems.OfType<PortInfo>().ToList())
            {
                RemovePortFromList(portInfo);
            }

            // Delete channels
            foreach (var channelInfo in _listView.SelectedItems.OfType<ChannelInfo>().ToList())
            {
                // Removing the channel from the working list means GetPorts no longer returns it.
                channelInfo.PortInfo.Channels.Remove(channelInfo.Channel);
                _listView.Items.Remove(channelInfo);
            }

            DiscardDynamicAssignableChannels();
        }

        /// <summary>
        /// Only a single selected channel row that is not first in its port can move up. Moves
        /// never cross into another port.
        /// </summary>
        bool CanMoveUp
        {
            get
            {
                if (_listView.SelectedCount != 1)
                    return false;
                var c = _listView.SelectedItem as ChannelInfo;
                if (c == null)
                    return false;
                return c.PortInfo.Channels.IndexOf(c.Channel) > 0;
            }
        }

        /// <summary>
        /// True only when the channel is not last. For example, with 2 channels and the selection
        /// at index 1, 1+1&lt;2 is false.
        /// </summary>
        bool CanMoveDown
        {
            get
            {
                if (_listView.SelectedCount != 1)
                    return false;
                var c = _listView.SelectedItem as ChannelInfo;
                if (c == null)
                    return false;
                return c.PortInfo.Channels.IndexOf(c.Channel) + 1 < c.PortInfo.Channels.Count;
            }
        }

        void onMoveUp()
        {
            if (!CanMoveUp)
                return;

            var c = _listView.SelectedItem as ChannelInfo;

            if (c != null)
            {
                // The working list and the rows are moved by one together, so they stay parallel.
                // The neighbouring row of a channel that is not first is always another channel of
                // the same port.
                var p = c.PortInfo.Channels.IndexOf(c.Channel);
                c.PortInfo.Channels.Move(p, p - 1);
                _listView.Items.Move(_listView.SelectedIndex, _listView.SelectedIndex - 1);

                DiscardDynamicAssignableChannels();
            }
        }

        void onMoveDown()
        {
            if (!CanMoveDown)
                return;

            var c = _listView.SelectedItem as ChannelInfo;

            if (c != null)
            {
                var p = c.PortInfo.Channels.IndexOf(c.Channel);
                c.PortInfo.Channels.Move(p, p + 1);
                _listView.Items.Move(_listView.SelectedIndex, _listView.SelectedIndex + 1);

                DiscardDynamicAssignableChannels();
            }
        }

        /// <summary>
        /// Serves both new ports, where pos is -1, and existing ones. The position among port rows
        /// is saved before the dialog because a rename or a change of direction can change where
        /// the port sorts.
        /// </summary>
        void EditPort(PortInfo port, bool initStereo)
        {
            // Save the port position
            var currentList = _listView.Items.OfType<PortInfo>().ToList();
            var pos = currentList.IndexOf(port);

            var dlg = new AudioPortDialog(port.Port);
            if (!dlg.DoModal())
                return;

            // If set default, clear default on existing ports
            if (port.Port.Default)
            {
                // Only other ports of the same runtime type lose their default flag, and their
                // rows are refreshed. Ports of other types keep theirs.
                foreach (var p in currentList.Where(x => x.Port.GetType() == port.Port.GetType() && x.Port != port.Port && x.Port.Default))
                {
                    p.Port.Default = false;
                    _listView.UpdateItem(p);
                }
            }

            // Only new ports with no channels are seeded: Left and Right for stereo, Signal for
            // mono. Duplicated ports keep the channels they were cloned with.
            if (pos < 0 && !port.Port.AllChannels.Any())
            {
                if (initStereo)
                {
                    var left = port.Port.CreateChannel();
                    left.Name = T("Left");
                    // New channels go into the working list; GetPorts copies that list to the port
                    // later.
                    port.Channels.Add(left);

                    var right = port.Port.CreateChannel();
                    right.Name = T("Right");
                    port.Channels.Add(right);
                }
                else
                {
                    var mono = port.Port.CreateChannel();
                    mono.Name = T("Signal");
                    port.Channels.Add(mono);
                }
            }

            // Remove it from the sorted list
            currentList.Remove(port);

            // Work out insert point and update the list if it changed
            var newPos = PortInsertPos(currentList, port);

            // newPos is computed with the port removed from the list, so an unchanged sort place
            // gives newPos == pos and the row is just refreshed. For example, with inputs [A, B,
            // C], renaming B to "D" gives pos 1 and newPos 2 (past [A, C]), so B's rows move to
            // the end.
            if (newPos == pos)
            {
                _listView.UpdateItemAt(_listView.Items.IndexOf(port));
            }
            else
            {
                // Remove old item
                if (pos >= 0)
                {
                    RemovePortFromList(port);
                }

                // Insert in new sorted position
                if (newPos >= currentList.Count)
                {
                    AddPortToList(_listView.Items.Count, port);
                }
                else
                {
                    AddPortToList(_listView.Items.IndexOf(currentList[newPos]), port);
                }
            }

            DiscardDynamicAssignableChannels();
        }

        /// <summary>
        /// Removes Channels.Count+1 consecutive rows starting at the port row. It depends on the
        /// rule that a port's channel rows follow it directly and match its Channels list in count.
        /// </summary>
        void RemovePortFromList(PortInfo port)
        {
            var from = _listView.Items.IndexOf(port);
            for (int i = 0; i < port.Channels.Count + 1; i++)
            {
                _listView.Items.RemoveAt(from);
            }
        }

        /// <summary>
        /// Inserts the port row and then a fresh ChannelInfo row per channel, in Channels order,
        /// and selects the port row.
        /// </summary>
        void AddPortToList(int pos, PortInfo port)
        {
            _listView.Items.Insert(pos, port);

            for (int i = 0; i < port.Channels.Count; i++)
            {
                _listView.Items.Insert(pos + i + 1, new ChannelInfo(port, port.Channels[i]));
            }

            _listView.SelectedIndex = pos;
        }

        /// <summary>
        /// Inputs sort before outputs, and within a direction ports sort by case-insensitive name,
        /// with a new port placed after equal names. The list passed in is assumed to be in that
        /// order. For example, in [in A, in C, out B] an input "b" gets 1 and an output "a" gets 2.
        /// </summary>
        int PortInsertPos(List<PortInfo> ports, PortInfo port)
        {
            int pos;
            for (pos = 0; pos < ports.Count; pos++)
            {
                var x = ports[pos];

                if (port.Port.IsInput && !x.Port.IsInput)
                    break;

                if (!port.Port.IsInput && x.Port.IsInput)
                    continue;

                if (String.Compare(port.Port.Name, x.Port.Name, true) >= 0)
                    continue;

                break;
            }

            return pos;
        }

        /// <summary>
        /// Called after each change to ports or channels.
        /// </summary>
        void DiscardDynamicAssignableChannels()
        {
            if (_site.DynamicAssignableChannels)
                DiscardAssignableChannels();
        }

        /// <summary>
        /// The menus are dropped too, because their items are built from these lists.
        /// </summary>
        void DiscardAssignableChannels()
        {
            _assignableInputChannels = null;
            _assignableOutputChannels = null;
            _inputMenu = null;
            _outputMenu = null;
        }

        /// <summary>
        /// Fetches each direction's list from the site once and reuses it until it is discarded.
        /// </summary>
        List<AssignableChannel> GetAssignableChannels(bool input)
        {
            if (input)
            {
                if (_assignableInputChannels == null)
                    _assignableInputChannels = _site.GetAssignableChannels(true).ToList();
                return _assignableInputChannels;
            }
            else
            {
                if (_assignableOutputChannels == null)
                    _assignableOutputChannels = _site.GetAssignableChannels(false).ToList();
                return _assignableOutputChannels;
            }
        }

        /// <summary>
        /// Takes the owning PortInfo. With assignments disabled, only the name can be edited, and a
        /// blank name is refused by the validation callback. Otherwise the assignment dialog
        /// receives the port, the channel, the config and a snapshot array of the assignable
        /// channels.
        /// </summary>
        void EditChannel(PortInfo port, IAudioPortChannel channel)
        {
            if (!_site.HasAssignments)
            {
                // Slightly different if assignments are disabled, should just be a name
                var dlg = new RenameDialog("Edit Channel", channel.Name, x =>
                {
                    if (string.IsNullOrWhiteSpace(x))
                        throw new ValidationError("Please enter a name");
                });

                if (!dlg.DoModal())
                    return;

                channel.Name = dlg.NewName;
            }
            else
            {
                // Get list of assignable channels
                var assignable = GetAssignableChannels(port.Port.IsInput);
                if (assignable == null)
                    return;

                var dlg = new AudioChannelDialog(port.Port, channel, _config, assignable.ToArray());
                if (!dlg.DoModal())
                    return;
            }

            // If it's a new channel, insert it after this port
            if (port.Channels.IndexOf(channel) < 0)
            {
                // A new channel's row goes just after the selected row, and its index is the
                // selected row minus the port's row. For example, with the port on row 2,
                // selecting row 2 gives index 0 and selecting row 4 gives index 2. The selection
                // then moves to the new row.
                _listView.Items.Insert(_listView.SelectedIndex + 1, new ChannelInfo(port, channel));
                port.Channels.Insert(_listView.SelectedIndex - _listView.Items.IndexOf(port), channel);
                _listView.SelectedIndex = _listView.SelectedIndex + 1;
            }
            else
            {
                // Row index = port row + channel index + 1, relying on channel rows following
                // their port in order.
                _listView.UpdateItemAt(_listView.Items.IndexOf(port) + port.Channels.IndexOf(channel) + 1);
            }

            DiscardDynamicAssignableChannels();
        }

        /// <summary>
        /// Walks up from the selected row to the nearest port row, so a channel row yields the port
        /// that owns it. A negative SelectedIndex skips the loop and gives null.
        /// </summary>
        PortInfo SelectedPort
        {
            get
            {
                for (int i = _listView.SelectedIndex; i >= 0; i--)
                {
                    var p = _listView.Items[i] as PortInfo;
                    if (p != null)
                        return p;
                }

                return null;
            }
        }

        /// <summary>
        /// Only single channel rows get a menu, and only when assignments are enabled. The menu
        /// matches the owning port's direction and is cached.
        /// </summary>
        Menu GetContextMenu()
        {
            if (!_site.HasAssignments)
                return null;

            if (_listView.SelectedItem == null)
                return null;

            if (_listView.SelectedItem is PortInfo)
                return null;

            if (SelectedPort.Port.IsInput)
            {
                if (_inputMenu == null)
                    _inputMenu = BuildChannelMenu(true);
                return _inputMenu;
            }
            else
            {
                if (_outputMenu == null)
                    _outputMenu = BuildChannelMenu(false);
                return _outputMenu;
            }
        }

        /// <summary>
        /// Returns "" when assignments are disabled or null and "(unassigned)" when there are none.
        /// Otherwise it returns comma-separated display names, with ids not in the assignable list
        /// shown as "(missing)". A MixLevel of 0.5 appends " @ 50.0%" in the current culture's
        /// number format; a level of exactly 1 appends nothing.
        /// </summary>
        string FormatAssignments(ChannelInfo ch)
        {
            if (!_site.HasAssignments)
                return "";

            var assignments = ch.Channel.GetAssignments(_config);
            if (assignments == null)
                return "";

            if (!assignments.Any())
                return T("(unassigned)");

            var assignable = GetAssignableChannels(ch.PortInfo.Port.IsInput);

            Func<string, string> NameFromId = (id) =>
                {
                    var c = assignable.FirstOrDefault(x => x.Id == id);
                    if (c == null)
                        return T("(missing)");
                    return c.DisplayName;
                };

            return string.Join(", ", assignments.Select(x => NameFromId(x.AssignedChannel) + (x.MixLevel == 1 ? "" : string.Format(" @ {0:N1}%", x.MixLevel * 100))));
        }

        /// <summary>
        /// Returns the assigned id only when the channel has exactly one assignment at full mix
        /// level. Any other set returns null, so the menu shows no check mark.
        /// </summary>
        static string GetSimpleAssignment(IAudioPortChannel channel, object config)
        {
            var currentAssignments = channel.GetAssignments(config);
            if (currentAssignments.Count() == 1 && currentAssignments.Single().MixLevel == 1)
                return currentAssignments.Single().AssignedChannel;
            return null;
        }

        /// <summary>
        /// A null id clears all of the channel's assignments for the config. An id already held as
        /// the simple assignment returns early. Otherwise all assignments are replaced with one at
        /// mix level 1.
        /// </summary>
        static void SetSimpleAssignment(IAudioPortChannel channel, object config, string assignedChannel)
        {
            if (assignedChannel != null)
            {
                if (GetSimpleAssignment(channel, config) == assignedChannel)
                    return;

                var assignment = channel.CreateAssignment();
                assignment.AssignedChannel = assignedChannel;
                assignment.MixLevel = 1;
                channel.SetAssignments(config, Enumerable.Repeat(assignment, 1));
            }
            else
            {
                channel.SetAssignments(config, Enumerable.Empty<IAudioPortChannelAssignment>());
            }
        }

        /// <summary>
        /// Each assignable channel becomes an item with the AssignableChannel in its Tag. The
        /// trailing "None" item has no Tag, so clicking it clears the assignment. The separator is
        /// only added when assignable items exist.
        /// </summary>
        Menu BuildChannelMenu(bool input)
        {
            var m = new Menu();
            var assignable = GetAssignableChannels(input);
            m.InitItems = assignable.Select(x =>
            {
                return new MenuItem(x.DisplayName) { Tag = x };
            });

            m.MenuOpening = (mm) =>
            {
                var c = _listView.SelectedItem as ChannelInfo;
                if (c == null)
                    return;

                var targetChannel = GetSimpleAssignment(c.Channel, _config);

                // No channel or single channel
                mm.Items.OfType<MenuItem>().Where(x => x.Tag != null).ForEach(x =>
                {
                    x.Checked = ((AssignableChannel)x.Tag).Id == targetChannel;
                });
            };

            m.ContainedItemClicked = (mi) =>
            {
                var c = _listView.SelectedItem as ChannelInfo;
                if (c == null)
                    return;

                if (mi.Tag == null)
                    SetSimpleAssignment(c.Channel, _config, null);
                else
                    SetSimpleAssignment(c.Channel, _config, ((AssignableChannel)mi.Tag).Id);
                // Refreshes the selected row so its Assignment column shows the new choice.
                _listView.UpdateItemAt(_listView.SelectedIndex);
            };

            if (m.Items.Any())
                m.Items.Add(new MenuSeparator());

            m.Items.Add(new MenuItem(T("&None")));

            return m;
        }

        /// <summary>
        /// Stores the site and builds the list, a hidden config label and the button row. This must
        /// run before InitLayout.
        /// </summary>
        public View CreateLayout(ISite site)
        {
            _site = site;

            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    // Port and channel list
                    _listView = new ListBox<Info>
                    {
                        Id = "listPortsAndChannels",
                        Width = -1,
                        Height = -1,
                        MultiSelect = true,
                        Columns = new Column[]
                        {
                            new Column(T("Name"), 180),
                            new Column(T("Assignment"), 320),
                        },
                        DoubleClick = onEdit,
                        SelectionChanged = () =>
                        {
                            // Edit needs exactly one selected row, Delete needs at least one, and
                            // the move buttons follow CanMoveUp and CanMoveDown.
                            _editButton.Enabled = _listView.SelectedItem != null && _listView.SelectedCount == 1;
                            _deleteButton.Enabled = _listView.SelectedItem != null;
                            _moveUpButton.Enabled = CanMoveUp;
                            _moveDownButton.Enabled = CanMoveDown;
                        },
                        ProvideContextMenu = GetContextMenu,
                        GetItemBold = (item) => item is PortInfo,
                        FormatSubItem = (item, i) =>
                        {
                            // Port rows show "in" or "out", the name and a default marker in
                            // column 0, and "(Disabled)" in column 1 when the port is disabled.
                            var pi = item as PortInfo;
                            if (pi != null)
                            {
                                switch (i)
                                {
                                    case 0:
                                        return String.Format("{0}: {1}{2}",
                                            pi.Port.IsInput ? T("in") : T("out"),
                                            pi.Port.Name,
                                            pi.Port.Default ? T(" (Default)") : "");

                                    default:
                                        if (!pi.Port.Enabled)
                                            return T("(Disabled)");
                                        return "";
                                }
                            }

                            var ci = item as ChannelInfo;
                            if (ci != null)
                            {
                                // Return the appropriate sub-item string
                                switch (i)
                                {
                                    case 0:
                                        // The leading spaces indent channel rows under their port.
                                        return "    " + ci.Channel.Name;

                                    default:
                                        return FormatAssignments(ci);
                                }
                            }

                            // Only PortInfo and ChannelInfo are ever added, so any other item
                            // reaches this throw.
                            throw new InvalidOperationException("Unknown object in audio ports editor list");
                        },
                        KeyHandler = key =>
                        {
                            // Handled shortcuts return false; key releases and unhandled keys
                            // return true.
                            if (!key.IsPress)
                                return true;

                            // Handle cut/copy/paste
                            if (Keyboard.CurrentModifiers == KeyModifier.Ctrl)
                            {
                                switch (key.CharCode)
                                {
                                    case 'X':
                                        onCut();
                                        return false;

                                    case 'C':
                                        onCopy();
                                        return false;

                                    case 'V':
                                        onPaste();
                                        return false;

                                    case '\uF726':
                                        onMoveUp();
                                        return false;

                                    case '\uF728':
                                        onMoveDown();
                                        return false;
                                }
                            }

                            // Delete key
                            if (key.KeyCode == 46 && Keyboard.CurrentModifiers == 0)
                            {
                                onDelete();
                                return false;
                            }

                            return true;
                        },
                    },

                    // Info text (shown on reset screen)
                    _configLabel = new TextView(T("Showing assignments for {0}"))
                    {
                        Width = -1,
                        Gravity = Gravity.Center,
                        MarginBottom = 10,
                        Gone = true,
                    },

                    // Buttons
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.Middle|Gravity.Right,
                        Height = Layout.WrapContent,
                        Spacing = 5,
                        InitSubViews = new View[]
                        {
                            new Button(T("&Add"))
                            {
                                // The port items are shown or hidden according to the site's
                                // HasInputs and HasOutputs when the layout is built.
                                Id = "buttonAdd",
                                HasDropArrow = true,
                                PopupMenu = new Menu
                                {
                                    InitItems = new MenuBase[]
                                    {
                                        new MenuItem(T("&Channel...")) { Id = "addChannel", Clicked = (mi) => onAddChannel() },
                                        new MenuSeparator(),
                                        new MenuItem(T("Stereo &Input Port...")) { Clicked = (mi) => onAddInputPort(true), Hidden = !_site.HasInputs },
                                        new MenuItem(T("Stereo &Output Port...")) { Clicked = (mi) => onAddOutputPort(true), Hidden = !_site.HasOutputs },
                                        new MenuItem(T("Mono I&nput Port...")) { Clicked = (mi) => onAddInputPort(false), Hidden = !_site.HasInputs },
                                        new MenuItem(T("Mono O&utput Port...")) { Clicked = (mi) => onAddOutputPort(false), Hidden = !_site.HasOutputs },
                                        new MenuSeparator(),
                                        new MenuItem(T("&Duplicate...")) { Clicked = mi => onDuplicate() },
                                    },
                                    MenuOpening = m =>
                                    {
                                        // Evaluated each time the menu opens: "Channel..." needs a
                                        // selected row that belongs to a port.
                                        m.ItemById("addChannel").Enabled = SelectedPort != null;
                                    }
                                }
                            },

                            _editButton = new Button(T("&Edit"))
                            {
                                Id = "buttonEdit",
                                Click = onEdit
                            },

                            _deleteButton = new Button(T("&Delete"))
                            {
                                Id = "buttonDelete",
                                Click = onDelete
                            },

                            _moveUpButton = new Button("▲")
                            {
                                Id = "buttonMoveUp",
                                Click = onMoveUp
                            },

                            _moveDownButton = new Button("▼")
                            {
                                Id = "buttonMoveDown",
                                Click = onMoveDown
                            },

                        }
                    }
                }
            };
        }

        /// <summary>
        /// Common base type of list rows, so one ListBox can hold both kinds.
        /// </summary>
        class Info
        {
        }

        /// <summary>
        /// Row for a port. Edits change this working Channels list rather than the port's own list
        /// until GetPorts copies it back.
        /// </summary>
        class PortInfo : Info
        {
            public IAudioPort Port;
            public List<IAudioPortChannel> Channels; // Moving channels between ports not supported so fine to put here

            public PortInfo(IAudioPort port)
            {
                Port = port;
                Channels = port.AllChannels.ToList();
            }
        }

        /// <summary>
        /// Row for one channel. It keeps its owning PortInfo so deletes and moves update that
        /// port's working list.
        /// </summary>
        class ChannelInfo : Info
        {
            public PortInfo PortInfo;
            public IAudioPortChannel Channel;

            public ChannelInfo(PortInfo portInfo, IAudioPortChannel channel)
            {
                this.PortInfo = portInfo;
                this.Channel = channel;
            }
        }
    }
}
