/*
 * Presents a modal picker over a PluginCatalog, with a left list of plugin groups, a right list of
 * plugins or synthetic folder, tag and vendor rows, a search field and a details panel with
 * favourite and hidden toggles. Selecting a group calls that GroupEntry's source delegate to fill
 * the right list. Typing in the search field switches the group list to its first entry and shows
 * search results, and clearing the text restores the group that was selected before. Activating a
 * folder, tag or vendor row drills into it or back out, tracked in _selectedFolder, _selectedTag
 * and _selectedVendor, while confirming a real plugin records it in the catalog and stores its
 * path for GetSelectedFilePath. Folder, tag and vendor lists are cached in fields and rebuilt
 * whenever a field has been set to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cantabile;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;

public sealed class PluginSelectorDialog : Dialog
{
    // Id of the plugin to select when the dialog opens
    string _filterText;

    // Path of the chosen plugin
    string _selectedFullName;

    /// <summary>
    /// Set while UpdateSelections clears the search field, so that OnSearchChanged ignores the
    /// resulting TextChanged event instead of switching or restoring groups in the middle of a
    /// group change.
    /// </summary>
    bool _updatingSearchText;
    /// <summary>
    /// Group-list index to return to when the search text is cleared; -1 means none, and only
    /// values above 0 are restored, because index 0 is the search-results entry.
    /// </summary>
    int _previousGroupListSelectionIndex = -1;

    /// <summary>
    /// Cached vendor rows built by GetVendorGroups; set to null by OnToggleHidden so hidden plugins
    /// drop out on the next build.
    /// </summary>
    List<VendorGroup> _vendorList;
    /// <summary>
    /// Vendor row whose plugins are currently expanded in the plugin list, or null when the list
    /// shows the vendor rows themselves.
    /// </summary>
    VendorGroup _selectedVendor;

    /// <summary>
    /// Cached tag rows from GetTagGroups; set to null after tag editing so the next build picks up
    /// added or removed tags.
    /// </summary>
    List<TagGroup> _tagList;
    /// <summary>
    /// Tag row currently expanded in the plugin list, or null; OpenTag compares against it to
    /// choose between opening and closing.
    /// </summary>
    TagGroup _selectedTag;

    // Plugin catalog being browsed
    private PluginCatalog _editingHost;

    #region Controls

    ListBox<GroupEntry> _ctlGroupList;
    ListBox<PluginInfo2> _ctlList;
    TextField _ctlSearchTextField;
    LinearLayout _ctlButtons;
    GroupBox _ctlDetailsGroup;
    TextView _lblPath;
    TextView _lblDescription;
    TextView _lblVendor;
    CheckBox _chkFavourite;
    CheckBox _chkHidden;

    #endregion

    /// <summary>
    /// Cached top-level folder trees from GetFolderTree; set to null after a scan or an options
    /// change so search paths are read again.
    /// </summary>
    List<FolderNode> _folderList;
    /// <summary>
    /// Folder currently shown in the plugin list; it decides row indents and which folder icons
    /// appear open.
    /// </summary>
    FolderNode _selectedFolder;

    /// <summary>
    /// Icons read by OnGetListItemImage; this is only assigned in OnLoadTheme.
    /// </summary>
    ThemeData _themeData;

    /// <summary>
    /// Builds the whole layout in one object initializer, capturing the controls into fields, then
    /// adds the options menu button, the keyboard filter and the saved placement and column widths.
    /// The group list is left empty here and filled in OnWillOpen.
    /// </summary>
    public PluginSelectorDialog(PluginCatalog catalog)
    {
        _editingHost = catalog;
        // Asks the catalog to drop its tag index as the dialog is created, so tag lookups during
        // this session start from a fresh index.
        _editingHost.InvalidateTagIndex();

        Resizeable = true;
        Title = Localizer.Translate(StringDecoder.GetString(1409930638), null);
        MinimumSize = new Size(650, 510);

        // Content
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(8),
            Spacing = 5,
            InitSubViews = new View[]
            {
                // Middle area - groups list & plugin list
                new LinearLayout(Orientation.Horizontal)
                {
                    Spacing = 10,
                    Height = AutoSize.FillParent,
                    InitSubViews = new View[]
                    {
                        // Left - Groups list
                        (_ctlGroupList = new ListBox<GroupEntry>()
                        {
                            Id = "TabsList",
                            ThemeClass = StringDecoder.GetString(1409930679),
                            Height = AutoSize.FillParent,
                            Width = 140,
                            FormatItem = x => x.GetLabel(),
                            SelectionChanged = OnGroupListSelectionChanged,
                        }),

                        // Right - Plugins list
                        new LinearLayout(Orientation.Vertical)
                        {
                            Spacing = 10,
                            InitSubViews = new View[]
                            {
                                (_ctlSearchTextField = new TextField()
                                {
                                    Id = "SearchTextField",
                                    Width = AutoSize.FillParent,
                                    PlaceholderText = Localizer.Translate(StringDecoder.GetString(1409930692), null),
                                    TextChanged = OnSearchChanged,
                                }),

                                (_ctlList = new ListBox<PluginInfo2>()
                                {
                                    Id = "PluginsList",
                                    Width = AutoSize.FillParent,
                                    Height = AutoSize.FillParent,
                                    ImageSize = new Size(16, 16),
                                    MultiSelect = true,
                                    Columns = new Column[]
                                    {
                                        new Column(Localizer.Translate(StringDecoder.GetString(1410009382), null), 300),
                                        new Column(Localizer.Translate(StringDecoder.GetString(1409930749), null), 300),
                                    },
                                    FormatSubItem = OnFormatItem,
                                    GetItemImage = OnGetListItemImage,
                                    GetItemIndent = OnGetListItemIndent,
                                    DoubleClick = OnListDoubleClick,
                                    SelectionChanged = UpdateDetailsWhenEnabled,
                                    ProvideContextMenu = OnProvideListContextMenu,
                                }),
                            }
                        }
                    }
                },

                // Details Panel
                (_ctlDetailsGroup = new GroupBox(Localizer.Translate(StringDecoder.GetString(1409961615), null))
                {
                    Id = "PluginDetails",
                    Height = AutoSize.WrapContent,
                    ContentView = new LinearLayout(Orientation.Vertical)
                    {
                        InitSubViews = new View[]
                        {
                            new LinearLayout(Orientation.Horizontal)
                            {
                                InitSubViews = new View[]
                                {
                                    new TextView(Localizer.Translate(StringDecoder.GetString(1409930275), null)) { Width = 70 },
                                    (_lblPath = new TextView(StringDecoder.GetString(1410057326))
                                    {
                                        Id = StringDecoder.GetString(1409930291),
                                        Width = AutoSize.FillParent,
                                    }),
                                }
                            },

                            new LinearLayout(Orientation.Horizontal)
                            {
                                InitSubViews = new View[]
                                {
                                    new TextView(Localizer.Translate(StringDecoder.GetString(1409930304), null)) { Width = 70 },
                                    (_lblDescription = new TextView(StringDecoder.GetString(1410057326))
                                    {
                                        Id = StringDecoder.GetString(1409930324),
                                        Width = AutoSize.FillParent,
                                    }),
                                }
                            },

                            new LinearLayout(Orientation.Horizontal)
                            {
                                InitSubViews = new View[]
                                {
                                    new TextView(Localizer.Translate(StringDecoder.GetString(1409930349), null)) { Width = 70 },
                                    (_lblVendor = new TextView(StringDecoder.GetString(1410057326))
                                    {
                                        Id = StringDecoder.GetString(1409930367),
                                        Width = AutoSize.FillParent,
                                    }),
                                    (_chkFavourite = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409930382), null))
                                    {
                                        Id = "InGroupCheckbox",
                                        MarginRight = 10,
                                        Click = OnToggleFavourite,
                                    }),
                                    (_chkHidden = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409992731), null))
                                    {
                                        Id = "FavouriteCheckbox",
                                        Click = OnToggleHidden,
                                    }),
                                }
                            },
                        }
                    }
                }),

                // OK/Cancel buttons
                (_ctlButtons = new OKCancelButtons(Orientation.Horizontal)),
            }
        };

        // Options menu button
        _ctlButtons.SubViews.Insert(0, new LinearLayout(Orientation.Horizontal)
        {
            InitSubViews = new View[]
            {
                new Button(Localizer.Translate(StringDecoder.GetString(1409930438), null))
                {
                    // The options button carries a drop-down menu: load from file, a default-group
                    // submenu, two scan commands and the options page.
                    HasDropArrow = true,
                    PopupMenu = new Menu(null)
                    {
                        InitItems = new MenuBase[]
                        {
                            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409930450), null), null) { Clicked = OnLoadFromFile },
                            new MenuSeparator(),
                            new Menu(Localizer.Translate(StringDecoder.GetString(1409930478), null))
                            {
                                // Each entry's Tag holds a PluginGroup; OnProvideAddMenu checks
                                // the one equal to the catalog's defaultGroup when the submenu
                                // opens, and OnClickAddToGroup stores the clicked one.
                                InitItems = new MenuBase[]
                                {
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931009), null), null) { Tag = PluginGroup.LastUsed },
                                    new MenuSeparator(),
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931024), null), null) { Tag = PluginGroup.Favourites },
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931046), null), null) { Tag = PluginGroup.Recent },
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931056), null), null) { Tag = PluginGroup.AllPlugins },
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931077), null), null) { Tag = PluginGroup.Instruments },
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931098), null), null) { Tag = PluginGroup.Effects },
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410021899), null), null) { Tag = PluginGroup.Presets },
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931115), null), null) { Tag = PluginGroup.ByFolder },
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931130), null), null) { Tag = PluginGroup.ByTag },
                                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931140), null), null) { Tag = PluginGroup.ByVendor },
                                },
                                MenuOpening = m => OnProvideAddMenu((Menu)m),
                                ContainedItemClicked = OnClickAddToGroup,
                            },
                            new MenuSeparator(),
                            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931163), null), null) { Clicked = OnClickScanForEffects },
                            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931198), null), null) { Clicked = OnClickScanForInstruments },
                            new MenuSeparator(),
                            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409931234), null), null) { Clicked = OnClickShowOptions },
                        }
                    },
                },
            }
        });

        (Client as ViewHost).RegisterKeyboardFilter(OnKeyboardFilter, false, 0);

        // Restores the size, position and column widths saved by OnWillClose during an earlier
        // session of the dialog.
        Placement = MainWindow2.Instance.PluginSelectorDialogPlacement;
        _ctlList.ColumnWidthsByPosition = MainWindow2.Instance.PluginSelectorColumnLayout;
    }

    /// <summary>
    /// Runs for keys anywhere in the dialog's view host; a handled key is cancelled so no other
    /// view receives it.
    /// </summary>
    void OnKeyboardFilter(Key k)
    {
        if (k.IsPress)
        {
            // Paging and arrow keys typed in the search field are forwarded to the plugin list, so
            // the user can move through results without leaving the field.
            if (k.TargetView.IsSubviewOf(_ctlSearchTextField))
            {
                switch (k.KeyCode)
                {
                    case KeyCode.PageUp:
                    case KeyCode.PageDown:
                    case KeyCode.Up:
                    case KeyCode.Down:
                        _ctlList.SendKey(k);
                        k.Cancel();
                        return;
                }
            }

            // The key is compared with the parsed shortcut's token.
            if (k.Token == ShortcutKey.ParseKeyToToken(StringDecoder.GetString(1409965382)))
            {
                // The edit shortcut opens the tag editor for the selected real plugins from
                // anywhere in the dialog, including the search field.
                EditSelectedPlugins();
                k.Cancel();
                return;
            }
        }
    }

    /// <summary>
    /// Stores an id that OnWillOpen looks up in the plugin list; it is only read there, so it has
    /// to be set before the dialog opens.
    /// </summary>
    public void SetPendingSelectionId(string text)
    {
        _filterText = text;
    }

    /// <summary>
    /// Saves placement and column widths back to the main window, mirroring what the constructor
    /// loaded.
    /// </summary>
    protected override void OnWillClose()
    {
        MainWindow2.Instance.PluginSelectorDialogPlacement = Placement;
        MainWindow2.Instance.PluginSelectorColumnLayout = _ctlList.ColumnWidthsByPosition;
        base.OnWillClose();
    }

    /// <summary>
    /// A false result from the catalog scan leaves every list as it is; on success the folder cache
    /// is dropped and the current group is reloaded.
    /// </summary>
    void ScanForPlugins(bool fullScan)
    {
        if (!_editingHost.ScanPlugins(fullScan))
            return;
        _folderList = null;

        UpdateSelections();
    }

    /// <summary>
    /// Returns the path stored by OnOK or OnLoadFromFile, or null if neither stored one.
    /// </summary>
    public string GetSelectedFilePath()
    {
        return _selectedFullName;
    }

    void SetSelectedFilePath(string path)
    {
        _selectedFullName = path;
    }

    /// <summary>
    /// Confirms only a single real plugin. A lone folder, tag or vendor row is opened (or closed)
    /// instead, and the dialog stays open.
    /// </summary>
    protected override void OnOK()
    {
        var selectedItem = _ctlList.SelectedItem;
        if (selectedItem == null)
            return;

        // More than one selected row confirms nothing; the multi-selection only serves the
        // favourite, hidden and tag-editing commands.
        if (_ctlList.SelectedCount > 1)
            return;

        if (selectedItem is FolderNode folderToOpen)
        {
            OpenFolder(folderToOpen);
            return;
        }
        else if (selectedItem is TagGroup tagToOpen)
        {
            OpenTag(tagToOpen);
            return;
        }
        else if (selectedItem is VendorGroup vendorToOpen)
        {
            OpenVendor(vendorToOpen);
            return;
        }

        // Get selected plugin group
        var sel = _ctlGroupList.SelectedItem.GetPluginGroup();
        // The search-results entry is never stored as lastUsedGroup, so a later open with the
        // LastUsed default lands on a real group rather than an empty search list.
        if (sel != PluginGroup.SearchResults)
            _editingHost.lastUsedGroup = sel;

        // Remember the plugin
        _editingHost.AddRecentPlugin(selectedItem);

        // Remember path
        SetSelectedFilePath(selectedItem.GetStoredPath());

        // The base handler is only reached after the path is stored, so the caller finds it in
        // GetSelectedFilePath once the dialog closes.
        base.OnOK();
    }

    /// <summary>
    /// Reduces a predicate over every selected row to a tri-state: the shared value when all rows
    /// agree, null when they differ. For example favourite states true, true, false give null. With
    /// nothing selected it returns false.
    /// </summary>
    bool? CheckForAll(Func<PluginInfo2, bool> fn)
    {
        bool first = true;
        bool val = false;

        foreach (var item in _ctlList.SelectedItems)
        {
            var v = fn(item);
            // The first row seeds the value; each later row that disagrees ends the loop early
            // with null.
            if (first)
            {
                val = v;
                first = false;
            }
            else
            {
                if (val != v)
                    return null;
            }
        }

        return val;
    }

    /// <summary>
    /// Refreshes the details panel after a selection change. Zero or several selected rows blank
    /// the labels and show a combined check state; one row shows its name, path, description and
    /// vendor.
    /// </summary>
    void UpdateDetailsWhenEnabled()
    {
        // Indeterminate mode is cleared first and turned on again below only when CheckForAll
        // reports mixed values.
        _chkHidden.HasIndeterminate = false;
        _chkFavourite.HasIndeterminate = false;
        // Covers both zero and several selected rows; they get different group-box titles.
        if (_ctlList.SelectedCount != 1)
        {
            // Update controls
            _lblPath.Text = StringDecoder.GetString(1410057326);
            _lblDescription.Text = StringDecoder.GetString(1410057326);
            _lblVendor.Text = StringDecoder.GetString(1410057326);

            _ctlDetailsGroup.Title = _ctlList.SelectedCount > 1
                ? Localizer.Translate(StringDecoder.GetString(1409958184), null)
                : Localizer.Translate(StringDecoder.GetString(1409961615), null);

            // Also true for an empty selection, since All over no items returns true, so with
            // nothing selected both checkboxes end up unchecked and disabled.
            if (_ctlList.SelectedItems.All(x => x is PluginListItem))
            {
                _chkFavourite.Checked = false;
                _chkFavourite.Enabled = false;
                _chkHidden.Checked = false;
                _chkHidden.Enabled = false;
            }
            else
            {
                // A null state means the selected rows disagree, shown as the checkbox's
                // indeterminate value.
                var state = CheckForAll(p => _editingHost.IsFavourite(p));
                _chkFavourite.HasIndeterminate = !state.HasValue;
                _chkFavourite.Value = state;
                _chkFavourite.Enabled = true;

                state = CheckForAll(p => _editingHost.IsHidden(p));
                _chkHidden.HasIndeterminate = !state.HasValue;
                _chkHidden.Value = state;
                _chkHidden.Enabled = true;
            }
        }
        else
        {
            // Get selected plugin
            var ap = _ctlList.SelectedItem;

            // Update controls
            _ctlDetailsGroup.Title = ap.Name;
            // The stored path is passed through ChannelNaming.ExpandBreaks before it is shown in
            // the label.
            _lblPath.Text = ChannelNaming.ExpandBreaks(ap.GetStoredPath());
            _lblDescription.Text = ap.BuildDisplayText();
            _lblVendor.Text = ap.Vendor;

            // Update checkboxes
            if (ap is PluginListItem)
            {
                _chkFavourite.Checked = false;
                _chkFavourite.Enabled = false;
                _chkHidden.Checked = false;
                _chkHidden.Enabled = false;
            }
            else
            {
                _chkFavourite.Checked = _editingHost.IsFavourite(ap);
                // A plugin can only be marked favourite or hidden when it has at least one
                // category other than NotAPlugin.
                _chkFavourite.Enabled = ap.GetCategories().Any(x => x != PluginCategory.NotAPlugin);
                _chkHidden.Checked = _editingHost.IsHidden(ap);
                _chkHidden.Enabled = ap.GetCategories().Any(x => x != PluginCategory.NotAPlugin);
            }
        }
    }

    /// <summary>
    /// Switches between search mode (group index 0) and the group that was active before. Example:
    /// on the group at index 1, typing stores 1 and selects index 0; clearing the text selects
    /// index 1 again, which refills the list.
    /// </summary>
    void OnSearchChanged()
    {
        // Ignores the change that UpdateSelections makes when it blanks the field itself.
        if (_updatingSearchText)
            return;

        if (_ctlSearchTextField.Text.Length == 0)
        {
            // Setting SelectedIndex fires the group list's selection change, which reloads the
            // plugin list through UpdateSelections.
            if (_previousGroupListSelectionIndex > 0)
            {
                _ctlGroupList.SelectedIndex = _previousGroupListSelectionIndex;
                return;
            }

            // This reloads the full list. A restored group has already filled the list through its
            // own selection change, so this only runs when no group was restored.
            _ctlList.Items.Clear();
            _ctlList.Items.AddRange(_editingHost.GetAllPlugins());

            return;
        }

        // Only the first keystroke of a search records the old group; later keystrokes find index
        // 0 already selected and leave the saved index alone.
        if (_ctlGroupList.SelectedIndex != 0)
        {
            _previousGroupListSelectionIndex = _ctlGroupList.SelectedIndex;
            _ctlGroupList.SelectedIndex = 0;
        }

        // Search results replace the list on every keystroke, and the first hit is selected so OK
        // or Enter can confirm it at once.
        _ctlList.Items.Clear();
        _ctlList.Items.AddRange(_editingHost.SearchPlugins(_ctlSearchTextField.Text));
        _ctlList.SelectedIndex = 0;
    }

    /// <summary>
    /// Resets all drill-down state, then fills the plugin list from the selected group's source.
    /// Index 0, the search entry, fills nothing and only focuses the search field, so the results
    /// come from OnSearchChanged.
    /// </summary>
    void UpdateSelections()
    {
        // Each group source starts at its top level, so no folder, tag or vendor may stay marked
        // as opened from the previous group.
        _selectedFolder = null;
        _selectedTag = null;
        _selectedVendor = null;

        // Group selected?
        if (_ctlGroupList.SelectedIndex != 0)
        {
            // Clear search text
            _updatingSearchText = true;
            // Clearing the field with the guard raised stops OnSearchChanged from reacting to this
            // change.
            _ctlSearchTextField.Text = string.Empty;
            _updatingSearchText = false;

            // Get the plugins in the group
            _ctlList.Items.Clear();
            _ctlList.Items.AddRange(_ctlGroupList.SelectedItem.GetPluginSource()());

            // Only a folder list gets an automatic first-row selection.
            if (_ctlList.Items.Count > 0 && _ctlList.Items[0] is FolderNode)
            {
                _ctlList.SelectedIndex = 0;
            }
            return;
        }

        // Otherwise we just want the keyboard focus in the search field
        _ctlSearchTextField.TakeFocus(true);
    }

    /// <summary>
    /// Reloads preset files, builds the fixed group list and selects the catalog's default group
    /// before the base class opens the window.
    /// </summary>
    protected override void OnWillOpen()
    {
        // Marks preset files for reloading each time the dialog opens, so the Presets group and
        // the folder tree read them again.
        _editingHost.InvalidatePresetFiles();
        _ctlSearchTextField.TakeFocus(true);

        // Initialize group list
        _ctlGroupList.LoadItems = new GroupEntry[]
        {
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409931257), null), PluginGroup.SearchResults, () => Enumerable.Empty<PluginInfo2>()),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930764), null), PluginGroup.Favourites, () => _editingHost.GetFavouritePlugins().OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930787), null), PluginGroup.Recent, () => _editingHost.GetRecentPlugins()),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930798), null), PluginGroup.AllPlugins, () => _editingHost.GetVisiblePlugins().OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930812), null), PluginGroup.Effects, () => _editingHost.GetEffectPlugins().OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930830), null), PluginGroup.Instruments, () => _editingHost.GetSynthPlugins().OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409959400), null), PluginGroup.Other, () => _editingHost.GetInstrumentPlugins().OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930844), null), PluginGroup.Presets, () => _editingHost.GetPresetFiles().OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930862), null), PluginGroup.ByFolder, () => GetFolderTree()),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930878), null), PluginGroup.ByTag, () => GetTagGroups()),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930889), null), PluginGroup.ByVendor, () => GetVendorGroups()),
            new GroupEntry(Localizer.Translate(StringDecoder.GetString(1409930905), null), PluginGroup.Hidden, () => _editingHost.GetHiddenPlugins().OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
        };

        // Set selection in groups view
        var selectAs = _editingHost.defaultGroup;
        // LastUsed is a setting rather than a group in the list, so it resolves to whichever group
        // OnOK stored last.
        if (selectAs == PluginGroup.LastUsed)
            selectAs = _editingHost.lastUsedGroup;
        // If no entry has the chosen group, FirstOrDefault gives null and no group is selected.
        _ctlGroupList.SelectedItem = _ctlGroupList.Items.FirstOrDefault(x => x.GetPluginGroup() == selectAs);

        // Select the pending plugin if provided
        if (_filterText != null)
        {
            // Select matching plugin
            var plugin = _ctlList.Items.FirstOrDefault(x => string.Compare(x.Id, _filterText, true) == 0);
            // The id is compared case-insensitively against the rows the selected group just
            // loaded; if the group lacks the plugin, nothing is selected.
            if (plugin != null)
            {
                _ctlList.SelectedItem = plugin;
            }
        }

        base.OnWillOpen();
    }

    /// <summary>
    /// Strips at most one trailing directory separator; "C:\VST\" gives "C:\VST", and a path
    /// without one is returned as is.
    /// </summary>
    static string RemoveTrailingSlash(string path)
    {
        if (path.EndsWith(new string(Path.DirectorySeparatorChar, 1)))
            return path.Substring(0, path.Length - 1);
        return path;
    }

    /// <summary>
    /// Groups visible plugins by vendor into VendorGroup rows. Each group's plugins are ordered by
    /// name, and the groups are ordered by their display name.
    /// </summary>
    public IEnumerable<PluginInfo2> GetVendorGroups()
    {
        // Returning to the top level always closes any opened vendor, even when the cached list is
        // reused.
        _selectedVendor = null;

        if (_vendorList != null)
            return _vendorList;

        // A null or empty vendor string is grouped under one translated placeholder name instead
        // of a blank row.
        _vendorList = _editingHost.GetVisiblePlugins()
            .GroupBy(x => x.Vendor)
            .Select(x => new VendorGroup(string.IsNullOrEmpty(x.Key) ? Localizer.Translate(StringDecoder.GetString(1409930618), null) : x.Key,
                    x.OrderBy(p => p.Name).ToList()
                )
            )
            .OrderBy(x => x.Name)
            .ToList();

        return _vendorList;
    }

    /// <summary>
    /// Opening the already opened vendor closes it and shows all vendor rows again; any other
    /// vendor is expanded as its own row followed by its plugins.
    /// </summary>
    void OpenVendor(VendorGroup vendor)
    {
        if (_selectedVendor == vendor && vendor != null)
        {
            // The name is captured first because GetVendorGroups clears _selectedVendor, and it
            // may rebuild the list with new VendorGroup objects, so the row is found again by name
            // rather than by reference.
            var vendorName = _selectedVendor.Name;

            GetVendorGroups();
            _ctlList.Items.Clear();
            _ctlList.Items.AddRange(_vendorList);
            _ctlList.SelectedItem = _vendorList.FirstOrDefault(x => x.Name == vendorName);
            _selectedVendor = null;
            return;
        }

        // The open vendor row stays at the top of the list and selected, so confirming it again
        // closes it.
        _selectedVendor = vendor;

        var x = new List<PluginInfo2>();
        x.Add(vendor);
        x.AddRange(vendor.GetChildren());
        _ctlList.Items.Clear();
        _ctlList.Items.AddRange(x);
        _ctlList.SelectedItem = vendor;
    }

    /// <summary>
    /// Builds one TagGroup row per tag the catalog reports and caches the list; returning to the
    /// top level always clears the opened tag.
    /// </summary>
    public IEnumerable<PluginInfo2> GetTagGroups()
    {
        _selectedTag = null;

        if (_tagList != null)
            return _tagList;

        _tagList = _editingHost.GetAllTags().Select(x => new TagGroup(x)).ToList();

        return _tagList;
    }

    /// <summary>
    /// Same toggle as OpenVendor: the opened tag closes back to the list of tags, any other tag
    /// expands as its row followed by its tagged plugins.
    /// </summary>
    void OpenTag(TagGroup tag)
    {
        // Already open?
        var tagToOpen = tag;
        // A null _tagList here means tags were edited since the list was built, so it is rebuilt
        // before being shown.
        if (_selectedTag == tag)
        {
            if (_tagList == null)
                GetTagGroups();

            _ctlList.Items.Clear();
            _ctlList.Items.AddRange(_tagList);
            _ctlList.SelectedItem = tagToOpen;
            _selectedTag = null;
            return;
        }

        // Plugins are read from the catalog each time a tag opens rather than cached, so they
        // reflect the latest tag edits.
        _selectedTag = tag;

        var items = new List<PluginInfo2>();
        items.Add(tag);
        items.AddRange(_editingHost.GetPluginsByTag(tag.Name));
        _ctlList.Items.Clear();
        _ctlList.Items.AddRange(items);
        _ctlList.SelectedItem = tagToOpen;
    }

    /// <summary>
    /// Builds one FolderNode tree per search path, plus one for the presets folder when that folder
    /// exists, and caches the result until _folderList is set to null.
    /// </summary>
    public IEnumerable<PluginInfo2> GetFolderTree()
    {
        // Showing the top level means no folder is open, so indents and icons fall back to
        // top-level values.
        _selectedFolder = null;

        if (_folderList != null)
            return _folderList;

        // Build the list
        _folderList = new List<FolderNode>();

        // Each top-level folder
        foreach (var path in _editingHost.GetSearchPaths().Split(';'))
        {
            // The node's stored path ends with a separator, so the prefix test below matches
            // plugins inside "C:\VST\" but not inside a sibling such as "C:\VST2".
            var folder = new FolderNode(path);
            _folderList.Add(folder);

            // The visible plugin list is queried again for each search path, and a plugin under
            // two overlapping search paths appears in both trees.
            foreach (var item in _editingHost.GetVisiblePlugins().Where(x => x.GetStoredPath().StartsWith(folder.GetStoredPath())))
            {
                // The path relative to the root, e.g. "Synths\Pad.dll" for "C:\VST\Synths\Pad.dll"
                // under root "C:\VST\", which AddPluginToFolder splits into subfolders.
                var rest = item.GetStoredPath().Substring(folder.GetStoredPath().Length);

                AddPluginToFolder(folder, item, rest);
            }
        }

        // Add the presets folder
        if (!string.IsNullOrEmpty(_editingHost.GetPresetsFolder()) && SafeIo.DirectoryExists(_editingHost.GetPresetsFolder()))
        {
            // Preset files are added under their own root node, placed after all search-path
            // roots.
            var presetsFolder = new FolderNode(_editingHost.GetPresetsFolder());

            foreach (var item in _editingHost.GetPresetFiles())
                if (item.GetStoredPath().StartsWith(presetsFolder.GetStoredPath()))
                    AddPluginToFolder(presetsFolder, item, item.GetStoredPath().Substring(presetsFolder.GetStoredPath().Length));

            _folderList.Add(presetsFolder);
        }
        // Sorts subfolders by name, case-insensitively, at every level; plugins keep the order the
        // catalog returned them in.
        _folderList.ForEach(x => x.SortRecursively());

        return _folderList;
    }

    /// <summary>
    /// Shows a folder as its chain of ancestors, then its subfolders, then its plugins. Activating
    /// the folder that is already open goes up one level, and at a root it returns to the list of
    /// roots.
    /// </summary>
    void OpenFolder(FolderNode folder)
    {
        // Folder already open?
        var folderToOpen = folder;
        // Example: with "Synths" open under root "VST", activating "Synths" again opens "VST" and
        // selects "Synths" among its subfolders.
        if (_selectedFolder == folder)
        {
            // Go up to the parent folder
            folder = folder.Parent;
            // A root has no parent, so closing it shows the cached top-level list with that root
            // selected.
            if (folder == null)
            {
                // Restore the top-level list
                _ctlList.Items.Clear();
                _ctlList.Items.AddRange(_folderList);
                _ctlList.SelectedItem = folderToOpen;
                _selectedFolder = null;
                return;
            }
        }

        // Got a new folder
        _selectedFolder = folder;

        // List the folder's parents, then its contents
        var newlist = new List<PluginInfo2>();
        // Inserting at index 0 while walking up puts the root first and the opened folder last,
        // just above its contents.
        for (var f = folder; f != null; f = f.Parent)
            newlist.Insert(0, f);
        // Subfolders come before plugins.
        newlist.AddRange(folder.SubFolders);
        newlist.AddRange(folder.Plugins);
        _ctlList.Items.Clear();
        _ctlList.Items.AddRange(newlist);
        _ctlList.SelectedItem = folderToOpen;
    }

    /// <summary>
    /// Walks the relative path one separator at a time, creating missing subfolder nodes, and adds
    /// the plugin to the node for its last directory. Example: "Synths\Pad.dll" finds or creates
    /// "Synths", then recurses with "Pad.dll", which has no separator and is added there.
    /// </summary>
    void AddPluginToFolder(FolderNode folder, PluginInfo2 plugin, string subPath)
    {
        var pos = subPath.IndexOf(Path.DirectorySeparatorChar);
        if (pos >= 0)
        {
            var first = subPath.Substring(0, pos);
            var second = subPath.Substring(pos + 1);
            // Subfolder paths are built with Path.Combine and carry no trailing separator, unlike
            // roots made by the path constructor; the lookup below compares against the same form,
            // so repeated calls reuse one node.
            var subFolderFullName = Path.Combine(folder.GetStoredPath(), first);

            var subFolder = folder.SubFolders.FirstOrDefault(x => x.GetStoredPath() == subFolderFullName);
            if (subFolder == null)
            {
                subFolder = new FolderNode()
                {
                    Name = first,
                };

                subFolder.SetStoredPath(subFolderFullName);

                folder.SubFolders.Add(subFolder);

                // Parent and Depth drive drill-down navigation, row indents and the open-or-closed
                // folder icon.
                subFolder.Parent = folder;
                subFolder.Depth = folder.Depth + 1;
            }

            AddPluginToFolder(subFolder, plugin, second);
        }
        else
        {
            folder.Plugins.Add(plugin);
        }
    }

    /// <summary>
    /// Filters the selection down to real plugins by leaving out folder, tag and vendor rows.
    /// </summary>
    IEnumerable<PluginInfo2> GetSelectedPlugins()
    {
        return _ctlList.SelectedItems.Where(x => !(x is FolderNode) && !(x is TagGroup) && !(x is VendorGroup));
    }

    /// <summary>
    /// Opens the tag editor on the selected real plugins; a selection of group rows only does
    /// nothing.
    /// </summary>
    void EditSelectedPlugins()
    {
        var plugins = GetSelectedPlugins().ToList();
        if (plugins.Count == 0)
            return;

        var dlg = new PluginTagsDialog(plugins);
        // Rows are redrawn only when the editor reports success, since the category column shows
        // each plugin's tags.
        if (dlg.DoModal())
        {
            foreach (int index in _ctlList.SelectedIndices)
            {
                _ctlList.UpdateItemAt(index);
            }
        }

        // The tag list is dropped even on cancel, so the next visit to the tag groups rebuilds it.
        _tagList = null;
        if (_selectedTag != null && dlg.DidRemoveTag(_selectedTag.Name))
        {
            var tag = _selectedTag;
            // Clearing the opened tag first makes OpenTag take its open branch, which reloads the
            // plugins still carrying that tag instead of closing back to the tag list.
            _selectedTag = null;
            OpenTag(tag);
        }
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // Loads the dialog's icon set from the current theme each time the theme loads.
        _themeData = Theme.GetClass<ThemeData>("PluginSelectorDialog");
    }

    void OnGroupListSelectionChanged()
    {
        UpdateSelections();
    }

    /// <summary>
    /// Supplies the text for column i of a row: 0 is the name, 1 joins categories, technology and
    /// tags; any other column is empty.
    /// </summary>
    string OnFormatItem(PluginInfo2 x, int i)
    {
        switch (i)
        {
            case 0:
            {
                // Name
                return x.Name;
            }

            case 1:
            {
                // Category
                if (x is PluginListItem)
                    return null;

                // Work out the list of categories to show
                var strCategories = string.Join(StringDecoder.GetString(1410061829), x.GetCategories().Select(y => y.ToString()));
                // A non-null Technology is placed in front of the joined categories.
                if (x.Technology != null)
                    strCategories = x.Technology + StringDecoder.GetString(1410068699) + strCategories;

                // Work out the list of tags to show
                var strTags = string.Join(StringDecoder.GetString(1410061829), _editingHost.GetPluginTags(x));

                // Without tags only the categories are shown; otherwise both parts are combined
                // through a format string.
                if (string.IsNullOrWhiteSpace(strTags))
                    return strCategories;

                return string.Format(StringDecoder.GetString(1409930943), strCategories, strTags);
            }

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Picks a row icon: group rows show an open or closed folder, plugins show synth, effect or
    /// plain icons, with synth taking precedence when both categories are present.
    /// </summary>
    IDrawable OnGetListItemImage(PluginInfo2 item)
    {
        if (item is FolderNode folder)
        {
            // Folders in the shown ancestor chain, including the opened one, have a parent other
            // than _selectedFolder and show open; the opened folder's subfolders have it as parent
            // and show closed. At the top level both values are null, so roots show closed.
            if (folder.Parent != _selectedFolder)
                return _themeData.IconFolderOpen;
            else
                return _themeData.IconFolderClosed;
        }
        else if (item is TagGroup tag)
        {
            // Only the currently expanded tag or vendor row shows the open icon.
            if (tag != _selectedTag)
                return _themeData.IconFolderClosed;
            else
                return _themeData.IconFolderOpen;
        }
        else if (item is VendorGroup vendor)
        {
            if (vendor != _selectedVendor)
                return _themeData.IconFolderClosed;
            else
                return _themeData.IconFolderOpen;
        }
        else if (item.GetCategories().Contains(PluginCategory.Synth))
        {
            return _themeData.IconPluginSynth;
        }
        else if (item.GetCategories().Contains(PluginCategory.Effect))
        {
            return _themeData.IconPluginEffect;
        }
        else
        {
            return _themeData.IconPlugin;
        }
    }

    /// <summary>
    /// Indents rows by 16 units per level: folders by their depth, other rows one level past the
    /// opened folder, and items under an opened tag or vendor by one level, with the group row
    /// itself at 0.
    /// </summary>
    double OnGetListItemIndent(PluginInfo2 item)
    {
        if (item is FolderNode)
            return ((FolderNode)item).Depth * 16;
        // With folder "VST\Synths" open at depth 1, its plugins get (1 + 1) * 16 = 32.
        if (_selectedFolder != null)
            return (_selectedFolder.Depth + 1) * 16;
        if (_selectedTag != null)
            return ((item as TagGroup) == null) ? 16 : 0;
        if (_selectedVendor != null)
            return ((item as VendorGroup) == null) ? 16 : 0;

        return 0;
    }

    /// <summary>
    /// Double-click follows the same path as OK, so it confirms a plugin or opens and closes group
    /// rows.
    /// </summary>
    void OnListDoubleClick()
    {
        OnOK();
    }

    /// <summary>
    /// Builds a fresh context menu per request, with the edit item enabled only if the selection
    /// contains at least one real plugin.
    /// </summary>
    Menu OnProvideListContextMenu()
    {
        var m = new Menu(null);
        m.InitItems = new MenuBase[]
        {
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1409930959), null), null){ Clicked = OnContextMenuEdit, Enabled = GetSelectedPlugins().Any() },
        };

        return m;
    }

    void OnContextMenuEdit(MenuItem m)
    {
        EditSelectedPlugins();
    }

    #region Dialog Toolbar

    /// <summary>
    /// Applies the checkbox state to every selected row, then drops the indeterminate state since
    /// all rows now agree.
    /// </summary>
    void OnToggleFavourite()
    {
        foreach (var p in _ctlList.SelectedItems)
        {
            _editingHost.SetFavourite(p, _chkFavourite.Checked);
        }

        _chkFavourite.HasIndeterminate = false;
    }

    /// <summary>
    /// Applies the hidden state to every selected row and clears the vendor cache, since
    /// GetVendorGroups only includes visible plugins.
    /// </summary>
    void OnToggleHidden()
    {
        foreach (var p in _ctlList.SelectedItems)
        {
            _editingHost.SetHidden(p, _chkHidden.Checked);
        }
        _chkHidden.HasIndeterminate = false;
        _vendorList = null;
    }

    /// <summary>
    /// Lets the user choose a file directly; the type list alternates a translated description and
    /// a pattern for each entry.
    /// </summary>
    void OnLoadFromFile(MenuItem item)
    {
        var dlg = new FileDialog();
        dlg.LoadFileTypes = new string[]
        {
                Localizer.Translate(StringDecoder.GetString(1409930981), null), StringDecoder.GetString(1409927431),
                Localizer.Translate(StringDecoder.GetString(1409927464), null), StringDecoder.GetString(1409930112),
                Localizer.Translate(StringDecoder.GetString(1409927485), null), StringDecoder.GetString(1409952459),
                Localizer.Translate(StringDecoder.GetString(1409927506), null), StringDecoder.GetString(1409952471),
                Localizer.Translate(StringDecoder.GetString(1409933276), null), StringDecoder.GetString(1409952483),
                Localizer.Translate(StringDecoder.GetString(1410049624), null), StringDecoder.GetString(1410049640),
        };

        if (DialogHelpers.PromptForFile(dlg))
        {
            SetSelectedFilePath(dlg.FileName);
            _editingHost.AddRecentPath(dlg.FileName);
            // Ends the dialog without going through OnOK, so the chosen file is recorded only as a
            // recent path, and lastUsedGroup is left unchanged.
            EndModal(true);
        }
    }

    /// <summary>
    /// Marks the submenu entry whose Tag equals the current default group when the submenu opens.
    /// </summary>
    void OnProvideAddMenu(Menu m)
    {
        foreach (var item in m.Items.OfType<MenuItem>())
        {
            item.Checked = (PluginGroup)item.Tag == _editingHost.defaultGroup;
        }
    }

    /// <summary>
    /// Stores the clicked entry as the default group and, except for LastUsed, selects that group
    /// in the list straight away.
    /// </summary>
    void OnClickAddToGroup(MenuItem item)
    {
        _editingHost.defaultGroup = (PluginGroup)item.Tag;

        // Update selector group list
        if (_editingHost.defaultGroup != PluginGroup.LastUsed)
        {
            // LastUsed is skipped because it is only resolved to a concrete group when the dialog
            // opens.
            _ctlGroupList.SelectedItem = _ctlGroupList.Items.FirstOrDefault(x => x.GetPluginGroup() == _editingHost.defaultGroup);
        }
    }

    /// <summary>
    /// Both scan commands go through ScanForPlugins and differ only in the flag passed to the
    /// catalog's scan.
    /// </summary>
    void OnClickScanForEffects(MenuItem item)
    {
        ScanForPlugins(true);
    }

    void OnClickScanForInstruments(MenuItem item)
    {
        ScanForPlugins(false);
    }

    /// <summary>
    /// After the options page closes, the folder cache is dropped and the current group reloaded,
    /// since search paths or presets may have changed.
    /// </summary>
    void OnClickShowOptions(MenuItem item)
    {
        OptionsWindow.ShowOptions(typeof(Cantabile.Options.PluginsPage), null, false);
        _folderList = null;
        UpdateSelections();
    }

    #endregion

    // Plugins grouped by vendor
    sealed class VendorGroup : PluginListItem
    {
        /// <summary>
        /// Plugins of this vendor, already sorted by name when the group was built.
        /// </summary>
        List<PluginInfo2> _items;

        public VendorGroup(string name, List<PluginInfo2> items)
        {
            Name = name;
            _items = items;
        }

        public IEnumerable<PluginInfo2> GetChildren()
        {
            return _items;
        }
    }

    // Simple data structure used for file system
    sealed class FolderNode : PluginListItem
    {
        /// <summary>
        /// Number of levels below the root node, which has depth 0; used for indenting.
        /// </summary>
        public int Depth;
        /// <summary>
        /// Null for a root, which tells OpenFolder to return to the top-level list.
        /// </summary>
        public FolderNode Parent;
        public List<FolderNode> SubFolders = new List<FolderNode>();
        public List<PluginInfo2> Plugins = new List<PluginInfo2>();

        public FolderNode() { }

        /// <summary>
        /// Normalises the path to end in exactly one separator and takes the last directory name as
        /// the label; "C:\VST\" and "C:\VST" both give stored path "C:\VST\" and name "VST".
        /// </summary>
        public FolderNode(string path)
        {
            var norm = RemoveTrailingSlash(path);
            SetStoredPath(norm + Path.DirectorySeparatorChar);
            Name = Path.GetFileName(norm);
        }

        /// <summary>
        /// Orders child folders by name, ignoring case, at every depth; plugin lists are not
        /// reordered.
        /// </summary>
        public void SortRecursively()
        {
            SubFolders.Sort((a, b) => string.Compare(a.Name, b.Name, true));
            SubFolders.ForEach(x => x.SortRecursively());
        }
    }

    /// <summary>
    /// A row standing for one tag; its plugins are fetched by name when OpenTag expands it.
    /// </summary>
    sealed class TagGroup : PluginListItem
    {
        public TagGroup(string tag)
        {
            Name = tag;
        }
    }

    /// <summary>
    /// One entry of the left-hand group list: a display label, the PluginGroup it stands for, and a
    /// delegate that yields the rows for the plugin list.
    /// </summary>
    sealed class GroupEntry
    {
        string _label;
        PluginGroup _pluginGroup;
        /// <summary>
        /// Called each time the group is selected, so the list reflects the catalog's current state
        /// except where the dialog's own caches apply.
        /// </summary>
        Func<IEnumerable<PluginInfo2>> _pluginSource;

        public GroupEntry(string label, PluginGroup pluginGroup, Func<IEnumerable<PluginInfo2>> pluginSource)
        {
            _label = label;
            _pluginGroup = pluginGroup;
            _pluginSource = pluginSource;
        }

        public string GetLabel()
        {
            return _label;
        }

        public PluginGroup GetPluginGroup()
        {
            return _pluginGroup;
        }

        public Func<IEnumerable<PluginInfo2>> GetPluginSource()
        {
            return _pluginSource;
        }
    }

    /// <summary>
    /// Base for synthetic rows, meaning folders, tags and vendors, so an is-check can tell them
    /// from real plugins when enabling checkboxes or formatting columns.
    /// </summary>
    class PluginListItem : PluginInfo2
    {
    }

    /// <summary>
    /// Icons read from the theme class in OnLoadTheme and returned by OnGetListItemImage.
    /// </summary>
    class ThemeData
    {
        public Image IconFolderOpen;
        public Image IconFolderClosed;
        public Image IconPlugin;
        public Image IconPluginSynth;
        public Image IconPluginEffect;
    }
}
