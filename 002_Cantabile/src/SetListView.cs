/*
 * Shows the host's current set list in a virtual list, with an info link and a dropdown header
 * above it, and keeps the list in step with the model. When the host reports a new set list,
 * OnSetListChanged moves the model-event handlers from the old list to the new one. Insert,
 * delete, move and update events then become the same calls on the virtual list, and undo-history
 * changes bracket them with StartUpdates and EndUpdates. The view is its own list provider, and
 * the _filteredSongs field switches it between two modes: all songs plus a trailing placeholder
 * row, or quick-find matches only. Editing commands go through a SetListEditor, which reads the
 * set list, the selection and the insert points back through the ISetListHost members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;

public sealed partial class SetListView : LinearLayout, IVirtualListProvider, IVirtualListProviderWithMoveSupport, IProvideCommandTarget, IPathChecker, IDropHandler, ISetListHost, IAutoScrollSettings, IStreamProvider
{
    /// <summary>
    /// Theme values looked up by class name in OnLoadTheme; Selection is handed to the list as the
    /// drawable painted over the combined selection.
    /// </summary>
    class ThemeData
    {
        public IDrawable Selection;
    }
    /// <summary>
    /// Null until OnLoadTheme has run.
    /// </summary>
    ThemeData _themeData;

    /// <summary>
    /// Current quick-find text, or null when no filter is active; PerformFilter compares against it
    /// to skip repeated requests.
    /// </summary>
    string _filterPattern;
    /// <summary>
    /// When non-null, the list shows only these songs, ranked by score, and row indices index into
    /// this list rather than into GetSongs(); null means unfiltered mode, where row i is set list
    /// item i.
    /// </summary>
    List<SongPerformance> _filteredSongs;
    /// <summary>
    /// Taken from the host in OnSetListChanged; null until a set list is current, which most
    /// provider methods check before indexing.
    /// </summary>
    Playlist _setList;
    VirtualList _songList;
    DropdownRow _toolbar;
    SetListEditor _editor;
    /// <summary>
    /// Receives commands from three named sources in GetCommandTarget, whether or not a filter is
    /// active.
    /// </summary>
    CommandDispatcher _commandTarget;
    /// <summary>
    /// Built on the first context menu request by SetListPopupMenu and reused afterwards.
    /// </summary>
    Menu _contextMenu;

    public SetListView()
        : base(Orientation.Vertical)
    {
        // Id, ThemeClass and the ThemeData lookup in OnLoadTheme all use the same decoded name.
        Id = StringDecoder.GetString(1409910483);
        ThemeClass = StringDecoder.GetString(1409910483);
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;
        // Drag and drop onto the view is handled by this class's own IDropHandler members.
        DropHandler = this;

        _commandTarget = new CommandDispatcher(this);
        // The editor is created with this view as its host, so it can call back into the
        // ISetListHost members below.
        _editor = new SetListEditor(this);

        // Info link shown above the list
        var linkPanel = new LinkPanel();
        linkPanel.SetMessage(Localizer.Translate(StringDecoder.GetString(1409910496), null));
        linkPanel.SetMask(16u);
        linkPanel.SetUrl(StringDecoder.GetString(1409923386));

        // Set list header row
        _toolbar = new DropdownRow();
        // BuildHeader is the label action and pops up the set list picker under the toolbar; the
        // dropdown action opens the panel menu.
        _toolbar.SetLabelAction(BuildHeader);
        _toolbar.SetDropdownAction(ShowPanelMenu);
        _toolbar.SetDropdownTooltip(new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409923442), null), Localizer.Translate(StringDecoder.GetString(1409923462), null)));

        // Init sub-views
        InitSubViews =
            [
                linkPanel,

                _toolbar,

                // Create scroller
                new ScrollView()
                {
                    ThemeClass = null,
                    ContentView = _songList = new VirtualList()
                    {
                        Width = AutoSize.FillParent,
                        Height = AutoSize.FillParent,
                        MultiSelect = true,
                    }
                },
            ];

        // Init song list
        _songList.Provider = this;

        // Register to load new set lists when changed
        AppHost.GetInstance().currentRackChanged.AddHandler(OnSetListChanged, 0);
        // OnSetListChanged is registered on the line above and swaps the model; this rack state
        // event only refreshes the header text through OnSetListFileChanged.
        AppHost.GetInstance().rackStateEvent.AddAction(OnSetListFileChanged, 0);

        Tag = new KeyedValues(StringDecoder.GetString(1410067877), new string[]
            {
                StringDecoder.GetString(1409923500),
                StringDecoder.GetString(1410048689),
                StringDecoder.GetString(1410048751),
                StringDecoder.GetString(1410048658)
            });

        // The host's canLoadRack hook is set to ResolveMissingFiles, which returns false only when
        // the user cancels the file remap dialog.
        AppHost.GetInstance().canLoadRack = ResolveMissingFiles;
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // Runs after base.OnLoadTheme so the theme is loaded before the class lookup; the
        // Selection drawable is then passed on to the list.
        _themeData = Theme.GetClass<ThemeData>(StringDecoder.GetString(1409910483));
        _songList.CombinedSelectionPostDrawable = _themeData.Selection;
    }

    /// <summary>
    /// Applies quick-find text. Blank text becomes null. When the text matches, and when no set
    /// list exists, the call ends early. Otherwise each song gets a fuzzy score and zero scores are
    /// dropped. Example: songs scoring 0.8, 0 and 0.3 give two rows, with the 0.8 song first.
    /// Section titles are never matched, because OfType keeps only SongPerformance items.
    /// </summary>
    void PerformFilter(string filter)
    {
        // Input equal to this one fixed decoded string is ignored, leaving the current filter in
        // place.
        if (filter == StringDecoder.GetString(1409939974))
            return;

        if (string.IsNullOrEmpty(filter))
            filter = null;

        // This makes PerformFilter(null), which many handlers call, cost nothing when no filter is
        // active.
        if (_filterPattern == filter)
            return;

        // The pattern is not stored without a set list, so the same text applies once a list
        // exists.
        if (_setList == null)
            return;

        _filterPattern = filter;

        if (_filterPattern != null)
        {
            _filteredSongs = _setList.GetSongs().OfType<SongPerformance>()
                .Select(x => new SongScore<SongPerformance, double>(x, FuzzyScorer.ComputeSimilarity(x.GetSongName(), _filterPattern)))
                .Where(x => x.Score > 0).OrderByDescending(x => x.Score).Select(o => o.Song).ToList();
        }
        else
        {
            _filteredSongs = null;
        }

        // The reload must come before the selection moves, because the row count differs between
        // filtered and unfiltered mode.
        _songList.ReloadData();
        if (_filteredSongs != null)
        {
            if (_filteredSongs.Count > 0)
                _songList.MoveCurrentItem(0, SelectMode.Set);
        }
        else
        {
            // Leaving filter mode returns the selection and scroll position to the loaded song.
            ScrollToLoadedSong();
        }
    }

    protected override void OnPreviewKey(Key k)
    {
        if (k.IsPress)
        {
            // Return is consumed here whether or not anything happens, so it never reaches
            // base.OnPreviewKey.
            if (k.KeyCode == KeyCode.Return)
            {
                if (_songList.SelectedItems.Count() == 1)
                {
                    // In filter mode the selected row indexes _filteredSongs, not the set list.
                    if (_filteredSongs != null)
                    {
                        ActivateItem(_filteredSongs[_songList.SelectedItems.First()]);
                        return;
                    }

                    // When the editor reports no single song index, ActivateItem(null) adds songs
                    // from the library. A section title at the index falls through and does
                    // nothing.
                    int index = GetSelectionState().GetSingleSelectionIndex();
                    if (index >= 0)
                    {
                        if (_setList.GetSongs()[index] is SongPerformance)
                        {
                            ActivateItem((SongPerformance)_setList.GetSongs()[index]);
                            return;
                        }
                    }
                    else
                        ActivateItem(null);
                }
                return;
            }

            // Only in unfiltered mode. Row 0 is set, then the selection is extended with
            // SelectMode.Add to row Count-1, the last song. With 5 songs that is rows 0 to 4; the
            // placeholder row 5 is left out. The list then scrolls back to the top.
            if (_filteredSongs == null && k.CharCode == 'A' && Topten.GuiKit.Keyboard.IsKeyPressed(Topten.GuiKit.KeyCode.Control) && _setList != null && _setList.GetSongs().Count > 0)
            {
                _songList.MoveCurrentItem(0, SelectMode.Set);
                _songList.MoveCurrentItem(_setList.GetSongs().Count - 1, SelectMode.Add);
                _songList.EnsureItemVisible(0);
                return;
            }
        }
        base.OnPreviewKey(k);
    }

    /// <summary>
    /// A null item comes from the placeholder row or from Return without a single song index, and
    /// it adds songs from the library. Any other item is loaded as a song with a manual, instant
    /// load.
    /// </summary>
    void ActivateItem(ColoredItem item)
    {
        if (item == null)
        {
            GetSelectionState().AddSongsToSetListFromLibrary();
            return;
        }
        SongPerformance song = item as SongPerformance;
        _setList.LoadTrack(LoadTarget.Manual, song, Cantabile.LoadMode.Instant, StringDecoder.GetString(1410044173), null);
    }

    void OnInsertItem(int index, ColoredItem item)
    {
        // In unfiltered mode row i is set list item i, so each model change maps to the same index
        // on the virtual list.
        _songList.InsertItem(index);
    }

    void OnDeleteItem(int index, ColoredItem item)
    {
        _songList.DeleteItem(index);
    }

    void OnMoveItem(int fromIndex, int toIndex)
    {
        _songList.MoveItem(fromIndex, toIndex);
    }

    void OnUpdateItem(int index, ColoredItem item)
    {
        // Only the changed row is reloaded, so the rest of the list keeps its views and scroll
        // position.
        _songList.ReloadItem(index);
    }

    void OnItemModified()
    {
        // Only the row showing the current track gets its text refreshed, and only if that row has
        // a live view; FindActiveItem returns null for rows that are scrolled out.
        int index = _setList.GetSongs().IndexOf(_setList.GetCurrentTrack());
        if (index >= 0)
        {
            var v = _songList.FindActiveItem<SetListItemView>(index);
            v?.UpdateText();
        }
    }

    /// <summary>
    /// Unlike PerformFilter(null), this does not need a set list and does not scroll; it always
    /// reloads, so the row count is read again from the current state.
    /// </summary>
    void ResetFilter()
    {
        _filterPattern = null;
        _filteredSongs = null;
        _songList.ReloadData();
    }

    protected override void OnFocusPresenceChanged()
    {
        // Any change in focus presence ends quick-find text entry before the base handling runs.
        MainWindow2.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);
        base.OnFocusPresenceChanged();
    }

    void OnCollectionChanged()
    {
        // A changed order makes the filtered list stale, so the view drops back to showing every
        // song.
        ResetFilter();
    }

    /// <summary>
    /// Ends text entry and clears the filter, so the index lookup below is a row index. The
    /// reported item's row loses its highlight, and ScrollToLoadedSong then highlights the current
    /// track's row. When the item is the previously loaded song, the highlight therefore moves to
    /// the new one.
    /// </summary>
    void OnItemSelectionChanged(int index, ColoredItem item)
    {
        MainWindow2.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);
        PerformFilter(null);

        if (item != null)
        {
            var v = _songList.FindActiveItem<SetListItemView>(_setList.GetSongs().IndexOf(item));
            if (v != null)
            {
                v.SetHighlight(false);
            }
        }
        ScrollToLoadedSong();
    }

    void ScrollToLoadedSong()
    {
        // Does nothing in filter mode, because set list indices are not row indices there.
        if (_filteredSongs != null)
            return;

        var song = _setList.GetCurrentTrack();

        if (song != null)
        {
            int index = _setList.GetSongs().IndexOf(song);
            // The auto-scroll setting picks how far the list scrolls to bring the loaded song's
            // row into view.
            AutoScrollHelper.ApplyAutoScroll(GetBehaviour(), _songList, index);
            var v = _songList.FindActiveItem<SetListItemView>(index);
            if (v != null)
            {
                v.SetHighlight(true);
            }
            // The loaded song becomes the current row with SelectMode.Set, so keyboard navigation
            // continues from it.
            _songList.MoveCurrentItem(index, SelectMode.Set, false);
        }
    }

    void OnSetListBeginUpdate()
    {
        // The filter is cleared before updates start, so model events arriving during an undo or
        // redo use unfiltered row indices.
        PerformFilter(null);
        _songList.StartUpdates();
    }

    void OnSetListEndUpdate()
    {
        _songList.EndUpdates();
        // After EndUpdates, the selection follows the last change only while the list has some
        // focus presence.
        if (_songList.ActiveFocusPresence != Presence.Absent)
            _songList.UpdateSelectionToLastUpdate();
        ItemPickerDialog3.RefreshIfOpen();
    }

    public void SetList(VirtualList listView)
    {
    }

    /// <summary>
    /// In unfiltered mode there is one extra row after the songs, used as the placeholder; 3 songs
    /// give 4 rows, and row 3 is the placeholder. Filter mode shows matches only, with no
    /// placeholder.
    /// </summary>
    public int GetItemCount()
    {
        if (_setList == null)
            return 0;

        if (_filteredSongs != null)
            return _filteredSongs.Count;

        return _setList.GetSongs().Count + 1;
    }

    public bool IsHeaderItem(int index)
    {
        return false;
    }

    /// <summary>
    /// Views are taken from the list's reuse pool by type and then bound. A song row is highlighted
    /// when its song is the current track. In unfiltered mode, index Count is the placeholder,
    /// title items get a SectionItemView, and any other item type throws.
    /// </summary>
    public View GetItemView(int index)
    {
        if (_filteredSongs != null)
        {
            var v = _songList.CreateReusableView<SetListItemView>();
            v.Bind(_filteredSongs[index], _setList.GetCurrentTrack() == _filteredSongs[index]);
            return v;
        }
        else
        {
            if (index >= _setList.GetSongs().Count)
            {
                var v = _songList.CreateReusableView<SetListItemView>();
                v.ShowPlaceholder();
                return v;
            }

            var oo = _setList.GetSongs()[index];

            if (oo is SongPerformance)
            {
                var song = (SongPerformance)oo;
                var v = _songList.CreateReusableView<SetListItemView>();
                v.Bind(song, _setList.GetCurrentTrack() == song);
                return v;
            }

            if (oo is TitleModel)
            {
                var item = (TitleModel)oo;
                var v = _songList.CreateReusableView<SectionItemView>();
                v.Bind(item);
                return v;
            }
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Row heights are fixed: 22 for a section title and 28 for songs and for the placeholder row
    /// at index Count. The index is always read against GetSongs().
    /// </summary>
    public Size GetItemSize(int index)
    {
        if (_setList == null)
            return Size.Empty;

        if (index >= _setList.GetSongs().Count)
            return new Size(0, 28);

        if (_setList.GetSongs()[index] is TitleModel)
            return new Size(0, 22);

        return new Size(0, 28);
    }

    string IVirtualListProvider.GetItemAutomationText(int index)
    {
        return null;
    }

    /// <summary>
    /// The new song starts with the host's current song file, if any. It takes the program number
    /// after those already used, as computed by ProgramNumbers.NextIndex. The modal dialog then
    /// edits it against the set list.
    /// </summary>
    public void ShowAddSongDialog()
    {
        if (_setList == null)
            return;

        var song = new SongPerformance();

        var currentSong = AppHost.GetInstance().GetCurrentSong();
        if (currentSong != null)
        {
            song.SetSongFile(currentSong.GetFilePath());
        }

        song.SetBankedProgramNumber(ProgramNumbers.NextIndex(_setList.GetTracks().Select(x => x.GetBankedProgramNumber())));

        var dlg = new SongFileDialog(_setList, song);
        dlg.DoModal();
    }

    public ICommandTarget GetCommandTarget(string source)
    {
        // These three sources always reach the view's own dispatcher.
        if (source == StringDecoder.GetString(1409910775) || source == StringDecoder.GetString(1409992201) || source == StringDecoder.GetString(1409964100))
            return _commandTarget;
        // In filter mode no editing target is returned, because row indices then do not match set
        // list positions.
        if (_filteredSongs != null)
            return null;
        return _editor.GetCommandTarget();
    }

    public SetListEditor GetSelectionState()
    {
        return _editor;
    }

    /// <summary>
    /// A context menu from the keyboard has no position. It is placed at x 120, level with the
    /// centre of the current row converted into this view's coordinates. With no current row it
    /// falls back to (5, 5).
    /// </summary>
    protected override void OnContextMenu(PointerKind kind, View where, Vector? pos)
    {
        // From keyboard?
        if (pos == null && _songList.CurrentItem != -1)
        {
            var rect = _songList.GetItemRect(_songList.CurrentItem);
            pos = new Vector(120, _songList.ConvertCoordsTo(this, rect.Center).Y);
        }

        TrackPopupMenu(SetListPopupMenu, pos ?? new Vector(5, 5), kind);
    }

    /// <summary>
    /// Each entry pairs a translated label with a command name, and the ColorMenu works on the
    /// editor's selection.
    /// </summary>
    Menu SetListPopupMenu
    {
        get
        {
            if (_contextMenu == null)
            {
                _contextMenu = new Menu(null)
                {
                    InitItems =
                    [
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409909944), null), StringDecoder.GetString(1410050173)),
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
                        new ColorMenu(_editor, null, false, null),
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057458), null), StringDecoder.GetString(1410057984)),
                    ]
                };
            }
            return _contextMenu;
        }
    }

    /// <summary>
    /// Treats the text as a program number for the single selected song and moves the song to that
    /// program. It returns false when there is no single selection or when the selection is a
    /// section title. A negative parse result throws FormatException with a translated message
    /// rather than returning false.
    /// </summary>
    public bool IsValidPath(string text)
    {
        int index = GetSelectionState().GetSingleSelectionIndex();
        if (index < 0)
            return false;

        var song = _setList.GetSongs()[index] as SongPerformance;
        if (song == null)
            return false;

        int program = ProgramNumbers.Parse(text);
        if (program < 0)
            throw new FormatException(Localizer.Translate(StringDecoder.GetString(1410056426), null));

        _setList.SetTrackPosition(song, program);
        return true;
    }

    DragAction IDropHandler.OnDragEnter(IDragOperation e)
    {
        // Copy is offered only when the dragged file list holds at least one file of the accepted
        // kind; other files do not block the drag.
        if (e.DataBundle.QueryFormat(DataFormats.FileList))
        {
            var files = e.DataBundle.GetData<FileList>(DataFormats.FileList);
            if (files.Any(x => AppEnvironment.GetFileKind(x) == StringDecoder.GetString(1410053098)))
                return DragAction.Copy;
        }
        return DragAction.None;
    }

    DragAction IDropHandler.OnDragOver(IDragOperation e)
    {
        // Whether to accept was decided in OnDragEnter, so every position over the view answers
        // Copy.
        return DragAction.Copy;
    }

    void IDropHandler.OnDragLeave()
    {
    }

    bool IDropHandler.OnDrop(IDragOperation e)
    {
        // Only files of the accepted kind are added. The drop counts as handled whenever a file
        // list is present, even if none of its files match.
        var list = e.DataBundle.GetData<FileList>(DataFormats.FileList);
        if (list != null)
        {
            GetSelectionState().AddSongsToSetList(list.Where(x => AppEnvironment.GetFileKind(x) == StringDecoder.GetString(1410053098)));
            return true;
        }
        return false;
    }

    Playlist ISetListHost.GetSetList()
    {
        return _setList;
    }

    IEnumerable<int> ISetListHost.GetSelectedIndices()
    {
        // In unfiltered mode these row indices equal set list positions, and they can include the
        // placeholder index Count.
        return _songList.SelectedItems;
    }

    int ISetListHost.GetInsertIndex()
    {
        // With nothing selected new songs go at the end; otherwise before the first selected row,
        // so selecting rows 2 and 5 gives 2.
        if (!_songList.SelectedItems.Any())
            return _setList.GetSongs().Count;
        else
            return _songList.SelectedItems.First();
    }

    int ISetListHost.GetInsertAfterIndex()
    {
        // After the last selected row: selecting rows 2 and 5 gives 6; with nothing selected, the
        // end of the list.
        if (!_songList.SelectedItems.Any())
            return _setList.GetSongs().Count;
        else
            return _songList.SelectedItems.Last() + 1;
    }

    void ISetListHost.ResetFilter()
    {
        ResetFilter();
    }

    void ISetListHost.InvokeSetListCommand()
    {
        // Hands a named command to the main window's command target instead of handling it here.
        MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410041058), null);
    }

    [Command("edit.find")]
    void Find()
    {
        QuickController qc = MainWindow2.Instance.QuickController;
        // The command toggles quick-find: when inactive, text entry starts with PerformFilter as
        // its callback; when active, the mode is turned off.
        if (qc.GetMode() == QuickController.InputMode.Inactive)
        {
            qc.BeginTextEntry(PerformFilter, Localizer.Translate(StringDecoder.GetString(1409910308), null));
            return;
        }
        qc.SetMode(QuickController.InputMode.Inactive);
    }

    [Command("view.panelMenu")]
    void ShowPanelMenu2()
    {
        // Command entry point that opens the same panel menu as the toolbar dropdown.
        ShowPanelMenu();
    }

    void ShowPanelMenu()
    {
        // Captured from inside the initializer so it can be filled with recent set lists once the
        // menu exists.
        Menu recentMenu;
        var menu = new Menu(null)
        {
            InitItems =
            [
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409979988), null), StringDecoder.GetString(1410041424)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409923524), null), StringDecoder.GetString(1410040862)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409925267), null), StringDecoder.GetString(1410040880)),
                recentMenu = new Menu(Localizer.Translate(StringDecoder.GetString(1409931046), null)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409980154), null), StringDecoder.GetString(1409987157)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976585), null), StringDecoder.GetString(1410040905)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976597), null), StringDecoder.GetString(1410040930)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976619), null), StringDecoder.GetString(1410040953)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976636), null), StringDecoder.GetString(1409987247)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409980004), null), StringDecoder.GetString(1410041178)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409980028), null), StringDecoder.GetString(1410041215)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409980048), null), StringDecoder.GetString(1410041279)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409980068), null), StringDecoder.GetString(1410041336)),
                new MenuSeparator(),

                // Auto scroll
                new Menu(Localizer.Translate(StringDecoder.GetString(1409923537), null))
                {
                    InitItems =
                    [
                        new AutoScrollMenuItem(this, Cantabile.AutoScrollBehaviour.NearTop),
                        new AutoScrollMenuItem(this, Cantabile.AutoScrollBehaviour.NearMiddle),
                        new AutoScrollMenuItem(this, Cantabile.AutoScrollBehaviour.AwayFromEdges),
                        new AutoScrollMenuItem(this, Cantabile.AutoScrollBehaviour.Visible)
                    ]
                },
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409980114), null), StringDecoder.GetString(1410041001)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409980124), null), StringDecoder.GetString(1410041031)),
            ]
        };

        // The menu is rebuilt on each call, so the recent entries are current; choosing one opens
        // the file through the main window.
        MenuExtensions.AddRecentFileItems(MainWindow2.Instance.GetRecentSetLists(), recentMenu, null, x => MainWindow2.Instance.OpenFile(x, null));

        _toolbar.GetDropdownButton().TrackPopupMenu(menu, Gravity.Bottom, PointerKind.None);
    }

    public void BuildHeader()
    {
        // Declared before the initializer so the local functions below can set both buttons'
        // checked state.
        Button recentButton = null;
        Button allButton = null;

        var picker = new ListPopup<string>(null);
        picker.SetFormatter(x => Path.GetFileNameWithoutExtension(x));
        picker.SetItemChosen(OpenSetList);
        // Preselects the open set list's path; it is null when no set list is current.
        picker.SelectItem(_setList?.GetSourcePath());
        picker.SetTitle(Localizer.Translate(StringDecoder.GetString(1409923559), null));

        picker.SetTopView(new LinearLayout(Orientation.Horizontal)
        {
            Width = AutoSize.FillParent,
            Height = AutoSize.WrapContent,
            InitSubViews =
            [
                recentButton = new Button(Localizer.Translate(StringDecoder.GetString(1409923577), null))
                {
                    ThemeClass = StringDecoder.GetString(1409961816),
                    Width = AutoSize.FillParent,
                    TakesFocus = false,
                    Click = ShowAll,
                    StateChecked = !MainWindow2.Instance.SetListPickerRecentMode
                },
                allButton = new Button(Localizer.Translate(StringDecoder.GetString(1409930787), null))
                {
                    ThemeClass = StringDecoder.GetString(1409961816),
                    Width = AutoSize.FillParent,
                    TakesFocus = false,
                    Click = ShowRecent,
                    StateChecked = MainWindow2.Instance.SetListPickerRecentMode
                },
            ],
        });

        // The picker is filled before Track shows it.
        RefreshPicker();
        picker.Track(_toolbar, Gravity.Bottom | Gravity.FillHorizontal);

        // The editor is asked to confirm closing the current set list before the new one opens.
        // Any exception while opening is reported in an error box that names the path.
        void OpenSetList(string path)
        {
            try
            {
                if (!GetSelectionState().ConfirmCloseSetList())
                    return;
                AppHost.GetInstance().OpenRack(path);
            }
            catch (Exception ex)
            {
                MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409910342), null), path), ex);
            }
        }

        // Switches the picker to listing the set lists folder; the mode is stored on the main
        // window, so later pickers start in it.
        void ShowAll()
        {
            recentButton.StateChecked = true;
            allButton.StateChecked = false;
            MainWindow2.Instance.SetListPickerRecentMode = false;
            RefreshPicker();
        }

        // Button states are not set here because RefreshPicker sets both from the stored mode.
        void ShowRecent()
        {
            MainWindow2.Instance.SetListPickerRecentMode = true;
            RefreshPicker();
        }

        void RefreshPicker()
        {
            // The items are cleared first so switching modes does not mix the two lists.
            picker.GetItems().Clear();
            if (MainWindow2.Instance.SetListPickerRecentMode)
            {
                picker.AddItems(MainWindow2.Instance.GetRecentSetLists());
            }
            else
            {
                // Files in the set lists folder that match a pattern ending in the set list
                // extension, sorted by name without case, so "b" and "B" sort together.
                picker.AddItems(SafeIo.SafeEnumerateFiles(AppHost.GetInstance().GetSetListsFolder(), StringDecoder.GetString(1410021846) + AppEnvironment.transcodeExtension)
                    .OrderBy(x => x, StringComparer.OrdinalIgnoreCase));
            }
            recentButton.StateChecked = !MainWindow2.Instance.SetListPickerRecentMode;
            allButton.StateChecked = MainWindow2.Instance.SetListPickerRecentMode;
        }
    }

    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> indices)
    {
        // A drag can start only if some selected row is a real song rather than the placeholder at
        // index Count.
        if (_setList == null)
            return false;

        return indices.Any(x => x < _setList.GetSongs().Count);
    }

    bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> indices, ref int targetIndex)
    {
        if (_setList == null)
            return false;

        // A drop on or after the placeholder row is clamped to Count, which means moving to the
        // end.
        if (targetIndex >= _setList.GetSongs().Count)
            targetIndex = _setList.GetSongs().Count;

        return true;
    }

    void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> indices, int targetIndex)
    {
        // Items are collected as objects before any move, because each move shifts indices; each
        // item's position is then looked up again inside the loop.
        var items = indices.Where(x => x < _setList.GetSongs().Count).Select(x => _setList.GetSongs()[x]).ToList();

        // More than one item is grouped in the undo history, so a single undo reverts the whole
        // drag.
        if (items.Count > 1)
            _setList.GetCommandHistory().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409923079), null));

        foreach (var item in items)
        {
            int fromIndex = _setList.GetSongs().IndexOf(item);
            int toIndex = targetIndex;
            // Taking the item out first shifts every later slot down by one, so a target after it
            // moves down too. Example: with A, B, C, D and target 3, A goes 0 to 2, then B goes 0
            // to 2, giving C, A, B, D.
            if (toIndex > fromIndex)
                toIndex--;

            _setList.MoveSong(fromIndex, toIndex);

            // After moving up or in place, the target advances so the next item lands after this
            // one and the original order is kept. Example: C and D with target 0 give C, D, A, B.
            if (fromIndex >= toIndex)
                targetIndex++;
        }

        if (items.Count > 1)
            _setList.GetCommandHistory().EndGroup();
    }

    public Cantabile.AutoScrollBehaviour GetBehaviour()
    {
        // The setting is stored on the main window, not on this view.
        return MainWindow2.Instance.AutoScrollSetList;
    }

    public void SetBehaviour(Cantabile.AutoScrollBehaviour value)
    {
        MainWindow2.Instance.AutoScrollSetList = value;
        if (_setList != null && _songList != null)
        {
            // The new behaviour is applied to the current track's row at once, without waiting for
            // the next song change.
            AutoScrollHelper.ApplyAutoScroll(GetBehaviour(), _songList, _setList.GetSongs().IndexOf(_setList.GetCurrentTrack()));
        }
    }

    // Before a set list is used, let the user locate any song files that are missing
    bool ResolveMissingFiles(Playlist setList)
    {
        // Collects the songs whose song file is not found on disk; section titles are skipped by
        // OfType.
        var songs = setList.GetSongs().OfType<SongPerformance>().Where(x => !SafeIo.FileExists(x.GetSongFilePath())).ToList();
        if (!songs.Any())
            return true;

        // The dialog gets the missing paths and the set list's folder, and ResolvedPaths lines up
        // by index with the songs list.
        var dlg = new FileRemapDialog(songs.Select(x => x.GetSongFilePath()), Path.GetDirectoryName(setList.GetSourcePath()));
        // Cancelling the dialog returns false and changes nothing.
        if (!dlg.DoModal())
            return false;

        for (int i = 0; i < songs.Count; i++)
        {
            // A null entry leaves that song's path as it was.
            if (dlg.ResolvedPaths[i] != null)
                songs[i].SetSongFile(dlg.ResolvedPaths[i]);
        }

        // The set list is marked dirty whenever the dialog is confirmed, even if no path was
        // replaced.
        setList.SetDirty(true);

        return true;
    }

    public void SelectSong(SongPerformance song)
    {
        // Songs not in the current set list are ignored.
        var index = _setList.GetSongs().IndexOf(song);
        if (index < 0)
            return;

        MainWindow2.Instance.QuickController.SetMode(QuickController.InputMode.Inactive);
        // The filter is cleared first so the set list index is also the row index used below.
        PerformFilter(null);
        _songList.MoveCurrentItem(index, SelectMode.Replace, true);
        _songList.TakeFocus(false);
    }

    RackDocument IStreamProvider.GetStream()
    {
        // The stream asked for is the host's current song document.
        return AppHost.GetInstance().GetCurrentSong();
    }

    void OnSetListChanged(Playlist oldSetList)
    {
        // Handlers come off the old list first, so its later events no longer reach this view or
        // index into the new list's rows.
        if (oldSetList != null)
        {
            oldSetList.AddedItems.RemoveHandler(OnInsertItem);
            oldSetList.RemovedItems.RemoveHandler(OnDeleteItem);
            oldSetList.MovedIndices.RemoveHandler(OnMoveItem);
            oldSetList.ChangedItems.RemoveHandler(OnUpdateItem);
            oldSetList.ItemsRefreshed.RemoveAction(OnItemModified);
            oldSetList.OrderChanged.RemoveAction(OnCollectionChanged);
            oldSetList.ReorderedItems.RemoveHandler(OnItemSelectionChanged);
            oldSetList.GetCommandHistory().ChangingHistory.RemoveAction(OnSetListBeginUpdate);
            oldSetList.GetCommandHistory().ChangedHistory.RemoveAction(OnSetListEndUpdate);
        }

        _setList = AppHost.GetInstance().GetCurrentRack();

        if (_setList != null)
        {
            // Every model and undo-history event is registered with priority 0 and mirrors the
            // removals above one for one.
            _setList.AddedItems.AddHandler(OnInsertItem, 0);
            _setList.RemovedItems.AddHandler(OnDeleteItem, 0);
            _setList.MovedIndices.AddHandler(OnMoveItem, 0);
            _setList.ChangedItems.AddHandler(OnUpdateItem, 0);
            _setList.ItemsRefreshed.AddAction(OnItemModified, 0);
            _setList.OrderChanged.AddAction(OnCollectionChanged, 0);
            _setList.ReorderedItems.AddHandler(OnItemSelectionChanged, 0);
            _setList.GetCommandHistory().ChangingHistory.AddAction(OnSetListBeginUpdate, 0);
            _setList.GetCommandHistory().ChangedHistory.AddAction(OnSetListEndUpdate, 0);
        }

        // Reloading after the swap, with the old filter dropped, makes row counts come from the new
        // set list; the first row is selected when it has songs.
        ResetFilter();
        if (_setList != null && _setList.GetSongs().Count > 0)
        {
            _songList.MoveCurrentItem(0, SelectMode.Set);
        }

        // Any open item picker is refreshed so it reflects the new set list.
        ItemPickerDialog3.RefreshIfOpen();
    }

    private void OnSetListFileChanged()
    {
        var sl = AppHost.GetInstance().GetCurrentRack();
        // With a source path the header shows the set list's base path formatted into a translated
        // text; otherwise it shows a fixed translated label.
        if (sl != null && sl.GetSourcePath() != null)
        {
            _toolbar.SetLabelText(string.Format(Localizer.Translate(StringDecoder.GetString(1409923094), null), sl.GetSourceBasePath()));
            return;
        }
        _toolbar.SetLabelText(Localizer.Translate(StringDecoder.GetString(1409923113), null));
    }

    sealed partial class SetListItemView : LinearLayout
    {
        /// <summary>
        /// Null for the placeholder row and after the view is retired.
        /// </summary>
        SongPerformance _song;
        Button _playButton;
        TextView _text;

        public SetListItemView()
            : base(Orientation.Horizontal)
        {
            // Left aligned and centred vertically, with a 24 wide play button ahead of a
            // single-line text.
            ThemeClass = StringDecoder.GetString(1409979094);
            Gravity = Gravity.Left | Gravity.CenterVertical;
            InitSubViews =
                [
                    _playButton = new Button(string.Empty)
                    {
                        ThemeClass = StringDecoder.GetString(1410052093),
                        Width = 24,
                        Height = AutoSize.FillParent,
                        TakesFocus = false,
                        Click = PlaySong,
                    },
                    _text = new TextView()
                    {
                        ThemeClass = StringDecoder.GetString(1410007798),
                        Text = StringDecoder.GetString(1409928352),
                        Width = AutoSize.FillParent,
                        MaxLines = 1,
                    },
                ];
        }

        protected override void OnTouch(Touch touch)
        {
            // A double tap with the primary pointer plays the song, and the touch still goes to
            // the base class so normal selection handling runs too.
            if (touch.IsPrimary && touch.State == TouchState.Down && touch.TapCount == 2)
            {
                PlaySong();
            }
            base.OnTouch(touch);
        }

        public void PlaySong()
        {
            // Goes through the enclosing SetListView, so on the placeholder row (_song null) this
            // adds songs from the library.
            SuperviewOfType<SetListView>().ActivateItem(_song);
        }

        protected override void OnRetireView()
        {
            // The song reference is released so a pooled view does not keep the model alive.
            _song = null;
            base.OnRetireView();
        }

        /// <summary>
        /// The placeholder shows greyed translated text with no highlight; clearing _song stops
        /// UpdateText and the song colour from acting on it.
        /// </summary>
        public void ShowPlaceholder()
        {
            _song = null;
            SetHighlight(false);
            _text.Text = Localizer.Translate(StringDecoder.GetString(1409910393), null);
            _text.StateInactive = true;
        }

        public void UpdateBackground(bool highlighted)
        {
            // The background depends only on the song's colour: 0 gives none, and colour 3 picks
            // fadedColors[3].
            if (_song != null && _song.GetColor() != 0)
            {
                Background = ColorScheme.fadedColors[(int)_song.GetColor()];
                return;
            }
            Background = null;
        }

        protected override void OnBroadcast(object message)
        {
            // Message code 1 makes each live row recompute its colour background.
            if (message is int code && code == 1)
            {
                UpdateBackground(IsChecked());
            }
        }

        public void Bind(SongPerformance song, bool highlighted)
        {
            // Clears the inactive state a placeholder may have left on this pooled view.
            _text.StateInactive = false;
            _song = song;
            SetHighlight(highlighted);
        }

        public bool IsChecked()
        {
            // The highlight state is read back from the play button's checked state.
            return _playButton.StateChecked;
        }

        public void SetHighlight(bool highlighted)
        {
            // Text and play button share the checked state, and the text and background are
            // refreshed with it.
            _text.StateChecked = highlighted;
            _playButton.StateChecked = highlighted;
            UpdateText();
            UpdateBackground(highlighted);
        }

        // The row shows the song as its load is labelled: the program number prefix, then the name.
        public void UpdateText()
        {
            if (_song == null)
                return;

            // The prefix is formatted in only when it is not blank, so a song without a program
            // number shows just its name.
            string prefix = ProgramNumbers.Format(_song.GetBankedProgramNumber());
            if (!string.IsNullOrWhiteSpace(prefix))
                prefix = string.Format(StringDecoder.GetString(1409934470), prefix);
            _text.Text = prefix + _song.GetSongName();
        }
    }

    sealed class SectionItemView : LinearLayout
    {
        /// <summary>
        /// Null after the view is retired; Refresh does nothing while it is null.
        /// </summary>
        TitleModel _title;
        TextView _text;

        public SectionItemView()
            : base(Orientation.Horizontal)
        {
            ThemeClass = StringDecoder.GetString(1409910378);
            Gravity = Gravity.Left | Gravity.CenterVertical;
            InitSubViews =
                [
                    _text = new TextView()
                    {
                        ThemeClass = StringDecoder.GetString(1410007798),
                        MarginLeft = 5,
                        Text = StringDecoder.GetString(1409928352),
                        Width = AutoSize.FillParent,
                        MaxLines = 1,
                    },
                ];
        }

        protected override void OnRetireView()
        {
            _title = null;
            base.OnRetireView();
        }

        public void Refresh()
        {
            if (_title == null)
                return;

            _text.Text = _title.Title;
            // Only a positive colour picks a faded background; any other value clears it.
            if ((int)_title.GetColor() > 0)
            {
                Background = ColorScheme.fadedColors[(int)_title.GetColor()];
                return;
            }
            Background = null;
        }

        protected override void OnBroadcast(object message)
        {
            // Message code 1 refreshes both the title text and the colour.
            if (message is int code && code == 1)
            {
                Refresh();
            }
        }

        public void Bind(TitleModel title)
        {
            // Binding refreshes at once, so a pooled view never shows an earlier title.
            _title = title;
            Refresh();
        }
    }
}
