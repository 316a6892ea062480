/*
 * Provides one shared window for adding songs to the current set list. It lists song files from a
 * chosen folder, filtered by typed text, and hides songs already in the set list unless the
 * checkbox is ticked. Present creates the instance on first use, restoring the placement, column
 * widths and sort order that OnClose saved in static fields, and then opens and activates it.
 * SetListChanged forwards set list changes to the open instance. Adding songs and breaks, import,
 * undo and browse are delegated to commands on the main window or the set list panel.
 * _inLocalUpdate marks changes the dialog makes itself, so OnSetListChanged does not reload the
 * list for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;

using Cantabile.SetLists;
using Cantabile.Plugins;

using Topten.GuiKit;
using Topten.GuiKit.Primitives;
using DarkView;

namespace Cantabile
{
    public class SetListBuilderDialog : Dialog
    {
        public SetListBuilderDialog()
        {
            HasCloseButton = true;

            // Each new instance starts on the app's songs folder. Earlier folder choices are not
            // kept across instances.
            _folder = CantabileApp.Instance.SongsFolder;

            Title = Translation.T("Add Songs to Set List");

            Resizeable = true;

            Content = new LinearLayout(Orientation.Vertical)
            {
                MinWidth = 615,
                Padding = new EdgeInsets(10),
                Spacing = 5,

                InitSubViews = new View[] {
                _folderLabel = new Label(String.Format("X")) { Width = -1 },
                new LinearLayout(Orientation.Horizontal)
                {
                    Spacing = 5,
                    InitSubViews = new View[] 
                    {
                        new LinearLayout(Orientation.Vertical)
                        {
                            Spacing = 5,
                            InitSubViews = new View[] 
                            {
                                _filter = new TextField()
                                {
                                    PlaceholderText = Translation.T("Type to filter..."),
                                    Width = -1,
                                    TextChanged = () =>
                                    {
                                        // Each edit to the filter text sets the list's filter and
                                        // reloads the list.
                                        _songList.Filter = _filter.Text;
                                        _songList.LoadList();
                                    }
                                },
                                _songList = new ChooseFileListView()
                                {
                                    Width = -1, Height = -1, MinHeight = 220,
                                    MultiSelect = true,
                                    FileSpec = "*." + Edition.SongExtension,
                                    DoubleClick = AddSelectedSongs,
                                    SelectionChanged = UpdateAddButton,
                                    ExcludeFiles = ShowExistingFilter
                                },
                                _showExistingCheckbox = new CheckBox(Translation.T("&Show songs already in set list"))
                                {
                                    Click = () =>
                                    {
                                        // Reloads the folder so the list is rebuilt under the new
                                        // checkbox state, which ShowExistingFilter reads through
                                        // ExcludeFiles.
                                        _songList.LoadFolder();
                                    }
                                },
                            }
                        },
                        new LinearLayout(Orientation.Vertical)
                        {
                            Width = -2,
                            Spacing = 5,
                            InitSubViews = new View[] 
                            {
                                _addButton = new Button(Translation.T("&Add"))
                                {
                                    Width = -1,
                                    Click=AddSelectedSongs,
                                    IsDefault = true,
                                },
                                new Button(Translation.T("Add Brea&k..."))
                                {
                                    Click = AddBreak
                                },
                                new Button(Translation.T("&Import..."))
                                {
                                    Width = -1, 
                                    Click = Import,
                                },

                                _undoButton = new Button(Translation.T("&Undo"))
                                {
                                    Width = -1, MarginTop = 10,
                                    Click = Undo,
                                },

                                new Button(Translation.T("&Browse..."))
                                {
                                    Width = -1, MarginTop = 10,
                                    Click = Browse,
                                },

                                new Button(Translation.T("&Folder"))
                                {
                                    Width = -1,
                                    HasDropArrow = true,
                                    PopupMenu = new Menu()
                                    {
                                        InitItems = new MenuItem[] 
                                        {
                                            new MenuItem(Translation.T("Use Songs Folder"))
                                            {
                                                Clicked =(mi)=>UseSongsFolder(),
                                            },
                                            new MenuItem(Translation.T("Choose folder..."))
                                            {
                                                Clicked=(mi)=>ChangeFolder(),
                                            }
                                        }
                                    }
                                },
                            }
                        },
                    }
                }
            }
            };

            var host = Client as ViewHost;
            // Installs KeyboardFilter so that keys pressed in the filter field can be redirected
            // to the song list.
            host.RegisterKeyboardFilter(KeyboardFilter);

            // Initial load
            ScanFiles();
            LoadList();
            UpdateUndoButton();
            UpdateAddButton();
        }

        /// <summary>
        /// While the user types in the filter box, page and arrow keys are forwarded to the song
        /// list and cancelled for the text field. This moves the song selection without leaving the
        /// filter.
        /// </summary>
        void KeyboardFilter(Key key)
        {
            if (key.IsPress)
            {
                if (key.TargetView.IsSubviewOf(_filter))
                {
                    switch (key.KeyCode)
                    {
                        case 33:    // Page up
                        case 34:    // Page down
                        case 40:    // Down Arrow
                        case 38:    // Up Arrow
                            _songList.SendKey(key);
                            key.Cancel();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing _instance makes the next Present build a new dialog. Placement, column widths
        /// and sort order are saved to the statics that Present restores.
        /// </summary>
        public override void OnClose()
        {
            _instance = null;

            _placement = Placement;
            _columnLayout = _songList.ColumnWidthsByPosition;
            _sortOrder = _songList.SortOrder;

            base.OnClose();
        }

        void ScanFiles()
        {
            // Update label
            _folderLabel.Text = String.Format(Translation.T("F&older: {0}"), _folder);
            // ScanFiles only sets the label and the list's folder. The list is filled by LoadList.
            _songList.Folder = _folder;
        }

        void LoadList()
        {
            _songList.LoadList();
            UpdateAddButton();
        }

        /// <summary>
        /// Serves as the list's ExcludeFiles hook and returns the entries to keep. For example, if
        /// the set list holds song A, then entries A and B come back as B only. The check uses
        /// exact string matching and counts only SetListSong entries, so breaks are ignored.
        /// </summary>
        IEnumerable<ChooseFileListView.Entry> ShowExistingFilter(IEnumerable<ChooseFileListView.Entry> entries)
        {
            // Filter existing files?
            if (_showExistingCheckbox.Checked)
                return entries;

            // No set list yet?
            var setList = CantabileApp.Instance.SetList;
            if (setList == null)
                return entries;

            // Build list of filenames already in the set list
            var existing = new HashSet<string>(setList.Entries.OfType<SetListSong>().Select(x => x.SongFile));

            // Exclude items that are already in the set list
            return entries.Where(x => !existing.Contains(x.FileName));
        }

        // Some other site has changed the set list
        void OnSetListChanged()
        {
            // Reloads only for changes made elsewhere while existing songs are hidden. The Undo
            // button is refreshed for every change, including this dialog's own.
            if (!_inLocalUpdate)
            {
                if (!_showExistingCheckbox.Checked)
                    LoadList();
            }

            UpdateUndoButton();
        }

        void AddSelectedSongs()
        {
            // Set around the add so that OnSetListChanged, if reached during the call, skips its
            // reload. The code below updates the list itself instead.
            _inLocalUpdate = true;
            MainWindow.Instance.GetSidePanelView().SetListPanel.CommandHandler.AddFiles(_songList.SelectedItems.Select(x => x.FileName));
            _inLocalUpdate = false;

            // With a filter active, the filter is cleared and the whole list reloaded. Otherwise,
            // when existing songs are hidden, the added rows are removed directly.
            if (_filter.Text.Length > 0)
            {
                _filter.Text = "";
                _songList.Filter = "";
                LoadList();
            }
            else if (!_showExistingCheckbox.Checked)
            {
                using (_songList.Items.UpdateBatch())
                {
                    int sel = -1;
                    // Removing from the highest index down keeps the remaining indices valid. For
                    // example, with rows 2 and 5 selected, row 5 goes first, then row 2, and sel
                    // ends at 2. This selects the row that moved up into that slot, or -1 if
                    // nothing was selected.
                    foreach (var i in _songList.SelectedIndices.OrderByDescending(x => x))
                    {
                        _songList.Items.RemoveAt(i);
                        sel = i;
                    }
                    _songList.SelectedIndex = sel;
                }

                UpdateAddButton();
            }
        }

        void AddBreak()
        {
            // Marked as a local update so that a resulting notification does not reload the list.
            _inLocalUpdate = true;
            MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("file.addBreakToEndOfSetList", null);
            _inLocalUpdate = false;
        }

        void Import()
        {
            // Import does not set _inLocalUpdate, so its set list changes reach OnSetListChanged
            // like outside changes.
            MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("file.importSongsFromSetList", null);
        }

        void Undo()
        {
            var ct = MainWindow.Instance.GetSidePanelView().SetListPanel.GetCommandTarget("edit.undo");
            // Undo is executed only when the set list panel reports it enabled.
            if (ct.GetCommandState("edit.undo")==CommandState.Enabled)
            {
                ct.ExecuteCommand("edit.undo");
            }
        }

        void Browse()
        {
            MainWindow.Instance.GetSidePanelView().SetListPanel.GetCommandTarget("file.addSongsToSetListBrowse").ExecuteCommand("file.addSongsToSetListBrowse");
        }

        void UseSongsFolder()
        {
            _folder = CantabileApp.Instance.SongsFolder;
            _filter.Text = "";
            ScanFiles();
            LoadList();
        }


        /// <summary>
        /// Cancelling the folder prompt leaves the folder, filter and list unchanged. Choosing a
        /// folder clears the filter text and rescans.
        /// </summary>
        void ChangeFolder()
        {
            var dlg = new FolderDialog()
            {
                Title = Translation.T("Choose Songs Folder"),
                Folder = _folder,
            };

            if (!dlg.Prompt())
                return;

            _folder = dlg.Folder;
            _filter.Text = "";
            ScanFiles();
            LoadList();
        }

        void UpdateAddButton()
        {
            // Add is enabled only while at least one song is selected.
            _addButton.Enabled = _songList.SelectedCount > 0;
        }

        void UpdateUndoButton()
        {
            var ct = MainWindow.Instance.GetSidePanelView().SetListPanel.GetCommandTarget("edit.undo");
            _undoButton.Enabled = ct.GetCommandState("edit.undo") ==CommandState.Enabled;
        }

        /// <summary>
        /// An existing instance is reused as is. Saved placement and sort order are applied only
        /// when a new instance is created, and column widths only if some were saved. Owner is set
        /// on every call before opening and activating.
        /// </summary>
        public static void Present()
        {
            if (_instance == null)
            {
                _instance = new SetListBuilderDialog();
                _instance.Placement = _placement;
                if (_columnLayout != null)
                    _instance._songList.ColumnWidthsByPosition = _columnLayout;
                _instance._songList.SortOrder = _sortOrder;
            }

            _instance.Owner = MainWindow.Instance;
            _instance.Open();
            _instance.Activate();
        }

        /// <summary>
        /// Does nothing when no dialog instance exists.
        /// </summary>
        public static void SetListChanged()
        {
            if (_instance != null)
            {
                _instance.OnSetListChanged();
            }
        }

        /// <summary>
        /// True only for the duration of this dialog's own add or add-break commands.
        /// </summary>
        bool _inLocalUpdate;

        string _folder;


        Label _folderLabel;
        Button _addButton;
        Button _undoButton;
        ChooseFileListView _songList;
        TextField _filter;
        CheckBox _showExistingCheckbox;

        /// <summary>
        /// These statics keep window and list layout between instances after a close. _placement is
        /// null until the first close.
        /// </summary>
        public static string _placement;
        public static Dictionary<int, double> _columnLayout;
        public static ChooseFileListView.SortOrderModes _sortOrder;
        public static SetListBuilderDialog _instance;
    }
}
