/*
 * A vertical panel stacks two lists: the songs of the current playlist and the states of the
 * current song, and clicking a row loads that song or state. Each list is its own item source and
 * stays in sync by subscribing to AppHost change events and to events on the current playlist or
 * song, moving its subscriptions whenever the current object changes. Four JSON-tagged properties
 * forward program-number and font-size settings straight to the lists, so saving or loading the
 * panel saves or restores those options. Key handling moves focus between the lists. A context
 * menu toggles each list's visibility, its program numbers and its font size.
 */
using System;
using Cantabile;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class ProgramNumberOptionsView : LinearLayout
{
    public ProgramNumberOptionsView()
        : base(Orientation.Vertical)
    {
        // Id and ThemeClass are both set from the same decoded string.
        this.Id = StringDecoder.GetString(1409905578);
        this.ThemeClass = StringDecoder.GetString(1409905578);
        IsLocalFocusContainer = true;
        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;

        // The panel starts hidden and must be made visible by other code.
        Gone = true;
        Padding = new EdgeInsets(0, 8, 0, 8);
        Spacing = 8;

        // The empty view replaces the list's rows whenever the list reports a count of zero.
        _showSongListView = new SongListView();
        _showSongListView.SetEmptyView(new TextView
        {
            Text = Localizer.Translate(StringDecoder.GetString(1409905594), null),
            Gravity = Gravity.TopLeft,
        });
        _showSongListView.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409905618), null), Localizer.Translate(StringDecoder.GetString(1409905632), null));

        _showStateListView = new StateListView();
        _showStateListView.SetEmptyView(new TextView
        {
            Text = Localizer.Translate(StringDecoder.GetString(1409905186), null),
            Gravity = Gravity.TopLeft,
        });
        _showStateListView.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409905206), null), Localizer.Translate(StringDecoder.GetString(1409905231), null));

        // The song list is added first, so it sits above the state list; the Up and Down handling
        // in OnPreviewKey depends on that order.
        InitSubViews = new View[]
        {
            _showSongListView,
            _showStateListView,
        };

        // Deactivation and activation switch the song list's auto-scroll off and back on.
        AppHost.GetInstance().Deactivated.AddAction(OnAppDeactivated, 0);
        AppHost.GetInstance().Activated.AddAction(OnAppActivated, 0);
    }

    /// <summary>
    /// Being shown is the inverse of the list's Gone flag, so these helpers hide that inversion
    /// from callers.
    /// </summary>
    public bool IsSongPanelShown() => !_showSongListView.Gone;
    public void SetSongPanelShown(bool value) => _showSongListView.Gone = !value;

    public bool IsStatePanelShown() => !_showStateListView.Gone;
    public void SetStatePanelShown(bool value) => _showStateListView.Gone = !value;

    /// <summary>
    /// The getter reads the setting live from the list and there is no backing field, so JSON
    /// saving captures whatever the list currently shows.
    /// </summary>
    [Json("showSongProgramNumbers")]
    public bool ShowSongProgramNumbers
    {
        get => _showSongListView.IsShowingProgramNumbers();
        set => _showSongListView.SetShowingProgramNumbers(value);
    }

    [Json("showStateProgramNumbers")]
    public bool ShowStateProgramNumbers
    {
        get => _showStateListView.IsShowingProgramNumbers();
        set => _showStateListView.SetShowingProgramNumbers(value);
    }

    /// <summary>
    /// Font size is stored per list, so each list can have a different size.
    /// </summary>
    [Json("songFontSize")]
    public double SongFontSize
    {
        get => _showSongListView.GetFontSize();
        set => _showSongListView.SetFontSize(value);
    }

    [Json("stateFontSize")]
    public double StateFontSize
    {
        get => _showStateListView.GetFontSize();
        set => _showStateListView.SetFontSize(value);
    }

    /// <summary>
    /// Presses of Up, Down and Tab are always consumed here, even when focus does not move, so the
    /// base class never sees them; all other keys and all non-press events fall through to base.
    /// </summary>
    protected override void OnPreviewKey(Key ev)
    {
        // Handle up/down to move between the two lists
        if (ev.IsPress)
        {
            if (ev.KeyCode == KeyCode.Up)
            {
                // IsSuperviewOf also covers focus on a child view inside the state list.
                if (ev.TargetView == _showStateListView || _showStateListView.IsSuperviewOf(ev.TargetView))
                {
                    _showSongListView.TakeFocus(false);
                }
                // Up inside the song list does nothing but is still swallowed.
                return;
            }
            else if (ev.KeyCode == KeyCode.Down)
            {
                if (ev.TargetView == _showSongListView || _showSongListView.IsSuperviewOf(ev.TargetView))
                {
                    _showStateListView.TakeFocus(false);
                }
                return;
            }
            else if (ev.KeyCode == KeyCode.Tab)
            {
                // Tab alternates: from the song list it goes to the state list, and from anywhere
                // else, including outside both lists, it goes to the song list.
                if (ev.TargetView == _showSongListView || _showSongListView.IsSuperviewOf(ev.TargetView))
                {
                    _showStateListView.TakeFocus(false);
                }
                else
                {
                    _showSongListView.TakeFocus(false);
                }
                return;
            }
        }

        base.OnPreviewKey(ev);
    }

    private SongListView _showSongListView;
    private StateListView _showStateListView;
    /// <summary>
    /// The target list is the clicked view itself or its nearest FontSizedListView ancestor; it is
    /// null when the click lands outside both lists, and that disables the font items.
    /// </summary>
    protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
    {
        // Find one of the list views
        var listView = view as FontSizedListView ?? view.SuperviewOfType<FontSizedListView>();

        // Show menu
        var menu = new Menu()
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409905295), null), null)
                {
                    Clicked=(o)=>
                    {
                        // If hiding this list would leave both lists gone, the other list is shown
                        // again so at least one is always visible. For example, with the state
                        // list already hidden, clicking this item hides the songs and then brings
                        // the states back.
                        _showSongListView.Gone = !_showSongListView.Gone;
                        if (_showSongListView.Gone && _showStateListView.Gone)
                            _showStateListView.Gone = false;
                    },
                    Checked=this._showSongListView.Gone==false,
                },
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409905310), null), null)
                {
                    Clicked=(o)=>
                    {
                        _showStateListView.Gone = !_showStateListView.Gone;
                        if (_showSongListView.Gone && _showStateListView.Gone)
                            _showSongListView.Gone = false;
                    },
                    Checked=this._showStateListView.Gone==false,
                },

                new MenuSeparator(),

                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409905335), null), null)
                {
                    // Toggling goes through the property, which reloads the list so every row's
                    // text is rebuilt.
                    Clicked=(o)=>ShowSongProgramNumbers=!ShowSongProgramNumbers,
                    Checked=ShowSongProgramNumbers,
                },
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409905367), null), null)
                {
                    Clicked=(o)=>ShowStateProgramNumbers=!ShowStateProgramNumbers,
                    Checked=ShowStateProgramNumbers,
                },

                new MenuSeparator(),

                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409905398), null), null)
                {
                    // Disabling the item when no list was found means the click handler below
                    // never runs with a null listView.
                    Enabled=listView!=null,
                    Clicked=(s)=>
                    {
                        // Each click changes the size by one point, for example 16 to 17.
                        listView.SetFontSize(listView.GetFontSize() + 1);
                    },
                },
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409905944), null), null)
                {
                    Enabled=listView!=null,
                    Clicked=(s)=>
                    {
                        listView.SetFontSize(listView.GetFontSize() - 1);
                    }
                },
            },
        };

        if (listView != null)
        {
            // The list under the pointer takes focus when its focus presence is Absent, so the
            // menu acts on the list the user clicked.
            if (listView.ActiveFocusPresence == Presence.Absent)
            {
                listView.TakeFocus(true);
            }
        }

        // When no position is supplied, the menu is placed at (5, 5) within the panel.
        TrackPopupMenu(menu, position ?? new Vector(5, 5), kind);
    }

    private void OnAppDeactivated()
    {
        _showSongListView.SetAutoScroll(false);
        _showSongListView.SetAutoScroll(false);
    }

    private void OnAppActivated()
    {
        _showSongListView.SetAutoScroll(true);
        _showSongListView.SetAutoScroll(true);
    }

    /// <summary>
    /// Shows the states of the app's current song, with one row per state in song order, and loads
    /// a state when its row is clicked.
    /// </summary>
    private sealed class StateListView : FontSizedListView, FontSizedListView.IFontSizeItems
    {
        private Song _song;
        private bool _showProgram;

        public StateListView()
        {
            // The default font size is 16 until a saved StateFontSize overrides it.
            SetFontSize(16);

            // The list binds to the current song now and rebinds on every later song change.
            SetSong(AppHost.GetInstance().GetCurrentSong());
            AppHost.GetInstance().songChangedHandler.AddHandler(OnSongChanged, 0);
            SetItemSource(this);
        }

        /// <summary>
        /// Handlers are removed from the old song before the field changes, so its events stop
        /// updating this list. A null song leaves nothing hooked and a count of zero.
        /// </summary>
        private void SetSong(Song song)
        {
            // Unhook events
            if (_song != null)
            {
                _song.stateAddedAt.RemoveHandler(OnStateAdded);
                _song.stateRemovedAt.RemoveHandler(OnStateRemoved);
                _song.stateOrderChanged.RemoveAction(OnStateOrderChanged);
                _song.stateMovedAt.RemoveHandler(OnStateMoved);
                _song.stateInsertedAt.RemoveHandler(OnStateInserted);
                _song.stateHistory.RemoveHandler(OnCurrentStateChanged);
            }

            // Update field
            _song = song;

            // Hook events
            if (_song != null)
            {
                _song.stateAddedAt.AddHandler(OnStateAdded, 0);
                _song.stateRemovedAt.AddHandler(OnStateRemoved, 0);
                _song.stateOrderChanged.AddAction(OnStateOrderChanged, 0);
                _song.stateMovedAt.AddHandler(OnStateMoved, 0);
                _song.stateInsertedAt.AddHandler(OnStateInserted, 0);
                _song.stateHistory.AddHandler(OnCurrentStateChanged, 0);
            }

            // Update list
            GetItemList().ReloadData();
            // The argument is ignored; the handler reads the current state from the song, so null
            // is acceptable here.
            OnCurrentStateChanged(null);
        }

        private void OnStateAdded(int index, RackState state)
        {
            // Inserts and removals are applied row by row, at the index the song reports.
            InsertItem2(index);
        }

        private void OnStateRemoved(int index, RackState state)
        {
            RemoveItem(index);
        }

        /// <summary>
        /// A reorder can shift many indices, so the whole list is reloaded and the current state's
        /// row is selected again.
        /// </summary>
        private void OnStateOrderChanged()
        {
            GetItemList().ReloadData();
            if (_song != null)
            {
                SelectItem(_song.GetStateList().IndexOf(_song.GetCurrentState()));
            }
        }

        private void OnStateMoved(int index, int dest)
        {
            GetItemList().ReloadData();
            if (_song != null)
            {
                SelectItem(_song.GetStateList().IndexOf(_song.GetCurrentState()));
            }
        }

        /// <summary>
        /// Only the row at the reported index is reloaded.
        /// </summary>
        private void OnStateInserted(int index, RackState state)
        {
            GetItemList().ReloadItem(index);
        }

        /// <summary>
        /// The selection follows the song's current state, looked up by its position in the state
        /// list.
        /// </summary>
        private void OnCurrentStateChanged(RackState state)
        {
            if (_song != null)
            {
                SelectItem(_song.GetStateList().IndexOf(_song.GetCurrentState()));
            }
        }

        /// <summary>
        /// With no song the list is empty.
        /// </summary>
        public int GetCount()
        {
            if (_song != null)
            {
                return _song.GetStateList().Count;
            }
            return 0;
        }

        /// <summary>
        /// Returns null and logs an error when there is no song or the index is outside 0 to
        /// Count-1. For example, index 5 with five states logs the index and count.
        /// </summary>
        private RackState GetStateAt(int index)
        {
            if (_song == null)
            {
                AppLogger.LogErrorMessage(StringDecoder.GetString(1409905450), Array.Empty<object>());
                return null;
            }

            if (index < 0 || index >= _song.GetStateList().Count)
            {
                AppLogger.LogErrorMessage(StringDecoder.GetString(1409905503), new object[] { index, _song.GetStateList().Count });
                return null;
            }

            return _song.GetStateList()[index];
        }

        /// <summary>
        /// Unresolvable rows show empty text. With program numbers on, a format string combines the
        /// formatted banked program number with the state name.
        /// </summary>
        public string GetItemText(int index)
        {
            var state = GetStateAt(index);
            if (state == null)
            {
                return string.Empty;
            }

            if (_showProgram)
            {
                return string.Format(StringDecoder.GetString(1410046516), ProgramNumbers.Format(state.GetBankedProgramNumber()), state.GetName());
            }

            return state.GetName();
        }

        public BasicColor GetItemColor(int index)
        {
            return GetStateAt(index).GetColor();
        }

        /// <summary>
        /// Before loading, the click confirms the state still belongs to the current song, then
        /// loads it instantly.
        /// </summary>
        protected override void OnItemClicked(int index)
        {
            var state = GetStateAt(index);
            if (state != null && _song != null && _song.GetStateList().Contains(state))
            {
                _song.LoadState(state, LoadMode.Instant, null);
            }
        }

        public bool IsShowingProgramNumbers()
        {
            return _showProgram;
        }

        public void SetShowingProgramNumbers(bool value)
        {
            _showProgram = value;
            GetItemList().ReloadData();
        }

        /// <summary>
        /// The argument is ignored and the current song is read from AppHost again.
        /// </summary>
        private void OnSongChanged(Song song)
        {
            SetSong(AppHost.GetInstance().GetCurrentSong());
        }
    }

    /// <summary>
    /// Shows the entries of the playlist returned by GetCurrentRack. Entries may be song
    /// performances or titles, and only performances can be loaded.
    /// </summary>
    private sealed class SongListView : FontSizedListView, FontSizedListView.IFontSizeItems
    {
        private Playlist _playlist;
        private bool _showProgram;

        public SongListView()
        {
            // Subscribing first means later playlist changes rebind this list through SetPlaylist.
            AppHost.GetInstance().currentRackChanged.AddHandler(OnPlaylistChanged, 0);
            SetPlaylist(AppHost.GetInstance().GetCurrentRack());
            SetItemSource(this);
        }

        /// <summary>
        /// As in SetSong, the old playlist's handlers are removed before the field is replaced and
        /// the new playlist's handlers are added afterwards.
        /// </summary>
        private void SetPlaylist(Playlist playlist)
        {
            // Unhook events
            if (_playlist != null)
            {
                _playlist.AddedItems.RemoveHandler(OnItemAdded);
                _playlist.RemovedItems.RemoveHandler(OnItemRemoved);
                _playlist.MovedIndices.RemoveHandler(OnItemMoved);
                _playlist.OrderChanged.RemoveAction(OnOrderChanged);
                _playlist.ChangedItems.RemoveHandler(OnItemChanged);
                _playlist.ReorderedItems.RemoveHandler(OnItemReordered);
            }

            // Update field
            _playlist = playlist;

            // Hook events
            if (_playlist != null)
            {
                _playlist.AddedItems.AddHandler(OnItemAdded, 0);
                _playlist.RemovedItems.AddHandler(OnItemRemoved, 0);
                _playlist.MovedIndices.AddHandler(OnItemMoved, 0);
                _playlist.OrderChanged.AddAction(OnOrderChanged, 0);
                _playlist.ChangedItems.AddHandler(OnItemChanged, 0);
                _playlist.ReorderedItems.AddHandler(OnItemReordered, 0);
            }

            // Update list
            GetItemList().ReloadData();
            // Called with -1 and null only to select the current track after binding; with no
            // playlist it returns early.
            OnItemReordered(-1, null);
        }

        private void OnItemAdded(int index, ColoredItem item)
        {
            InsertItem2(index);
        }

        private void OnItemRemoved(int index, ColoredItem item)
        {
            RemoveItem(index);
        }

        /// <summary>
        /// A move changes indices across the range, so the whole list is reloaded and the current
        /// track is selected again.
        /// </summary>
        private void OnItemMoved(int index, int dest)
        {
            GetItemList().ReloadData();
            SelectItem(_playlist.GetSongs().IndexOf(_playlist.GetCurrentTrack()));
        }

        private void OnOrderChanged()
        {
            GetItemList().ReloadData();
            SelectItem(_playlist.GetSongs().IndexOf(_playlist.GetCurrentTrack()));
        }

        private void OnItemChanged(int index, ColoredItem item)
        {
            // Only the changed row is redrawn, and then the current track's selection is restored.
            RefreshItem(index);
            SelectItem(_playlist.GetSongs().IndexOf(_playlist.GetCurrentTrack()));
        }

        private void OnItemReordered(int index, ColoredItem item)
        {
            if (_playlist == null)
            {
                return;
            }
            SelectItem(_playlist.GetSongs().IndexOf(_playlist.GetCurrentTrack()));
        }

        public int GetCount()
        {
            if (_playlist != null)
            {
                return _playlist.GetSongs().Count;
            }
            return 0;
        }

        /// <summary>
        /// Performances show the song name, with the program number in front when enabled. Titles
        /// use their own format string, and any other entry type shows empty text.
        /// </summary>
        public string GetItemText(int index)
        {
            var item = _playlist.GetSongs()[index];

            var performance = item as SongPerformance;
            if (performance != null)
            {
                if (_showProgram)
                {
                    return string.Format(StringDecoder.GetString(1410046516), ProgramNumbers.Format(performance.GetBankedProgramNumber()), performance.GetSongName());
                }
                return performance.GetSongName();
            }

            var title = item as TitleModel;
            if (title != null)
            {
                return string.Format(StringDecoder.GetString(1410051883), title.Title);
            }

            return string.Empty;
        }

        public BasicColor GetItemColor(int index)
        {
            return _playlist.GetSongs()[index].GetColor();
        }

        /// <summary>
        /// Clicking a title row does nothing; a performance is loaded instantly as the pending
        /// track.
        /// </summary>
        protected override void OnItemClicked(int index)
        {
            var performance = _playlist.GetSongs()[index] as SongPerformance;
            if (performance != null)
            {
                _playlist.LoadTrack(LoadTarget.Pending, performance, LoadMode.Instant, StringDecoder.GetString(1410044173), null);
            }
        }

        public bool IsShowingProgramNumbers()
        {
            return _showProgram;
        }

        public void SetShowingProgramNumbers(bool value)
        {
            _showProgram = value;
            GetItemList().ReloadData();
        }

        /// <summary>
        /// The argument is ignored and the current rack is read from AppHost again.
        /// </summary>
        private void OnPlaylistChanged(Playlist playlist)
        {
            SetPlaylist(AppHost.GetInstance().GetCurrentRack());
        }
    }
}
