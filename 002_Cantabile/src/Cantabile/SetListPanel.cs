/*
 * Shows the current set list as a virtual list of song and break rows and keeps that list in step
 * with the set list's own events. It routes keyboard, context menu, drag-and-drop and quick-entry
 * input to the set list and to its command target. When the app swaps set lists, the panel unhooks
 * its handlers from the old list, hooks the new one and reloads. A type-to-filter mode replaces
 * the rows with a scored subset of songs held in _filteredItems; while it is set, row numbers
 * index that subset rather than the set list, so current-song highlighting and set-list commands
 * stand down. Unfiltered, the list shows one extra trailing row that adds songs. SongView and
 * BreakView are reusable row views filled in by GetItemView.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using Topten.GuiKit;
using Cantabile.SetLists;
using Cantabile.Racks;
using Cantabile.Core;
using Cantabile.Utils;
using Topten.GuiKit.DataTransfer;
using static Cantabile.Translation;

namespace Cantabile
{
    public class SetListPanel : LinearLayout, IVirtualListProvider, IVirtualListProviderWithMoveSupport, IProvideCommandTarget, IQuickEntry, IDropHandler, IViewWithBindingTarget, ISetListSite, IAutoScrollSite
    {
        /// <summary>
        /// Current filter text, or null when no filter is active; ApplyFilter stores empty input as
        /// null.
        /// </summary>
        string _filter;
        /// <summary>
        /// Songs matching _filter, best score first. It is non-null exactly while filtering, and
        /// during that time list rows index this list instead of _setList.Entries.
        /// </summary>
        List<SetListSong> _filteredItems;
        /// <summary>
        /// The set list being shown, re-read from the app on every SetListChanged; it may be null,
        /// and most provider methods then report no rows.
        /// </summary>
        SetList _setList;
        VirtualList _list;
        PanelTitle _title;
        SetListCommandTarget _commandTarget;
        CommandDispatcher _commandDispatcher;
        /// <summary>
        /// Built on first use by GetContextMenu and reused after that.
        /// </summary>
        Menu _contextMenu;

        public SetListPanel() : base(Orientation.Vertical)
        {
            Id = "SetListPanel";
            ThemeClass = "SetListPanel";

            Width = -1;
            Height = -1;
            DropHandler = this;

            // The dispatcher serves this panel's own [Command] methods (find and panel menu),
            // while the command target serves set-list editing commands; GetCommandTarget chooses
            // between them by command id.
            _commandDispatcher = new CommandDispatcher(this);
            _commandTarget = new SetListCommandTarget(this);

            InitSubViews = new View[]
            {

                // Tip
                new TipPanel()
                {
                    Text = T("A set list is simply list of song files.\nUse the File menu to manage set lists."),
                    TipFlag = 16,
                    Url = "https://www.musichost.example/guides/setLists"
                },

                // Title
                _title = new PanelTitle()
                {
                    TitleClick = OnTitleTrackPopup,
                    MenuClick = OnFileMenu,
                    TooltipInfo = new CantabileTooltipInfo(T("Set List Menu"), T("Commands for working with set lists")),
                },

                // List
                new ScrollView()
                {
                    ThemeClass = null,
                    ContentView = _list = new VirtualList()
                    {
                        Width = -1,
                        Height = -1,
                        MultiSelect = true,
                    },
                }
            };

            // The panel supplies the row count, row sizes and row views through its
            // IVirtualListProvider methods.
            _list.Provider = this;

            // Handle set list changing
            CantabileApp.Instance.SetListChanged += oldList =>
            {
                // Handlers come off the previous list so it stops driving this panel, and so that
                // hooking the new list cannot leave doubled handlers.
                if (oldList != null)
                {
                    oldList.EntryAdded -= OnEntryAdded;
                    oldList.EntryRemoved -= OnEntryRemoved;
                    oldList.EntryMoved -= OnEntryMoved;
                    oldList.EntryChanged -= OnEntryChanged;
                    oldList.CurrentSongPartChanged -= OnSongPartChanged;
                    oldList.EntryOrderChanged -= OnSongOrderChanged;
                    oldList.CurrentSongChanged -= OnCurrentSongChanged;
                    oldList.UndoManager.StartOperation -= OnStartUndoOperation;
                    oldList.UndoManager.EndOperation -= OnEndUndoOperation;
                }

                // With a null set list nothing is hooked, and GetItemCount then reports zero rows.
                _setList = CantabileApp.Instance.SetList;

                if (_setList != null)
                {
                    _setList.EntryAdded += OnEntryAdded;
                    _setList.EntryRemoved += OnEntryRemoved;
                    _setList.EntryMoved += OnEntryMoved;
                    _setList.EntryChanged += OnEntryChanged;
                    _setList.CurrentSongPartChanged += OnSongPartChanged;
                    _setList.EntryOrderChanged += OnSongOrderChanged;
                    _setList.CurrentSongChanged += OnCurrentSongChanged;
                    _setList.UndoManager.StartOperation += OnStartUndoOperation;
                    _setList.UndoManager.EndOperation += OnEndUndoOperation;
                }

                // ReloadData also drops any filter, since filtered rows referred to songs of the
                // old list.
                ReloadData();

                // Select first item
                if (_setList != null && _setList.Entries.Count > 0)
                {
                    // Selects and shows the first entry of the newly loaded list.
                    _list.MoveCurrentItem(0, SelectMode.Select, true, true);
                }

                // Notifies SetListBuilderDialog of the swap, as OnEndUndoOperation does after each
                // undoable edit.
                SetListBuilderDialog.SetListChanged();
            };

            // Handle set list name changing
            CantabileApp.Instance.SetListNameChanged += () =>
            {
                // The title shows the set list's file name without its folder or extension, for
                // example "Set List - Gig" for a file named Gig with the set list extension, or
                // "Untitled" when there is no file name yet.
                var list = CantabileApp.Instance.SetList;
                if (list != null && list.FileName != null)
                    _title.Text = string.Format(T("Set List - {0}"), Path.GetFileNameWithoutExtension(list.FileName));
                else
                    _title.Text = T("Set List - Untitled");
            };

            // Bindings
            Tag = new BindingPoints(new long[] { 16, 18, 4, 6 });

            // Hands the app OnPrepareSetList as its PrepareSetList callback, which offers to
            // relocate missing song files.
            CantabileApp.Instance.PrepareSetList = OnPrepareSetList;
        }

        /// <summary>
        /// Called by the quick controller on each change of the filter text, and with null to clear
        /// the filter. It rebuilds _filteredItems, reloads the list and moves the selection to the
        /// best match, or back to the current song once the filter is cleared.
        /// </summary>
        void ApplyFilter(string text)
        {
            // Silly hack...
            if (text == "\x1b")
                return;

            // Empty text and null both mean "no filter", so clearing the text box and cancelling
            // give the same result.
            if (string.IsNullOrEmpty(text))
                text = null;

            // No change?
            if (_filter == text)
                return;

            // With no set list there is nothing to filter, and _filter is left unchanged.
            if (_setList == null)
                return;

            _filter = text;

            if (_filter != null)
            {
                // Only songs are scored, so breaks never appear while filtering. Names scoring
                // zero are dropped and the rest are sorted highest first; for example, scores of 3
                // for one name, 0 for a second and 7 for a third give the rows third, first.
                _filteredItems = _setList.Entries.OfType<SetListSong>()
                    .Select(x => new { Song = x, Score = StringScore.Score(x.Name, _filter) })
                    .Where(x => x.Score > 0)
                    .OrderByDescending(x => x.Score)
                    .Select(x => x.Song)
                    .ToList();
            }
            else
            {
                _filteredItems = null;
            }

            // Must follow the change to _filteredItems, because GetItemCount and GetItemView
            // choose their source by whether it is null.
            _list.ReloadData();

            if (_filteredItems != null)
            {
                // Select first item
                if (_filteredItems.Count > 0)
                {
                    // Selects the top-scoring match so that Enter loads it straight away.
                    _list.MoveCurrentItem(0, SelectMode.Select, true, true);
                }
            }
            else
            {
                // Back in unfiltered mode, reselect and scroll to the current song, since row
                // numbers are entry indices again.
                ShowCurrentSong();
            }
        }

        /// <summary>
        /// Intercepts Enter to load the single selected song, and the select-all combination,
        /// before the base view handles the key.
        /// </summary>
        protected override void OnPreviewKey(Key key)
        {
            // Handle enter key
            if (key.IsPress)
            {
                // Enter activates selection
                if (key.KeyCode == 13)
                {
                    // Enter only acts with exactly one row selected; with none or several it is
                    // swallowed.
                    if (_list.SelectedItems.Count() == 1)
                    {
                        if (_filteredItems != null)
                        {
                            // While filtering, the selected row number is a position in
                            // _filteredItems, not in the set list.
                            SetCurrentSong(_filteredItems[_list.SelectedItems.First() ]);
                        }
                        else
                        {
                            // A selected break does nothing; a negative index leads to
                            // SetCurrentSong(null), which runs the add-songs command.
                            var index = CommandHandler.SingleSelectionIndex;
                            if (index >= 0)
                            {
                                if (_setList.Entries[index] is SetListSong)
                                    SetCurrentSong((SetListSong)_setList.Entries[index]);
                            }
                            else
                            {
                                SetCurrentSong(null);
                            }
                        }
                    }
                    return;
                }

                // Select all
                if (_filteredItems == null)
                {
                    // Select-all is offered only unfiltered and only with at least one entry, so
                    // indices 0 and Count - 1 are real entries.
                    if (key.CharCode == 'A' && Keyboard.IsKeyPressed(17) && _setList.Entries.Count > 0)
                    {
                        _list.MoveCurrentItem(0, SelectMode.Select, true, true);
                        // Extends the selection to the last real entry, which leaves the trailing
                        // add-song row unselected.
                        _list.MoveCurrentItem(_setList.Entries.Count - 1, SelectMode.Extend, true, true);
                        _list.EnsureItemVisible(0, 0);
                        return;
                    }
                }
            }

            // Any other key, and key releases, go on to the base view.
            base.OnPreviewKey(key);
        }

        /// <summary>
        /// Loads the given entry as the current song, or starts adding songs when given null, as
        /// happens from the trailing add-song row.
        /// </summary>
        void SetCurrentSong(SetListEntry entry)
        {
            if (entry == null)
            {
                CommandHandler.AddSongsToSetList();
            }
            else
            {
                var song = entry as SetListSong;
                // Loading goes through the set list with a select reason and a delayed final load,
                // and the set list then raises CurrentSongChanged.
                _setList.LoadSongInteractive(SwitchSongReason.InitiatedBySelect, song, DelayLoadMode.DelayFinalLoad, "(first)");
            }
        }

        void OnEntryAdded(int index, SetListEntry song)
        {
            // Each set list change is mirrored at the same row index, so other row views are kept
            // rather than rebuilt.
            _list.InsertItem(index);
        }

        void OnEntryRemoved(int index, SetListEntry song)
        {
            _list.DeleteItem(index);
        }

        void OnEntryMoved(int from, int to)
        {
            _list.MoveItem(from, to);
        }

        void OnEntryChanged(int index, SetListEntry song)
        {
            _list.ReloadItem(index);
        }

        void OnSongPartChanged()
        {
            // Only the current song's row shows the part text, so only its title needs refreshing;
            // no view exists when that row is off screen.
            int index = _setList.Entries.IndexOf(_setList.CurrentSong);
            if (index >= 0)
            {
                var sv = _list.FindActiveItem<SongView>(index);
                if (sv != null)
                {
                    sv.UpdateTitle();
                }
            }
        }

        /// <summary>
        /// Clears the filter fields directly, without the reselection that ApplyFilter performs,
        /// and rebuilds every row.
        /// </summary>
        void ReloadData()
        {
            _filter = null;
            _filteredItems = null;
            _list.ReloadData();
        }

        protected override void OnFocusPresenceChanged()
        {
            // Any change in focus cancels quick text entry, which also ends filtering.
            MainWindow.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);
            base.OnFocusPresenceChanged();
        }

        void OnSongOrderChanged()
        {
            // A reorder such as a sort moves many entries at once, so the whole list is rebuilt.
            ReloadData();
        }

        /// <summary>
        /// Clears the old song's highlight and shows the new current song. The filter is dropped
        /// first so that ShowCurrentSong can use entry indices as row numbers.
        /// </summary>
        void OnCurrentSongChanged(int oldCurrentIndex, SetListEntry oldSong)
        {
            MainWindow.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);

            ApplyFilter(null);

            // The old song's row view is looked up by its entry index, and is found only if that
            // row is currently realised.
            if (oldSong != null)
            {
                var sv = _list.FindActiveItem<SongView>(_setList.Entries.IndexOf(oldSong));
                if (sv != null)
                {
                    sv.IsCurrent = false;
                }
            }

            ShowCurrentSong();
        }

        void ShowCurrentSong()
        {
            // While filtering, entry indices do not match rows, so the current song is neither
            // highlighted nor selected.
            if (_filteredItems != null)
                return;

            var song = _setList.CurrentSong;
            if (song != null)
            {
                var index = _setList.Entries.IndexOf(song);

                // Scrolls according to the chosen AutoScroll behaviour before the row view is
                // looked up.
                AutoScroller.AutoScrollTo(AutoScroll, _list, index);

                var sv = _list.FindActiveItem<SongView>(index);
                if (sv != null)
                {
                    sv.IsCurrent = true;
                }

                // Selects the row without the scroll that the selection move could apply; the
                // scroll was already chosen by AutoScroller.
                _list.MoveCurrentItem(index, SelectMode.Select, false, true);
            }
        }

        void OnStartUndoOperation()
        {
            // Undoable edits report entry indices, so the full unfiltered list must be on screen
            // before the batched updates begin.
            ApplyFilter(null);

            // Paired with EndUpdates in OnEndUndoOperation, so all row changes of one operation
            // are applied together.
            _list.StartUpdates();
        }

        void OnEndUndoOperation()
        {
            _list.EndUpdates();
            // The selection follows the rows touched by the last update only when the list has
            // some focus presence.
            if (_list.ActiveFocusPresence != Presence.Absent)
                _list.UpdateSelectionToLastUpdate();
            SetListBuilderDialog.SetListChanged();
        }

        public void SetList(VirtualList list)
        {
        }

        /// <summary>
        /// Unfiltered, the count includes the trailing add-song row, so three entries give four
        /// rows; filtered, it is just the match count.
        /// </summary>
        public int GetItemCount()
        {
            if (_setList == null)
                return 0;

            if (_filteredItems == null)
                return _setList.Entries.Count + 1; // +1 for trailing "new song" node
            else
                return _filteredItems.Count;
        }

        public bool IsHeaderItem(int item)
        {
            return false;
        }

        /// <summary>
        /// Row views are recycled through CreateReusableView and then re-initialised, so each Init
        /// must reset every piece of state a previous row may have left.
        /// </summary>
        public View GetItemView(int row)
        {
            if (_filteredItems != null)
            {
                var psv = _list.CreateReusableView<SongView>();
                psv.Init(_filteredItems[row], _setList.CurrentSong == _filteredItems[row]);
                return psv;
            }
            else
            {
                // The row past the last entry is the trailing add-song row.
                if (row >= _setList.Entries.Count)
                {
                    var sv = _list.CreateReusableView<SongView>();
                    sv.InitAsNewSong();
                    return sv;
                }
                else
                {
                    var entry = _setList.Entries[row];
                    var song = entry as SetListSong;
                    if (song != null)
                    {
                        var sv = _list.CreateReusableView<SongView>();
                        sv.Init(song, _setList.CurrentSong == song);
                        return sv;
                    }

                    var brk = entry as SetListBreak;
                    if (brk != null)
                    {
                        var bv = _list.CreateReusableView<BreakView>();
                        bv.Init(brk);
                        return bv;
                    }

                    // Only songs and breaks have views; any other entry type stops with an
                    // exception.
                    throw new InvalidOperationException("Unknown set list entry type");
                }
            }
        }


        /// <summary>
        /// Breaks are drawn shorter (22) than songs and the add-song row (28); a zero width lets
        /// the list decide the width.
        /// </summary>
        public Size GetItemSize(int row)
        {
            if (_setList == null)
                return Size.Empty;

            if (row >= _setList.Entries.Count)
            {
                return new Size(0, 28);
            }

            if (_setList.Entries[row] is SetListBreak)
            {
                return new Size(0, 22);
            }
            else
            {
                return new Size(0, 28);
            }
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }

        /// <summary>
        /// Prefills a new song from the song currently loaded in the app and gives it the next free
        /// program number, then lets SetListSongDialog finish it.
        /// </summary>
        public void onInsertSong()
        {
            if (_setList == null)
                return;

            // Create default song info
            var dlgSong = new SetListSong();

            // Fill out song file name of current song (if any)
            var song = CantabileApp.Instance.Song;
            // Without a loaded song, the song file is left at its default.
            if (song != null)
                dlgSong.SongFile = song.FileName;

            // Allocate the next program number
            dlgSong.ProgramNumber = ProgramNumber.NextIndex(
                _setList.JustSongs.Select(x => x.ProgramNumber)
            );

            // Prompt
            new Cantabile.Dialogs.SetListSongDialog(_setList, dlgSong).DoModal();
        }

        /// <summary>
        /// The find, layout and panel-menu commands always go to this panel's dispatcher. Every
        /// other command is refused while filtering, because the command target reads list row
        /// numbers as set-list indices through SelectedIndicies.
        /// </summary>
        public ICommandTarget GetCommandTarget(string id)
        {
            // View commands
            if (id == "view.adjustLayout" || id == "edit.find" || id == "view.panelMenu")
                return _commandDispatcher;

            // Otherwise normal
            if (_filteredItems != null)
                return null;
            else
                return _commandTarget.GetCommandTarget();
        }

        public SetListCommandTarget CommandHandler
        {
            get { return _commandTarget; }
        }

        /// <summary>
        /// Shows the lazily built context menu at the pointer, or beside the current row when no
        /// point is given.
        /// </summary>
        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // Get mouse position if we don't have one (context menu triggered by keyboard shortcut)
            if (!pt.HasValue && _list.CurrentItem != -1)
            {
                // A keyboard-triggered menu is placed 120 units in, level with the vertical centre
                // of the current row converted into this panel's coordinates.
                var rc = _list.GetItemRect(_list.CurrentItem);
                pt = new Vector(120, _list.ConvertCoordsTo(this, rc.Center).Y);
            }

            // With no point and no current row, the menu appears near the panel's top-left corner.
            TrackPopupMenu(GetContextMenu(), pt ?? new Vector(5, 5), pointerKind);
        }

        /// <summary>
        /// Every item refers to its command by id, so the menu can be built once; command routing
        /// decides what each item does when it is chosen.
        /// </summary>
        Menu GetContextMenu()
        {
            if (_contextMenu == null)
            {
                _contextMenu = new Menu()
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(T("&Load Song"), "control.loadSelectedSong"),
                        new MenuItem(T("&Edit..."), "edit.showEditor"),
                        new MenuItem(T("&Rename..."), "edit.rename"),
                        new MenuItem(T("Create Cop&y..."), "edit.duplicate"),
                        new ColorMenu(_commandTarget),
                        new MenuSeparator(),
                        new MenuItem(T("&Add Current Song"), "file.addCurrentSongToSetList"),
                        new MenuItem(T("Add Son&gs..."), "file.addSongsToSetList"),
                        new MenuItem(T("Add Brea&k..."), "file.addBreakToSetList"),
                        new MenuItem(T("Import Songs..."), "file.importSongsFromSetList"),
                        new MenuSeparator(),
                        new MenuItem(T("&Sort by Program Number"), "edit.sortByProgramNumber"),
                        new MenuItem(T("Sort &by Name"), "edit.sortByName"),
                        new MenuSeparator(),
                        new MenuItem(T("Re-ass&ign Program Numbers..."), "edit.reassignProgramNumbers"),
                        new MenuItem(T("Increment Pr&ogram Number"), "edit.incrementFine"),
                        new MenuItem(T("Decre&ment Program Number"), "edit.decrementFine"),
                        new MenuSeparator(),
                        new MenuItem(T("Cu&t"), "edit.cut"),
                        new MenuItem(T("&Copy"), "edit.copy"),
                        new MenuItem(T("&Paste"), "edit.paste"),
                        new MenuItem(T("&Delete"), "edit.delete"),
                        new MenuSeparator(),
                        new MenuItem(T("E&xclude from Preload"), "edit.exludeFromPreload"),
                        new MenuSeparator(),
                        new CreateBindingMenuItem()
                    }
                };
            }


            return _contextMenu;
        }


        // IQuickEntry
        public bool OnQuickEntry(string str)
        {
            // Quick entry sets program number of single selected item
            int index = CommandHandler.SingleSelectionIndex;
            // Quick entry needs exactly one selected entry, and it has to be a song; a break or no
            // selection leaves the text unused.
            if (index < 0)
                return false;

            var song = _setList.Entries[index] as SetListSong;
            if (song == null)
                return false;

            // A negative parse result means the text is not a program number, and it is reported
            // through a FormatException.
            int programNumber = ProgramNumber.Parse(str);
            if (programNumber < 0)
                throw new FormatException(T("Invalid program number"));

            _setList.ChangeProgramNumber(song, programNumber);
            return true;
        }

        /// <summary>
        /// A drag is accepted only when its file list holds at least one file that Edition classes
        /// as a song.
        /// </summary>
        DragAction IDropHandler.OnDragEnter(IDragOperation op)
        {
            if (op.DataBundle.QueryFormat(DataFormats.FileList))
            {
                if (op.DataBundle.GetData(DataFormats.FileList).Any(x => Edition.ExtensionKind(x) == "cantabilesong"))
                    return DragAction.Move;
            }
            return DragAction.None;
        }

        /// <summary>
        /// Once entered, every position over the panel accepts the drop.
        /// </summary>
        DragAction IDropHandler.OnDragOver(IDragOperation op)
        {
            return DragAction.Move;
        }

        void IDropHandler.OnDragLeave()
        {
        }

        /// <summary>
        /// Of the dropped files, only those classed as songs are passed to AddFiles.
        /// </summary>
        bool IDropHandler.OnDrop(IDragOperation op)
        {
            var files = op.DataBundle.GetData(DataFormats.FileList);
            if (files != null)
            {
                CommandHandler.AddFiles(files.Where(x => Edition.ExtensionKind(x) == "cantabilesong"));
                return true;
            }

            return false;
        }

        string IViewWithBindingTarget.GetBindingTargetName()
        {
            return "global.setList";
        }

        SetList ISetListSite.GetSetList()
        {
            return _setList;
        }

        IEnumerable<int> ISetListSite.SelectedIndicies
        {
            get
            {
                // These are raw list rows; the last unfiltered row can be the add-song row, one
                // past the final entry.
                return _list.SelectedItems;
            }
        }

        int ISetListSite.InsertPosition
        {
            get
            {
                // With nothing selected, new entries go at the end; otherwise at the first index
                // SelectedItems yields.
                if (!_list.SelectedItems.Any())
                {
                    return _setList.Entries.Count;
                }
                else
                {
                    return _list.SelectedItems.First();
                }
            }
        }

        void ISetListSite.ReloadData()
        {
            ReloadData();
        }

        void ISetListSite.ActivateSelf()
        {
            // Brings this panel forward by running the main window's view.setList command.
            MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("view.setList", null);
        }

        /// <summary>
        /// Toggles the filter: it starts quick text entry that feeds ApplyFilter, or cancels entry
        /// when it is already active.
        /// </summary>
        [Command("edit.find")]
        void OnFilter()
        {
            var qc = MainWindow.Instance.QuickController;
            if (qc.GetMode() == QuickController.InputMode.Inactive)
            {
                qc.BeginTextEntry(ApplyFilter, T("Type to filter set list"));
            }
            else
            {
                qc.SetMode(QuickController.InputMode.Inactive);
            }
        }

        [Command("view.panelMenu")]
        void onPanelMenu()
        {
            OnFileMenu();
        }

        /// <summary>
        /// The file menu is built fresh each time, so its recent-files submenu can be refilled
        /// before it is shown.
        /// </summary>
        void OnFileMenu()
        {
            var menu = new Menu()
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(T("&Pre-load"), "tools.preloadSetList"),
                    new MenuSeparator(),
                    new MenuItem(T("&New"), "file.newSetList"),
                    new MenuItem(T("&Open..."), "file.openSetList"),
                    new Menu(T("&Recent")),
                    new MenuSeparator(),
                    new MenuItem(T("Re&vert..."), "file.revertSetList"),
                    new MenuSeparator(),
                    new MenuItem(T("&Save"), "file.saveSetList"),
                    new MenuItem(T("Save &As..."), "file.saveSetListAs"),
                    new MenuItem(T("Save &Copy As..."), "file.saveSetListCopyAs"),
                    new MenuItem(T("Save As Template..."), "file.saveSetListAsTemplate"),
                    new MenuSeparator(),
                    new MenuItem(T("Add C&urrent Song"), "file.addCurrentSongToSetList"),
                    new MenuItem(T("Add Son&gs..."), "file.addSongsToSetList"),
                    new MenuItem(T("Add &Break..."), "file.addBreakToSetList"),
                    new MenuItem(T("Add Songs from Another Set &List..."), "file.importSongsFromSetList"),
                    new MenuSeparator(),
                    new Menu(T("Auto Scroll"))
                    {
                        InitItems = new MenuBase[]
                        {
                            new AutoScrollMenuItem(this, AutoScrollBehaviour.NearTop),
                            new AutoScrollMenuItem(this, AutoScrollBehaviour.NearMiddle),
                            new AutoScrollMenuItem(this, AutoScrollBehaviour.AwayFromEdges),
                            new AutoScrollMenuItem(this, AutoScrollBehaviour.Visible),
                        },
                    },
                    new MenuSeparator(),
                    new MenuItem(T("&Verify"), "tools.verifySetList"),
                    new MenuItem(T("Pr&intable Set List"), "tools.printableSetList"),
                }
            };

            // The recent submenu is found again by its translated text, so this must match the
            // text it was created with.
            var recentMenu = (Menu)menu.InitItems.First(x => x is Menu && ((Menu)x).Text == T("&Recent"));

            // Fills the submenu from the main window's recent set lists; choosing one opens that
            // file.
            MainWindow.Instance.GetRecentSetLists().UpdateMenu(recentMenu, null, filename => { MainWindow.Instance.OpenFile(filename); });

            _title.MenuButton.TrackPopupMenu(menu, Gravity.Bottom, PointerKind.Control);
        }

        /// <summary>
        /// Pops up a picker of set list files under the title, showing either every set list in the
        /// set lists folder or only the recent ones, with buttons to switch between the two.
        /// </summary>
        public void OnTitleTrackPopup()
        {
            PopupMenu<string> popup = new PopupMenu<string>()
            {
                FormatItem = x => Path.GetFileNameWithoutExtension(x),
                ClickItem = x =>
                {
                    // Unsaved changes are offered for saving first; if the prompt declines, the
                    // current set list stays open.
                    try
                    {
                        if (!CommandHandler.PromptSaveSetListChanges())
                            return;

                        CantabileApp.Instance.OpenSetList(x);
                    }
                    catch (Exception ex)
                    {
                        // Opening errors are shown in a message box, so they do not escape the
                        // popup's click handler.
                        MessageBox.Error(ex.Message);
                    }
                },

                SelectedItem = _setList?.FileName,
                Title = T("Choose Set List"),
            };

            // Declared before the buttons so their click lambdas can reach both buttons and
            // UpdateItems, which is only assigned further down.
            Button btnAll = null, btnRecent = null;
            Action UpdateItems = null;

            LinearLayout ll = new LinearLayout(Orientation.Horizontal)
            {
                Width = -1,
                Height = -2,

                InitSubViews = new View[]
                {
                    (btnAll = new Button(T("All"))
                    {
                        ThemeClass = "SubtleButton",
                        Width = -1,
                        TakesFocus = false,
                        Click = () =>
                        {
                            // The All button sets its check state itself before refreshing;
                            // UpdateItems sets both states again anyway.
                            btnAll.StateChecked = true;
                            btnRecent.StateChecked = false;
                            MainWindow.Instance.SetListPickerRecentMode = false;
                            UpdateItems();
                        },
                        StateChecked = !MainWindow.Instance.SetListPickerRecentMode
                    }),
                    (btnRecent= new Button(T("Recent"))
                    {
                        ThemeClass = "SubtleButton",
                        Width = -1,
                        TakesFocus = false,
                        Click = () =>
                        {
                            MainWindow.Instance.SetListPickerRecentMode = true;
                            UpdateItems();
                        },
                        StateChecked = MainWindow.Instance.SetListPickerRecentMode
                    }),
                }
            };

            popup.AccessoryView = ll;

            // Refills the picker for the mode stored on the main window and updates both button
            // states to match, so whichever button was clicked, the checked state follows the
            // mode.
            UpdateItems = () =>
            {
                popup.Items.Clear();
                if (MainWindow.Instance.SetListPickerRecentMode)
                {
                    popup.LoadItems = MainWindow.Instance.GetRecentSetLists();
                }
                else
                {
                    // Set list files are listed case-insensitively by full path, so "a.x" and
                    // "B.x" sort in that order.
                    popup.LoadItems = SafeFileSystem.EnumerateFiles(CantabileApp.Instance.SetListsFolder, "*." + Edition.SetListExtension)
                                                    .OrderBy(x => x, StringComparer.OrdinalIgnoreCase);
                }
                btnAll.StateChecked = !MainWindow.Instance.SetListPickerRecentMode;
                btnRecent.StateChecked = MainWindow.Instance.SetListPickerRecentMode;
            };

            // Fills the picker once for the stored mode before it is shown.
            UpdateItems();
            popup.Track(_title, Gravity.Bottom | Gravity.Right);
        }

        bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items)
        {
            if (_setList == null)
                return false;

            // A move is allowed when at least one dragged row is a real entry; the add-song row
            // alone cannot move.
            return items.Any(x => x < _setList.Entries.Count);
        }

        bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items, ref int targetItem)
        {
            if (_setList == null)
                return false;

            // A drop on or past the add-song row is clamped to Entries.Count, which places the
            // entries at the end.
            if (targetItem >= _setList.Entries.Count)
                targetItem = _setList.Entries.Count;

            return true;
        }

        /// <summary>
        /// Moves the dragged entries to the target one at a time, keeping their order. Each entry's
        /// current index is looked up again before it moves, because earlier moves shift the
        /// indices.
        /// </summary>
        void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> items, int targetItem)
        {
            // Get list of set list entries in order
            var temp = items.Where(x => x < _setList.Entries.Count).Select(x => _setList.Entries[x]).ToList();

            // Start undo group
            if (temp.Count > 1)
                _setList.UndoManager.StartGroup("Move States");

            // Move the set list entries
            foreach (var i in temp)
            {
                // From index
                int from = _setList.Entries.IndexOf(i);

                // Work out to index, then adjust target index accordingly
                int to = targetItem;
                // Moving down, the entry leaves its slot first, so the target drops by one; with 6
                // entries, dragging rows 1 and 3 to 5 gives from=1, to=4 and then from=2, to=4,
                // with the target left at 5 both times.
                if (to > from)
                    to--;

                _setList.MoveSong(from, to);

                // Update the target position so that next item keeps 
                // ordering
                if (from >= to)
                    targetItem++;
            }

            // End undo group
            if (temp.Count > 1)
                _setList.UndoManager.EndGroup();
        }

        /// <summary>
        /// The behaviour is stored on the main window. Setting it scrolls to the current song at
        /// once, so the new choice takes effect straight away.
        /// </summary>
        public AutoScrollBehaviour AutoScroll
        {
            get
            {
                return MainWindow.Instance.AutoScrollSetList;
            }
            set
            {
                MainWindow.Instance.AutoScrollSetList = value;

                if (_setList != null && _list != null)
                {
                    AutoScroller.AutoScrollTo(AutoScroll, _list, _setList.Entries.IndexOf(_setList.CurrentSong));
                }
            }
        }

        /// <summary>
        /// Checks a set list's song files before it is used. Missing files can be located through a
        /// dialog, and those that are found are written back into the set list, which is then
        /// marked as modified.
        /// </summary>
        bool OnPrepareSetList(SetList setlist)
        {
            // Any invalid songs?
            var invalidSongs = setlist.Entries.OfType<SetListSong>().Where(x => !SafeFileSystem.FileExists(x.SongFile)).ToList();
            // Returns true with no prompt when every song file exists.
            if (!invalidSongs.Any())
                return true;

            // Prompt to fix them
            var dlg = new Cantabile.Dialogs.LocateMissingFilesDialog(invalidSongs.Select(x => x.SongFile), Path.GetDirectoryName(setlist.FileName));
            // Cancelling the dialog returns false, and the set list is left unchanged.
            if (!dlg.DoModal())
                return false;

            // Update set list with resolved files
            for (int i=0; i<invalidSongs.Count; i++)
            {
                // ResolvedFiles lines up with invalidSongs by index; an entry left null keeps that
                // song's old path.
                if (dlg.ResolvedFiles[i] != null)
                {
                    invalidSongs[i].SongFile = dlg.ResolvedFiles[i];
                }
            }

            setlist.Modified = true;
            return true;
        }

        /// <summary>
        /// Selects and focuses the given song, doing nothing if it is not in the set list.
        /// </summary>
        public void SelectSong(SetListSong song)
        {
            var index = _setList.Entries.IndexOf(song);
            if (index < 0)
                return;

            // Hide any filter
            MainWindow.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);
            // The filter is cleared first so that the entry index is also the row number.
            ApplyFilter(null);

            _list.MoveCurrentItem(index, SelectMode.Default, true, true);
            _list.TakeFocus(false);
        }

        /// <summary>
        /// A row for one song, or for the trailing add-song entry. The radio button marks the
        /// current song and loads the song when clicked.
        /// </summary>
        class SongView : LinearLayout
        {
            SetListSong _song;
            Topten.GuiKit.Button _radioButton;
            TextView _labelName;

            public SongView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".Item";
                Gravity = Gravity.Left | Gravity.Top;

                InitSubViews = new View[]
                {
                    _radioButton = new Button("")
                    {
                        ThemeClass = ".Button",
                        Width = 24,
                        Height = -1,
                        TakesFocus = false,
                        Click = OnRadioClick,
                    },

                    _labelName = new TextView()
                    {
                        ThemeClass = ".Text",
                        Text = "Title",
                        Width = -1,
                        MaxLines = 1,
                    }
                };
            }

            protected override void OnTouch(Touch touch)
            {
                // A primary double tap loads the song just like a click on its radio button.
                if (touch.IsPrimary && touch.State == TouchState.Down && touch.TapCount == 2)
                {
                    OnRadioClick();
                }
                base.OnTouch(touch);
            }

            public void OnRadioClick()
            {
                // The owning panel is found by walking up the view tree; a null _song there (the
                // add-song row) starts adding songs.
                SuperviewOfType<SetListPanel>().SetCurrentSong(_song);
            }

            protected override void OnRetireView()
            {
                // Dropping the song when the view is recycled stops a retired view from keeping or
                // showing a stale entry.
                _song = null;
                base.OnRetireView();
            }

            /// <summary>
            /// Clears the current mark and shows the add-song text in an inactive style; Init
            /// removes that style again when the view is reused.
            /// </summary>
            public void InitAsNewSong()
            {
                _song = null;
                this.IsCurrent = false;
                _labelName.Text = T("Add Song...");
                _labelName.StateInactive = true;
            }

            /// <summary>
            /// Builds the row text from the program number, the name, the overrides, a modified
            /// marker and, only on the current song's row, the part position.
            /// </summary>
            public void UpdateTitle()
            {
                if (_song == null)
                    return;

                string pn = ProgramNumber.Format(_song.ProgramNumber);
                // A formatted number such as "12" gets a separator, giving "12: "; a blank number
                // adds nothing.
                if (!string.IsNullOrWhiteSpace(pn))
                    pn = string.Format("{0}: ", pn);

                string songPart = "";
                // The part text is resolved from app variables, so it is shown only on the checked
                // row and only while the loaded song has states.
                if (_radioButton.StateChecked && CantabileApp.Instance.Song != null && CantabileApp.Instance.Song.States.Count > 0)
                {
                    songPart = CantabileApp.Instance.Environment.VariableResolver.Resolve(" (Part $(SongPart) of $(SongPartCount))", null);
                }

                string overrides = _song.OverridesString;
                if (overrides.Length > 0)
                    overrides = " (" + overrides + ")";

                // For example, number "12", name "Opener", overrides "Key" and a modified song
                // give "12: Opener (Key) •".
                _labelName.Text = string.Format("{0}{1}{2}{3}{4}", pn, _song.Name, overrides, _song.Modified ? " •" : "", songPart);
            }

            /// <summary>
            /// A song colour other than Default picks a background from BasicColors by its enum
            /// value; otherwise the background is cleared.
            /// </summary>
            public void UpdateBackground(bool active)
            {
                if (_song != null && _song.Color != BasicColor.Default)
                {
                    Background = BasicColors.BackgroundColors[(int)_song.Color];
                    return;
                }

                Background = null;
            }

            /// <summary>
            /// The integer 1 sent as a broadcast makes the row redraw its background.
            /// </summary>
            protected override void OnBroadcast(object obj)
            {
                if (obj is int && (int)obj == 1)
                    UpdateBackground(IsCurrent);
            }

            /// <summary>
            /// Clears the inactive style that InitAsNewSong may have left on this recycled view.
            /// </summary>
            public void Init(SetListSong song, bool isCurrent)
            {
                _labelName.StateInactive = false;

                _song = song;
                // Assigned after _song so that the title and background refresh in the setter use
                // the new song.
                IsCurrent = isCurrent;
            }

            /// <summary>
            /// Current state lives in the radio button's check state, which UpdateTitle also reads
            /// for the part text.
            /// </summary>
            public bool IsCurrent
            {
                get { return _radioButton.StateChecked; }
                set
                {
                    _labelName.StateChecked = value;
                    // The radio state must be set before UpdateTitle, which decides from it
                    // whether to show the part text.
                    _radioButton.StateChecked = value;

                    UpdateTitle();
                    UpdateBackground(value);
                }
            }
        }

        /// <summary>
        /// A row for a set list break, showing its title with an optional colour background.
        /// </summary>
        class BreakView : LinearLayout
        {
            SetListBreak _break;
            TextView _labelName;

            public BreakView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".BreakItem";
                Gravity = Gravity.Left | Gravity.Top;

                InitSubViews = new View[]
                {
                    _labelName = new TextView()
                    {
                        ThemeClass = ".Text",
                        MarginLeft = 5,
                        Text = "Title",
                        Width = -1,
                        MaxLines = 1,
                    }
                };
            }

            protected override void OnRetireView()
            {
                // Dropping the break when the view is recycled stops a retired view from keeping a
                // stale entry.
                _break = null;
                base.OnRetireView();
            }

            public void UpdateTitle()
            {
                if (_break == null)
                    return;

                _labelName.Text = _break.Title;

                // A colour value above zero picks a background from BasicColors; otherwise the
                // background is cleared.
                if (_break.Color > 0)
                    Background = BasicColors.BackgroundColors[(int)_break.Color];
                else
                    Background = null;
            }

            protected override void OnBroadcast(object obj)
            {
                // The integer 1 sent as a broadcast refreshes the title and background.
                if (obj is int && (int)obj == 1)
                    UpdateTitle();
            }

            /// <summary>
            /// Binds the break to this view and shows it immediately.
            /// </summary>
            public void Init(SetListBreak b)
            {
                _break = b;
                UpdateTitle();
            }
        }
    }
}
