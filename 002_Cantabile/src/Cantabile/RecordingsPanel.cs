/*
 * Shows the current recording set as a selectable, virtualised list and lets the user pin, rename,
 * reorder, delete and reveal recordings, and create, open, save or configure recording sets. The
 * panel follows the app's current set by attaching to its add, remove, move, change and reload
 * events and applying each one to the virtual list. The list then calls back through the provider
 * methods for row counts and reusable row views. Every menu item and key binding goes through a
 * command dispatcher built on the panel itself. The Command and CommandState methods supply the
 * actions and their enabled or hidden state, and those checks rely on the current selection and on
 * whether recording is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Dialogs;
using Cantabile.Recordings;
using Cantabile.Racks;
using Topten.GuiKit;

namespace Cantabile
{
    public class RecordingsPanel : LinearLayout, IVirtualListProvider, IProvideCommandTarget
    {
        /// <summary>
        /// Shared with the app; read by the command-state methods and CheckCanRecord to tell
        /// whether recording is in progress.
        /// </summary>
        Recorder _recorder;
        /// <summary>
        /// The set whose events are currently attached; OnRecordingSetChanged uses this field, not
        /// its argument, to detach from the previous set, so it must only be assigned there.
        /// </summary>
        RecordingSet _recordingSet;
        PanelTitle _title;
        VirtualList _list;
        CommandDispatcher _commandDispatcher;

        public RecordingsPanel() : base(Orientation.Vertical)
        {
            Id = "RecordingsPanel";
            ThemeClass = "RecordingsPanel";
            Width = -1;
            Height = -1;

            // Routes command ids to the attributed Command and CommandState methods of this panel;
            // GetCommandTarget hands it out for every id.
            _commandDispatcher = new CommandDispatcher(this);

            _recorder = CantabileApp.Instance.Recorder;

            InitSubViews = new []
            {
                new TipPanel()
                {
                    Text = Translation.T("Any recordings you make will appear here.\nClick the record button above to start recording, or right click it to enable auto-record"),
                    TipFlag = TipPanel.Flags.TipRecording,
                    Url = "https://www.musicstudio.example/guides/recording"
                },
                _title = new PanelTitle()
                {
                    MenuClick = OnFileMenu,
                    TooltipInfo = new CantabileTooltipInfo(Translation.T("Recordings Menu"),
                    Translation.T("Commands for working with recordings")),
                },
                new ScrollView()
                {
                    ThemeClass = null,
                    ContentView = _list = new VirtualList()
                    {
                        Width = -1,
                        Height = -1,
                        ListLayout = new VirtualListVerticalLayout()
                        {
                            FixedItemHeight = 28,
                        },
                        MultiSelect = true,
                    },
                },
            };
            // The provider must be set before the initial OnReload below, because ReloadData asks
            // it for the item count and the row views.
            _list.Provider = this;

            // Both name handlers share one method; a change of options can change which title text
            // applies, so it triggers the same refresh.
            CantabileApp.Instance.RecordingSetChanged += OnRecordingSetChanged;
            CantabileApp.Instance.RecordingSetNameChanged += OnRecordingSetNameChanged;
            MainWindow.Instance.OptionsChanged += OnRecordingSetNameChanged;

            // Runs the set-changed handler once by hand so the panel attaches to whatever set
            // exists at construction, then fills the title the same way.
            OnRecordingSetChanged(null);
            OnRecordingSetNameChanged();
        }

        [Command("view.panelMenu")]
        void onPanelMenu()
        {
            OnFileMenu();
        }

        void OnRecordingSetChanged(RecordingSet oldSet)
        {
            // Detaches from the old set first so it stops driving this list; otherwise its events
            // would keep inserting and deleting rows in a list that now shows another set.
            if (_recordingSet != null)
            {
                _recordingSet.RecordingAdded -= OnRecordingAdded;
                _recordingSet.RecordingRemoved -= OnRecordingRemoved;
                _recordingSet.RecordingMoved -= OnRecordingMoved;
                _recordingSet.RecordingChanged -= OnRecordingChanged;
                _recordingSet.Reload -= OnReload;
            }

            _recordingSet = CantabileApp.Instance.RecordingSet;

            if (_recordingSet != null)
            {
                _recordingSet.RecordingAdded += OnRecordingAdded;
                _recordingSet.RecordingRemoved += OnRecordingRemoved;
                _recordingSet.RecordingMoved += OnRecordingMoved;
                _recordingSet.RecordingChanged += OnRecordingChanged;
                _recordingSet.Reload += OnReload;
            }
            // Reloads the list even when the new set is null; GetItemCount then returns 0, which
            // empties the list.
            OnReload();
        }

        void OnRecordingSetNameChanged()
        {
            if (_recordingSet != null)
            { 
                // With no set, the title tells the user why: per-song sets are on and the song
                // exists but has no file name, or simply no set is loaded.
                _title.Text = _recordingSet?.DisplayName;
            }
            else
            {
                if (CantabileApp.Instance.UsePerSongRecordingSets && CantabileApp.Instance.Song != null && string.IsNullOrEmpty(CantabileApp.Instance.Song.FileName))
                    _title.Text = Translation.T("(No recording set as song not saved)");
                else
                    _title.Text = Translation.T("(No recording set)");
            }
        }

        protected override void OnPreviewKey(Key key)
        {
            if (key.IsPress)
            {
                if (key.KeyCode==(int)KeyCode.Enter)
                {
                    // Enter toggles pins on the whole selection, but the first selected recording
                    // alone decides the direction, so the selection ends up uniform. Example:
                    // pinned A and unpinned B selected gives newPin false, leaving both unpinned.
                    bool? newPin = null;
                    foreach (var i in _list.SelectedItems)
                    { 
                        if (!newPin.HasValue)
                            newPin = !_recordingSet.Recordings[i].Pinned;

                        _recordingSet.SetRecordingPinned(_recordingSet.Recordings[i], newPin.Value);
                    }
                    return;
                }

                // Ctrl+A selects every row: making row 0 current with Replace and then extending
                // to the last row covers the full range, and EnsureItemVisible scrolls back to the
                // top. With no set or an empty set the key falls through to the base handler.
                if (key.CharCode=='A' && Keyboard.IsKeyPressed((int)KeyCode.Control))
                {
                    if (_recordingSet != null && _recordingSet.Recordings.Count > 0)
                    { 
                        _list.MoveCurrentItem(0, SelectMode.Replace, true, true);
                        _list.MoveCurrentItem(_recordingSet.Recordings.Count-1, SelectMode.ExtendSelection, true, true);
                        _list.EnsureItemVisible(0, 0);
                        return;
                    }
                }
            }

            base.OnPreviewKey(key);
        }

        void OnFileMenu()
        {
            var menu = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                        new MenuItem(Translation.T("&Settings..."), "file.recordingSetSettings"),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("&New..."), "file.newRecordingSet"),
                        new MenuItem(Translation.T("&Open..."), "file.openRecordingSet"),
                        new Menu(Translation.T("Open &Recent"))
                        {
                            MenuOpening = m =>
                            {
                                // The recent list is rebuilt each time the submenu opens; choosing
                                // an entry opens it through the main window's general file-open
                                // path.
                                MainWindow.Instance.RecentRecordingSets.UpdateMenu(m, null, (filename) =>
                                {
                                    MainWindow.Instance.OpenFile(filename, null);
                                });

                                // Disable if recorder is running
                                if (CantabileApp.Instance.Recorder.IsRecording)
                                {
                                    // Runs after UpdateMenu so the freshly built recent entries
                                    // are the ones disabled; this matches the New and Open
                                    // commands, which are disabled while recording.
                                    foreach (var item in m.Items)
                                    {
                                        var menuitem = item as MenuItem;
                                        if (menuitem != null)
                                            menuitem.Enabled = false;
                                    }
                                }
                            },
                            KeepEvenIfEmpty = true,
                        },
                        new MenuSeparator(),
                        new MenuItem(Translation.T("Save &As..."), "file.saveRecordingSetAs"),
                }
            };

            _title.MenuButton.TrackPopupMenu(menu, Gravity.CenterBottom);
        }


        // Recording added
        void OnRecordingAdded(int index, Recording Recording)
        {
            // The set event passes the index, so the list moves just that row instead of reloading
            // everything.
            _list.InsertItem(index);
        }

        // Recording Removed
        void OnRecordingRemoved(int index, Recording Recording)
        {
            _list.DeleteItem(index);
        }

        void OnRecordingMoved(int from, int to)
        {
            // The moved row then becomes the current and only selected item, so the selection
            // follows it and repeated Move Up or Move Down keeps acting on the same recording.
            _list.MoveItem(from, to);
            _list.MoveCurrentItem(to, SelectMode.Replace, true, true);
        }

        void OnRecordingChanged(int index, Recording Recording)
        {
            // FindActiveItem gives null when the row has no live view, for instance when it is
            // scrolled away; such rows get current data from GetItemView when they are shown
            // again.
            var rv = _list.FindActiveItem<RecordingView>(index);
            rv?.Update(Recording);
        }


        // Everything changed
        void OnReload()
        {
            _list.ReloadData();
        }

        void ToggleRecordingPin(Recording _recording)
        {
            // Pinning always goes through the set rather than setting the flag directly, so the
            // change reaches the set's own handling and its RecordingChanged event, which updates
            // the row.
            _recordingSet.SetRecordingPinned(_recording, !_recording.Pinned);
        }


        /// <summary>
        /// One row of the list; instances are recycled by the virtual list, so a view is bound to a
        /// recording by Init and released by OnRetireView.
        /// </summary>
        class RecordingView : LinearLayout
        {
            TextView _labelName;
            TextView _labelInfo;
            Button _pinBox;
            Recording _recording;

            public RecordingView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".Item";
                Gravity = Gravity.TopLeft;
                Spacing = 2;
                InitSubViews = new[]
                {
                    _pinBox=new Button("")
                    {
                        ThemeClass=".PinIcon",
                        Width=24,
                        Height=-1,
                        TakesFocus=false,
                        Click=OnRadioClick,
                    },
                    _labelName=new TextView()
                    {
                        ThemeClass=".Text",
                        Text = "",
                        Width=-1,
                        Height=-2,
                        MaxLines=1,
                    },
                    _labelInfo=new TextView()
                    {
                        ThemeClass=".InfoText",
                        Text="",
                        Width=-2,
                        Height=-2,
                        MaxLines=1,
                        MarginRight=10
                    }
                };
            }

            void OnRadioClick()
            {
                // The row keeps no link to the panel; it walks up its superviews to find the panel
                // and asks it to toggle this row's recording.
                this.SuperviewOfType<RecordingsPanel>().ToggleRecordingPin(_recording);
            }

            protected override void OnRetireView()
            {
                // Clears the binding when the list retires the view, so an idle recycled view
                // keeps no old recording reachable.
                _recording = null;
                base.OnRetireView();
            }

            public void Init(Recording recording)
            {
                _recording = recording;
                Update(recording);
            }

            public void Update(Recording recording)
            {
                _labelName.Text = recording.DisplayName;
                _pinBox.StateChecked = recording.Pinned;
                // Formats the length in seconds as minutes and two-digit seconds. Example: 125.3
                // gives minutes (int)(125.3/60) = 2 and seconds (int)(125.8) % 60 = 5, shown as
                // "2:05".
                _labelInfo.Text = string.Format("{0}:{1:D2}", (int)(_recording.Length / 60), (int)(_recording.Length + 0.5) % 60);
            }

            protected override void OnDraw(DrawingContext ctx)
            {
                base.OnDraw(ctx);
            }
        }


        // IVirtualListProvider
        void IVirtualListProvider.SetList(VirtualList list)
        {
        }
        int IVirtualListProvider.GetItemCount()
        {
            // Zero rows when no set is loaded; the other provider methods are only reached for
            // rows within this count.
            return _recordingSet == null ? 0 : _recordingSet.Recordings.Count;
        }
        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            return false;
        }
        View IVirtualListProvider.GetItemView(int row)
        {
            // Reuses a retired RecordingView when the list has one, so Init must fully rebind it
            // to the recording for this row.
            var view = _list.CreateReusableView<RecordingView>();
            view.Init(_recordingSet.Recordings[row]);
            return view;
        }

        Size IVirtualListProvider.GetItemSize(int row)
        {
            return default(Size);
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }

        public ICommandTarget GetCommandTarget(string id)
        {
            // Every command id goes to the same dispatcher; the attributes on the methods below
            // decide which ids it handles.
            return _commandDispatcher;
        }

        [CommandState("edit.delete")]
        [CommandState("edit.deleteKeepConnections")]
        [CommandState("edit.rename")]
        CommandState HaveSelection()
        {
            // Enables delete and rename for any non-empty selection; OnRename itself acts only
            // when exactly one row is selected.
            return _list.SelectedItems.Any() ? CommandState.Enabled : CommandState.Disabled;
        }

        IEnumerable<Recording> SelectedRecordings
        {
            get
            {
                if (_recordingSet == null)
                    return Enumerable.Empty<Recording>();
                // Skips selected indices at or past the end of the set, so a selection left over
                // after the set shrank or changed never indexes out of range.
                return _list.SelectedItems.Where(x => x < _recordingSet.Recordings.Count).Select(x => _recordingSet.Recordings[x]);
            }
        }

        [Command("edit.delete")]
        [Command("edit.deleteKeepConnections")]
        void onDelete()
        {
            // Copied into a list before deleting, because each deletion removes a list row and
            // shifts the selection the lazy query is built on.
            var recordings = SelectedRecordings.ToList();
            if (!recordings.Any())
                return;

            // Asks for confirmation only when at least one selected recording is pinned; a
            // selection of only unpinned recordings is deleted without a prompt.
            if (recordings.Count(x => x.Pinned) > 0)
            {
                if (!MessageBox.PromptYesNo("You've selected to delete one or pinned recordings.\n\nAre you sure?"))
                    return;
            }

            foreach (var recording in recordings)
            {
                _recordingSet.DeleteRecording(recording);
            }
        }

        [CommandState("view.openInShell")]
        CommandState queryOpenInShell()
        {
            return SelectedRecordings.Any() ? CommandState.Supported : CommandState.Disabled;
        }

        [Command("view.openInShell")]
        void OpenInShell()
        {
            var recordings = SelectedRecordings.ToList();
            if (!recordings.Any())
                return;

            // Gathers every MIDI file, then every audio file, of the selection, dropping
            // recordings that lack either kind. If nothing remains, the set's resolved recording
            // folder is opened instead.
            var audioFiles = recordings.Select(x => x.MidiFile).Concat(recordings.Select(x => x.AudioFile)).Where(x => x != null);
            if (audioFiles.Any())
            {
                Platform.SelectFilesInShell(audioFiles);
            }
            else if (_recordingSet != null)
            {
                Platform.OpenFolderInShell(_recordingSet.RecordingFolderResolved);
            }
        }

        int SingleSelectionIndex
        {
            get
            {
                // Gives -1 unless exactly one row is selected and that row still exists in the
                // set; callers treat -1 as no usable selection.
                if (_list.SelectedItems.Count() != 1)
                    return -1;

                var item = _list.SelectedItems.First();
                if (item >= _recordingSet.Recordings.Count)
                    return -1;

                return item;
            }
        }

        [CommandState("edit.moveUp")]
        CommandState CanMoveUp()
        {
            // A value of 0 or less covers both the first row, which cannot move up, and the -1 of
            // no single selection.
            if (SingleSelectionIndex <= 0)
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [CommandState("edit.moveDown")]
        CommandState CanMoveDown()
        {
            var index = SingleSelectionIndex;
            // The last row cannot move down. Example: with 5 recordings, index 4 gives 4+1 >= 5,
            // so the command is disabled.
            if (index < 0 || index+1 >= _recordingSet.Recordings.Count)
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [Command("edit.moveUp")]
        void OnMoveUp()
        {
            var index = SingleSelectionIndex;
            if (index > 0)
            {
                _recordingSet.MoveRecording(index, index - 1);
            }
        }

        [Command("edit.moveDown")]
        void OnMoveDown()
        {
            var index = SingleSelectionIndex;
            if (index < 0)
                return;

            if (index + 1 < _recordingSet.Recordings.Count)
            {
                _recordingSet.MoveRecording(index, index + 1);
            }
        }

        [Command("edit.rename")]
        void OnRename()
        {
            var index = SingleSelectionIndex;
            if (index < 0)
                return;

            var recording = _recordingSet.Recordings[index];

            var dlg = new RenameDialog(Translation.T("Rename Recording"), recording.DisplayName, (newName) =>
            {
                // The dialog's validator rejects a name taken by another recording by throwing;
                // keeping the recording's own name passes, since the match is the same object.
                var existing = _recordingSet.FindRecording(newName);
                if (existing != null && existing != recording)
                    throw new InvalidOperationException(Translation.T("A recording with this name already exists"));
            });

            if (!dlg.DoModal())
                return;

            try
            {
                // Renaming can still fail after validation, so errors are caught and shown rather
                // than left to propagate.
                _recordingSet.RenameRecording(recording, dlg.NewName);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        [CommandState("recordings|edit.deleteUnpinned")]
        CommandState queryDeleteUnpinned()
        {
            return _recordingSet != null && _recordingSet.Recordings.Any(x => !x.Pinned) ? CommandState.Supported : CommandState.Disabled;
        }

        [Command("recordings|edit.deleteUnpinned")]
        void onDeleteUnpinned()
        {
            // Snapshots the unpinned recordings first so the deletions do not alter the sequence
            // being walked.
            foreach (var rec in _recordingSet.Recordings.Where(x=>!x.Pinned).ToList())
            {
                _recordingSet.DeleteRecording(rec);
            }
        }

        [CommandState("recordings|edit.clearList")]
        CommandState queryClearList()
        {
            return _recordingSet != null && _recordingSet.Recordings.Count>0 ? CommandState.Supported : CommandState.Disabled;
        }

        [Command("recordings|edit.clearList")]
        void onClearList()
        {
            _recordingSet.ClearList();
            // Reloads the list directly after clearing, so the view matches the emptied set
            // without depending on which events ClearList raises.
            _list.ReloadData();
        }


        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? point)
        {
            // With no pointer position, as when the menu key is used, the menu is placed 120 units
            // in and level with the middle of the current row, converted into panel coordinates.
            if (!point.HasValue && _list.CurrentItem!=-1)
            { 
                var rect = _list.GetItemRect(_list.CurrentItem);
                point = new Vector(120, _list.ConvertCoordsTo(this, rect.Center).Y);
            }

            // Get the standar menu
            var menu = GetContextMenu();

            // Get a list of media players
            var mediaPlayers = CantabileApp.Instance.Song.Objects.OfType<MediaPlayer>().ToList();
            // Adds one playlist item per media player in the song, and only when the selection has
            // at least one audio or MIDI file; each item receives the same file list, audio before
            // MIDI for each recording.
            if (mediaPlayers.Count>0)
            { 
                var files = new List<string>();
                foreach (var rec in SelectedRecordings)
                {
                    if (rec.AudioFile != null)
                        files.Add(rec.AudioFile);
                    if (rec.MidiFile != null)
                        files.Add(rec.MidiFile);
                }

                if (files.Count>0)
                {
                    menu.Items.Add(new MenuSeparator());

                    foreach (var i in mediaPlayers)
                        menu.Items.Add(new LoadRecordingMenuItem(files, i));
                }
            }

            // Falls back to a point near the top-left corner when there was neither a pointer
            // position nor a current row.
            TrackPopupMenu(menu, point ?? new Vector(5,5), pointerKind);
        }


        static Menu GetContextMenu()
        {
            return new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Translation.T("&Rename..."), "edit.rename"),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("&Delete"), "edit.delete"),
                    new MenuItem(Translation.T("Delete &Unpinned Recordings"), "recordings|edit.deleteUnpinned"),
                    new MenuItem(Translation.T("&Clear List"), "recordings|edit.clearList"),
                    new MenuSeparator(),
                    new MenuItem(Platform.IsWindows? Translation.T("&Show in Explorer"): Translation.T("Reveal in &Finder"), "view.openInShell"),
                }
            };
        }


        class LoadRecordingMenuItem : MenuItem
        {
            MediaPlayer _mediaPlayer;
            List<string> _files;

            /// <summary>
            /// Captures the player and the file list when the menu is built; nothing is added to
            /// the playlist until the item is clicked.
            /// </summary>
            public LoadRecordingMenuItem(List<string> files, MediaPlayer player) : base(string.Format(Translation.T("Add to {0}'s playlist"), player.Name), null)
            {
                _mediaPlayer = player;
                _files = files;
            }

            protected override void OnClicked()
            {
                // Builds the media-file entries against the player's existing files, then appends
                // them to that player's playlist.
                var mediaFiles = MediaPlayer.CreateFiles(_mediaPlayer, _mediaPlayer.Files, _files);
                _mediaPlayer.AddFiles(mediaFiles);
            }
        }

        #region Recording Set Handling

        [CommandState("file.newRecordingSet")]
        [CommandState("file.openRecordingSet")]
        CommandState onDisableWhenRecording()
        {
            // New and Open stay disabled while recording so the set being written to cannot be
            // swapped mid-recording.
            return CantabileApp.Instance.Recorder.IsRecording ? Topten.GuiKit.CommandState.Disabled : Topten.GuiKit.CommandState.Supported;
        }

        [CommandText("file.saveAs")]
        string onSaveAsCommandText()
        {
            return Translation.T("Save Recording Set &As...");
        }

        [CommandState("file.save")]
        [CommandState("file.saveAsTemplate")]
        [CommandState("file.saveCopyAs")]
        Topten.GuiKit.CommandState onDisableAlways()
        {
            // While this panel is the command target, these song-level save commands are hidden
            // rather than disabled.
            return Topten.GuiKit.CommandState.Hidden;
        }

        [CommandState("file.saveAs")]
        [CommandState("file.saveRecordingSetAs")]
        [CommandState("file.recordingSetSettings")]
        [CommandState("file.options")]
        Topten.GuiKit.CommandState onDisableWhenNoRecordingSet()
        {
            // Save As, settings and options need a loaded set and no recording in progress;
            // recording is checked first, but both give Disabled.
            if (CantabileApp.Instance.Recorder.IsRecording)
                return Topten.GuiKit.CommandState.Disabled;

            if (_recordingSet == null)
                return Topten.GuiKit.CommandState.Disabled;

            return Topten.GuiKit.CommandState.Supported;
        }

        [Command("file.newRecordingSet")]
        void onNewRecordingSet()
        {
            // The new set becomes current only after the dialog is accepted, a file is chosen and
            // the save succeeds; a cancel or an exception at any step leaves the current set
            // unchanged.
            try
            {
                // Create new default recording set
                var newSet = Topten.JsonKit.Json.Clone<RecordingSet>(CantabileApp.Instance.DefaultRecordingSet);

                // Show recording set settings dlg
                var dlg = new RecordingSetDialog(newSet);
                if (!dlg.DoModal())
                    return;

                // Prompt for save filename
                var fd = new FileDialog()
                {
                    LoadFileTypes = new string[] 
                    {
                        Translation.T("Cantabile Recording Sets"), "*.cantabileRecSet",
                        Translation.T("All Files"), "*.*",
                    }
                };
                if (!fd.PromptSave())
                    return;

                // Save it!
                newSet.Save(fd.FileName);

                // Set as current recording set
                CantabileApp.Instance.RecordingSet = newSet;
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        [Command("file.openRecordingSet")]
        void onOpenRecordingSet()
        {
            try
            {
                // Besides the set file extension, the filter also lists a fixed info file name, so
                // either kind can be chosen to open.
                var fd = new FileDialog()
                {
                    LoadFileTypes = new string[] 
                    {
                        Translation.T("Cantabile Recording Sets"), "*.cantabileRecSet;CantabileRecordingInfo.json",
                        Translation.T("All Files"), "*.*",
                    }
                };
                if (!fd.PromptOpen())
                    return;

                CantabileApp.Instance.OpenRecordingSet(fd.FileName, false);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        [Command("file.saveAs")]
        [Command("file.saveRecordingSetAs")]
        void onSaveRecordingSetAs()
        {
            try
            {
                var fd = new FileDialog()
                {
                    LoadFileTypes = new string[]
                    {
                        Translation.T("Cantabile Recording Sets"), "*.cantabileRecSet",
                        Translation.T("All Files"), "*.*",
                    }
                };

                if (!fd.PromptSave())
                    return;

                try
                {
                    // Saves the current set under the chosen name; save errors are reported here,
                    // and failures while building or showing the dialog are reported by the outer
                    // handler.
                    _recordingSet.Save(fd.FileName);
                }
                catch (Exception x)
                {
                    MessageBox.Error(x.Message);
                }
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        [CommandText("file.options")]
        string onRecordingSetSettingsText()
        {
            return Translation.T("Recording Set Settings...");
        }

        [Command("file.recordingSetSettings")]
        [Command("file.options")]
        void onRecordingSetSettings()
        {
            // Check have a recording set
            if (_recordingSet == null)
                return;

            // Show the recording settings dlg
            var dlg = new RecordingSetDialog(_recordingSet);
            // The dialog edits the current set in place, so its result is not checked here.
            dlg.DoModal();
        }

        /// <summary>
        /// Checks the two preconditions for recording, a loaded set and at least one selected port.
        /// On the first failure it explains the problem, runs a command that brings up the relevant
        /// view, and returns false; it returns true only when both checks pass.
        /// </summary>
        public static bool CheckCanRecord()
        {
            // Have a recording set?
            if (CantabileApp.Instance.RecordingSet == null)
            {
                // The message separates per-song mode, where a missing set means the song has not
                // been saved, from simply having no set loaded.
                if (CantabileApp.Instance.UsePerSongRecordingSets)
                    MessageBox.Information(Translation.T("The recorder can't be started because you've selected to use per-song recording sets but the current song hasn't been saved."));
                else
                    MessageBox.Information(Translation.T("The recorder can't be started because there is no recording set loaded.\n\nPlease load or create a new recording set."));
                // Runs the command through the main window so the recordings view is brought up
                // after the message is dismissed.
                MainWindow.Instance.BubbleTarget.ExecuteCommand("view.recordings", null);
                return false;
            }

            // Have a device selected?
            if (!CantabileApp.Instance.Recorder.AnyPortsSelected)
            {
                MessageBox.Information(Translation.T("You must select at least one MIDI or Audio port to record."));
                // After the message, the recorder-ports view is brought up so the user can choose
                // a port.
                MainWindow.Instance.BubbleTarget.ExecuteCommand("view.recorderPorts", null);
                return false;
            }

            return true;
        }
        #endregion
    }
}
