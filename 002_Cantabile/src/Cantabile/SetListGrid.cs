/*
 * Shows the current set list as a grid of song cells and section-title cells, lets the user filter
 * it by typed text, loads a song on click, and applies user-chosen fonts and column layout. The
 * panel follows the application's SetListChanged event and moves its per-list handlers to each new
 * list. Those handlers turn entry add, remove, move and change events into incremental VirtualList
 * updates, and undo operations are wrapped in StartUpdates/EndUpdates. The VirtualList pulls item
 * counts and cell views from the provider methods here, which read either the full entry list or
 * the scored snapshot in _filteredItems. ApplyLayout turns the JSON-persisted layout settings into
 * fonts and grid metrics, but only once theme data has been loaded.
 */
using Cantabile.Core;
using Cantabile.Dialogs;
using Cantabile.SetLists;
using Cantabile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Gui.Controls;

namespace Cantabile
{
    /// <summary>
    /// The grid provides its own list items, command targets, set list site and JSON load hook, so
    /// the VirtualList, the command system and SetListCommandTarget all call back into this one
    /// object.
    /// </summary>
    public class SetListGrid : TabbedPanel, IVirtualListProvider, IProvideCommandTarget, Topten.JsonKit.IJsonLoaded, ISetListSite, IViewWithBindingTarget
    {
        // Members
        SetList _setList;
        Button _setListButton;
        Button _pinnedButton;
        VirtualList _gridView;
        /// <summary>
        /// Current filter text. ApplyFilter turns empty text into null, so null is the only "no
        /// filter" value.
        /// </summary>
        string _filter;
        /// <summary>
        /// Songs matching the filter, best score first. Null means the grid shows every entry,
        /// breaks included. Each provider method branches on this field.
        /// </summary>
        List<SetListSong> _filteredItems;
        /// <summary>
        /// True only while FinishQuickEntry is ending quick entry. While it is set, clearing the
        /// filter does not scroll back to the current song.
        /// </summary>
        bool _changingSongs;
        bool _pinned = false;
        Menu _contextMenu;
        /// <summary>
        /// Starts as the shared Defaults instance. The LayoutSettings setter replaces the reference
        /// and never edits the object in place.
        /// </summary>
        GridLayoutSettings _layoutSettings = GridLayoutSettings.Defaults;

        // Constructor
        public SetListGrid()
        {
            Id = "SetListGrid";
            ThemeClass = "SetListGrid";
            Width = -1;
            Height = -1;
            TakesFocus = true;

            // Create command dispatchers
            _commandDispatcher = new Topten.GuiKit.CommandDispatcher(this);
            // The command target gets this panel as its ISetListSite. Its edit and file commands
            // therefore act through GetSetList, SelectedIndicies and InsertPosition below.
            _commandHandler = new SetListCommandTarget(this);

            // Create button bar
            TabBar.LeftContainer = new Topten.GuiKit.LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Top | Gravity.CenterVertical,
                Padding = new EdgeInsets(0, 0, 10, 0),
                InitSubViews = new View[]
                {
                    (_setListButton = new SymbolButton("SetListGridButton")
                    {
                        Width = 28,
                        Height = -1,
                        TakesFocus = false,
                        Click = () => MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("view.toggleSetListGrid", null),
                        Gone = !Edition.Has(Feature.Desktop),
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Set List Grid"), Translation.T("Show the set list in a large grid view.")),
                        Tag = new BindingPoints(BindingPointID.ViewSetListGrid),
                        StateChecked = true
                    }),
                    (_pinnedButton = new SymbolButton("SetListPinnedButton")
                    {
                        Width = 28,
                        Height = -1,
                        TakesFocus = false,
                        Click = () => Pinned = !Pinned,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Pinned"), Translation.T("Keep set list grid open after making selection")),
                    })
                }
            };

            // Create tabs
            TabBar.CenterContainer = new Topten.GuiKit.LinearLayout(Orientation.Horizontal)
            {
                InitSubViews = new View[]
                {
                    new TabBar.Button(Translation.T("Songs"),
                        new ScrollView()
                        {
                            ThemeClass = null,
                            ContentView = _gridView = new VirtualList()
                            {
                                ListLayout = new VirtualListGridLayout()
                                {
                                    RowHeight = 72
                                },
                                Width = -1,
                                Height = -1,
                                MultiSelect = true,
                            }
                        })
                }
            };

            // The Songs tab is the only tab, so index 0 selects it.
            TabBar.SelectedTabIndex = 0;

            // Once the provider is set, the list calls back into GetItemCount, IsHeaderItem and
            // GetItemView to build its cells.
            _gridView.Provider = this;
            _gridView.ItemPadding = new EdgeInsets(5);

            // Track set list changes
            CantabileApp.Instance.SetListChanged += (oldList) =>
            {
                // Unsubscribe from previous set list
                if (oldList != null)
                {
                    // Detaching from the old list stops a replaced set list from driving this
                    // grid. Each removal here matches a subscription made below.
                    oldList.EntryAdded -= OnEntryAdded;
                    oldList.EntryRemoved -= OnEntryRemoved;
                    oldList.EntryMoved -= OnEntryMoved;
                    oldList.EntryChanged -= OnEntryChanged;
                    oldList.CurrentSongPartChanged -= OnSongPartChanged;
                    oldList.EntryOrderChanged -= OnSongOrderChanged;
                    oldList.CurrentSongChanged -= OnCurrentSongChanged;
                    // The undo manager brackets batched edits. Its events must be detached too, or
                    // an old list's undo would still call StartUpdates on this grid.
                    oldList.UndoManager.StartOperation -= OnStartUndoOperation;
                    oldList.UndoManager.EndOperation -= OnEndUndoOperation;
                }

                // Get new list
                _setList = CantabileApp.Instance.SetList;
                // When no set list is loaded, _setList stays null and GetItemCount reports zero
                // items.
                if (_setList != null)
                {
                    // Subscribe to changes
                    _setList.EntryAdded += OnEntryAdded;
                    _setList.EntryRemoved += OnEntryRemoved;
                    _setList.EntryMoved += OnEntryMoved;
                    _setList.EntryChanged += OnEntryChanged;
                    _setList.CurrentSongPartChanged += OnSongPartChanged;
                    _setList.EntryOrderChanged += OnSongOrderChanged;
                    _setList.CurrentSongChanged += OnCurrentSongChanged;
                    // Start and end of an undo operation map to StartUpdates/EndUpdates on the
                    // grid, so a multi-step edit is shown as one batch.
                    _setList.UndoManager.StartOperation += OnStartUndoOperation;
                    _setList.UndoManager.EndOperation += OnEndUndoOperation;
                }

                // Reload
                ReloadData();

                ShowCurrentSong();
            };
        }

        /// <summary>
        /// Keyboard focus given to the panel goes straight to the grid, so arrow keys move through
        /// the songs at once.
        /// </summary>
        protected override View FindViewToTakeFocus()
        {
            return _gridView;
        }

        protected override void OnGeometryChanged(GeometryFlag flags)
        {
            base.OnGeometryChanged(flags);
            // After a resize, the grid scrolls again so the current item does not drift out of
            // view.
            _gridView.EnsureItemVisible(_gridView.CurrentItem);
        }

        /// <summary>
        /// Text-entry callback from the quick controller, called with the filter text as it
        /// changes. A lone escape character ("\x1b") means the user pressed Escape, not that they
        /// typed a filter.
        /// </summary>
        void ApplyFilter(string text)
        {
            // Escape to close
            if (text == "\x1b")
            {
                var mw = SuperviewOfType<MainWindowView>();

                // The grid is hidden only when it is not pinned and the filter was started with
                // closeOnEscape.
                if (!Pinned && _closeGridOnEscapeFilter)
                    mw.SetListGridVisible = false;


                return;
            }

            // Treat empty as null
            if (string.IsNullOrEmpty(text))
                text = null;

            // Changed?
            if (_filter == text)
                return;

            // With no set list, _filter is left unchanged, so the same text is scored again once a
            // list exists.
            if (_setList == null)
                return;

            _filter = text;

            // Determine filtered list
            if (_filter != null)
            {
                // Only songs are scored; breaks are dropped by OfType. For example, scores A=3,
                // B=0, C=7 give [C, A]. The order then follows the score, not the set list, so
                // grid indices no longer match entry indices.
                _filteredItems = _setList.Entries.OfType<SetListSong>().Select(x => new { Song =  x, Score = Cantabile.Utils.StringScore.Score(x.Name, _filter) }).Where(x => x.Score > 0).OrderByDescending(x => x.Score).Select(x => x.Song).ToList();
            }
            else
            {
                _filteredItems = null;
            }

            // Reload the grid
            _gridView.ReloadData();

            // Move to current item
            if (_filteredItems != null)
            {
                // The first, best-scoring match becomes the current item so it can be acted on at
                // once.
                if (_filteredItems.Count > 0)
                    _gridView.MoveCurrentItem(0, SelectMode.Default, true);
            }
            else
            {
                // When the filter is cleared, the grid scrolls back to the current song, unless
                // the clear is part of a song switch started from a cell.
                if (!_changingSongs)
                    ShowCurrentSong();
            }
        }

        /// <summary>
        /// Ends quick text entry with _changingSongs raised. This keeps ShowCurrentSong from
        /// running while the filter is cleared after a click.
        /// </summary>
        void FinishQuickEntry()
        {
            _changingSongs = true;
            MainWindow.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);
            _changingSongs = false;
        }

        // Reload all items in the jump list
        void ReloadData()
        {
            // A full reload always drops any filter, so the grid again shows every entry in
            // set-list order.
            _filter = null;
            _filteredItems = null;
            _gridView.ReloadData();

            // Move to current item
            if (_filteredItems != null)
            {
                if (_filteredItems.Count > 0)
                    _gridView.MoveCurrentItem(0, SelectMode.Default, true);
            }
            else
            {
                ShowCurrentSong();
            }
        }

        /// <summary>
        /// Quick entry is ended whenever this panel's focus presence changes, before the base class
        /// reacts.
        /// </summary>
        protected override void OnFocusPresenceChanged()
        {
            // End quick entry when we lose focus
            MainWindow.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);

            base.OnFocusPresenceChanged();
        }

        #region Song List Event Handlers

        // Set list event handlers
        void OnEntryAdded(int index, SetListEntry song)
        {
            // The index is the entry's position in the set list and is passed straight to the grid
            // as an item index.
            _gridView.InsertItem(index);
        }

        void OnEntryRemoved(int index, SetListEntry song)
        {
            _gridView.DeleteItem(index);
        }

        private void OnEntryMoved(int from, int to)
        {
            _gridView.MoveItem(from, to);
        }

        void OnEntryChanged(int index, SetListEntry song)
        {
            // Only the one cell is rebuilt. GetItemView re-reads the entry, so name, program
            // number and colour are refreshed.
            _gridView.ReloadItem(index);
        }

        void OnSongPartChanged()
        {
        }

        void OnSongOrderChanged()
        {
            // A reorder touches many positions at once, so the whole grid is reloaded. This also
            // clears any filter.
            ReloadData();
        }

        /// <summary>
        /// Ends quick entry and clears the filter so grid indices match entry indices again. It
        /// then unmarks the old song's cell and marks, scrolls to and selects the new one.
        /// </summary>
        void OnCurrentSongChanged(int oldCurrentIndex, SetListEntry oldSong)
        {
            if (_setList == null)
                return;

            // End quick entry
            MainWindow.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);

            ApplyFilter(null);

            // Unmark the old song
            if (oldSong != null)
            {
                // Only cells on screen can be found. Cells realized later get the right current
                // flag through Init in GetItemView.
                int index = _setList.Entries.IndexOf(oldSong);
                var cell = _gridView.FindActiveItem<SongCell>(index);
                if (cell != null)
                {
                    cell.IsCurrent = false;
                }
            }

            ShowCurrentSong();
        }

        /// <summary>
        /// Scrolls only while the grid is visible up its view chain. The selection and the current
        /// flag are updated either way.
        /// </summary>
        void ShowCurrentSong()
        {
            if (_setList == null)
                return;

            if (_setList.CurrentSong != null)
            {
                // The grid index equals the entry index here because callers clear the filter
                // first.
                int index = _setList.Entries.IndexOf(_setList.CurrentSong);

                // Make sure current item is visible
                if (_gridView.IsSuperVisible)
                    _gridView.EnsureItemVisible(index);

                // Mark the new song
                var cell = _gridView.FindActiveItem<SongCell>(index);
                // The cell exists only if the item is on screen. Otherwise GetItemView marks it
                // when it is created.
                if (cell != null)
                {
                    cell.IsCurrent = true;
                }

                // Update selection
                _gridView.MoveCurrentItem(index, SelectMode.Default, true);
            }
        }

        /// <summary>
        /// The filter is cleared before batching starts, so the entry indices sent during the undo
        /// operation match grid rows.
        /// </summary>
        void OnStartUndoOperation()
        {
            ApplyFilter(null);
            _gridView.StartUpdates();
        }

        void OnEndUndoOperation()
        {
            _gridView.EndUpdates();
            // The selection is moved to the last changed items only when the grid has some focus
            // presence, so an unfocused grid keeps its selection.
            if (_gridView.ActiveFocusPresence != Topten.GuiKit.Presence.Absent)
            {
                _gridView.UpdateSelectionToLastUpdate();
            }

            // Update the Set List Builder context
            SetListBuilderDialog.SetListChanged();
        }

        #endregion

        // Pinned state
        public bool Pinned
        {
            get => _pinned;
            set
            {
                // The pin button's checked state is kept in step with the property, whether it
                // changes by click or by code.
                if (_pinned != value)
                {
                    _pinned = value;
                    _pinnedButton.StateChecked = value;
                }
            }
        }

        // IVirtualListProvider
        void IVirtualListProvider.SetList(VirtualList list)
        {
        }

        /// <summary>
        /// Zero without a set list, the match count while filtering, and otherwise every entry,
        /// songs and breaks alike.
        /// </summary>
        int IVirtualListProvider.GetItemCount()
        {
            if (_setList == null)
                return 0;
            else if (_filteredItems != null)
                return _filteredItems.Count;
            else
                return _setList.Entries.Count;
        }

        /// <summary>
        /// Breaks become section headers only in the unfiltered view. The filtered view holds songs
        /// only, so it has no headers.
        /// </summary>
        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            if (_filteredItems != null)
                return false;

            return _setList.Entries[index] is SetListBreak;
        }

        /// <summary>
        /// Cells are recycled by type through GetReusableView and re-initialized with Init. A break
        /// gets a TitleCell; a song gets a SongCell marked current when it is the same object as
        /// CurrentSong.
        /// </summary>
        View IVirtualListProvider.GetItemView(int item)
        {
            if (_filteredItems != null)
            {
                var ci = _gridView.GetReusableView<SongCell>() ?? new SongCell();
                // In the filtered view, the item index points into _filteredItems, not into the
                // set list entries.
                ci.Init(this, _filteredItems[item], (object)_setList.CurrentSong == _filteredItems[item]);       // object cast to workaround warning
                return ci;
            }

            var entry = _setList.Entries[item];

            // Check for break
            if (entry is SetListBreak title)
            {
                var ci = _gridView.GetReusableView<TitleCell>() ?? new TitleCell();
                ci.Init(this, title);
                return ci;
            }

            // Must be song
            if (entry is SetListSong song)
            {
                var ci = _gridView.GetReusableView<SongCell>() ?? new SongCell();
                ci.Init(this, song, (object)_setList.CurrentSong == song);       // object cast to workaround warning
                return ci;
            }

            // Entries that are neither breaks nor songs produce no view.
            return null;
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }

        /// <summary>
        /// A context menu opened without a pointer position, such as from the keyboard, is placed
        /// at x=120, level with the centre of the current item. With no current item it falls back
        /// to (5,5).
        /// </summary>
        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // If we don't have a point, figure out one
            if (!pt.HasValue)
            {
                // Default to the SetListView in the left, just under the selected song
                if (_gridView.CurrentItem != -1)
                {
                    Rectangle rc = _gridView.GetItemRect(_gridView.CurrentItem);
                    // The item rectangle is in grid coordinates and must be converted to this
                    // panel's coordinates before the popup is placed.
                    pt = new Vector(120, _gridView.ConvertCoordsTo(this, rc.Center).Y);
                }
            }

            // Show the context menu
            TrackPopupMenu(GetContextMenu(), pt ?? (new Vector(5, 5)), pointerKind);
        }

        Menu GetContextMenu()
        {
            // The menu is built once and cached. Its items carry only command ids, which are
            // resolved through GetCommandTarget each time the menu is shown.
            if (_contextMenu == null)
            {
                _contextMenu = new Menu(null)
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(Translation.T("&Load Song"), "control.loadSelectedSong"),
                        new MenuItem(Translation.T("&Edit..."), "edit.showEditor"),
                        new MenuItem(Translation.T("&Rename..."), "edit.rename"),
                        new MenuItem(Translation.T("Create Cop&y..."), "edit.duplicate"),
                        new ColorMenu(_commandHandler, null, false),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("&Add Current Song"), "file.addCurrentSongToSetList"),
                        new MenuItem(Translation.T("Add Son&gs..."), "file.addSongsToSetList"),
                        new MenuItem(Translation.T("Add Brea&k..."), "file.addBreakToSetList"),
                        new MenuItem(Translation.T("Import Songs..."), "file.importSongsFromSetList"),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("&Sort by Program Number"), "edit.sortByProgramNumber"),
                        new MenuItem(Translation.T("Sort &by Name"), "edit.sortByName"),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("Re-ass&ign Program Numbers..."), "edit.reassignProgramNumbers"),
                        new MenuItem(Translation.T("Increment Pr&ogram Number"), "edit.incrementFine"),
                        new MenuItem(Translation.T("Decre&ment Program Number"), "edit.decrementFine"),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("Cu&t"), "edit.cut"),
                        new MenuItem(Translation.T("&Copy"), "edit.copy"),
                        new MenuItem(Translation.T("&Paste"), "edit.paste"),
                        new MenuItem(Translation.T("&Delete"), "edit.delete"),
                        new MenuSeparator(),
                        new CreateBindingMenuItem(),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("Adjust Grid Layout..."), "view.adjustLayout"),
                    }
                };
            }

            return _contextMenu;
        }

        public GridLayoutSettings LayoutSettings
        {
            // The setter applies the new settings at once through ApplyLayout, so assigning a
            // settings object refreshes fonts and grid metrics.
            get => _layoutSettings;
            set
            {
                _layoutSettings = value;
                ApplyLayout();
            }
        }

        private void ApplyLayout()
        {
            // The font face comes from theme data. Until OnLoadTheme runs, nothing is built, and
            // OnLoadTheme calls ApplyLayout again.
            if (_themeData == null)
                return;

            ItemNameFont = new Font(_themeData.FaceName, _layoutSettings.ItemNameFontSize, _layoutSettings.ItemNameFontBold);
            ProgramNumberFont = new Font(_themeData.FaceName, _layoutSettings.ProgramNumberFontSize, _layoutSettings.ProgramNumberFontBold);
            SectionTitleFont = new Font(_themeData.FaceName, _layoutSettings.SectionTitleFontSize, _layoutSettings.SectionTitleFontBold);
            OverridesFont = new Font(_themeData.FaceName, _layoutSettings.OverridesFontSize, _layoutSettings.OverridesFontBold);

            // The column width is the width of a fixed sample phrase in the item-name font, so
            // larger fonts widen the columns.
            var size1 = ItemNameFont.MeasureString("Measure this example");
            // Measures LinesPerItem lines of "X". For example, LinesPerItem 2 measures "X\nX", and
            // the row height becomes that height plus 21.
            var sizeN = ItemNameFont.MeasureString(string.Join("\n", Enumerable.Repeat("X", _layoutSettings.LinesPerItem)));

            var gridLayout = (VirtualListGridLayout)_gridView.ListLayout;
            gridLayout.AutoColumnWidth = size1.Width;
            gridLayout.RowHeight = sizeN.Height + 21;
            // The header height is one line of the section-title font plus 20.
            gridLayout.SectionHeaderHeight = SectionTitleFont.MeasureString("X").Height + 20;
            gridLayout.NumberOfColumns = _layoutSettings.NumberOfColumns;
            gridLayout.LayoutDirection = _layoutSettings.LayoutDirection;
        }

        // Commands
        [Topten.GuiKit.Command("edit.find")]
        public void OnFilter()
        {
            OnFilter(false);
        }

        public void OnFilter(bool closeOnEscape)
        {
            // The flag is remembered so that a later Escape in ApplyFilter knows whether to hide
            // the grid.
            _closeGridOnEscapeFilter = closeOnEscape;

            var mw = MainWindow.Instance;
            // Acts as a toggle: with quick entry inactive it starts filter entry, and otherwise it
            // ends whatever quick entry is active.
            if (mw.QuickController.GetMode() == QuickController.InputMode.Inactive)
            {
                MainWindow.Instance.QuickController.BeginTextEntry(ApplyFilter, Translation.T("Type to filter set list"));
            }
            else
            {
                mw.QuickController.SetMode(QuickController.InputMode.Inactive);
            }
        }

        [Topten.GuiKit.Command("view.adjustLayout")]
        void OnAdjustLayout()
        {
            // Settings preview live: each SettingsChanged event assigns a fresh settings object
            // and the grid relayouts at once.
            var dlg = new SetListGridLayoutSettingsDialog();

            // Put current values in there
            var originalSettings = LayoutSettings;
            dlg.NumberOfColumns = LayoutSettings.NumberOfColumns;
            dlg.SectionTitleFontSize = LayoutSettings.SectionTitleFontSize;
            dlg.SectionTitleFontBold = LayoutSettings.SectionTitleFontBold;
            dlg.ItemNameFontSize = LayoutSettings.ItemNameFontSize;
            dlg.ItemNameFontBold = LayoutSettings.ItemNameFontBold;
            dlg.ShowProgramNumbers = LayoutSettings.ShowProgramNumbers;
            dlg.ProgramNumberFontSize = LayoutSettings.ProgramNumberFontSize;
            dlg.ProgramNumberFontBold = LayoutSettings.ProgramNumberFontBold;
            dlg.ShowOverrides = LayoutSettings.ShowOverrides;
            dlg.OverridesFontSize = LayoutSettings.OverridesFontSize;
            dlg.OverridesFontBold = LayoutSettings.OverridesFontBold;
            dlg.LinesPerItem = LayoutSettings.LinesPerItem;
            dlg.LayoutDirection = LayoutSettings.LayoutDirection;


            dlg.SettingsChanged += () =>
            {
                // Update everything
                LayoutSettings = new GridLayoutSettings()
                {
                    NumberOfColumns = dlg.NumberOfColumns,
                    SectionTitleFontSize = dlg.SectionTitleFontSize,
                    SectionTitleFontBold = dlg.SectionTitleFontBold,
                    ItemNameFontSize = dlg.ItemNameFontSize,
                    ItemNameFontBold = dlg.ItemNameFontBold,
                    ShowProgramNumbers = dlg.ShowProgramNumbers,
                    ProgramNumberFontSize = dlg.ProgramNumberFontSize,
                    ProgramNumberFontBold = dlg.ProgramNumberFontBold,
                    ShowOverrides = dlg.ShowOverrides,
                    OverridesFontSize = dlg.OverridesFontSize,
                    OverridesFontBold = dlg.OverridesFontBold,
                    LinesPerItem = dlg.LinesPerItem,
                    LayoutDirection = dlg.LayoutDirection,
                };
            };

            // On cancel, revert
            if (!dlg.DoModal())
            {
                // Cancelling restores the settings that were in force before the dialog opened and
                // reapplies them.
                LayoutSettings = originalSettings;
            }
        }

        // IProvideCommandTarget
        Topten.GuiKit.ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            // Filtering and layout commands stay available at all times and run through this
            // panel's own command methods.
            if (id == "view.adjustLayout" || id == "edit.find")
                return _commandDispatcher;

            // If filtering, none of the other commands available
            if (_filteredItems != null)
                return null;

            return _commandHandler.GetCommandTarget();
        }

        void Topten.JsonKit.IJsonLoaded.OnJsonLoaded(Topten.JsonKit.IJsonReader r)
        {
            // Once JSON has filled in the persisted settings, fonts and metrics are rebuilt from
            // them. This still depends on theme data being present.
            ApplyLayout();
        }

        #region ISetListSite implementation

        SetList ISetListSite.GetSetList()
        {
            return _setList;
        }

        // Get the current selection
        IEnumerable<int> ISetListSite.SelectedIndicies
        {
            // These are grid indices. They match set list positions only while no filter is
            // active, which GetCommandTarget ensures for edit commands.
            get => _gridView.SelectedItems;
        }

        // Where a new song should be inserted
        int ISetListSite.InsertPosition
        {
            get
            {
                // With nothing selected, new songs are appended. For example, with 12 entries the
                // position is 12. Otherwise they go at the first selected index.
                if (!_gridView.SelectedItems.Any())
                    return _setList.Entries.Count;
                else
                    return _gridView.SelectedItems.First();
            }
        }

        void ISetListSite.ReloadData()
        {
            // Reloads only the grid. The filter state is left as it is, unlike the private
            // ReloadData.
            _gridView.ReloadData();
        }

        void ISetListSite.ActivateSelf()
        {
            // Brings the grid forward by running the main window's view command.
            MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("view.setListGrid", null);
        }

        string IViewWithBindingTarget.GetBindingTargetName()
        {
            // Bindings created from this view target the global view scope.
            return "global.view";
        }

        #endregion

        #region ThemeData
        /// <summary>
        /// Values read from the theme class. FaceName falls back to the system default font family
        /// when the theme gives none.
        /// </summary>
        class ThemeData
        {
            public IDrawable Background;
            public string FaceName = SystemMetrics.DefaultFont.FamilyName;

        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            // Theme data must be stored before ApplyLayout runs, because ApplyLayout returns early
            // without it.
            _themeData = GetThemeClass<ThemeData>();
            Background = _themeData.Background;

            ApplyLayout();
        }

        #endregion

        #region Layout Settings
        /// <summary>
        /// Serializable grid settings. Each field is stored under the JSON key in its attribute.
        /// </summary>
        public class GridLayoutSettings
        {
            [Topten.JsonKit.Json("numberOfColumns")]
            public int NumberOfColumns;

            [Topten.JsonKit.Json("sectionTitleFontSize")]
            public int SectionTitleFontSize;
            [Topten.JsonKit.Json("sectionTitleFontBold")]
            public bool SectionTitleFontBold;

            [Topten.JsonKit.Json("itemNameFontSize")]
            public int ItemNameFontSize;
            [Topten.JsonKit.Json("itemNameFontBold")]
            public bool ItemNameFontBold;

            [Topten.JsonKit.Json("showProgramNumbers")]
            public bool ShowProgramNumbers;

            [Topten.JsonKit.Json("programNumberFontSize")]
            public int ProgramNumberFontSize;
            [Topten.JsonKit.Json("programNumberFontBold")]
            public bool ProgramNumberFontBold;


            [Topten.JsonKit.Json("showOverrides")]
            public bool ShowOverrides;

            [Topten.JsonKit.Json("overridesFontSize")]
            public int OverridesFontSize;
            [Topten.JsonKit.Json("overridesFontBold")]
            public bool OverridesFontBold;


            [Topten.JsonKit.Json("linesPerItem")]
            public int LinesPerItem;

            [Topten.JsonKit.Json("layoutDirection")]
            public GridLayoutDirection LayoutDirection = GridLayoutDirection.AcrossThenDown;


            /// <summary>
            /// Shared default instance. Fields not set here, ShowProgramNumbers and ShowOverrides,
            /// default to false.
            /// </summary>
            public static GridLayoutSettings Defaults = new GridLayoutSettings()
            {
                NumberOfColumns = 0,
                SectionTitleFontSize = 18,
                SectionTitleFontBold = true,
                ItemNameFontSize = 18,
                ItemNameFontBold = true,
                ProgramNumberFontSize = 9,
                ProgramNumberFontBold = false,
                OverridesFontSize = 9,
                OverridesFontBold = false,
                LinesPerItem = 2,
                LayoutDirection = GridLayoutDirection.AcrossThenDown,
            };
        }
        #endregion

        #region Cells
        /// <summary>
        /// Program number label styled by the ".ProgramNumber" theme class, created with
        /// placeholder text until Init sets the real number.
        /// </summary>
        class ProgramLabel : TextView
        {
            public ProgramLabel() : base("X")
            {
                ThemeClass = ".ProgramNumber";
            }
        }


        /// <summary>
        /// Clickable song cell with a program number on the left and an overrides label laid over
        /// the whole cell.
        /// </summary>
        class SongCell : Button
        {
            bool _isCurrent;
            ProgramLabel _programLabel;
            TextView _overridesLabel;
            SetListSong _song;

            public SongCell()
                : base("")
            {
                ThemeClass = ".Item";
                TakesFocus = true;

                // Add program number
                _programLabel = new ProgramLabel();
                SubViews.Add(_programLabel);

                _overridesLabel = new TextView();
                _overridesLabel.ThemeClass = ".Overrides";
                SubViews.Add(_overridesLabel);
            }

            protected override object[] OnGetThemeTemplateArguments()
            {
                // Apply color binding
                if (_song != null && _song.Color != BasicColor.Default)
                {
                    // A song with a colour other than Default passes the matching background
                    // colour, looked up by the enum value, into the theme template.
                    return new object[] { BasicColors.BackgroundColors[(int)_song.Color] };
                }

                // Use shared data
                return base.OnGetThemeTemplateArguments();
            }

            public override void OnClick()
            {
                if (_song == null || _song.Owner == null)
                    return;

                // The song is loaded through its owning set list, so a cell whose song has no
                // owner, or has been retired, does nothing.
                _song.Owner.LoadSongInteractive(SwitchSongReason.RunCommand, _song, DelayLoadMode.Last, "(first)");

                // Close the Set List Grid
                var slg = SuperviewOfType<SetListGrid>();
                // A pinned grid stays open after a song is chosen. Otherwise it is hidden.
                if (slg != null && !slg.Pinned)
                    MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("view.hideSetListGrid", null);

                slg.FinishQuickEntry();
            }

            // Layout
            protected override void OnLayoutSubviews()
            {
                // The overrides label covers the whole cell. The program label takes a strip on
                // the left as wide as its preferred width.
                _overridesLabel.FramePixels = VisibleBoundsPixels;

                int programLabelWidth = _programLabel.Measure(DpiContent, MeasureKind.Preferred).Width;
                _programLabel.FramePixels = VisibleBoundsPixels.IntrudeLeft(programLabelWidth);

                if (_programLabel.Visible)
                {
                    // Equal left and right padding keeps the name clear of the program strip. For
                    // example, a 20-pixel label gives padding 26, 5, 26, 5.
                    Padding = new EdgeInsets(
                           _programLabel.Frame.Width + 6,
                           5,
                           _programLabel.Frame.Width + 6,
                           5
                    );
                }
                else
                {
                    Padding = new EdgeInsets(5);
                }
            }

            // Initialize with data
            public void Init(SetListGrid owner, SetListSong song, bool isCurrent)
            {
                // Every field is set again on each Init, because recycled cells keep whatever the
                // last song left in them.
                _programLabel.Text = ProgramNumber.Format(song.ProgramNumber);
                _programLabel.Visible = owner.LayoutSettings.ShowProgramNumbers;
                _overridesLabel.Text = song.OverridesString;
                _overridesLabel.Visible = owner.LayoutSettings.ShowOverrides;

                Font = owner.ItemNameFont;
                _programLabel.Font = owner.ProgramNumberFont;
                _overridesLabel.Font = owner.OverridesFont;
                Text = song.Name;
                MaxLines = owner.LayoutSettings.LinesPerItem;
                _song = song;
                // Setting IsCurrent reloads the theme, and that also picks up this song's colour
                // through OnGetThemeTemplateArguments.
                IsCurrent = isCurrent;

                // A new layout pass is needed because program-label visibility and width may have
                // changed since the cell was last used.
                InvalidateLayout();
            }

            // Update state as current
            public bool IsCurrent
            {
                get => _isCurrent;
                set
                {
                    // Setting the value reloads the theme even when it has not changed, so colours
                    // are refreshed every time it is assigned.
                    _isCurrent = value;
                    ApplyColors();
                }
            }

            void ApplyColors()
            {
                // A cell not yet attached to a superview skips the reload. Its theme loads when it
                // is attached.
                if (Superview != null)
                {
                    ReloadTheme();
                }
            }


            // Check for broadcast messages
            protected override void OnBroadcast(object obj)
            {
                // A play-state broadcast restyles the cell, since its theme may depend on playback
                // state.
                if (obj is int && ((int)obj == (int)ThemeBroadcast.PlayStateChanged))
                {
                    ApplyColors();
                }
            }


            protected override void OnLoadTheme()
            {
                base.OnLoadTheme();
                InvalidateLayout();
            }

            protected override void OnGeometryChanged(GeometryFlag flags)
            {
                base.OnGeometryChanged(flags);
                InvalidateLayout();
            }

            protected override void OnRetireView()
            {
                // Clearing the song on retirement makes a recycled cell inert until its next Init,
                // which OnClick checks.
                _song = null;
                base.OnRetireView();
            }
        }

        /// <summary>
        /// Section header cell for a set list break. The text is empty when no break is given.
        /// </summary>
        class TitleCell : TextView
        {
            public TitleCell() : base()
            {
                ThemeClass = ".Title";
                Width = -1;
                Height = -1;
            }

            public void Init(SetListGrid owner, SetListBreak title)
            {
                this.Text = title == null ? "" : title.Title;
                this.Font = owner.SectionTitleFont;
            }
        }
        #endregion

        /// <summary>
        /// Fonts built by ApplyLayout and read by every cell in Init. They stay null until theme
        /// data has loaded.
        /// </summary>
        Topten.GuiKit.Font SectionTitleFont;
        Topten.GuiKit.Font ItemNameFont;
        Topten.GuiKit.Font ProgramNumberFont;
        Topten.GuiKit.Font OverridesFont;

        /// <summary>
        /// Set by OnFilter. It decides whether Escape during filtering hides the grid.
        /// </summary>
        bool _closeGridOnEscapeFilter;
        private Topten.GuiKit.CommandDispatcher _commandDispatcher;
        private SetListCommandTarget _commandHandler;
        /// <summary>
        /// Null until OnLoadTheme runs. ApplyLayout checks it before building fonts.
        /// </summary>
        private ThemeData _themeData;
    }
}
