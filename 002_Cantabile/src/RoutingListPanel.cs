/*
 * Shows a host-supplied list of routes and imports in a checkable, multi-select list box, with
 * Add/Edit/Remove buttons, a per-row pad-mapping context menu and Ctrl+C/V/X and Delete keys.
 * BuildView must run before anything else, because it stores the host and creates the list and
 * buttons that every other method touches. Load takes a JSON snapshot of the host's items so that
 * IsDirty can compare against it, then fills the list and picks a selection. Adding, importing,
 * duplicating and editing all go through the nested modal dialog, and an accepted item is inserted
 * at its sorted position. Paste rebuilds items from clipboard JSON and gives them names that are
 * not already in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

public sealed class RoutingListPanel
{
    /// <summary>
    /// The host supplies and creates the items, and its flags switch optional features on or off:
    /// default route, aliases, pad mapping, the enabled checkbox and loopback. The panel and the
    /// dialog ask these flags again each time they build controls or format a row.
    /// </summary>
    public interface IRoutingHost
    {
        bool CanAdd();
        bool CanAddBlank();
        bool SupportsDefault(bool isInput);
        bool ShowAliases();
        bool SupportsMultiValue();
        bool ShowEnabled();
        bool SupportsLoopback();
        IEnumerable<IAliasedChannel> GetAllItems();
        IAliasedChannel CreateItem(bool isInput);
        IEnumerable<string> GetPadNames(bool isInput);
        string GetAliasLabel(bool isInput, string alias);
        string ClipboardFormat();
        Type GetItemType();
    }

    /// <summary>
    /// Serialized form of the host's items as they were when Load ran; IsDirty compares against
    /// this text.
    /// </summary>
    string _initialJson;
    IRoutingHost _context;
    /// <summary>
    /// Context object that is passed, without being examined, to alias-list and single-value calls.
    /// Load and ReloadItems replace it.
    /// </summary>
    object _pane;
    ListBox<IAliasedChannel> ItemList;
    Button EditButton;
    Button RemoveButton;
    /// <summary>
    /// Set when Load selects a pending item, and consumed once by RestoreFocus.
    /// </summary>
    bool _needsFocus;

    public RoutingListPanel()
    {
    }

    public bool IsDirty()
    {
        // The comparison is on text, and order is part of the JSON. Re-inserting an edited item at
        // a different position therefore counts as dirty. An edit that is reverted to identical
        // values does not.
        return _initialJson != Json.Format(GetItems(), JsonOptions.None);
    }

    public IEnumerable<IAliasedChannel> GetItems()
    {
        return ItemList.Items;
    }

    public void Load(object editContext, IAliasedChannel notificationPending)
    {
        _pane = editContext;

        // Uses _context, so BuildView must already have run.
        var initial = _context.GetAllItems();
        // The snapshot is stored as a string, not as object references, because the dialog edits
        // list items in place. Held references would change along with them.
        _initialJson = Json.Format(initial, JsonOptions.None);
        ItemList.Items.AddRange(initial);     

        if (notificationPending != null)
        {
            // Matches by name, enabled state and direction rather than by reference, so an
            // equivalent instance from the caller still finds its row. The first match wins.
            int foundInitial = EnumerableExtensions.FindIndex(ItemList.Items, a => a.GetName() == notificationPending.GetName() && a.Enabled == notificationPending.Enabled && a.IsInput() == notificationPending.IsInput());
            if (foundInitial >= 0)
            {
                ItemList.SelectedIndex = foundInitial;
                _needsFocus = true;
            }
        }

        // Select something
        if (ItemList.Items.Count > 0 && ItemList.SelectedIndex < 0)
            ItemList.SelectedIndex = 0;
        // ItemList.SelectionChanged is this panel's SelectionChanged handler, wired in BuildView.
        // It is invoked directly so the Edit and Remove buttons reflect the selection made in
        // code.
        ItemList.SelectionChanged();
    }

    public void RestoreFocus()
    {
        // Focus is taken only once after Load found the pending item. The flag is cleared either
        // way.
        if (_needsFocus)
            ItemList.TakeFocus(false);
        _needsFocus = false;
    }

    public void ReloadItems(object parent)
    {
        _pane = parent;
        if (ItemList != null)
        {
            // Re-adding the same objects leaves the contents unchanged. The state that changes is
            // _pane, which FormatSubItem and the context menu read.
            var items = ItemList.Items.ToArray();
            ItemList.Items.Clear();
            ItemList.Items.AddRange(items);
        }
    }

    public View BuildView(IRoutingHost context)
    {
        _context = context;
        var mainPane = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews =
            {
            (ItemList = new ListBox<IAliasedChannel>()
            {
                Width = AutoSize.FillParent,
                Height = AutoSize.FillParent,
                MultiSelect = true,
                Columns = [new(Localizer.Translate("Name", null), 170), new(Localizer.Translate("Description", null), 330)],
                FormatSubItem = FormatSubItem,
                GetItemCheck = (i) => i.Enabled,
                SetItemCheck = (i, b) => i.Enabled = b,
                SelectionChanged = SelectionChanged,
                DoubleClick = EditItem,
                ProvideContextMenu = ProvideContextMenu,
                KeyHandler = (k) =>
                {
                    // Returns false for keys it handled and true for all others, including key
                    // releases.
                    if (!k.IsPress)
                        return true;

                    // Exact equality with Control, so Ctrl+Shift+C and similar combinations fall
                    // through. CharCode is compared against uppercase letters.
                    if (Keyboard.CurrentModifiers == KeyModifier.Control)
                    {
                        switch (k.CharCode)
                        {
                            case 'C':
                                Copy();
                                return false;
                            case 'V':
                                Paste();
                                return false;
                            case 'X':
                                CutToClipboard();
                                return false;
                        }
                    }

                    // Delete with any modifier held is not handled here.
                    if (k.KeyCode == KeyCode.Delete && Keyboard.CurrentModifiers == KeyModifier.None)
                    {
                        DeleteSelection();
                        return false;
                    }

                    return true;
                }
            }),

            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Right | Gravity.CenterVertical,
                Height = AutoSize.WrapContent,
                Spacing = 5,
                Id = StringDecoder.GetString(1410015475),
                InitSubViews =
                {
                new Button(Localizer.Translate("Add...", null))
                {
                    // Whether each menu item is hidden is read from the host once, when the view
                    // is built. Later changes to the host flags do not change the menu.
                    HasDropArrow = true,
                    PopupMenu = new Menu()
                    {
                        InitItems = [
                            new MenuItem(Localizer.Translate("Add Route...", null), null)
                            {
                                // Add creates an input item and Import creates a non-input item;
                                // both open the edit dialog as new.
                                Clicked = s => AddItem(),
                                Hidden = !_context.CanAdd()
                            },
                            new MenuItem(Localizer.Translate("Import Route...", null), null)
                            {
                                Clicked = s => ImportItem(),
                                Hidden = !_context.CanAddBlank()
                            },
                            new MenuSeparator(),
                            new MenuItem(Localizer.Translate("Duplicate", null), null)
                            {
                                Id="duplicate",
                                Clicked = (me) => DuplicateItem(),
                            },
                        ],

                        MenuOpening = menu =>
                        {
                            ((Menu)menu).ItemById("duplicate").Enabled = ItemList.SelectedItem != null;
                        }
                    }
                },
                (EditButton = new Button(Localizer.Translate("Edit...", null))
                {
                    Click = EditItem
                }),
                (RemoveButton = new Button(Localizer.Translate("Remove", null))
                {
                    Click = DeleteSelection
                })
                }
            }
            }
        };
        return mainPane;
    }

    /// <summary>
    /// Returns null (no menu) when pad mapping is off, no row is selected, or the host lists no pad
    /// names. With multi-select on, the menu targets only the row at SelectedIndex.
    /// </summary>
    Menu ProvideContextMenu()
    {
        if (!_context.SupportsMultiValue())
            return null;

        var item = ItemList.SelectedIndex;
        if (item < 0)
            return null;

        var row = ItemList.Items[item];
        var padNames = _context.GetPadNames(row.IsInput()).ToList();
        if (padNames.Count == 0)
            return null;

        // The object initializer runs in textual order: one checkable entry per pad name, keyed by
        // the pad name, then a separator and "No Mapping". No Mapping has a null id.
        return new Menu()
        {
            InitItems = padNames.Select(x => new MenuItem(_context.GetAliasLabel(row.IsInput(), x), x) { Checked = MetadataExtensions.GetSingleValue(row, _pane) == x }),
            Items = { 
                new MenuSeparator(),
                new MenuItem(Localizer.Translate("No Mapping", null), null) { Checked = row.GetAliasList(_pane)==null || row.GetAliasList(_pane).Count==0 }
            },
            ContainedItemClicked = me =>
            {
                // The clicked entry's id, either a pad name or null for No Mapping, becomes the
                // row's single value. The row is then redrawn.
                MetadataExtensions.SetSingleValue(row, _pane, me.Id);
                ItemList.UpdateItem(row);
            }
        };
    }

    /// <summary>
    /// The dialog writes to entry only in its OnOK. On cancel, an existing item is untouched and a
    /// new item is never added to the list.
    /// </summary>
    void EditItem(IAliasedChannel entry, bool isNew)
    {
        var dlg = new ItemEditDialog(_context, entry, _pane);

        if (dlg.DoModal())
        {
            // Make sure there's only one default pin for this item type
            if (_context.ShowEnabled() && _context.SupportsDefault(entry.IsInput()) && entry.Enabled == false)
                entry.Default = false;

            // Clears Default on every other item of the same runtime type, and redraws each of
            // those rows.
            if (_context.SupportsDefault(entry.IsInput()) && entry.Default)
            {
                // Matching is on GetType rather than IsInput, so the rule is scoped by item
                // class.
                foreach (var item in ItemList.Items.Where(x => x.GetType() == entry.GetType() && x != entry && x.Default))
                {
                    item.Default = false;
                    ItemList.UpdateItem(item);
                }
            }

            // A new item is not in the list yet. An existing one is taken out so FindInsertIndex
            // can place it again by its possibly changed name.
            if (!isNew)
                ItemList.Items.Remove(entry);

            // FindInsertIndex performs the insert itself and returns the position, which becomes
            // the selection.
            ItemList.SelectedIndex = FindInsertIndex(entry);
        }
    }

    /// <summary>
    /// Scans from the start and inserts before the first item that should come after entry.
    /// Non-input items sort ahead of inputs, and each group is ordered by case-insensitive name.
    /// Example: with [import "b", route "a", route "c"], inserting route "B" skips the import,
    /// skips "a" because "B" sorts later, and stops at "c", so it goes in at index 2.
    /// </summary>
    int FindInsertIndex(IAliasedChannel entry)
    {
        int pos = 0;
        while (pos < ItemList.Items.Count)
        {
            var item = ItemList.Items[pos];
            bool isEarlier = (!entry.IsInput() && item.IsInput()) || ((!entry.IsInput() || item.IsInput()) && string.Compare(entry.GetName(), item.GetName(), true) < 0);
            if (isEarlier)
                break;

            pos++;
        }
        ItemList.Items.Insert(pos, entry);

        return pos;
    }

    void AddItem()
    {
        EditItem(_context.CreateItem(true), true);
    }

    void ImportItem()
    {
        EditItem(_context.CreateItem(false), true);
    }

    void DuplicateItem()
    {
        int s = ItemList.SelectedIndex;
        if (s < 0)
            return;
        // The clone is edited as a new item, so the source stays unchanged if the dialog is
        // cancelled. The copy keeps its name; unlike Paste, no unique name is generated. If the
        // source was the default and the copy stays default, EditItem clears Default on the
        // source.
        var item = Json.Clone(ItemList.Items[s]);
        EditItem(item, true);
    }

    void EditItem()
    {
        int s = ItemList.SelectedIndex;
        if (s < 0)
            return;
        var item = ItemList.Items[s];
        EditItem(item, false);
    }

    void CutToClipboard()
    {
        // With nothing selected, Copy returns early and DeleteSelection removes nothing.
        Copy();
        DeleteSelection();
    }

    void Copy()
    {
        var selected = ItemList.SelectedItems;
        if (!selected.Any())
            return;

        var copyData = new DataBundle();
        // All selected items go on the clipboard as one JSON array under the host's format name.
        string json = Json.Format(selected, JsonOptions.None);
        copyData.Add(_context.ClipboardFormat(), json);
        copyData.SetClipboard();
    }

    void Paste()
    {
        var pasteData = DataBundle.FromClipboard();
        if (!pasteData.QueryFormat(_context.ClipboardFormat()))
            return;

        // Json.Parse needs a concrete target type, so a List of the host's item type is built at
        // run time and read back through the interface.
        var listType = typeof(List<>).MakeGenericType(_context.GetItemType());
        var items = (IEnumerable<IAliasedChannel>)Json.Parse(pasteData.GetData<string>(_context.ClipboardFormat()), listType, JsonOptions.None);
        foreach (var item in items)
        {
            // Pasted items lose Default so that a paste cannot produce a second default.
            if (_context.SupportsDefault(item.IsInput()))
                item.Default = false;
            // The uniqueness check runs against the live list, which already holds the items
            // pasted earlier in this loop. Two pasted items with the same name therefore end up
            // with different names. The check is case-sensitive, while sorting is not.
            item.SetName(UniqueNameGenerator.GenerateUniqueName(item.GetName(), IsUniqueName));
            FindInsertIndex(item);
        }
        // Selects exactly the pasted items.
        ItemList.SelectedItems = items;
    }

    void DeleteSelection()
    {
        // The selection is copied first, because removing items from the list changes the
        // selection being enumerated.
        foreach (var item in ItemList.SelectedItems.ToList())
        {
            ItemList.Items.Remove(item);
        }
    }

    string FormatSubItem(IAliasedChannel s, int i)
    {
        // Column 0 shows a direction arrow, the name and an optional marker. For example, an input
        // "Main" that is the default gives "→ Main  (default)": two spaces, because the marker
        // brings its own leading space. A non-default item ends in a single trailing space.
        if (i == 0)
        {
            return string.Format("{0} {1} {2}",
                s.IsInput() ? Localizer.Translate("→", null) : Localizer.Translate("←", null), 
                s.GetName(),
                (_context.SupportsDefault(s.IsInput()) && s.Default) ? Localizer.Translate(" (default)", null) : string.Empty);
        }
        else
        {
            // The second column stays blank when the host has no pad mapping.
            if (!_context.SupportsMultiValue())
                return string.Empty;

            string mapped = string.Join(", ", s.GetAliasList(_pane).Select(_key => _context.GetAliasLabel(s.IsInput(), _key)));

            if (string.IsNullOrEmpty(mapped))
                return Localizer.Translate("No mapping", null);
            else
            {
                // The channel mask is appended only when some pads are mapped, the mask is not
                // ushort.MaxValue (every bit set), and the feature flag is on.
                if (s.ChannelMask != ushort.MaxValue && AppEnvironment.IsFormatEnabled(FeatureFlag.ChannelMasks))
                    mapped += string.Format(" [{0}]", ChannelMaskFormatter.Format(s.ChannelMask));

                return mapped;
            }
        }
    }

    void SelectionChanged()
    {
        // Edit needs exactly one selected row; Remove works with one or more.
        EditButton.Enabled = ItemList.SelectedItem != null && ItemList.SelectedCount == 1;
        RemoveButton.Enabled = ItemList.SelectedItem != null;
    }

    bool IsUniqueName(string name)
    {
        // Exact, case-sensitive name match across all rows.
        return !ItemList.Items.Any(x => x.GetName() == name);
    }

    /// <summary>
    /// The constructor copies the item's values into the controls. Nothing is written back to the
    /// item until OnOK, so Cancel leaves it as it was.
    /// </summary>
    sealed class ItemEditDialog : Dialog
    {
        IRoutingHost _context;
        object _parent;
        IAliasedChannel _item;

        TextField _name;
        TextField _aliases;
        /// <summary>
        /// Holds the host's pad names from GetPadNames, not the item's aliases. FormatAssignedPad
        /// uses it to flag aliases the host does not list.
        /// </summary>
        List<string> _initiallyAssignedPads;
        /// <summary>
        /// Working copy of the item's alias list. Checkbox toggles change this copy, and OnOK
        /// stores it.
        /// </summary>
        List<string> _nowAssignedPads;
        ListBox<string> _padsList;
        ChannelMaskPicker _channelMask;
        CheckBox _isEnabled;
        CheckBox _isDefault;
        CheckBox _showInMonitor;
        CheckBox _includeInMasterIndicator;
        CheckBox _enableLoopback;
        CheckBox _routeMidiClock;

        public ItemEditDialog(IRoutingHost context, IAliasedChannel item, object parent)
        {
            _context = context;
            _parent = parent;
            Title = string.Format(Localizer.Translate("{0} Settings", null), item.IsInput() ? Localizer.Translate("Route", null) : Localizer.Translate("Import", null));

            Content = new LinearLayout(Orientation.Vertical)
            {
                MinWidth = 400,
                Padding = new EdgeInsets(10),
                Spacing = 5,
                InitSubViews =
                {
                new Label(Localizer.Translate("Name:", null)),
                (_name = new TextField
                {
                    Width = AutoSize.FillParent,
                }),
                new Label(Localizer.Translate("Alias:", null))
                {
                    Gone = !_context.ShowAliases(),
                    MarginTop = 5
                },
                (_aliases = new TextField
                {
                    Width = AutoSize.FillParent,
                    Gone = !_context.ShowAliases()
                }),
                new Label(Localizer.Translate("Pads:", null))
                {
                    Gone = !_context.SupportsMultiValue(),
                    MarginTop = 5
                },
                (_padsList = new ListBox<string>
                {
                    Gone=!_context.SupportsMultiValue(),
                    Width=AutoSize.FillParent,
                    Height=120,
                    FormatSubItem = FormatAssignedPad,
                    GetItemCheck = isAssigned,
                    SetItemCheck = ApplyAssignedPad,
                }),
                new TextView(item.IsInput() ? Localizer.Translate("(note that only individual routes can be targeted by triggers...)", null) : Localizer.Translate("(note that only individual imports can be set as triggers' targets...)", null))
                {
                    Gone = !_context.SupportsMultiValue() || !AppEnvironment.IsFormatEnabled(FeatureFlag.ChannelMasks),
                    MarginTop = 5
                },
                (_channelMask = new ChannelMaskPicker()
                {
                    Gone = !_context.SupportsMultiValue() || !AppEnvironment.IsFormatEnabled(FeatureFlag.ChannelMasks)
                }),
                new LinearLayout(Orientation.Horizontal)
                {
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.ChannelMasks),
                    MarginTop = 15,
                    MarginBottom=15,
                    Spacing = 20,
                    InitSubViews =
                    {
                   new Button(Localizer.Translate("Select All", null))
                   {
                       Width = 90,
                       Click = OpenDetails
                   },
                   new TextView(Localizer.Translate("Use the strummer (5) for multiple aliases", null))
                    }
                },

                (_isEnabled = new CheckBox(Localizer.Translate("Initial Visibility", null))
                {
                    Width = AutoSize.FillParent,
                    Gone = !_context.ShowEnabled(),
                    MarginTop=10,
                }),
                (_isDefault = new CheckBox(Localizer.Translate("Default (catch-all) Route", null))
                {
                    Width = AutoSize.FillParent,
                    Gone = !_context.SupportsDefault(item.IsInput()),
                    MarginTop=-2,
                }),
                (_showInMonitor = new CheckBox(Localizer.Translate("Show in Peak Meters", null))
                {
                    Width = AutoSize.FillParent,
                    Gone = item is not MidiDeviceBase,
                    MarginTop=-2,
                }),
                (_includeInMasterIndicator = new CheckBox(Localizer.Translate("Include in Master Peak Meter", null))
                {
                    Width = AutoSize.FillParent,
                    Gone = item is not MidiDeviceBase,
                    MarginTop=-2,
                }),
                (_enableLoopback = new CheckBox(Localizer.Translate("Allow Loopback", null))
                {
                    Width = AutoSize.FillParent,
                    MarginTop=-3,
                    Gone = !_context.SupportsLoopback() || !item.IsInput()
                }),
                (_routeMidiClock = new CheckBox(Localizer.Translate("Route MIDI Clock", null))
                {
                    Width = AutoSize.FillParent,
                    Gone = item is not MidiRoute,
                    MarginTop=-2,
                }),
                new OKCancelButtons()
                }
            };

            // _item is set after the controls are built; their visibility expressions use the item
            // parameter directly.
            _item = item;

            if (_context.SupportsMultiValue())
            {
                // Prepare pad list
                _initiallyAssignedPads = _context.GetPadNames(_item.IsInput()).ToList();
                // Copied so that toggling checkboxes does not touch the item before OK.
                _nowAssignedPads = item.GetAliasList(_parent).ToList();
                // The list shows the union of host pads and the item's current aliases, without
                // duplicates and sorted. Example: host [A, C] and item [B, C] give A, B, C, and B
                // is shown with "*".
                var items = _initiallyAssignedPads
                    .Concat(item.GetAliasList(_parent))
                    .Distinct()
                    .OrderBy(x => x);
                _padsList.Items.AddRange(items);
            }

            // Each checkbox is checked only when its feature is on, so a hidden checkbox is
            // cleared.
            _isEnabled.Checked = _context.ShowEnabled() && _item.Enabled;
            _isDefault.Checked = _context.SupportsDefault(_item.IsInput()) && _item.Default;
            if (_item is MidiDeviceBase)
            {
                _showInMonitor.Checked = ((MidiDeviceBase)_item).ShowInMonitor;
                _includeInMasterIndicator.Checked = ((MidiDeviceBase)_item).IncludeInMasterIndicator;
            }

            if (_item is MidiRoute)
            {
                _routeMidiClock.Checked = ((MidiRoute)_item).RouteMidiClock;
            }

            // Loopback is read only while its checkbox is visible. OnOK applies the same test
            // before writing it back.
            if (!_enableLoopback.Gone)
                _enableLoopback.Checked = _item.EnableLoopback;

            _name.Text = _item.GetName();
            if (_context.ShowAliases())
                _aliases.Text = _item.Aliases;

            // Inputs may pick several channels. Non-input items pick one channel, and "all" is
            // also allowed.
            if (_item.IsInput())
            {
                _channelMask.SetMultiSelect(true);
            }
            else
            {
                _channelMask.SetMultiSelect(false);
                _channelMask.SetAllowsAll(true);
            }
            _channelMask.SetChannelMask(_item.ChannelMask);
        }

        protected override void OnOK()
        {
            // A blank or whitespace-only name is checked with Validate and its message.
            _name.Validate(!string.IsNullOrWhiteSpace(_name.Text), Localizer.Translate("Please enter a name...", null));

            // The name is trimmed before it is stored, so "  Main " becomes "Main".
            _item.SetName(_name.Text.Trim());
            if (_context.ShowEnabled())
                _item.Enabled = _isEnabled.Checked;
            if (_context.SupportsDefault(_item.IsInput()))
                _item.Default = _isDefault.Checked;
            if (_context.ShowAliases())
                _item.Aliases = _aliases.Text;
            // The alias list and the channel mask are written only when the host supports pad
            // mapping. The mask is written even when the ChannelMasks flag hides the picker.
            if (_context.SupportsMultiValue())
            {
                _item.SetAliasList(_parent, _nowAssignedPads.ToList());
                _item.ChannelMask = (ushort)_channelMask.GetChannelMask();
            }
            MidiDeviceBase route = _item as MidiDeviceBase;
            if (route != null)
            {
                route.ShowInMonitor = _showInMonitor.Checked;
                route.IncludeInMasterIndicator = _includeInMasterIndicator.Checked;
            }
            // Mirrors the constructor: loopback is saved only when its checkbox was visible.
            if (!_enableLoopback.Gone)
                _item.EnableLoopback = _enableLoopback.Checked;

            MidiRoute midiRoute = _item as MidiRoute;
            if (midiRoute != null)
            {
                midiRoute.RouteMidiClock = _routeMidiClock.Checked;
            }
            // Runs after every field is written back.
            base.OnOK();
        }

        public void OpenDetails()
        {
            // Opens the filter dialog on the item's filter object. Its result is not checked here,
            // and OnOK does not touch the filter.
            MidiFilterDialog dlg = new MidiFilterDialog(_item.GetMidiFilter());
            dlg.DoModal();
        }

        string FormatAssignedPad(string key, int i)
        {
            // An alias the host does not list among its pad names gets a trailing "*".
            if (!_initiallyAssignedPads.Contains(key))
            {
                return string.Format("{0} *", _context.GetAliasLabel(_item.IsInput(), key));
            }
            else
            {
                return _context.GetAliasLabel(_item.IsInput(), key);
            }
        }

        bool isAssigned(string key)
        {
            return _nowAssignedPads.Contains(key);
        }

        void ApplyAssignedPad(string key, bool enabled)
        {
            // Keeps _nowAssignedPads in step with the checkboxes; the item sees the change only in
            // OnOK.
            if (enabled)
                _nowAssignedPads.Add(key);
            else
                _nowAssignedPads.Remove(key);
        }
    }
}
