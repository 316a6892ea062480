/*
 * Builds a vertical bar of two ticker views: one lists the current set list's entries and one
 * lists the current song's states. Each inner picker is its own data provider. It subscribes to
 * its model's events and turns them into item inserts, deletes, reloads and selection changes, and
 * it reattaches when the app switches set list or song. The bar itself moves focus between the two
 * pickers on Up, Down and Tab. It offers a context menu for state visibility, program numbers and
 * font size, and exposes picker settings as JSON-named properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile;
using Cantabile.Core;
using Topten.JsonKit;
using Cantabile.SetLists;
using Cantabile.Racks;

namespace Cantabile
{
    public class TickerBar : LinearLayout
    {
        SongPicker _songPicker;
        StatePicker _statePicker;

        public TickerBar()
            : base(Orientation.Vertical)
        {
            Id = "TickerBar";
            ThemeClass = "TickerBar";
            IsLocalFocusContainer = true;


            Width = -1;
            Height = -2;
            Gone = true;
            Padding = new EdgeInsets(0, 8, 0, 8);
            Spacing = 8;


            // The picker fields are assigned inside the initializer, so the later handlers and
            // properties can reach each picker directly.
            InitSubViews = new View[] 
            { 
                (_songPicker = new SongPicker()
                {
                    PlaceholderView = new TextView()
                    {
                        Text = Translation.T("Set List is Empty"),
                        Gravity = Gravity.Center | Gravity.Top,
                    },
                    TooltipInfo = new CantabileTooltipInfo(
                        Translation.T("Song Ticker"), 
                        Translation.T("Shows the current and upcoming songs from the set list.")
                        ),
                }),

                (_statePicker = new StatePicker()
                {
                    PlaceholderView = new TextView()
                    {
                        Text = Translation.T("No Song Parts"),
                        Gravity = Gravity.Center | Gravity.Top,
                    },
                    TooltipInfo = new CantabileTooltipInfo(
                        Translation.T("Song Part Ticker"), 
                        Translation.T("Shows the current and upcoming parts in the current song.")
                        ),
                })
            };


            // AutoHomeOnLostFocus is switched off for the length of a song load and back on when
            // the load ends.
            CantabileApp.Instance.StartSongLoad += () => { _songPicker.AutoHomeOnLostFocus = false; };
            CantabileApp.Instance.EndSongLoad += () => { _songPicker.AutoHomeOnLostFocus = true; };
        }

        /// <summary>
        /// Visibility of the state ticker, expressed as the inverse of its Gone flag.
        /// </summary>
        public bool ShowSongStates
        {
            get
            {
                return !_statePicker.Gone;
            }

            set
            {
                _statePicker.Gone = !value;
            }
        }

        /// <summary>
        /// These JSON-named settings simply forward to the matching picker. The program-number
        /// setters reload that picker's text.
        /// </summary>
        [Json("showSongProgramNumbers")]
        public bool ShowSongProgramNumbers
        {
            get
            {
                return _songPicker.ShowProgramNumbers;
            }
            set
            {
                _songPicker.ShowProgramNumbers = value;
            }
        }

        [Json("showStateProgramNumbers")]
        public bool ShowStateProgramNumbers
        {
            get
            {
                return _statePicker.ShowProgramNumbers;
            }
            set
            {
                _statePicker.ShowProgramNumbers = value;
            }
        }

        [Json("songFontSize")]
        public double SongFontSize
        {
            get
            {
                return _songPicker.FontSize;
            }
            set
            {
                _songPicker.FontSize = value;
            }
        }

        [Json("stateFontSize")]
        public double StateFontSize
        {
            get
            {
                return _statePicker.FontSize;
            }
            set
            {
                _statePicker.FontSize = value;
            }
        }

        /// <summary>
        /// Up moves focus from the state ticker to the song ticker. Down moves it from the song
        /// ticker to the state ticker. Tab moves it from the song ticker to the state ticker, and
        /// from anywhere else to the song ticker. All three presses return before the base call
        /// even when focus does not move; other keys and all releases go to the base handler.
        /// </summary>
        protected override void OnPreviewKey(Topten.GuiKit.Key key)
        {
            if (key.IsPress)
            {
                if (key.KeyCode == KeyCodes.UpArrow)
                {
                    // IsSuperviewOf catches keys aimed at a child view inside the picker, not just
                    // at the picker itself.
                    if (key.TargetView == _statePicker || _statePicker.IsSuperviewOf(key.TargetView))
                    {
                        _songPicker.TakeFocus();
                    }
                    return;
                }
                if (key.KeyCode == KeyCodes.DownArrow)
                {
                    if (key.TargetView == _songPicker || _songPicker.IsSuperviewOf(key.TargetView))
                    {
                        _statePicker.TakeFocus();
                    }
                    return;
                }
                if (key.KeyCode==KeyCodes.Tab)
                {
                    if (key.TargetView == _songPicker || _songPicker.IsSuperviewOf(key.TargetView))
                    {
                        _statePicker.TakeFocus();
                    }
                    else
                    {
                        _songPicker.TakeFocus();
                    }
                    return;
                }
            }

            base.OnPreviewKey(key);
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // The picker under the pointer, either the view itself or its nearest SimpleTickerView
            // ancestor. It is null when the click lands elsewhere on the bar, which disables both
            // font-size items.
            var picker = subView as SimpleTickerView ?? subView.SuperviewOfType<SimpleTickerView>();
            Menu m = new Menu()
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Translation.T("Show Song States"))
                    {
                        Clicked = mi =>
                        {
                            // Toggles the Gone flag directly, the same effect as flipping
                            // ShowSongStates.
                            _statePicker.Gone = !_statePicker.Gone;
                        },
                        Checked = !_statePicker.Gone,
                    },
                    new MenuSeparator(),

                    new MenuItem(Translation.T("Show Song Program Numbers"))
                    {
                        Clicked = mi =>
                        {
                            ShowSongProgramNumbers = !ShowSongProgramNumbers;
                        },
                        Checked = ShowSongProgramNumbers,
                    },
                    new MenuItem(Translation.T("Show State Program Numbers"))
                    {
                        Clicked = mi =>
                        {
                            ShowStateProgramNumbers = !ShowStateProgramNumbers;
                        },
                        Checked = ShowStateProgramNumbers,
                    },
                    new MenuSeparator(),

                    new MenuItem(Translation.T("Increase Font Size\tPage Up"))
                    {
                        Enabled = picker!=null,
                        Clicked = mi =>
                        {
                            // The font-size items change only the picker that was under the
                            // pointer. The tab-separated text shows Page Up and Page Down as
                            // shortcut labels.
                            picker.FontSize++;
                        },
                    },
                    new MenuItem(Translation.T("Decrease Font Size\tPage Down"))
                    {
                        Enabled = picker!=null,
                        Clicked = mi =>
                        {
                            picker.FontSize--;
                        },
                    },
                }
            };

            // Focus moves to that picker, if it has none, before the menu is shown.
            if (picker != null && picker.ActiveFocusPresence == Presence.Absent)
            {
                picker.TakeFocus(true);
            }

            // When no point is supplied, the menu opens at (5, 5).
            TrackPopupMenu(m, pt ?? new Vector(5, 5), pointerKind);
        }

        /// <summary>
        /// Lists set-list entries and keeps the selection on the set list's current song. Clicking
        /// a song's item loads that song.
        /// </summary>
        class SongPicker : SimpleTickerView, SimpleTickerView.IDataProvider
        {
            SetList _setList;

            /// <summary>
            /// The SetListChanged handler ignores the old list passed in and re-points the picker
            /// at whichever set list is now current.
            /// </summary>
            public SongPicker()
            {
                CantabileApp.Instance.SetListChanged += (old) =>
                {
                    SetActiveSetList(CantabileApp.Instance.SetList);
                };

                SetActiveSetList(CantabileApp.Instance.SetList);

                Provider = this;
            }

            /// <summary>
            /// Handlers are detached from the previous list before attaching to the new one, so a
            /// replaced set list stops driving this view. A null list leaves the ticker empty
            /// because GetItemCount returns 0. The full reload and the selection re-sync run either
            /// way.
            /// </summary>
            private void SetActiveSetList(SetList setList)
            {
                if (_setList != null)
                {
                    _setList.EntryAdded -= OnEntryAdded;
                    _setList.EntryRemoved -= OnEntryRemoved;
                    _setList.EntryMoved -= OnEntryMoved;
                    _setList.EntryOrderChanged -= OnEntryOrderChanged;
                    _setList.EntryChanged -= OnEntryChanged;
                    _setList.CurrentSongChanged -= OnCurrentSongChanged;
                }

                _setList = setList;

                if (_setList != null)
                {
                    _setList.EntryAdded += OnEntryAdded;
                    _setList.EntryRemoved += OnEntryRemoved;
                    _setList.EntryMoved += OnEntryMoved;
                    _setList.EntryOrderChanged += OnEntryOrderChanged;
                    _setList.EntryChanged += OnEntryChanged;
                    _setList.CurrentSongChanged += OnCurrentSongChanged;
                }

                List.ReloadData();
                // OnCurrentSongChanged ignores its arguments, so this call only re-syncs
                // SelectedItem.
                OnCurrentSongChanged(-1, null);
            }

            /// <summary>
            /// Single-entry adds and removes become item inserts and deletes at the same position.
            /// Moves and reorders instead reload the whole list and then restore the selection.
            /// </summary>
            private void OnEntryAdded(int pos, SetListEntry e)
            {
                InsertItem(pos);
            }

            private void OnEntryRemoved(int pos, SetListEntry e)
            {
                DeleteItem(pos);
            }

            private void OnEntryMoved(int from, int to)
            {
                List.ReloadData();
                SelectedItem = _setList.Entries.IndexOf(_setList.CurrentSong);
            }

            private void OnEntryOrderChanged()
            {
                List.ReloadData();
                SelectedItem = _setList.Entries.IndexOf(_setList.CurrentSong);
            }

            /// <summary>
            /// The changed entry may be the current song, so the selection is re-synced after the
            /// row is redrawn.
            /// </summary>
            private void OnEntryChanged(int pos, SetListEntry e)
            {
                ReloadItem(pos);
                SelectedItem = _setList.Entries.IndexOf(_setList.CurrentSong);
            }


            private void OnCurrentSongChanged(int oldPos, SetListEntry oldEntry)
            {
                if (_setList == null)
                    return;

                SelectedItem = _setList.Entries.IndexOf(_setList.CurrentSong);
            }

            public int GetItemCount()
            {
                if (_setList!=null)
                    return _setList.Entries.Count;
                else
                    return 0;
            }

            /// <summary>
            /// Requires a non-null set list and an index within its entries. A song yields its
            /// name, or, with program numbers on, the formatted number, a colon and the name. A
            /// break yields its title in square brackets, such as [Intermission]. Any other entry
            /// type yields an empty string.
            /// </summary>
            public string GetItemText(int index)
            {
                var se = _setList.Entries[index];

                var song = se as SetListSong;
                if (song != null)
                {
                    if (_showProgramNumbers)
                        return String.Format("{0}: {1}", ProgramNumber.Format(song.ProgramNumber), song.Name);
                    else
                        return song.Name;
                }

                var sb = se as SetListBreak;
                if (sb != null)
                    return String.Format("[{0}]", sb.Title);

                return "";
            }

            /// <summary>
            /// Only songs load; clicking a break does nothing. The load passes the ticker-click
            /// reason and the normal delay mode.
            /// </summary>
            protected override void OnItemClicked(int index)
            {
                var song = _setList.Entries[index] as SetListSong;
                if (song != null)
                {
                    _setList.LoadSongInteractive(SwitchSongReason.TickerClicked, song, DelayLoadMode.Normal, "(first)");
                }
            }

            bool _showProgramNumbers;

            public bool ShowProgramNumbers
            {
                get
                {
                    return _showProgramNumbers;
                }
                // Every assignment reloads all item text, even when the value does not change.
                set
                {
                    _showProgramNumbers = value;
                    List.ReloadData();
                }
            }
        } 

        /// <summary>
        /// Applies the same pattern as SongPicker to the current song's states. Item access is
        /// bounds-checked because the song can be absent.
        /// </summary>
        class StatePicker : SimpleTickerView, SimpleTickerView.IDataProvider
        {
            Song _song;
            bool _showProgramNumbers;

            public StatePicker()
            {
                // State ticker text starts at size 16.
                FontSize = 16;

                // The first attach happens before subscribing to SongChanged. The handler then
                // reattaches to whichever song is current.
                SetActiveSong(CantabileApp.Instance.Song);
                CantabileApp.Instance.SongChanged += (oldSong) =>
                {
                    SetActiveSong(CantabileApp.Instance.Song);
                };

                Provider = this;
            }

            /// <summary>
            /// Uses the same detach-then-attach order as SetActiveSetList. With a null song the
            /// list is empty, and the selection is left alone because OnCurrentStateChanged checks
            /// for a song.
            /// </summary>
            private void SetActiveSong(Song song)
            {
                if (_song != null)
                {
                    _song.StateAdded -= OnStateAdded;
                    _song.StateRemoved -= OnStateRemoved;
                    _song.StateOrderChanged -= OnStateOrderChanged;
                    _song.StateMoved -= OnStateMoved;
                    _song.StateChanged -= OnStateChanged;
                    _song.CurrentStateChanged -= OnCurrentStateChanged;
                }

                _song = song;

                if (_song != null)
                {
                    _song.StateAdded += OnStateAdded;
                    _song.StateRemoved += OnStateRemoved;
                    _song.StateOrderChanged += OnStateOrderChanged;
                    _song.StateMoved += OnStateMoved;
                    _song.StateChanged += OnStateChanged;
                    _song.CurrentStateChanged += OnCurrentStateChanged;
                }

                List.ReloadData();
                OnCurrentStateChanged(null);
            }

            private void OnStateAdded(int pos, State item)
            {
                InsertItem(pos);
            }

            private void OnStateRemoved(int pos, State item)
            {
                DeleteItem(pos);
            }

            private void OnStateOrderChanged()
            {
                List.ReloadData();
                if (_song!=null)
                    SelectedItem = _song.States.IndexOf(_song.CurrentState);
            }

            private void OnStateMoved(int from, int to)
            {
                List.ReloadData();
                if (_song != null)
                    SelectedItem = _song.States.IndexOf(_song.CurrentState);
            }

            private void OnStateChanged(int pos, State item)
            {
                // Only the changed row is redrawn; the selection is left as it is.
                List.ReloadItem(pos);
            }

            private void OnCurrentStateChanged(State oldState)
            {
                if (_song!=null)
                    SelectedItem = _song.States.IndexOf(_song.CurrentState);
            }

            public int GetItemCount()
            {
                if (_song!=null)
                    return _song.States.Count;
                else
                    return 0;
            }

            /// <summary>
            /// Returns null and logs an error when there is no song or the index is outside 0 to
            /// Count - 1, so callers treat a bad index as no item.
            /// </summary>
            State GetItem(int index)
            {
                if (_song == null)
                {
                    Log.WriteError("TickerBar.StatePicker.GetItem (song == null)");
                    return null;
                }

                if (index < 0 || index >= _song.States.Count)
                {
                    Log.WriteError("TickerBar.StatePicker.GetItem index of out range (item={0}, count={1})", index, _song.States.Count);
                    return null;
                }

                return _song.States[index];
            }

            public string GetItemText(int index)
            {
                var state = GetItem(index);
                if (state==null)
                    return "";

                if (_showProgramNumbers)
                    return String.Format("{0}: {1}", ProgramNumber.Format(state.ProgramNumber), state.Name);
                else
                    return state.Name;
            }

            protected override void OnItemClicked(int index)
            {
                var state = GetItem(index);
                // Loads the state only if it is non-null, a song is present and that song still
                // contains it.
                if (state!=null && _song != null && _song.States.Contains(state))
                    _song.LoadStateInteractive(state, DelayLoadMode.Normal);
            }

            public bool ShowProgramNumbers
            {
                get
                {
                    return _showProgramNumbers;
                }
                set
                {
                    // As in SongPicker, every assignment reloads all rows.
                    _showProgramNumbers = value;
                    List.ReloadData();
                }
            }
        }
    }
}
