/*
 * Builds and saves the plugin options page: the VST plugin folder list, the startup rescan switch,
 * the presets folder and the auto-open setting. CreateLayout reads the stored semicolon-separated
 * folder string from the plugin cache and turns it into PluginPathEntry items, where a leading '*'
 * marks a folder that is kept but disabled. The Add menu, Remove and the arrow buttons edit that
 * list in place. ApplyChanges checks the enabled folders, disabling duplicates and nested
 * sub-folders, then joins the entries back into one string and writes every value to the plugin
 * cache and the app. The control fields are assigned only inside CreateLayout, so it must run
 * before ApplyChanges or any of the list helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Dialogs;
using Cantabile.Utils;
using Cantabile.Core;
using Topten.GuiKit.DataTransfer;
using static Cantabile.Translation;

namespace Cantabile.Options
{
    class PluginsPage : OptionsPage
    {
        public PluginsPage() : base(T("Plugin Options"))
        {
        }

        /// <summary>
        /// Holds the folder entries in the order they are shown; ApplyChanges joins them back in
        /// this same order, so moving an entry changes the stored order too.
        /// </summary>
        ListBox<PluginPathEntry> _pluginPaths;
        TextField _presetsFolder;
        CheckBox _scanOnStartup;
        CheckBox _autoOpenPlugins;

        /// <summary>
        /// Runs the checks before anything is saved, so the stored path string already has
        /// duplicates and nested folders disabled rather than dropped; they stay in the list with a
        /// '*' prefix.
        /// </summary>
        public override void ApplyChanges()
        {
            // Check all plugin folders exist and that any sub-folders have been added
            for (int i = 0; i < _pluginPaths.Items.Count; i++)
            {
                // Disabled entries are never checked or warned about; they are saved as they are.
                if (_pluginPaths.Items[i].Enabled)
                {
                    // A missing folder only causes a warning: it stays enabled and is still saved,
                    // and the continue just skips comparing it with the others.
                    if (!SafeFileSystem.DirectoryExists(_pluginPaths.Items[i].Path))
                    {
                        MessageBox.Warning(string.Format(T("The plugin folder '{0}' doesn't exist and will be ignored."), _pluginPaths.Items[i].Path));
                        continue;
                    }

                    // Compares the entry against every other enabled entry whose folder exists, so
                    // the work grows with the square of the list length.
                    for (int j=0; j<_pluginPaths.Items.Count; j++)
                    { 
                        if (i!=j && _pluginPaths.Items[j].Enabled)
                        {
                            if (!SafeFileSystem.DirectoryExists(_pluginPaths.Items[j].Path))
                                continue;

                            // The comparison ignores case, and only the later-found copy j is
                            // disabled. For "C:\VST" at index 0 and "c:\vst" at index 2, the pass
                            // with i=0 disables entry 2, and when i reaches 2 it is already
                            // disabled and skipped, so the first copy survives.
                            if (string.Compare(_pluginPaths.Items[i].Path, _pluginPaths.Items[j].Path, true) == 0)
                            {
                                // The plugin folder is specified multiple times, disable the duplicate(s)...
                                _pluginPaths.Items[j].Enabled = false;
                                MessageBox.Warning(string.Format(
                                    T("The plugin folder '{0}' is specified multiple times and duplicates have been disabled"),
                                    _pluginPaths.Items[j].Path
                                    )); 
                            }
                            else if (IsSubFolder(_pluginPaths.Items[j].Path, _pluginPaths.Items[i].Path))
                            {
                                // Here entry i lies inside entry j, so the inner folder is the one
                                // disabled. For "C:\VST" at 0 and "C:\VST\Synths" at 1, the pass
                                // with i=1 and j=0 disables entry 1 and keeps the parent.
                                _pluginPaths.Items[i].Enabled = false;
                                MessageBox.Warning(string.Format(
                                    T("The plugin folder '{0}' is a sub-folder of another plugin folder '{1}', doesn't need to be included and has been disabled."),
                                    _pluginPaths.Items[i].Path,
                                    _pluginPaths.Items[j].Path)
                                );
                            }
                        }
                    }
                }
            }


            // Saving happens after all checks, so the Enabled flags changed above are what gets
            // written.
            var db = CantabileApp.Instance.GetPluginCache();

            // Each entry formats itself with its '*' marker, so an enabled "C:\A" and a disabled
            // "D:\B" are stored as "C:\A;*D:\B", which CreateLayout can split back into the same
            // two entries.
            db.SetVstPluginPath(string.Join(";", _pluginPaths.Items.Select(x => x.Format())));
            db.ScanOnStartup = _scanOnStartup.Checked;
            db.SetPresetsFolder(_presetsFolder.Text);
            CantabileApp.Instance.AutoOpenPlugins = _autoOpenPlugins.Checked;
        }

        /// <summary>
        /// Tests whether subFolder lies inside parentFolder by text alone, without touching the
        /// disk. Both paths get forward slashes and the parent gets a trailing '/', so "C:\VST"
        /// matches "C:\vst\Synths" (case is ignored) but not "C:\VST2". A subFolder equal to the
        /// parent without a trailing slash does not match, because it is shorter than "C:/VST/".
        /// </summary>
        bool IsSubFolder(string parentFolder, string subFolder)
        {
            parentFolder = parentFolder.Replace('\\', '/');
            subFolder = subFolder.Replace('\\', '/');

            if (!parentFolder.EndsWith("/"))
                parentFolder += "/";
            
            return subFolder.StartsWith(parentFolder, StringComparison.InvariantCultureIgnoreCase);
        }

        public override void OnDidLoad()
        {
            base.OnDidLoad();
        }
        
        /// <summary>
        /// One row of the folder list; the constructor and Format convert to and from the stored
        /// form, where a leading '*' marks a disabled folder.
        /// </summary>
        class PluginPathEntry
        {
            public PluginPathEntry(string path)
            {
                // The '*' is removed from Path, so "*D:\B" becomes a disabled entry with Path
                // "D:\B" and the list shows the plain folder.
                if (path.StartsWith("*"))
                {
                    Enabled = false;
                    Path = path.Substring(1);
                }
                else
                {
                    Enabled = true;
                    Path = path;
                }
            }

            /// <summary>
            /// Reverses the constructor, so an entry read from the stored string and formatted
            /// again gives the same text.
            /// </summary>
            public string Format()
            {
                if (Enabled)
                    return Path;
                else
                    return "*" + Path;
            }

            public bool Enabled;
            public string Path;
        }

        /// <summary>
        /// Builds the controls and fills them from the current settings; the fields assigned here
        /// are what ApplyChanges and the helpers read later.
        /// </summary>
        public override View CreateLayout()
        {
            // List of plugin paths
            var vst2Paths = CantabileApp.Instance.GetPluginCache().GetVstPluginPath()?.Split(';')
                            .Where(x => !string.IsNullOrEmpty(x))
                            .Select(x => new PluginPathEntry(x));


            return new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                InitSubViews = new View[]
                {
                    new OutsetTitleLabel(T("General")),
                    _autoOpenPlugins = new CheckBox(T("Automatically &open newly inserted plugins"))
                    {
                        Checked = CantabileApp.Instance.AutoOpenPlugins
                    },

                    new OutsetTitleLabel(T("VST Plugins")),
                    new Label(T("&VST Plugin Folders:")),
                    _pluginPaths = new ListBox<PluginPathEntry>
                    {
                        Width = AutoSize.FillParent,
                        Height = 120,
                        MarginTop = 5,
                        FormatItem = (item) => item.Path,
                        GetItemCheck = (item) => item.Enabled,
                        SetItemCheck = (item, check) => item.Enabled = check,
                        LoadItems = vst2Paths,
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Width = AutoSize.FillParent,
                        Height = AutoSize.WrapContent,
                        Spacing = 5,
                        GravityOverride = Gravity.Left,
                        MarginTop = 5,
                        InitSubViews = new View[]
                        { 
                            new LinearLayout(Orientation.Vertical)
                            {
                                // The checkbox sits in its own column with Weight 1 and fill
                                // width, which takes up the spare width and pushes the Add, Remove
                                // and arrow buttons to the right.
                                Spacing = 0,
                                Weight = 1,
                                Width = AutoSize.FillParent,
                                InitSubViews = new View[]
                                {
                                    _scanOnStartup = new CheckBox(T("Re&scan plugin folders on startup"))
                                    {
                                        Checked = CantabileApp.Instance.GetPluginCache().ScanOnStartup,
                                        Visible = !OptionsDialog.WizardMode,
                                    },
                                },
                            },
                            new Button(T("&Add"))
                            {
                                HasDropArrow = true,
                                PopupMenu = new Menu()
                                {
                                    InitItems = new MenuBase[] 
                                    {
                                        new MenuItem(T("Browse..."))
                                        {
                                            // The folder is added only when the dialog returns
                                            // true; otherwise the list is left unchanged.
                                            Clicked = (mi) =>
                                            {
                                                var fd = new FolderDialog();
                                                fd.Title = T("Please select your VST plugins folder:");
                                                if (fd.Prompt())
                                                    AddPluginFolder(fd.Folder);
                                            }
                                        },

                                        new MenuItem(T("Enter Folder..."))
                                        {
                                            Clicked = (mi) =>
                                            {
                                                // The callback rejects any text that is not an
                                                // existing folder by throwing, with the message
                                                // naming that text.
                                                var dlg = new Dialogs.RenameDialog(T("Enter Folder"), "", (str)=>
                                                {
                                                    if (!SafeFileSystem.DirectoryExists(str))
                                                        throw new InvalidOperationException(string.Format(T("Folder doesn't exist: '{0}'"), str));
                                                });
                                                if (dlg.DoModal())
                                                    AddPluginFolder(dlg.NewName);
                                            }
                                        },

                                        new MenuItem(T("Paste"))
                                        {
                                            Enabled = GetPastableFolder()!=null,
                                            Clicked = (mi) =>
                                            {
                                                // Whether Paste is enabled is worked out once, when
                                                // this menu is built in CreateLayout, not each time
                                                // it opens, so PasteFolder checks the clipboard
                                                // again itself.
                                                PasteFolder();
                                            }
                                        }
                                    },

                                    MenuOpening = (item) =>
                                    {
                                        // The handler is set on the popup menu, so the item opening is that menu
                                        var menu = (Menu)item;
                                        // Remove previous items
                                        while (menu.Items.Count > 3)
                                        {
                                            // The first three items are the fixed Browse, Enter
                                            // Folder and Paste entries; everything after them
                                            // comes from an earlier opening and is rebuilt below,
                                            // so suggestions never pile up.
                                            menu.Items.RemoveAt(3);
                                        }

                                        // Append suggested items
                                        bool first = true;
                                        // The default and required VST path strings are each split
                                        // on ';' (a null string counts as empty), joined together,
                                        // and only folders that exist are kept as suggestions.
                                        foreach (var p in ((ChannelNaming.GetDefaultVstPath()  ?? "").Split(';')).Concat((ChannelNaming.GetRequiredVstPath()  ?? "").Split(';')).ToArray().Where(x => SafeFileSystem.DirectoryExists(x)))
                                        {
                                            // Folders already in the list are not suggested again,
                                            // comparing without case.
                                            if (!_pluginPaths.Items.Any(x => string.Compare(x.Path, p, true) == 0))
                                            { 
                                                // The separator is added only before the first
                                                // suggestion, so the menu has no trailing separator
                                                // when nothing is suggested.
                                                if (first)
                                                {
                                                    menu.Items.Add(new MenuSeparator());
                                                    first = false;
                                                }

                                                // Each pass of foreach has its own p, so every menu
                                                // item adds the path it shows.
                                                menu.Items.Add(new MenuItem(p)
                                                {
                                                    Clicked = (mi) => AddPluginFolder(p),
                                                });
                                            }
                                        }
                                    }
                                }
                            },
                            new Button(T("&Remove"))
                            {
                                Click = () => 
                                {
                                    // With nothing selected the button does nothing.
                                    if (_pluginPaths.SelectedItem != null)
                                        _pluginPaths.Items.Remove(_pluginPaths.SelectedItem);
                                }
                            },
                            new Button("▲")
                            {
                                Click = onMoveUp,
                            },
                            new Button("▼")
                            {
                                Click = onMoveDown,
                            },
                        }
                    },

                    new OutsetTitleLabel(T("Presets and Banks")),
                    new Label(T("&Presets and banks folder:")),
                    _presetsFolder = new TextField
                    {
                        Width = AutoSize.FillParent,
                        MarginTop = 5,
                        Text = CantabileApp.Instance.GetPluginCache().GetPresetsFolder(),
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.WrapContent,
                        Spacing = 5,
                        GravityOverride = Gravity.Left,
                        MarginTop = 5,
                        InitSubViews = new View[]
                        { 
                            new Button(T("&Browse"))
                            {
                                Click = () => 
                                {
                                    var fd = new FolderDialog();
                                    fd.Title = T("Please select your presets folder:");
                                    if (fd.Prompt())
                                    {
                                        // Only the text field is changed here; the folder is saved
                                        // by ApplyChanges.
                                        _presetsFolder.Text = fd.Folder;
                                        _presetsFolder.TakeFocus();
                                    }
                                }
                            },
                        },
                    },
                    new WizardTipLabel(T("Finally, please specify where your VST plugins are installed.\n\nYou can also optionally specify a folder that contains .fxb and .fxp preset files.\nThese files will be made available for quick access when you insert a plugin."))
                    {
                        Gone = !OptionsDialog.WizardMode,
                    },
                },
            };
        }

        /// <summary>
        /// An index of 0 (already at the top) or -1 (no selection) leaves the list unchanged.
        /// </summary>
        void onMoveUp()
        {
            if (_pluginPaths.SelectedIndex > 0)
            {
                _pluginPaths.Items.Move(_pluginPaths.SelectedIndex, _pluginPaths.SelectedIndex - 1);
            }
        }

        void onMoveDown()
        {
            // No selection gives -1, which would otherwise pass the bound check below and try to
            // move a missing item.
            if (_pluginPaths.SelectedIndex < 0)
                return;
            // The last item has no place below it, so with 3 items only indexes 0 and 1 can move
            // down.
            if (_pluginPaths.SelectedIndex + 1 < _pluginPaths.Items.Count)
            {
                _pluginPaths.Items.Move(_pluginPaths.SelectedIndex, _pluginPaths.SelectedIndex + 1);
            }
        }

        /// <summary>
        /// Adds a folder or, when the same path is already listed (ignoring case), re-enables and
        /// selects that entry instead, so no duplicate row is created. Focus then moves to the
        /// list.
        /// </summary>
        void AddPluginFolder(string folder)
        {
            // Already exists?
            var existing = _pluginPaths.Items.FirstOrDefault(x => string.Compare(x.Path, folder, true) == 0);
            if (existing != null)
            {
                // For if it's currently disabled
                existing.Enabled = true;
                // Enabled is a plain field, so the list is told to refresh this row for its
                // checkbox to show the change.
                _pluginPaths.UpdateItem(existing);
                _pluginPaths.SelectedItem = existing;
            }
            else
            {
                _pluginPaths.Items.Add(new PluginPathEntry(folder));
                // The new entry is appended at the end, so selecting the last index selects it.
                _pluginPaths.SelectedIndex = _pluginPaths.Items.Count - 1;
            }
            
            _pluginPaths.TakeFocus();
        }

        /// <summary>
        /// Returns clipboard text when there is any, even if it is not a folder, or else the first
        /// entry of a copied file list when that entry is an existing folder; otherwise null.
        /// </summary>
        string GetPastableFolder()
        {
            if (DataBundle.QueryClipboardFormat(DataFormats.Text))
            {
                var data = DataBundle.FromClipboard();
                if (data == null)
                    return null;
                // The text is returned without checking it on disk, so callers must still test
                // that it is a folder.
                return data.GetData<string>(DataFormats.Text);
            }
            else if (DataBundle.QueryClipboardFormat(DataFormats.FileList))
            {
                var files = DataBundle.FromClipboard().GetData<FileList>(DataFormats.FileList);
                if (files!=null && files.Count > 0 && SafeFileSystem.DirectoryExists(files[0]))
                    return (files[0]);
            }

            return null;
        }

        void PasteFolder()
        {
            var folder = GetPastableFolder();
            // Needed because GetPastableFolder may return any clipboard text, not only a folder.
            if (!SafeFileSystem.DirectoryExists(folder))
            {
                MessageBox.Information(T("Clipboard doesn't contain a valid file system folder."));
                return;
            }
            // Turns a relative pasted path into a full one before it is compared with and added to
            // the list.
            folder = System.IO.Path.GetFullPath(folder);
            if (folder != null)
            {
                AddPluginFolder(folder);
            }
        }
    }
}
