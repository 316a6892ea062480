/*
 * Runs a modal dialog that lets the user pick a plugin or preset file from a PluginDatabase. The
 * left list holds Group categories, and each one carries a function that is evaluated when the
 * category is chosen, so the right-hand list is refilled from the database each time. Typing in
 * the search box switches to category 0 and remembers the previous category so that clearing the
 * text can restore it. Folder, tag and vendor categories list pseudo entries that OnOK expands or
 * collapses in place instead of closing. The _currentFolder, _currentTag and _currentVendor fields
 * record which entry is expanded, and the icon and indent callbacks read them. Picking a real
 * plugin or browsing to a file sets SelectedFile and ends the dialog. Favourite, hidden and tag
 * edits go straight to the database.
 */
using Cantabile.Core;
using Cantabile.Dialogs;
using Cantabile.Options;
using Cantabile.Plugins;
using Cantabile.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;

namespace Cantabile
{
    using static Translation;

    public class PluginSelectorDialog : Dialog
    {
        /// <summary>
        /// Serves as both the square icon size of the plugin list and the indent for each nesting
        /// level in GetPluginIndent, so a folder at depth 2 is indented by 32.
        /// </summary>
        const double indentDepth = 16;

        /// <summary>
        /// Builds the view tree, hooks up the keyboard filter and restores the saved placement and
        /// column widths. The category list is not filled here; OnWillOpen does that, so categories
        /// only exist once the dialog opens.
        /// </summary>
        public PluginSelectorDialog(PluginDatabase db)
        {
            // Store database
            _db = db;

            // Rebuild tag map because the user could have enabled a tag namespace while CS was running
            _db.InvalidateTagMap();

            // Build the dialog
            Resizeable = true;
            Title = T("Insert Plugin");

            MinimumSize = new Size(650, 510);

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(8),
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 10,
                        Height = -1,
                        InitSubViews = new View[]
                        {
                            // Category List
                            _catList = new ListBox<Group>()
                            {
                                Id = "listCategory",
                                ThemeClass = "CategoryList",
                                Height = -1,
                                Width = 140,
                                FormatItem = (g) => g.Name,
                                SelectionChanged = OnCategoryChanged,
                            },

                            // Right hand side
                            new LinearLayout(Orientation.Vertical)
                            {
                                Spacing=10,
                                InitSubViews = new View[]
                                {
                                    // Search box
                                    _searchBox=new TextField()
                                    {
                                        Id = "textSearch",
                                        Width = -1,
                                        PlaceholderText = T("Search all plugins and presets"),
                                        TextChanged = OnSearchTextChanged,
                                    },

                                    // Plugin List
                                    _pluginList = new ListBox<PluginInfo>()
                                    {
                                        Id="listPlugins",
                                        Width = -1,
                                        Height= -1,
                                        ImageSize = new Size(indentDepth, indentDepth),
                                        MultiSelect = true,
                                        Columns = new Column[]
                                        {
                                            new Column(T("Name"), 300),
                                            new Column(T("Type / Tags"), 300),
                                        },
                                        FormatSubItem = (plugin, col) => col switch
                                        {
                                            0 => plugin.Name,
                                            1 => GetPluginSubItemText(plugin, col),
                                            _ => ""
                                        },
                                        GetItemImage = GetPluginImage,
                                        GetItemIndent = GetPluginIndent,

                                        DoubleClick = () => OnOK(),
                                        SelectionChanged = OnPluginSelectionChanged,
                                        ProvideContextMenu = CreateContextMenu,
                                    }
                                }
                            }
                        }
                    },

                    // Misc Info
                    _infoGroup = new GroupBox(T("(no selection)"))
                    {
                        Id = "groupInfo",
                        Height = -2,
                        ContentView = new LinearLayout(Orientation.Vertical)
                        {
                            InitSubViews = new View[]
                            {
                                new LinearLayout(Orientation.Horizontal)
                                {
                                    InitSubViews = new View[]
                                    {
                                        new TextView(T("Location:")) { Width=70 },
                                        _locationLabel = new TextView("-")
                                        {
                                            Id="textLocation",
                                            Width=-1
                                        }
                                    }
                                },
                                new LinearLayout(Orientation.Horizontal)
                                {
                                    InitSubViews=new View[]
                                    {
                                        new TextView(T("Capabilities:")) { Width=70 },
                                        _capsLabel = new TextView("-")
                                        {
                                            Id="textCapabilities",
                                            Width=-1
                                        }
                                    }
                                },
                                new LinearLayout(Orientation.Horizontal)
                                {
                                    InitSubViews=new View[]
                                    {
                                        new TextView(T("Vendor:")) { Width=70 },
                                        _vendorLabel = new TextView("-")
                                        {
                                            Id="textVendor",
                                            Width=-1
                                        },
                                        _favourite = new CheckBox(T("&Favourite"))
                                        {
                                            Id="checkFavourite", 
                                            MarginRight = 10, 
                                            Click = () => 
                                            {
                                                // Applies the checkbox state to every selected row.
                                                // The row state was shown as indeterminate when the
                                                // selection was mixed, and this click makes it
                                                // uniform.
                                                foreach (var p in _pluginList.SelectedItems)
                                                {
                                                    _db.SetIsFavourite(p, _favourite.Checked);
                                                }
                                                // Once a click has applied a definite value, the
                                                // third state is switched off so that later clicks
                                                // only toggle between checked and unchecked.
                                                _favourite.HasIndeterminate = false;
                                            }
                                        },
                                        _hidden = new CheckBox(T("&Hidden"))
                                        {
                                            Id="checkHidden",
                                            Click = () => 
                                            {
                                                foreach (var p in _pluginList.SelectedItems)
                                                {
                                                    _db.SetIsHidden(p, _hidden.Checked);
                                                }
                                                _hidden.HasIndeterminate = false;
                                                // Drops the cached vendor grouping so the next
                                                // BuildVendors call regroups from _db.Plugins
                                                // instead of returning the old list.
                                                _vendors = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    },

                    _buttonBar = new OKCancelButtons(Orientation.Horizontal),
                }
            };

            // Inserts the More button at index 0 of the button bar, which places it ahead of the
            // OK and Cancel buttons.
            _buttonBar.SubViews.Insert(0, new LinearLayout(Orientation.Horizontal)
            {
                InitSubViews = new View[]
                {
                    // The "More..." button
                    new Button(T("&More"))
                    {
                        HasDropArrow = true,
                        PopupMenu = new Menu()
                        {
                            InitItems = new MenuBase[]
                            {
                                new MenuItem(T("&Browse for plugin..."))
                                {
                                    // Bypasses OnOK completely. The chosen path becomes
                                    // SelectedFile, it is marked recent, and EndModal(true) closes
                                    // the dialog, so LastUsedGroup is left unchanged on this path.
                                    Clicked = (mi) =>
                                    {
                                        var fd = new FileDialog();
                                        // Each filter is written as a pair of entries, a label
                                        // followed by its semicolon-separated patterns.
                                        fd.LoadFileTypes = new string[]
                                        {
                                            T("Plugin and Preset Files"), "*.dll;*.cantabileFxb;*.fxb;*.fxp",
                                            T("Plugin Files"), "*.dll",
                                            T("Preset Files"), "*.fxp",
                                            T("Preset Bank Files"), "*.fxb",
                                            T("Cantabile Bank Files"), "*.cantabileFxb",
                                            T("All Files"), "*.*",
                                        };

                                        if (fd.PromptOpen())
                                        {
                                            SelectedFile = fd.FileName;
                                            _db.MarkAsRecent(fd.FileName);
                                            EndModal(true);
                                        }
                                    },
                                },

                                new MenuSeparator(),

                                new Menu(T("&Default Group"))
                                {
                                    InitItems = new MenuBase[]
                                    {
                                        new MenuItem(T("&Last Used")) { Tag = PluginGroup.LastUsed },
                                        new MenuSeparator(),
                                        new MenuItem(T("&Favourites")) { Tag = PluginGroup.Favourites },
                                        new MenuItem(T("&Recent")) { Tag = PluginGroup.Recent },
                                        new MenuItem(T("&All Plugins")) { Tag = PluginGroup.AllPlugins },
                                        new MenuItem(T("&Instruments")) { Tag = PluginGroup.Instruments },
                                        new MenuItem(T("&Effects")) { Tag = PluginGroup.Effects },
                                        new MenuItem(T("&Presets")) { Tag = PluginGroup.Presets },
                                        new MenuItem(T("&By Folder")) { Tag = PluginGroup.ByFolder },
                                        new MenuItem(T("By &Tag")) { Tag = PluginGroup.ByTag },
                                        new MenuItem(T("By &Vendor")) { Tag = PluginGroup.ByVendor },
                                    },

                                    MenuOpening = (menu) =>
                                    {
                                        // OfType skips the separator, and each remaining item is
                                        // ticked only when its Tag equals the stored default
                                        // group.
                                        menu.Items.OfType<MenuItem>().ForEach(x => x.Checked = ((PluginGroup)x.Tag == _db.DefaultGroup));
                                    },

                                    ContainedItemClicked=(mi)=>
                                    {
                                        // LastUsed has no category of its own to jump to, so the
                                        // current selection is kept. Any other choice also selects
                                        // the matching category straight away.
                                        _db.DefaultGroup = (PluginGroup)mi.Tag;
                                        if (_db.DefaultGroup != PluginGroup.LastUsed)
                                        {
                                            _catList.SelectedItem = _catList.Items.FirstOrDefault(x => x.PluginGroup == _db.DefaultGroup);
                                        }
                                    }
                                },

                                new MenuSeparator(),

                                new MenuItem(T("Rescan Plugin Folders (&Quick)"))
                                {
                                    Clicked = (mi)=>Scan(true),
                                },

                                new MenuItem(T("Rescan Plugin Folders (&Full)"))
                                {
                                    Clicked = (mi)=>Scan(false),
                                },

                                new MenuSeparator(),

                                new MenuItem(T("Plugin &Options..."))
                                {
                                    Clicked = (mi)=>
                                    {
                                        // Show plugin options dialog
                                        OptionsDialog.Show(typeof(PluginsPage), false);

                                        // Refresh display
                                        _folders = null;
                                        // Clearing the cached folder tree makes BuildFolders
                                        // rebuild it from the database's current plugin paths, and
                                        // then the selected category is reloaded.
                                        OnCategoryChanged();
                                    }
                                }
                            }
                        }
                    },
                }
            });

            // Handle keyboard
            (Client as ViewHost).RegisterKeyboardFilter(KeyboardFilter, KeyboardFilterPriority.Normal);

            // Handle positioning
            Placement = MainWindow.Instance.PluginSelectorDialogPlacement;
            // Column widths are stored by position, so they are restored in the same order as the
            // Columns array above.
            _pluginList.ColumnWidthsByPosition = MainWindow.Instance.PluginSelectorColumnLayout;
        }

        /// <summary>
        /// Acts only on key presses. Navigation keys typed in the search box are forwarded to the
        /// plugin list, and Action+T opens the tag editor from anywhere in the dialog.
        /// </summary>
        void KeyboardFilter(Key key)
        {
            if (key.IsPress)
            {

                // If focus in search field and pressing arrow keys, relay to list so people can
                // select plugin and immediately press enter
                if (key.TargetView.IsSubviewOf(_searchBox))
                {
                    switch (key.KeyCode)
                    {
                        case VirtualKeys.Up:
                        case VirtualKeys.Down:
                        case VirtualKeys.PageUp:
                        case VirtualKeys.PageDown:
                            {
                                // The key is forwarded so the user can move through the results
                                // and press Enter without leaving the search box. It is then
                                // cancelled so the text field does not handle it as well.
                                _pluginList.SendKey(key);
                                key.Cancel();
                                break;
                            }
                    }
                }

                // Edit tags shortcut
                if (key.Token == ShortcutKey.ParseKeyToToken("Action+T"))
                {
                    OnEditTags();
                    key.Cancel();
                }
            }
        }

        /// <summary>
        /// Must be called before the dialog opens, because OnWillOpen reads the stored id only
        /// once, after the initial category has been chosen.
        /// </summary>
        public void SetInitialSelection(string pluginId)
        {
            _initialSelection = pluginId;
        }

        /// <summary>
        /// Holds the plugin id to preselect. It is compared with item ids without regard to case.
        /// </summary>
        string _initialSelection;
        /// <summary>
        /// While set, changes to the search box text are ignored. This lets OnCategoryChanged clear
        /// the box without starting a search or a category restore.
        /// </summary>
        bool _ignoreTextChange = false;
        /// <summary>
        /// Stores the category index that was selected before a search moved the list to index 0.
        /// The value -1 means none has been stored yet.
        /// </summary>
        int _preSearchCategory = -1;
        /// <summary>
        /// Caches the vendor rows built by BuildVendors. Null forces them to be rebuilt.
        /// </summary>
        List<VendorInfo> _vendors = null;
        /// <summary>
        /// Tracks the vendor row that is currently expanded. Null means the flat vendor list is
        /// shown.
        /// </summary>
        VendorInfo _currentVendor = null;
        /// <summary>
        /// Caches the tag rows built by BuildTags. Null forces them to be rebuilt.
        /// </summary>
        List<TagInfo> _tags = null;
        /// <summary>
        /// Tracks the tag row that is currently expanded. Null means the flat tag list is shown.
        /// </summary>
        TagInfo _currentTag = null;
        PluginDatabase _db;
        ListBox<Group> _catList;
        ListBox<PluginInfo> _pluginList;
        TextField _searchBox;
        LinearLayout _buttonBar;

        GroupBox _infoGroup;
        TextView _locationLabel;
        TextView _capsLabel;
        TextView _vendorLabel;
        CheckBox _favourite;
        CheckBox _hidden;

        /// <summary>
        /// Holds the root nodes of the folder tree built by BuildFolders. Null forces a rebuild.
        /// </summary>
        List<FolderInfo> _folders;
        /// <summary>
        /// Tracks the folder whose contents are listed. Null means only the root folders are shown.
        /// </summary>
        FolderInfo _currentFolder;


        /// <summary>
        /// Writes placement and column widths back to MainWindow so the next instance of the
        /// dialog, which reads them in its constructor, opens the same way.
        /// </summary>
        protected override void OnWillClose()
        {
            MainWindow.Instance.PluginSelectorDialogPlacement = Placement;
            MainWindow.Instance.PluginSelectorColumnLayout = _pluginList.ColumnWidthsByPosition;
            base.OnWillClose();
        }

        /// <summary>
        /// Leaves the display alone when the database reports that the scan did not run. Otherwise
        /// the folder tree is rebuilt lazily and the current category is reloaded.
        /// </summary>
        void Scan(bool quick)
        {
            if (!_db.Scan(quick))
                return;

            // Refresh display
            _folders = null;
            OnCategoryChanged();
        }

        public string SelectedFile { get; private set; }

        /// <summary>
        /// Only handles a single selection. A folder, tag or vendor row is expanded or collapsed
        /// without closing the dialog, and only a real plugin closes it with a result.
        /// </summary>
        protected override void OnOK()
        {
            // Get selected plugin
            var selected = _pluginList.SelectedItem;
            if (selected == null || _pluginList.SelectedCount > 1)
                return;

            if (selected is FolderInfo folder)
            {
                // Open the folder
                OpenFolder(folder);
            }
            else if (selected is TagInfo tag)
            {
                OpenTag(tag);
            }
            else if (selected is VendorInfo vendor)
            {
                OpenVendor(vendor);
            }
            else
            {
                // Store the last used group
                var group = _catList.SelectedItem.PluginGroup;
                // Search is not stored, because reselecting it would show the Search Results
                // group, whose plugin function returns an empty sequence.
                if (group != PluginGroup.Search)
                {
                    _db.LastUsedGroup = group;
                }

                // Return the selected file
                _db.MarkAsRecent(selected);
                SelectedFile = selected.Path;
                base.OnOK();
            }
        }

        /// <summary>
        /// Returns the value that all selected rows share, null when they differ, and false when
        /// nothing is selected. For example, favourite flags of true, true and false give null
        /// because the third row differs from the first.
        /// </summary>
        bool? AllOrNone(Func<PluginInfo, bool> callback)
        {
            bool first = true;
            bool result = false;
            foreach (var i in _pluginList.SelectedItems)
            {
                var t = callback(i);
                if (first)
                {
                    result= t;
                    first = false;
                }
                else
                {
                    if (result != t)
                        return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Resets the indeterminate flags first so that a single selection shows a plain checked or
        /// unchecked box.
        /// </summary>
        void OnPluginSelectionChanged()
        {
            _hidden.HasIndeterminate = false;
            _favourite.HasIndeterminate = false;


            if (_pluginList.SelectedCount == 1)
            {
                var selected = _pluginList.SelectedItem;

                // Update info panel
                _infoGroup.Title = selected.Name;
                _locationLabel.Text = PluginUtils.StripShellId(selected.Path);
                _capsLabel.Text = selected.DisplayCaps;
                _vendorLabel.Text = selected.Vendor;

                // Folder, tag and vendor rows cannot be favourite or hidden, so both boxes are
                // cleared and disabled.
                if (selected is PseudoPluginInfo)
                {
                    _favourite.Checked = false;
                    _favourite.Enabled = false;
                    _hidden.Checked = false;
                    _hidden.Enabled = false;
                }
                else
                {
                    _favourite.Checked = _db.GetIsFavourite(selected);
                    // Plugins whose category is Unknown show their flags but cannot change them.
                    _favourite.Enabled = selected.Category != PluginCategory.Unknown;

                    _hidden.Checked = _db.GetIsHidden(selected);
                    _hidden.Enabled = selected.Category != PluginCategory.Unknown;
                }
            }
            else
            {
                // Update info panel
                _locationLabel.Text = "-";
                _capsLabel.Text = "-";
                _vendorLabel.Text = "-";
                _infoGroup.Title = (_pluginList.SelectedCount > 1) ? T("(multiple selection)") : T("(no selection)");

                // Don't want to set favourite or hidden for folders or tags or vendors
                if (!_pluginList.SelectedItems.All(x => x is PseudoPluginInfo))
                {
                    // Update favourite checkbox
                    var favourite = AllOrNone(x => _db.GetIsFavourite(x));
                    _favourite.HasIndeterminate = !favourite.HasValue;
                    _favourite.Value = favourite;
                    _favourite.Enabled = true;

                    // Update hidden checkbox
                    var hidden = AllOrNone(x => _db.GetIsHidden(x));
                    _hidden.HasIndeterminate = !hidden.HasValue;
                    _hidden.Value = hidden;
                    _hidden.Enabled = true;
                }
                else
                {
                    _favourite.Checked = false;
                    _favourite.Enabled = false;
                    _hidden.Checked = false;
                    _hidden.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Drives the Search Results category, which has no plugins of its own; this handler fills
        /// the list directly.
        /// </summary>
        void OnSearchTextChanged()
        {
            if (_ignoreTextChange)
                return;

            // Update category
            if (_searchBox.Text.Length == 0)
            {
                // Restore category
                if (_preSearchCategory > 0)
                {
                    _catList.SelectedIndex = _preSearchCategory;
                }
                else
                {
                    // Build new list
                    _pluginList.Items.Clear();
                    // With no category to restore, the contents of _db.Everything end up on
                    // screen.
                    _pluginList.Items.AddRange(_db.Everything);
                }
            }
            else
            {
                // Change category
                if (_catList.SelectedIndex != 0)
                {
                    _preSearchCategory = _catList.SelectedIndex;
                    _catList.SelectedIndex = 0;
                }

                // Build new list
                _pluginList.Items.Clear();
                _pluginList.Items.AddRange(_db.Search(_searchBox.Text));
                // Selecting the first result lets Enter or OK insert it straight away.
                _pluginList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Any category change collapses expanded folders, tags and vendors, because the list is
        /// about to be replaced.
        /// </summary>
        void OnCategoryChanged()
        {
            // Clear track of current folder
            _currentFolder = null;
            _currentTag = null;
            _currentVendor = null;

            // Update plugin list
            if (_catList.SelectedIndex != 0)
            {
                // The flag brackets the clear so that OnSearchTextChanged does not react by
                // selecting index 0 again or rebuilding the list.
                _ignoreTextChange = true;
                _searchBox.Text = "";
                _ignoreTextChange = false;
                _pluginList.Items.Clear();
                _pluginList.Items.AddRange(_catList.SelectedItem.GetPlugins());

                // If we just added folders, switch to the folder view and select
                // the first folder
                if (_pluginList.Items.Count > 0 && _pluginList.Items[0] is FolderInfo)
                {
                    _pluginList.SelectedIndex = 0;
                }
            }
            else
            {
                // Set focus to search box
                _searchBox.TakeFocus(true);
            }
        }

        /// <summary>
        /// Builds the category list here rather than in the constructor so it is created when the
        /// dialog opens, after the database's presets have been refreshed. Search Results must stay
        /// at index 0, because the search and category handlers treat index 0 as the search view.
        /// </summary>
        protected override void OnWillOpen()
        {
            _db.RefreshPresets();

            // Set initial focus
            _searchBox.TakeFocus(true);

            // Work out initial category
            _catList.LoadItems = new Group[]
            {
                new Group(T("Search Results"), PluginGroup.Search, () => Enumerable.Empty<PluginInfo>()),
                new Group(T("Favourites"), PluginGroup.Favourites, () => _db.FavouritePlugins.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
                new Group(T("Recent"), PluginGroup.Recent, () => _db.RecentPlugins),
                new Group(T("All Plugins"), PluginGroup.AllPlugins, () => _db.Plugins.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
                new Group(T("Effects"), PluginGroup.Effects, ()=>_db.EffectPlugins.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
                new Group(T("Instruments"), PluginGroup.Instruments, ()=>_db.SynthPlugins.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
                new Group(T("Other"), PluginGroup.Others, ()=>_db.OtherPlugins.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
                new Group(T("Presets"), PluginGroup.Presets, ()=>_db.Presets.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
                new Group(T("By Folder"), PluginGroup.ByFolder, ()=> BuildFolders()),
                new Group(T("By Tag"), PluginGroup.ByTag, ()=> BuildTags()),
                new Group(T("By Vendor"), PluginGroup.ByVendor, ()=> BuildVendors()),
                new Group(T("Hidden"), PluginGroup.Hidden, ()=>_db.HiddenPlugins.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)),
            };

            // Work out default category
            var initialGroup = _db.DefaultGroup;
            // LastUsed is resolved to the group recorded by the last successful OnOK.
            if (initialGroup == PluginGroup.LastUsed)
            {
                initialGroup = _db.LastUsedGroup;
            }
            // If no category matches the group, FirstOrDefault yields null and that is what gets
            // assigned.
            _catList.SelectedItem = _catList.Items.FirstOrDefault(x => x.PluginGroup == initialGroup);

            // Handle initial selection
            if (_initialSelection != null)
            {
                // Searches only the rows of the category that was just selected. If the plugin is
                // not listed there, p is null.
                var p = _pluginList.Items.FirstOrDefault(x => string.Compare(x.Id, _initialSelection, true) == 0);
                _pluginList.SelectedItem = p;
            }

            base.OnWillOpen();
        }

        /// <summary>
        /// Removes at most one trailing separator. For example, "C:\VST\" becomes "C:\VST".
        /// </summary>
        static string RemoveTrailingSlash(string path)
        {
            if (path.EndsWith(new string(Path.DirectorySeparatorChar,1)))
                return path.Substring(0, path.Length - 1);

            return path;
        }

        /// <summary>
        /// A node in the folder tree. Root nodes have Depth 0 and a null Parent, and each subfolder
        /// is one deeper than its parent. Parent links let OpenFolder build the ancestor rows and
        /// collapse upward.
        /// </summary>
        class FolderInfo : PseudoPluginInfo
        {
            public List<FolderInfo> Folders = new List<FolderInfo>();
            public List<PluginInfo> Plugins = new List<PluginInfo>();
            public int Depth;
            public FolderInfo Parent;

            public FolderInfo()
            {
            }

            /// <summary>
            /// For example, "C:\VST\" gives Path "C:\VST\" and Name "VST". The added trailing
            /// separator makes the StartsWith test in BuildFolders match only files inside the
            /// folder, not a sibling such as "C:\VST2".
            /// </summary>
            public FolderInfo(string basePath)
            {
                var trimmedPath = RemoveTrailingSlash(basePath);
                Path = trimmedPath + System.IO.Path.DirectorySeparatorChar;
                Name = System.IO.Path.GetFileName(trimmedPath);
            }

            /// <summary>
            /// Orders subfolders by name without regard to case, recursively. Plugins keep the
            /// order in which they were added.
            /// </summary>
            public void Sort()
            {
                Folders.Sort((a, b) => string.Compare(a.Name, b.Name, true));
                Folders.ForEach(x => x.Sort());
            }
        }

        /// <summary>
        /// Marker base for rows that are not real plugins. The is-checks on it disable the
        /// favourite and hidden boxes and blank the type column.
        /// </summary>
        class PseudoPluginInfo : PluginInfo
        {

        }

        class TagInfo : PseudoPluginInfo
        {
            public TagInfo(string tagName)
            {
                Name = tagName;
            }
        }

        /// <summary>
        /// Holds the plugin list captured when the vendors were grouped, so it does not follow
        /// later database changes until _vendors is cleared.
        /// </summary>
        class VendorInfo : PseudoPluginInfo
        {
            public VendorInfo(string vendorName, List<PluginInfo> plugins)
            {
                Name = vendorName;
                _plugins = plugins;
            }

            List<PluginInfo> _plugins;

            public IEnumerable<PluginInfo> Plugins => _plugins;
        }

        /// <summary>
        /// Pairs a category label and its PluginGroup with a function that OnCategoryChanged calls
        /// each time the category is selected.
        /// </summary>
        class Group
        {
            public Group(string name, PluginGroup group, Func<IEnumerable<PluginInfo>> getPlugins)
            {
                Name = name;
                PluginGroup = group;
                GetPlugins = getPlugins;
            }

            public string Name { get; private set; }
            public PluginGroup PluginGroup { get; private set; }
            public Func<IEnumerable<PluginInfo>> GetPlugins { get; private set; }
        }

        /// <summary>
        /// Resets _currentVendor even when it returns the cache, so selecting the category always
        /// starts collapsed. Plugins are grouped by Vendor, and a null or empty vendor is labelled
        /// "(Unspecified)". Groups and their plugins are ordered by name.
        /// </summary>
        public IEnumerable<PluginInfo> BuildVendors()
        {
            _currentVendor = null;

            if (_vendors != null)
                return _vendors;

            _vendors = _db.Plugins.GroupBy(x => x.Vendor).Select(x => new VendorInfo(
                string.IsNullOrEmpty(x.Key) ? T("(Unspecified)") : x.Key,
                x.OrderBy(y => y.Name).ToList())
                ).OrderBy(x => x.Name).ToList();

            return _vendors;
        }

        /// <summary>
        /// Toggles a vendor. Confirming the vendor that is already expanded returns to the flat
        /// list. Confirming any other vendor shows that vendor as a header row followed by its
        /// plugins.
        /// </summary>
        void OpenVendor(VendorInfo vendor)
        {
            // Already open?
            if (_currentVendor == vendor && vendor != null)
            {
                // Close current vendor, store name of current vendor
                var currentName = _currentVendor.Name;

                // Show all vendors
                BuildVendors();
                // The vendor is reselected by name, not by reference, because BuildVendors may
                // have built new VendorInfo objects if the cache was cleared after the vendor was
                // opened.
                _pluginList.Items.Clear();
                _pluginList.Items.AddRange(_vendors);

                // Move selection to the vendor we just closed
                _pluginList.SelectedItem = _vendors.FirstOrDefault(x => x.Name == currentName);

                // No more current vendor
                _currentVendor = null;
                return;
            }

            // Track current vendor
            _currentVendor = vendor;

            // Create new folder contents
            List<PluginInfo> pluginList = new List<PluginInfo>();
            // The vendor stays as the first row so that selecting it and pressing OK again
            // collapses it.
            pluginList.Add(vendor);
            pluginList.AddRange(vendor.Plugins);
            _pluginList.Items.Clear();
            _pluginList.Items.AddRange(pluginList);

            // Select the folder (was top item)
            _pluginList.SelectedItem = vendor;
        }

        /// <summary>
        /// Builds one TagInfo row for each entry in _db.UserTags and caches the list until _tags is
        /// cleared.
        /// </summary>
        public IEnumerable<PluginInfo> BuildTags()
        {
            // Clear track of current tag
            _currentTag = null;

            if (_tags != null)
                return _tags;

            _tags = _db.UserTags.Select(x => new TagInfo(x)).ToList();

            return _tags;
        }

        /// <summary>
        /// Toggles a tag in the same way as OpenVendor. The expanded view lists the tag row, then
        /// every plugin that _db.PluginsWithTag returns for that name.
        /// </summary>
        void OpenTag(TagInfo tag)
        {
            var requestedTag = tag;

            // Already open?
            if (_currentTag == tag)
            {
                // Re-build tags
                if (_tags == null)
                {
                    // A rebuild is needed here because OnEditTags clears _tags after each edit.
                    BuildTags();
                }

                // Show all tags
                _pluginList.Items.Clear();
                _pluginList.Items.AddRange(_tags);

                // Move selection to the folder we just closed
                _pluginList.SelectedItem = requestedTag;

                // No more current folder
                _currentTag = null;
                return;
            }

            // Track current folder
            _currentTag = tag;

            // Create new folder contents
            List<PluginInfo> pluginList = new List<PluginInfo>();
            pluginList.Add(tag);
            pluginList.AddRange(_db.PluginsWithTag(tag.Name));
            _pluginList.Items.Clear();
            _pluginList.Items.AddRange(pluginList);

            // Select the folder (wast top item)
            _pluginList.SelectedItem = requestedTag;
        }

        /// <summary>
        /// Builds the folder tree. There is one root for each entry of the semicolon-separated
        /// EnabledVstPluginPath, plus the presets folder if it exists. Each plugin whose path
        /// starts with a root is filed under it by its relative path. A plugin under two
        /// overlapping roots appears under both.
        /// </summary>
        public IEnumerable<PluginInfo> BuildFolders()
        {
            // Clear track of current folder
            _currentFolder = null;

            // Already built is there?
            if (_folders != null)
                return _folders;

            // Start
            _folders = new List<FolderInfo>();

            // Method for inserting a plugin into a folder
            Action<FolderInfo, PluginInfo, string> AddFolder = null;
            // AddFolder is declared as null first so that the lambda can call itself recursively.
            // Splitting with a count of 2 peels off one directory per call. For example,
            // "Synths\Foo.dll" creates or reuses "Synths" at depth 1 and then recurses with
            // "Foo.dll", which lands in that folder's Plugins.
            AddFolder = (folder, plugin, relPath) =>
            {
                // Split into folder/path components
                var a = relPath.Split(new char[] { Path.DirectorySeparatorChar }, 2);
                if (a.Length == 2)
                {
                    // It's an item in a sub folder

                    // Find existing subfolder
                    var fullPath = Path.Combine(folder.Path, a[0]);
                    // Matching on the full path lets plugins in the same subfolder share one node.
                    // Subfolder paths built by Path.Combine have no trailing separator, unlike
                    // root paths.
                    var subFolder = folder.Folders.FirstOrDefault(x => x.Path == fullPath);
                    if (subFolder == null)
                    {
                        // Create it
                        subFolder = new FolderInfo()
                        {
                            Name = a[0],
                            Path = fullPath,
                        };
                        folder.Folders.Add(subFolder);
                        subFolder.Parent = folder;
                        subFolder.Depth = folder.Depth + 1;
                    }

                    // Recurse
                    AddFolder(subFolder, plugin, a[1]);
                }
                else
                {
                    // Item goes to this folder
                    folder.Plugins.Add(plugin);
                }
            };

            // VST plugins
            foreach (var p in _db.EnabledVstPluginPath.Split(';'))
            {
                // A root is added even if no plugins fall under it.
                var fi = new FolderInfo(p);
                _folders.Add(fi);

                foreach (var plugin in _db.Plugins.Where(x => x.Path.StartsWith(fi.Path)))
                {
                    var relPath = plugin.Path.Substring(fi.Path.Length);
                    AddFolder(fi, plugin, relPath);
                }
            }

            // Presets
            if (!string.IsNullOrEmpty(_db.PresetsFolder) && SafeFileSystem.DirectoryExists(_db.PresetsFolder))
            {
                // The presets folder is appended after all VST roots and only if it exists on
                // disk. Only preset items, not plugins, are filed under it.
                var fi = new FolderInfo(_db.PresetsFolder);
                foreach (var plugin in _db.Presets)
                {
                    if (plugin.Path.StartsWith(fi.Path))
                    {
                        var relPath = plugin.Path.Substring(fi.Path.Length);
                        AddFolder(fi, plugin, relPath);
                    }
                }
                _folders.Add(fi);
            }

            // Sort contents
            _folders.ForEach(x => x.Sort());

            return _folders;
        }

        /// <summary>
        /// Navigates the folder tree. Confirming a folder that is not the current one opens it.
        /// Confirming the current folder opens its parent, or returns to the root list when it has
        /// no parent. The requested folder stays selected, so stepping up leaves the folder just
        /// closed highlighted.
        /// </summary>
        void OpenFolder(FolderInfo folder)
        {
            var requestedFolder = folder;

            // Open parent if already open
            if (_currentFolder == folder)
            {
                folder = folder.Parent;

                // No parent? close it all up and return
                if (folder == null)
                {
                    _pluginList.Items.Clear();
                    _pluginList.Items.AddRange(_folders);
                    _pluginList.SelectedItem = requestedFolder;
                    _currentFolder = null;
                    return;
                }
            }

            // Track current folder
            _currentFolder = folder;

            // Create new folder contents
            List<PluginInfo> pluginList = new List<PluginInfo>();
            // Inserting at position 0 while walking up the Parent links puts the ancestors in
            // root-first order. For example, a folder at depth 2 lists root, parent, itself, then
            // its subfolders and its plugins.
            for (var f = folder; f != null; f = f.Parent)
            {
                pluginList.Insert(0, f);
            }
            pluginList.AddRange(folder.Folders);
            pluginList.AddRange(folder.Plugins);
            _pluginList.Items.Clear();
            _pluginList.Items.AddRange(pluginList);

            // Select the folder
            _pluginList.SelectedItem = requestedFolder;
        }

        /// <summary>
        /// Filters out folder, tag and vendor rows, so only real plugins reach the tag and
        /// compatibility dialogs.
        /// </summary>
        IEnumerable<PluginInfo> SelectedPluginsOnly => _pluginList.SelectedItems.Where(x => !(x is FolderInfo) && !(x is TagInfo) && !(x is VendorInfo));

        void OnEditTags()
        {
            // Only allowed to edit plugins
            var plugins = SelectedPluginsOnly.ToList();
            if (plugins.Count == 0)
                return;

            // Edit the tags
            var dlg = new PluginTagsDialog(plugins);
            // The rows are refreshed only when the tag dialog is confirmed, because column 1 shows
            // each plugin's tags.
            if (dlg.DoModal())
            {
                // Force refresh of displayed items
                foreach (int i in _pluginList.SelectedIndices)
                {
                    _pluginList.UpdateItemAt(i);
                }
            }

            // Force tag list to be refreshed
            _tags = null;

            // If the open tag was removed, it is reopened so the list drops plugins that no longer
            // carry it. Clearing _currentTag first makes OpenTag expand the tag again instead of
            // collapsing it.
            if (_currentTag != null && dlg.DidRemoveTag(_currentTag.Name))
            {
                var tagCurrentlyOpening = _currentTag;
                _currentTag = null;
                OpenTag(tagCurrentlyOpening);
            }
        }

        void OnPluginCompatibility()
        {
            // Only allowed to edit plugins
            var plugins = SelectedPluginsOnly.ToList();
            if (plugins.Count == 0)
                return;

            var dlg = new PluginCompatibilityDialog(_db, plugins);
            dlg.DoModal();
        }

        /// <summary>
        /// Loads the icons used by GetPluginImage. Rows cannot be drawn with icons until this has
        /// run.
        /// </summary>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();

            _themeData = Theme.GetClass<ThemeData>("PluginSelector");
        }

        ThemeData _themeData;

        class ThemeData
        {
            public Image IconFolderOpen;
            public Image IconFolderClosed;

            public Image IconPlugin;
            public Image IconPluginSynth;
            public Image IconPluginEffect;
        }


        /// <summary>
        /// Column 1 gives pseudo rows no text. For plugins it combines the technology, the category
        /// and the user tags. For example, a plugin with no Technology, category Effect and tags
        /// Reverb and Hall gives "Effect / Reverb, Hall".
        /// </summary>
        string GetPluginSubItemText(PluginInfo plugin, int col)
        {
            if (col == 0)
            {
                return plugin.Name;
            }
            else if (col == 1)
            {
                if (plugin is PseudoPluginInfo)
                {
                    return null;
                }

                var type = plugin.Category.ToString();
                if (plugin.Technology != null)
                    type = plugin.Technology + " " + type;

                var tags = string.Join(", ", _db.GetUserTags(plugin));

                if (string.IsNullOrWhiteSpace(tags))
                    return type;

                return $"{type} / {tags}";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// A folder shows as closed when it is a child of the current folder, and as open
        /// otherwise. At root level _currentFolder is null and roots have a null Parent, so roots
        /// show closed. Inside a folder, its ancestors and the folder itself show open.
        /// </summary>
        IDrawable GetPluginImage(PluginInfo plugin)
        {
            if (plugin is FolderInfo folder)
            {
                // Icon for closed/open folder
                if (folder.Parent != _currentFolder)
                {
                    return _themeData.IconFolderOpen;
                }
                else
                {
                    return _themeData.IconFolderClosed;
                }
            }
            else if (plugin is TagInfo tag)
            {
                // Icon for closed/open folder
                if (tag != _currentTag)
                {
                    return _themeData.IconFolderClosed;
                }
                else
                {
                    return _themeData.IconFolderOpen;
                }
            }
            else if (plugin is VendorInfo vendor)
            {
                // Icon for closed/open folder
                if (vendor != _currentVendor)
                {
                    return _themeData.IconFolderClosed;
                }
                else
                {
                    return _themeData.IconFolderOpen;
                }
            }
            else if (plugin.Category == PluginCategory.Effect)
            {
                return _themeData.IconPluginEffect;
            }
            else if (plugin.Category == PluginCategory.Synth)
            {
                return _themeData.IconPluginSynth;
            }
            else
            {
                return _themeData.IconPlugin;
            }
        }

        /// <summary>
        /// Folders are indented by their Depth. Other rows inside an open folder sit one level
        /// below it, so at depth 1 they get 32. In an expanded tag or vendor view, the header row
        /// is at 0 and its plugins are at 16.
        /// </summary>
        double GetPluginIndent(PluginInfo plugin)
        {
            if (plugin is FolderInfo folder)
            {
                return folder.Depth * indentDepth;
            }
            if (_currentFolder != null)
            {
                return (_currentFolder.Depth + 1) * indentDepth;
            }
            if (_currentTag != null)
            {
                return ((plugin is TagInfo) ? 0 : 1) * indentDepth;
            }
            if (_currentVendor != null)
            {
                return ((plugin is VendorInfo) ? 0 : 1) * indentDepth;
            }

            return 0;
        }

        /// <summary>
        /// The menu is built each time it is shown, so its Enabled states reflect the selection at
        /// that moment.
        /// </summary>
        Menu CreateContextMenu()
        {
            return new Menu()
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(T("Edit Tags...\tCtrl+T"))
                    {
                        Clicked = (mi) => OnEditTags(),
                        Enabled = SelectedPluginsOnly.Any()
                    },
                    new MenuSeparator(),
                    new MenuItem(T("Compatibility..."))
                    {
                        Clicked = (mi) => OnPluginCompatibility(),
                        Enabled = SelectedPluginsOnly.Any()
                    },
                }
            };
        }
    }
}
