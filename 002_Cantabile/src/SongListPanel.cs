/*
 * Shows the songs of the current playlist as a virtual grid of buttons with section headers, a
 * fuzzy search filter and a layout the user can adjust. The panel follows the host's current
 * playlist: when that changes, every playlist handler is moved from the old playlist to the new
 * one and the list is rebuilt. Playlist and history events become matching VirtualList calls. As
 * the list's provider, the panel returns header or song views by index, from either the playlist
 * or the filtered list. Layout settings load from JSON but only become fonts and grid sizes once
 * the theme is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cantabile;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class SongListPanel : ItemSlotLayout, IVirtualListProvider, IProvideCommandTarget, IJsonLoaded, ISetListHost
{
    /// <summary>
    /// Playlist being shown, or null when the host has none; only OnSongChanged assigns it.
    /// </summary>
    Playlist _song;
    Button _pin;
    VirtualList _virtualList;
    string _filterText;
    /// <summary>
    /// Non-null only while a search filter is active; list indices then refer to this list rather
    /// than to the playlist's songs.
    /// </summary>
    List<SongPerformance> _filteredPrograms;
    /// <summary>
    /// Kept in step with _pin.StateChecked by the Pinned setter.
    /// </summary>
    bool _pinned;
    Menu _contextMenu;
    Font _songTitleFont;
    Font _programTitleFont;
    Font _programNameFont;
    Font _overridesFont;
    /// <summary>
    /// Set by ShowSearch and read by SetFilterText to decide whether ending the search hides the
    /// set list grid.
    /// </summary>
    bool _fromQuickWidget;
    CommandDispatcher _commandDispatcher;
    SetListEditor _contextMenuRightPart;
    ThemeData _theme;
    /// <summary>
    /// Lazily filled cache of per-colour item backgrounds indexed by (int)BasicColor, so colour
    /// values must stay below 15.
    /// </summary>
    ThemeDataItemBackground[] _itemBackgroundOptions = new ThemeDataItemBackground[15];
    /// <summary>
    /// Starts as the shared static default instance; the LayoutSettings setter replaces the
    /// reference and never changes the object's fields.
    /// </summary>
    ListLayoutSettings _optionsData = ListLayoutSettings.DefaultLayout;

    public SongListPanel()
    {
        // Setup
        Id = StringDecoder.GetString(1409909807);
        ThemeClass = StringDecoder.GetString(1409909807);
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;
        TakesFocus = true;
        _commandDispatcher = new CommandDispatcher(this);
        _contextMenuRightPart = new SetListEditor(this);

        _pin = new IconButton(StringDecoder.GetString(1409909821))
        {
            FireOnInitialClick = true,
            Width = 30,
            Height = AutoSize.FillParent,
            StateChecked = false,
            TooltipInfo = new ValueTooltipInfo(
                Localizer.Translate(StringDecoder.GetString(1409909851), null),
                Localizer.Translate(StringDecoder.GetString(1409909862), null)
                ),
            Click = OnAllOtherHeaderPressed,
            TakesFocus = false,
        };
        GetPanel().Gone = true;

        GetPanel().CenterContainer = new LinearLayout(Orientation.Horizontal)
        {
            InitSubViews = new View[]
            {
                new ItemSelectorPanel.PageSelectorItem(
                    Localizer.Translate(StringDecoder.GetString(1409909913), null),
                    new ScrollView
                    {
                        ThemeClass = null,
                        ContentView = _virtualList = new VirtualList()
                        {
                            ListLayout = new VirtualListGridLayout()
                            {
                                RowHeight = 72,
                            },
                            Width = AutoSize.FillParent,
                            Height = AutoSize.FillParent,
                            MultiSelect = true,
                        }
                    })
            }
        };
        GetPanel().SelectIndex(0);

        // The list asks this panel for counts and views once Provider is set; the OnSongChanged
        // call below then loads whatever playlist is current.
        _virtualList.Provider = this;
        _virtualList.ItemPadding = new EdgeInsets(5);

        // Subscribe to changes of the current song list

        AppHost.GetInstance().currentRackChanged.AddHandler(OnCurrentSongChanged, 0);

        // And changes to sets and programs

        OnSongChanged(AppHost.GetInstance().GetCurrentRack());
    }

    /// <summary>
    /// Both callers pass the host's current rack, so re-reading it below gives the same playlist as
    /// newSong.
    /// </summary>
    void OnSongChanged(Playlist newSong)
    {
        // Is it a change?
        if (_song == newSong)
            return;

        // Update
        if (_song != null)
        {
            // Handlers must come off the old playlist before _song is reassigned, or they would
            // stay attached and keep driving this list.
            Unsubscribe();
        }

        _song = AppHost.GetInstance().GetCurrentRack();

        if (_song != null)
        {
            // Subscribe
            Subscribe();
        }

        // Clears any filter and reloads every row, then selects the playlist's current track.
        PopulateProgramList();
        UpdateProgram();
    }

    public View GetPinButton()
    {
        return _pin;
    }

    protected override View FindViewToTakeFocus()
    {
        return _virtualList;
    }

    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        base.OnGeometryChanged(flags);

        // After a resize, scrolls so the current item stays in view.
        _virtualList.EnsureItemVisible(_virtualList.CurrentItem, 0);
    }

    // Enter the search text
    void SetFilterText(string text)
    {
        // This particular text does not change the filter; if the panel is unpinned and the search
        // began from the quick widget, it only hides the set list grid.
        if (text == StringDecoder.GetString(1409939974))
        {
            if (!Pinned && _fromQuickWidget)
            {
                var tabs = SuperviewOfType<RackTabsPanel>();
                tabs?.SetSetListGridVisible(false);
            }
            return;
        }

        // Maps "" to null so that an empty box and a cleared filter compare equal just below and
        // both mean no filter.
        if (String.IsNullOrEmpty(text))
            text = null;

        if (_filterText == text)
            return;

        // With no playlist the text is not stored, so a later call with the same text will still
        // build the filter.
        if (_song == null)
            return;

        // Store the text
        _filterText = text;

        // Create list of filtered programs
        if (_filterText != null)
        {
            // OfType drops section headers; each song is scored against the text, zero scores are
            // dropped and the rest sorted best first. Example: scores A 0.8, B 0, C 0.5 give [A,
            // C]; the sort is stable, so ties keep playlist order.
            _filteredPrograms = _song.GetSongs()
                .OfType<SongPerformance>()
                .Select(x => new SongScore<SongPerformance, double>(x, FuzzyScorer.ComputeSimilarity(x.GetSongName(), _filterText)))
                .Where(o => o.Score > 0)
                .OrderByDescending(x => x.Score)
                .Select(x => x.Song)
                .ToList();
        }
        else
        {
            _filteredPrograms = null;
        }

        // Re-layout the list
        _virtualList.ReloadData();

        if (_filteredPrograms != null)
        {
            // First item is always selected
            if (_filteredPrograms.Count > 0)
            {
                // Moves the current item to the best match; with no matches nothing is moved.
                _virtualList.MoveCurrentItem(0, SelectMode.MoveOnly, true, true);
            }
        }
        else
        {
            // Leaving search mode re-selects the playing track, unless ShowMainView is running,
            // which sets the flag to stop that call.
            if (!_updatingSongViewSelection)
            {
                UpdateProgram();
            }
        }
    }

    /// <summary>
    /// If ending text entry clears the filter during SetMode, the flag stops SetFilterText from
    /// calling UpdateProgram.
    /// </summary>
    void ShowMainView()
    {
        _updatingSongViewSelection = true;
        MainWindow2.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);
        _updatingSongViewSelection = false;
    }

    /// <summary>
    /// Resets filter state directly instead of through SetFilterText, so it also runs when no
    /// filter is active or when there is no playlist.
    /// </summary>
    void PopulateProgramList()
    {
        _filterText = null;
        _filteredPrograms = null;
        _virtualList.ReloadData();
        UpdateProgram();
    }

    protected override void OnFocusPresenceChanged()
    {
        // Any change of focus presence ends quick text entry before the base class handles the
        // change.
        MainWindow2.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);

        base.OnFocusPresenceChanged();
    }

    // Called when a change is made to the song list
    void OnProgramInserted(int index, ColoredItem obj)
    {
        // The index is a playlist index and is passed to the list unchanged; the next three
        // handlers do the same.
        _virtualList.InsertItem(index);
    }

    void OnProgramDeleted(int index, ColoredItem obj)
    {
        _virtualList.DeleteItem(index);
    }

    void OnProgramMoved(int oldIndex, int newIndex)
    {
        _virtualList.MoveItem(oldIndex, newIndex);
    }

    void OnProgramModified(int index, ColoredItem obj)
    {
        _virtualList.ReloadItem(index);
    }

    void OnProgramsChanging()
    {
    }

    void OnProgramsChanged()
    {
        // Raised for OrderChanged: a reorder rebuilds the whole list rather than moving single
        // rows.
        PopulateProgramList();
    }

    /// <summary>
    /// Raised for ReorderedItems with the previous current track; it ends search, turns off the old
    /// row and highlights the new one.
    /// </summary>
    void OnCurrentProgramChanged(int oldIndex, ColoredItem oldProgram)
    {
        if (_song == null)
            return;

        // Cancel any filter box
        MainWindow2.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);
        SetFilterText(null);

        // Update the program
        if (oldProgram != null)
        {
            // Looks up the old row by its playlist index; FindActiveItem returns null when that
            // row has no live view, so nothing is changed then.
            var row = _virtualList.FindActiveItem<SongItemView>(_song.GetSongs().IndexOf(oldProgram));
            if (row != null)
                row.SetActive(false);
        }
        UpdateProgram();
    }

    /// <summary>
    /// Highlights the playlist's current track and makes it the list's selected current item; it
    /// does nothing when there is no current track.
    /// </summary>
    void UpdateProgram()
    {
        if (_song == null)
            return;

        var program = _song.GetCurrentTrack();
        if (program != null)
        {
            var index = _song.GetSongs().IndexOf(program);
            // Scrolls only while the list is visible on screen.
            if (_virtualList.IsSuperVisible)
            {
                _virtualList.EnsureItemVisible(index, 0);
            }
            var row = _virtualList.FindActiveItem<SongItemView>(index);
            if (row != null)
                row.SetActive(true);
            _virtualList.MoveCurrentItem(index, SelectMode.Select, true, true);
        }
    }

    /// <summary>
    /// The filter is cleared first so that the item updates made during the history operation use
    /// playlist indices, and StartUpdates batches them until the matching finish call.
    /// </summary>
    void OnHistoryOperationStarting()
    {
        SetFilterText(null);
        _virtualList.StartUpdates();
    }

    void OnHistoryOperationFinished()
    {
        _virtualList.EndUpdates();
        // The selection is restored from the batched updates only when the list has some focus
        // presence; the item picker dialog is refreshed either way.
        if (_virtualList.ActiveFocusPresence != Presence.Absent)
        {
            _virtualList.UpdateSelectionToLastUpdate();
        }
        ItemPickerDialog3.RefreshIfOpen();
    }

    /// <summary>
    /// Looks up the theme class named from ResolvedThemeClass plus a suffix, with the colour's
    /// scheme name as argument, and caches the result in that colour's slot. Example: colour 3 uses
    /// slot 3 and ColorScheme.names[3]. A null result is not cached, so the lookup is repeated on
    /// the next draw.
    /// </summary>
    void ItemColorDraw(SongItemView view, DrawingContext dc, BasicColor color)
    {
        var background = _itemBackgroundOptions[(int)color];
        if (background == null)
        {
            _itemBackgroundOptions[(int)color] = background = Theme.GetClass<ThemeDataItemBackground>(
                ResolvedThemeClass + StringDecoder.GetString(1409909925),
                new object[] { ColorScheme.names[(int)color] });
        }
        if (background != null)
        {
            dc.DrawDrawable(background.Background, view.VisibleBounds);
        }
    }

    /// <summary>
    /// True only while ShowMainView is switching the quick controller off.
    /// </summary>
    bool _updatingSongViewSelection;

    // Detach from the song list
    void Unsubscribe()
    {
        // Must mirror Subscribe exactly: each of the nine handlers added there is removed here.
        _song.AddedItems.RemoveHandler(this.OnProgramInserted);
        _song.RemovedItems.RemoveHandler(this.OnProgramDeleted);
        _song.MovedIndices.RemoveHandler(this.OnProgramMoved);
        _song.ChangedItems.RemoveHandler(this.OnProgramModified);
        _song.ItemsRefreshed.RemoveAction(this.OnProgramsChanging);
        _song.OrderChanged.RemoveAction(this.OnProgramsChanged);
        _song.ReorderedItems.RemoveHandler(this.OnCurrentProgramChanged);
        _song.GetCommandHistory().ChangingHistory.RemoveAction(this.OnHistoryOperationStarting);
        _song.GetCommandHistory().ChangedHistory.RemoveAction(this.OnHistoryOperationFinished);
    }

    void Subscribe()
    {
        // Priority 0 is passed for every handler; the two history hooks attach to the playlist's
        // command history instead of the playlist.
        _song.AddedItems.AddHandler(this.OnProgramInserted, 0);
        _song.RemovedItems.AddHandler(this.OnProgramDeleted, 0);
        _song.MovedIndices.AddHandler(this.OnProgramMoved, 0);
        _song.ChangedItems.AddHandler(this.OnProgramModified, 0);
        _song.ItemsRefreshed.AddAction(this.OnProgramsChanging, 0);
        _song.OrderChanged.AddAction(this.OnProgramsChanged, 0);
        _song.ReorderedItems.AddHandler(this.OnCurrentProgramChanged, 0);
        _song.GetCommandHistory().ChangingHistory.AddAction(this.OnHistoryOperationStarting, 0);
        _song.GetCommandHistory().ChangedHistory.AddAction(this.OnHistoryOperationFinished, 0);
    }

    /// <summary>
    /// Saved to JSON; while pinned, clicking a song leaves the set list grid open.
    /// </summary>
    [Json("pinned")]
    public bool Pinned
    {
        get
        {
            return _pinned;
        }
        set
        {
            if (_pinned != value)
            {
                _pinned = value;
                // Keeps the pin button's checked state matching the flag, also when the value
                // comes from JSON.
                _pin.StateChecked = value;
            }
        }
    }

    void OnAllOtherHeaderPressed()
    {
        // Click handler of the pin button, which toggles pinning.
        Pinned = !Pinned;
    }

    void OnCurrentSongChanged(Playlist song)
    {
        // The event's argument is ignored and the host's current rack is read again.
        OnSongChanged(AppHost.GetInstance().GetCurrentRack());
    }

    void IVirtualListProvider.SetList(VirtualList list)
    {
    }

    /// <summary>
    /// Zero rows without a playlist; otherwise the filtered count while searching, or every
    /// playlist entry, headers included.
    /// </summary>
    int IVirtualListProvider.GetItemCount()
    {
        if (_song == null)
            return 0;

        if (_filteredPrograms == null)
        {
            return _song.GetSongs().Count;
        }

        return _filteredPrograms.Count;
    }

    Size IVirtualListProvider.GetItemSize(int index)
    {
        // The grid layout sizes every cell from its column width and row height, so per-item
        // sizes are not asked for.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Filtered results hold only songs, so search mode shows no headers.
    /// </summary>
    bool IVirtualListProvider.IsHeaderItem(int index)
    {
        if (_filteredPrograms != null)
            return false;
        else
            return _song.GetSongs()[index] is TitleModel;
    }

    /// <summary>
    /// Views are recycled through GetReusableView; a new view is made only when none is free, and
    /// each Bind marks the row current when its song is the playlist's current track.
    /// </summary>
    View IVirtualListProvider.GetItemView(int index)
    {
        // Search mode
        if (_filteredPrograms != null)
        {
            var btn = _virtualList.GetReusableView<SongItemView>();
            if (btn == null)
                btn = new SongItemView();
            btn.Bind(this, _filteredPrograms[index], _song.GetCurrentTrack() == _filteredPrograms[index]);
            return btn;
        }

        var item = _song.GetSongs()[index];
        if (item is TitleModel title)
        {
            var header = _virtualList.GetReusableView<SectionHeaderView>();
            if (header == null)
                header = new SectionHeaderView();
            header.Bind(this, title);
            return header;
        }
        else if (item is SongPerformance song)
        {
            var btn = _virtualList.GetReusableView<SongItemView>();
            if (btn == null)
                btn = new SongItemView();
            btn.Bind(this, song, _song.GetCurrentTrack() == song);
            return btn;
        }

        // Entries that are neither headers nor songs get no view.
        return null;
    }

    string IVirtualListProvider.GetItemAutomationText(int index)
    {
        return null;
    }

    protected override void OnContextMenu(PointerKind kind, View source, Topten.GuiKit.Vector? pos)
    {
        // A menu opened from the keyboard has no position, so it is placed at x 120 level with the
        // centre of the current item, converted to this panel's coordinates; with no current item
        // it falls back to (5,5).
        if (!pos.HasValue && _virtualList.CurrentItem != -1)
        {
            var rc = _virtualList.GetItemRect(_virtualList.CurrentItem);
            pos = new Topten.GuiKit.Vector(120, _virtualList.ConvertCoordsTo(this, rc.Center).Y);
        }

        TrackPopupMenu(GetContextMenu(), pos ?? new Topten.GuiKit.Vector(5, 5), kind);
    }

    Menu GetContextMenu()
    {
        // Built once and reused; each item carries a command string that GetCommandTarget routes,
        // and both ColorMenu entries share the set list editor.
        if (_contextMenu == null)
        {
            _contextMenu = new Menu
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409909944), null), StringDecoder.GetString(1410050173)),
                    new ColorMenu(_contextMenuRightPart, null, false, null),

                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409909956), null), StringDecoder.GetString(1410041178)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409980028), null), StringDecoder.GetString(1410041215)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409912437), null), StringDecoder.GetString(1410041279)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409909980), null), StringDecoder.GetString(1410041336)),

                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910006), null), StringDecoder.GetString(1409991600)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910544), null), StringDecoder.GetString(1409991660)),

                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910564), null), StringDecoder.GetString(1409991195)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910600), null), StringDecoder.GetString(1410041378)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910632), null), StringDecoder.GetString(1410041401)),

                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057334), null), StringDecoder.GetString(1410057347)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057356), null), StringDecoder.GetString(1410057368)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910664), null), StringDecoder.GetString(1410057439)),

                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910684), null), StringDecoder.GetString(1409910712)),

                    new MenuSeparator(),
                    new BindingMenuItem(),

                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976503), null), StringDecoder.GetString(1409991012)),
                    new ColorMenu(_contextMenuRightPart, null, false, null),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976518), null), StringDecoder.GetString(1410057984)),

                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409910747), null), StringDecoder.GetString(1409910775)),
                }
            };
        }

        return _contextMenu;
    }

    [Json("layout")]
    public ListLayoutSettings LayoutSettings
    {
        // Saved to JSON; the setter applies the new settings right away.
        get => _optionsData;
        set
        {
            _optionsData = value;
            ApplyLayoutSettings();
        }
    }

    /// <summary>
    /// Turns the settings into fonts and grid sizes. It does nothing until OnLoadTheme has set
    /// _theme, and that is why OnLoadTheme and OnJsonLoaded call it again.
    /// </summary>
    void ApplyLayoutSettings()
    {
        // Update fonts
        if (_theme == null)
            return;
        _songTitleFont = new Font(_theme.FaceName, _optionsData.ItemNameFontSize, _optionsData.itemNameFontBold);
        _programTitleFont = new Font(_theme.FaceName, _optionsData.programNumberFontSize, _optionsData.ProgramNumberFontBold);
        _programNameFont = new Font(_theme.FaceName, _optionsData.SectionTitleFontSize, _optionsData.SectionTitleFontBold);
        _overridesFont = new Font(_theme.FaceName, _optionsData.OverridesFontSize, _optionsData.OverridesFontBold);

        // Calculate some sizes
        var songTitleSize = _songTitleFont.MeasureString(StringDecoder.GetString(1409910287));
        // Item height is measured as LinesPerItem copies of a sample string joined together, using
        // the song title font that Bind gives each item's text.
        var programTitleSize = _songTitleFont.MeasureString(String.Join(StringDecoder.GetString(1410044549), System.Linq.Enumerable.Repeat(StringDecoder.GetString(1410052408), _optionsData.LinesPerItem)));

        // Update Layout
        var layout = (VirtualListGridLayout)_virtualList.ListLayout;
        layout.AutoColumnWidth = songTitleSize.Width;
        // Rows get 21 units beyond the measured text. Example: two lines measuring 48 give a row
        // height of 69. Section headers get 20 units beyond one line in the section title font.
        layout.RowHeight = programTitleSize.Height + 21;
        layout.SectionHeaderHeight = _programNameFont.MeasureString(StringDecoder.GetString(1410052408)).Height + 20;
        layout.NumberOfColumns = _optionsData.NumberOfColumns;
        layout.LayoutDirection = _optionsData.LayoutDirection;
    }

    [Topten.GuiKit.Command("edit.find")]
    public void ShowSearch()
    {
        ShowSearch(false);
    }

    /// <summary>
    /// Toggles search: if quick entry is inactive it starts text entry, and every text change goes
    /// to SetFilterText; otherwise it ends the entry already running.
    /// </summary>
    public void ShowSearch(bool fromQuickWidget)
    {
        _fromQuickWidget = fromQuickWidget;

        // Activate quick control handling mode
        var qc = MainWindow2.Instance.QuickController;
        if (qc.GetMode() == QuickController.InputMode.Inactive)
        {
            // Activate quick control
            qc.BeginTextEntry((x) => SetFilterText(x), Localizer.Translate(StringDecoder.GetString(1409910308), null));
        }
        else
        {
            qc.SetMode(QuickController.InputMode.Inactive);
        }
    }

    [Topten.GuiKit.Command("view.adjustLayout")]
    void LayoutButton()
    {
        var dlg = new LayoutDialogContext();
        dlg.Owner = this;
        dlg.Dialog = new GridSettingsDialog();
        var save = LayoutSettings;
        dlg.Dialog.SetColumnCount(LayoutSettings.NumberOfColumns);
        dlg.Dialog.SetColumnWidth(LayoutSettings.SectionTitleFontSize);
        dlg.Dialog.SetFitToWidth(LayoutSettings.SectionTitleFontBold);
        dlg.Dialog.SetRowHeight(LayoutSettings.ItemNameFontSize);
        dlg.Dialog.SetShowGrid(LayoutSettings.itemNameFontBold);
        dlg.Dialog.SetSnap(LayoutSettings.ShowProgramNumbers);
        dlg.Dialog.SetGapX(LayoutSettings.programNumberFontSize);
        dlg.Dialog.SetGapAuto(LayoutSettings.ProgramNumberFontBold);
        dlg.Dialog.SetHidden(LayoutSettings.ShowOverrides);
        dlg.Dialog.SetGapY(LayoutSettings.OverridesFontSize);
        dlg.Dialog.SetCenter(LayoutSettings.OverridesFontBold);
        dlg.Dialog.SetSpan(LayoutSettings.LinesPerItem);
        dlg.Dialog.SetDirection(LayoutSettings.LayoutDirection);
        dlg.Dialog.AddChangedHandler(dlg.Apply);
        // Apply always assigns a fresh settings object, so save still holds the old values and
        // cancelling restores them.
        if (!dlg.Dialog.DoModal())
        {
            LayoutSettings = save;
        }
    }

    /// <summary>
    /// Two commands always go to the dispatcher built on this panel. While a filter is active every
    /// other command gets no target, because the set list editor works with playlist indices.
    /// </summary>
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string command)
    {
        if (command == StringDecoder.GetString(1409910775) || command == StringDecoder.GetString(1409992201))
        {
            return _commandDispatcher;
        }

        if (_filteredPrograms != null)
            return null;

        return _contextMenuRightPart.GetCommandTarget();
    }

    void IJsonLoaded.OnJsonLoaded(IJsonReader r)
    {
        // Applies the loaded layout; before the theme loads this does nothing, and OnLoadTheme
        // applies it later.
        ApplyLayoutSettings();
    }

    Playlist ISetListHost.GetSetList()
    {
        return _song;
    }

    IEnumerable<int> ISetListHost.GetSelectedIndices()
    {
        return _virtualList.SelectedItems;
    }

    /// <summary>
    /// Inserts before the first selected index, or appends when nothing is selected. Example:
    /// selection {2,5} gives 2, and an empty selection in a playlist of 10 gives 10.
    /// </summary>
    int ISetListHost.GetInsertIndex()
    {
        if (!_virtualList.SelectedItems.Any())
            return _song.GetSongs().Count;
        return _virtualList.SelectedItems.First();
    }

    /// <summary>
    /// Inserts after the last selected index as SelectedItems yields it. Example: selection {2,5}
    /// gives 6; with nothing selected it appends.
    /// </summary>
    int ISetListHost.GetInsertAfterIndex()
    {
        if (!_virtualList.SelectedItems.Any())
            return _song.GetSongs().Count;
        return _virtualList.SelectedItems.Last() + 1;
    }

    void ISetListHost.ResetFilter()
    {
        // Only reloads the rows; _filterText and _filteredPrograms are left unchanged.
        _virtualList.ReloadData();
    }

    void ISetListHost.InvokeSetListCommand()
    {
        MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410041079), null);
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // The theme has to be read before the fonts are built, because every font uses its face
        // name.
        _theme = GetThemeClass<ThemeData>();
        Background = _theme.Background;
        ApplyLayoutSettings();
    }

    // Button for a song in the list
    sealed class SongItemView : Button
    {
        bool _isActive;
        ProgramNumberView _programIcon;
        TextView _overridesText;
        /// <summary>
        /// Song bound by Bind; set to null when the view is retired, so a recycled view ignores
        /// clicks until it is bound again.
        /// </summary>
        SongPerformance _loadedPreset;

        public SongItemView()
            : base(string.Empty)
        {
            ThemeClass = StringDecoder.GetString(1409979094);
            TakesFocus = true;
            _programIcon = new ProgramNumberView();
            SubViews.Add(_programIcon);

            _overridesText = new TextView()
            {
                ThemeClass = StringDecoder.GetString(1409909784)
            };

            SubViews.Add(_overridesText);
        }

        protected override void OnDraw(DrawingContext dc)
        {
            // Colour 0 gets no tinted background; other colours have the panel draw a cached
            // themed background under the normal button drawing.
            if (_loadedPreset.GetColor() != 0)
                SuperviewOfType<SongListPanel>().ItemColorDraw(this, dc, _loadedPreset.GetColor());
            base.OnDraw(dc);
        }

        public override void OnClick()
        {
            // Unbound views and songs with no owner do nothing on click.
            if (_loadedPreset == null || _loadedPreset.GetOwner() == null)
                return;

            // An unpinned panel hides the set list grid before the song loads.
            if (!SuperviewOfType<SongListPanel>()._pin.StateChecked)
                SuperviewOfType<RackTabsPanel>().SetSetListGridVisible(false);

            // Load the song
            _loadedPreset.GetOwner().LoadTrack(LoadTarget.UserAction, _loadedPreset, LoadMode.Instant, StringDecoder.GetString(1410044173), null);

            // Clear the search filter
            SuperviewOfType<SongListPanel>()?.ShowMainView();
        }

        protected override void OnLayoutSubviews()
        {
            _overridesText.FramePixels = VisibleBoundsPixels;

            int statusIconWidth = _programIcon.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue).Width;
            // The program icon takes its preferred width at the left edge of the visible bounds.
            _programIcon.FramePixels = VisibleBoundsPixels.IntrudeLeft(statusIconWidth);

            if (_programIcon.Visible)
            {
                // Both sides get the icon width plus 6, so the title stays centred. Example: icon
                // 20 gives padding 26 left and right and 5 top and bottom.
                Padding = new EdgeInsets(_programIcon.Frame.Width + 6, 5, _programIcon.Frame.Width + 6, 5);
            }
            else
            {
                Padding = new EdgeInsets(5);
            }
        }

        /// <summary>
        /// Copies fonts and visibility from the panel's current layout each time, so views bind
        /// correctly after the layout changes.
        /// </summary>
        public void Bind(SongListPanel page, SongPerformance program, bool current)
        {
            _programIcon.Text = ProgramNumbers.Format(program.GetBankedProgramNumber());
            _programIcon.Visible = page.LayoutSettings.ShowProgramNumbers;

            // Setup the overrides text
            _overridesText.Text = program.GetOverrideText();
            _overridesText.Visible = page.LayoutSettings.ShowOverrides;

            Font = page._songTitleFont;
            _programIcon.Font = page._programTitleFont;
            _overridesText.Font = page._overridesFont;
            Text = program.GetSongName();
            MaxLines = page.LayoutSettings.LinesPerItem;
            _loadedPreset = program;
            SetActive(current);

            StateChecked = current;

            InvalidateLayout();
        }

        public bool IsActive()
        {
            return _isActive;
        }

        /// <summary>
        /// The checked state follows the active flag, so the current song is drawn checked.
        /// </summary>
        public void SetActive(bool active)
        {
            _isActive = active;
            StateChecked = IsActive();
        }

        void AdjustThemeChanged()
        {
            if (Superview != null)
            {
                ReloadTheme();
            }
        }

        /// <summary>
        /// An int broadcast of 1 reloads the theme, but only while the view is attached to a
        /// superview.
        /// </summary>
        protected override void OnBroadcast(object data)
        {
            if (data is int code)
            {
                if (code == 1)
                    AdjustThemeChanged();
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

        /// <summary>
        /// Drops the song reference before the view goes back for reuse.
        /// </summary>
        protected override void OnRetireView()
        {
            _loadedPreset = null;
            base.OnRetireView();
        }
    }

    // Program number label
    sealed class ProgramNumberView : TextView
    {
        /// <summary>
        /// Starts with sample text, the same string ApplyLayoutSettings measures for line height.
        /// </summary>
        public ProgramNumberView()
            : base(StringDecoder.GetString(1410052408))
        {
            ThemeClass = StringDecoder.GetString(1409909765);
        }
    }

    // Options Data (serializable to JSON)
    public sealed class ListLayoutSettings
    {
        [Json("numberOfColumns")]
        public int NumberOfColumns;
        [Json("sectionTitleFontSize")]
        public int SectionTitleFontSize;
        [Json("sectionTitleFontBold")]
        public bool SectionTitleFontBold;
        [Json("itemNameFontSize")]
        public int ItemNameFontSize;
        [Json("itemNameFontBold")]
        public bool itemNameFontBold;
        [Json("showProgramNumbers")] 
        public bool ShowProgramNumbers;
        [Json("programNumberFontSize")] 
        public int programNumberFontSize;
        [Json("programNumberFontBold")] 
        public bool ProgramNumberFontBold;
        [Json("showOverrides")] 
        public bool ShowOverrides;
        [Json("overridesFontSize")] 
        public int OverridesFontSize;
        [Json("overridesFontBold")] 
        public bool OverridesFontBold;
        [Json("linesPerItem")] 
        public int LinesPerItem;
        [Json("layoutDirection")] 
        public GridLayoutDirection LayoutDirection = GridLayoutDirection.AcrossThenDown;

        /// <summary>
        /// One static object shared by every panel until its settings are first replaced.
        /// </summary>
        public static ListLayoutSettings DefaultLayout = new ListLayoutSettings()
        {
            NumberOfColumns = 0,
            SectionTitleFontSize = 18,
            SectionTitleFontBold = true,
            ItemNameFontSize = 18,
            itemNameFontBold = true,
            programNumberFontSize = 9,
            ProgramNumberFontBold = false,
            OverridesFontSize = 9,
            OverridesFontBold = false,
            LinesPerItem = 2,
            LayoutDirection = GridLayoutDirection.AcrossThenDown,
        };
    }

    // Holds the layout dialog and the panel it was invoked for
    sealed class LayoutDialogContext
    {
        public SongListPanel Owner;
        public GridSettingsDialog Dialog;

        /// <summary>
        /// Builds a new settings object from the dialog on each change instead of editing the
        /// current one, so the copy kept by LayoutButton stays intact.
        /// </summary>
        internal void Apply()
        {
            Owner.LayoutSettings = new ListLayoutSettings()
            {
                NumberOfColumns = Dialog.GetColumnCount(),
                SectionTitleFontSize = Dialog.GetColumnWidth(),
                SectionTitleFontBold = Dialog.GetFitToWidth(),
                ItemNameFontSize = Dialog.GetRowHeight(),
                itemNameFontBold = Dialog.GetShowGrid(),
                ShowProgramNumbers = Dialog.GetSnap(),
                programNumberFontSize = Dialog.GetGapX(),
                ProgramNumberFontBold = Dialog.GetGapAuto(),
                ShowOverrides = Dialog.GetHidden(),
                OverridesFontSize = Dialog.GetGapY(),
                OverridesFontBold = Dialog.GetCenter(),
                LinesPerItem = Dialog.GetSpan(),
                LayoutDirection = Dialog.GetDirection()
            };
        }
    }

    // Section title view
    sealed class SectionHeaderView : TextView
    {
        public SectionHeaderView()
        {
            ThemeClass = StringDecoder.GetString(1410052082);
            Width = AutoSize.FillParent;
            Height = AutoSize.FillParent;
        }

        /// <summary>
        /// A null title shows empty text; the font comes from the panel's section title font.
        /// </summary>
        public void Bind(SongListPanel owner, TitleModel title)
        {
            Text = title == null ? string.Empty : title.Title;
            Font = owner._programNameFont;
        }
    }

    class ThemeData
    {
        public IDrawable Background;
        /// <summary>
        /// Starts as the system default font family, and every layout font uses it.
        /// </summary>
        public string FaceName = SystemMetrics.DefaultFont.FamilyName;
    }

    class ThemeDataItemBackground
    {
        public IDrawable Background;
    }
}
