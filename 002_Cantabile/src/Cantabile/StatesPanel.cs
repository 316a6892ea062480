/*
 * Shows the states of one song or rack as a selectable list and maps menu, keyboard and drag
 * commands onto rack operations. SetContent attaches the panel to a rack by subscribing to its
 * state and undo events. Those handlers keep the VirtualList in step with the rack. The list
 * always shows one extra trailing "New State" row, so index checks throughout compare against
 * States.Count to tell real states from that row. Edits that touch several states are wrapped in
 * an UndoManager StartGroup/EndGroup pair so that a single undo reverts all of them.
 */
using Cantabile.Bindable;
using Cantabile.Core;
using Cantabile.Dialogs;
using Cantabile.Racks;
using Cantabile.ReportingShims;
using Cantabile.Utils;
using DarkView;
using Topten.GuiKit;
using Topten.JsonKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cantabile
{
    public class StatesPanel : LinearLayout, IVirtualListProvider, IVirtualListProviderWithMoveSupport, IProvideCommandTarget, IQuickEntry, IViewWithBindingLocation, IViewWithBindingTarget, IObjectWithBasicColor, IAutoScrollSite
    {
        public StatesPanel() : base(Orientation.Vertical)
        {
            Id = "StatesPanel";
            ThemeClass = "StatesPanel";
            Width = -1;
            Height = -1;

            // The dispatcher finds this class's Command, CommandState and CommandText methods and
            // routes command ids to them.
            _commandDispatcher = new CommandDispatcher(this, typeof(StatesPanel));

            InitSubViews = new View[]
            {
                new TipPanel()
                {
                    Text = Translation.T("States let you save and recall snapshots of the state a song or rack."),
                    TipFlag = 0x20,             // State help
                    Url = "https://www.help.example/guides/states"
                },

                _title = new PanelTitle() 
                {
                    MenuClick = OnFileMenu,
                    TooltipInfo = new CantabileTooltipInfo(Translation.T("States Menu"), Translation.T("Commands for working with states")),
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
                        MultiSelect = true
                    },
                },
            };

            // Assigned after the view tree is built, because _list only exists once the
            // initializer above has run.
            _list.Provider = this;
        }

        protected PanelTitle _title;
        RackBase _rack;
        VirtualList _list;

        public void UpdateTitle()
        {
            // A null rack shows the song wording as well.
            _title.Text = (_rack == null || _rack.IsSong) ? 
                Translation.T("States (aka Song Parts)") :
                Translation.T($"Rack States - {_rack.DisplayName}");
        }

        public void SetContent(RackBase rack)
        {
            // Re-setting the same rack returns here, so the list is not reloaded and the saved
            // view state is not overwritten.
            if (this._rack == rack)
                return;

            // Unhook old one
            if (_rack != null)
            {
                _rack.StateAdded -= OnStateAdded;
                _rack.StateRemoved -= OnStateRemoved;
                _rack.StateMoved -= OnStateMoved;
                _rack.StateChanged -= OnStateChanged;
                _rack.StateLockChanged -= OnStateLockChanged;
                _rack.StateOrderChanged -= OnStateOrderChanged;
                _rack.CurrentStateChanged -= OnCurrentStateChanged;
                _rack.UndoManager.StartOperation -= OnStartUndo;
                _rack.UndoManager.EndOperation -= OnEndUndo;

                // Stores the list's scroll and selection on the outgoing rack, keyed by
                // InstanceName, so that coming back to that rack restores them. Subclasses that
                // override InstanceName keep separate entries.
                _rack.SetUserData(InstanceName + ".viewState", _list.ViewState);
            }

            // Hook
            this._rack = rack;
            if (_rack != null)
            {
                // Handlers are attached before ReloadData so that no rack change after the reload
                // goes unseen.
                _rack.StateAdded += OnStateAdded;
                _rack.StateRemoved += OnStateRemoved;
                _rack.StateMoved += OnStateMoved;
                _rack.StateChanged += OnStateChanged;
                _rack.StateLockChanged += OnStateLockChanged;
                _rack.StateOrderChanged += OnStateOrderChanged;
                _rack.CurrentStateChanged += OnCurrentStateChanged;
                _rack.UndoManager.StartOperation += OnStartUndo;
                _rack.UndoManager.EndOperation += OnEndUndo;
            }

            // Reset
            _list.ReloadData();

            if (_rack != null)
            {
                // Selects the first row as a default, then the next line replaces it with any view
                // state saved for this rack. The order matters: reversed, the default would
                // overwrite the restored state.
                _list.MoveCurrentItem(0, SelectMode.Default, true, true);
                _list.ViewState = _rack.GetUserData<object>(InstanceName + ".viewState");

                // Scrolls the active state into view even when the restored view state pointed
                // elsewhere.
                if (_rack.CurrentState != null)
                {
                    int index = _rack.States.IndexOf(_rack.CurrentState);
                    _list.EnsureItemVisible(index, 0);
                }
            }

            UpdateLinkedIcons();
            UpdateTitle();

            if (_rack == null || _rack.IsSong)
                Tag = new BindingPoints(new long[] { 7, 17, 9, 11 });
            else
                Tag = new BindingPoints(new long[] { 7, 17, 9, 11 });
        }

        /// <summary>
        /// Key prefix for the per-rack view state saved in SetContent.
        /// </summary>
        protected virtual string InstanceName { get { return "StatesPanel"; } }

        [Command("view.panelMenu")]
        void onPanelMenu()
        {
            OnFileMenu();
        }

        /// <summary>
        /// Handles Enter and Ctrl+A before the base class, and returns early so that those keys go
        /// no further.
        /// </summary>
        protected override void OnPreviewKey(Key key)
        {
            if (key.IsPress)
            {
                if (key.KeyCode == (int)KeyCode.Enter)
                {
                    // -1 when zero or several rows are selected or the placeholder row is
                    // selected. All of these cases fall through to SetCurrentState(null), which
                    // opens the new-state dialog.
                    var index = SingleSelectionIndex;
                    if (index >= 0)
                        _rack.LoadStateInteractive(_rack.States[index], DelayLoadMode.UserLoad);
                    else
                        SetCurrentState(null);
                    return;
                }

                // Ctrl+A selects every real state by moving to row 0 and extending to the last
                // state, which leaves the trailing "New State" row unselected. It does nothing
                // when the rack has no states.
                if (key.CharCode == 'A' && Keyboard.IsKeyPressed((int)KeyCode.Ctrl) && _rack.States.Count > 0)
                {
                    _list.MoveCurrentItem(0, SelectMode.Default, true, true);
                    _list.MoveCurrentItem(_rack.States.Count - 1, SelectMode.Extend, true, true);
                    _list.EnsureItemVisible(0, 0);
                    return;
                }
            }

            base.OnPreviewKey(key);
        }

        /// <summary>
        /// Row view that the list reuses for every item. Init fills it for a real state and InitNew
        /// fills it for the trailing placeholder.
        /// </summary>
        class StateView : LinearLayout
        {
            public StateView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".Item";
                Gravity = Gravity.Top;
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
                        Text = "",
                        Width = -1,
                        Height = AutoSize.WrapContent,
                        MaxLines = 1,
                    },
                    _resetIcon = new Button("")
                    {
                        ThemeClass = ".ResetIcon",
                        Width = 20,
                        Height = -1,
                        TakesFocus = false,
                        StateChecked = true,
                        Visibility = Visibility.Gone,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Also Reset"), Translation.T("Loading this state will also reset previously captured defaults.")),
                    },
                    _linkedIcon = new Button("")
                    {
                        ThemeClass = ".LinkedIcon",
                        Width = 20,
                        Height = -1,
                        TakesFocus = false,
                        StateChecked = true,
                        Visibility = Visibility.Gone,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Linked Clone"), Translation.T("This state is a linked clone.")),
                    },
                    _lockedIcon = new Button("")
                    {
                        ThemeClass = ".LockedIcon",
                        Width = 20,
                        Height = -1,
                        TakesFocus = false,
                        StateChecked = true,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Locked"), Translation.T("This state is a locked and won't automatically update.")),
                    }
                };
            }

            Button _radioButton;
            Button _resetIcon;
            Button _linkedIcon;
            Button _lockedIcon;
            TextView _labelName;

            /// <summary>
            /// Null for the placeholder row and after the view is retired, so clicking the
            /// placeholder's radio button asks for a new state.
            /// </summary>
            State _state;

            /// <summary>
            /// Walks up to the owning panel. With a null _state this opens the new-state dialog
            /// instead of loading a state.
            /// </summary>
            public void OnRadioClick()
            {
                SuperviewOfType<StatesPanel>().SetCurrentState(_state);
            }

            protected override void OnRetireView()
            {
                // Clears the state reference when the list retires the view, so a pooled view does
                // not keep a state alive.
                _state = null;
                base.OnRetireView();
            }

            /// <summary>
            /// Resets every icon and flag each time, because a reused view may still carry values
            /// from the row it last showed. The linked icon is hidden here and set afterwards by
            /// UpdateLinkedIcon.
            /// </summary>
            public void Init(State state, bool current)
            {
                string programNumber = ProgramNumber.Format(state.ProgramNumber);
                // Only a non-blank formatted program number gets the ": " separator. Otherwise the
                // label is the bare name.
                if (!string.IsNullOrWhiteSpace(programNumber))
                    programNumber = $"{programNumber}: ";

                _state = state;
                _labelName.Text = $"{programNumber}{state.Name}";
                _labelName.StateInactive = false;
                _linkedIcon.Visibility = Visibility.Gone;
                _lockedIcon.Visibility = state.Locked ? Visibility.Visible : Visibility.Gone;
                _resetIcon.Visibility = state.ResetOnLoad ? Visibility.Visible : Visibility.Gone;
                IsCurrent = current;
            }

            /// <summary>
            /// The icon appears only on the row of the owner's current state, and only while that
            /// state is linked. Rows are matched by id, not by reference.
            /// </summary>
            public void UpdateLinkedIcon(bool anyLinked)
            {
                _linkedIcon.Visibility = (anyLinked && _state.Owner.CurrentState != null && _state.Owner.CurrentState.id == _state.id) ? Visibility.Visible : Visibility.Gone;
            }

            public void UpdateLockedIcon(bool locked)
            {
                _lockedIcon.Visibility = locked ? Visibility.Visible : Visibility.Gone;
            }

            public void UpdateResetOnLoadIcon(bool resetOnLoad)
            {
                _resetIcon.Visibility = resetOnLoad ? Visibility.Visible : Visibility.Gone;
            }

            /// <summary>
            /// The song flag is not used. The row shows a dimmed "New State" label with all icons
            /// hidden.
            /// </summary>
            public void InitNew(bool song)
            {
                _state = null;
                _labelName.Text = Translation.T("New State");
                IsCurrent = false;
                _labelName.StateInactive = true;
                _lockedIcon.Gone = true;
                _linkedIcon.Gone = true;
                _resetIcon.Gone = true;
            }

            /// <summary>
            /// The radio button's checked flag is what counts as current. The setter also checks
            /// the label and reapplies colors.
            /// </summary>
            public bool IsCurrent
            {
                get { return _radioButton.StateChecked; }
                set
                {
                    _labelName.StateChecked = value;
                    _radioButton.StateChecked = value;

                    ApplyColors();
                }
            }

            void ApplyColors()
            {
                // The state's Color enum value is used as an index into BackgroundColors. Default,
                // or no state at all, clears the background.
                if (_state != null && _state.Color != BasicColor.Default)
                {
                    Background = BasicColors.BackgroundColors[(int)_state.Color];
                }
                else
                {
                    Background = null;
                }
            }

            protected override void OnBroadcast(object obj)
            {
                // Only the boxed int 1 triggers a color refresh. Any other broadcast object is
                // ignored.
                if (obj is int && (int)obj == 1)
                    ApplyColors();
            }

            protected override void OnTouch(Touch touch)
            {
                if (touch.IsPrimary)
                {
                    // A double tap with the primary pointer acts like clicking the radio button,
                    // loading the row's state or starting a new one.
                    if (touch.State == TouchState.Down && touch.TapCount == 2)
                    {
                        OnRadioClick();
                    }
                }
                // Always forwarded, so the base class still sees the touch after a double tap.
                base.OnTouch(touch);
            }

        }

        /// <summary>
        /// Rack indexes map one-to-one onto list rows, because the placeholder sits after all real
        /// states.
        /// </summary>
        private void OnStateAdded(int index, State state)
        {
            int row = index;
            _list.InsertItem(row);
        }

        private void OnStateRemoved(int index, State state)
        {
            _list.DeleteItem(index);
        }

        private void OnStateMoved(int from, int to)
        {
            _list.MoveItem(from, to);
        }

        private void OnStateChanged(int index, State state)
        {
            _list.ReloadItem(index);
        }

        private void OnStateLockChanged(int index, State state)
        {
            // FindActiveItem returns null for rows that currently have no view. Those rows pick up
            // the flag from Init when GetItemView next builds them.
            StateView row = _list.FindActiveItem<StateView>(index);
            if (row != null)
                row.UpdateLockedIcon(state.Locked);
        }

        /// <summary>
        /// A reorder can move any number of rows, so the whole list is rebuilt instead of moving
        /// rows one at a time.
        /// </summary>
        private void OnStateOrderChanged()
        {
            _list.ReloadData();
        }

        /// <summary>
        /// True only when a current state exists and StateUsage reports more than one use of its
        /// id.
        /// </summary>
        private bool IsCurrentStateLinked
        {
            get
            {
                bool anyLinked = false;
                if (_rack.CurrentState != null && _rack.StateUsage(_rack.CurrentState.id) > 1)
                    anyLinked = true;
                return anyLinked;
            }
        }

        /// <summary>
        /// Visits every state index but updates only rows that have a live view. The linked flag is
        /// computed once and shared across all rows.
        /// </summary>
        void UpdateLinkedIcons()
        {
            if (_rack == null)
                return;

            bool anyLinked = IsCurrentStateLinked;

            for (int i = 0; i < _rack.States.Count; i++)
            {
                StateView row = _list.FindActiveItem<StateView>(i);
                if (row != null)
                    row.UpdateLinkedIcon(anyLinked);
            }
        }

        private void OnCurrentStateChanged(State oldState)
        {
            // Unchecks the previous state's row first, so that two rows never both show as
            // current.
            if (oldState != null)
            {
                StateView row = _list.FindActiveItem<StateView>(_rack.States.IndexOf(oldState));
                if (row != null)
                    row.IsCurrent = false;
            }

            var state = _rack.CurrentState;
            if (state != null)
            {
                int row = _rack.States.IndexOf(state);

                // Scrolls using the song or rack auto-scroll setting from AutoScroll, then moves
                // the selection onto the new current row.
                AutoScroller.AutoScrollTo(AutoScroll, _list, row);

                StateView rowView = _list.FindActiveItem<StateView>(row);
                if (rowView != null)
                    rowView.IsCurrent = true;

                _list.MoveCurrentItem(row, SelectMode.Default, true, true);
            }

            UpdateLinkedIcons();
        }

        /// <summary>
        /// Null means the placeholder row, so a new state is created through the dialog instead of
        /// loaded.
        /// </summary>
        private void SetCurrentState(State state)
        {
            if (state == null)
            {
                InsertNewState(true, null);
                return;
            }

            _rack.LoadStateInteractive(state, DelayLoadMode.UserLoad);
        }

        /// <summary>
        /// The undo manager's start and end events bracket list updates, so the many row events an
        /// undo or redo fires are batched.
        /// </summary>
        private void OnStartUndo()
        {
            _list.StartUpdates();
        }

        private void OnEndUndo()
        {
            _list.EndUpdates();
            // After the batch ends, the selection follows what the undo or redo last changed, and
            // linked icons are refreshed because state usage may differ.
            _list.UpdateSelectionToLastUpdate();
            UpdateLinkedIcons();
        }


        #region IVirtualListProvider Members

        void IVirtualListProvider.SetList(VirtualList list)
        {
        }

        /// <summary>
        /// Returns zero rows with no rack, so there is no placeholder either. With a rack, a rack
        /// of N states gives N + 1 rows.
        /// </summary>
        int IVirtualListProvider.GetItemCount()
        {
            // +1 for placeholder to add new state to the end of the list
            return _rack != null ? _rack.States.Count + 1 : 0;
        }

        bool IVirtualListProvider.IsHeaderItem(int item)
        {
            return false;
        }

        View IVirtualListProvider.GetItemView(int row)
        {
            StateView item = _list.CreateReusableView<StateView>();

            // Row N, where N equals States.Count, is the placeholder.
            if (row < _rack.States.Count)
            {
                var state = _rack.States[row];
                item.Init(state, state == _rack.CurrentState);
                item.UpdateLinkedIcon(IsCurrentStateLinked);
            }
            else
            {
                item.InitNew(_rack is Song);
            }

            return item;
        }

        Size IVirtualListProvider.GetItemSize(int row)
        {
            // A default size, since the layout sets FixedItemHeight.
            return default(Size);
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }

        #endregion

        private CommandDispatcher _commandDispatcher;

        /// <summary>
        /// The same dispatcher is returned for every id.
        /// </summary>
        public ICommandTarget GetCommandTarget(string id)
        {
            return _commandDispatcher;
        }

        [CommandState("edit.undo")]
        CommandState onCommandStateUndo()
        {
            // default(CommandState) leaves the command in its normal state, and only an empty undo
            // stack disables it.
            if (!_rack.UndoManager.CanUndo)
                return CommandState.Disabled;

            return default(CommandState);
        }

        [CommandState("edit.redo")]
        CommandState onCommandStateRedo()
        {
            if (!_rack.UndoManager.CanRedo)
                return CommandState.Disabled;

            return default(CommandState);
        }

        [Command("edit.undo")]
        void onUndo()
        {
            _rack.UndoManager.Undo(_rack);
        }

        [Command("edit.redo")]
        void onRedo()
        {
            _rack.UndoManager.Redo(_rack);
        }

        [CommandText("edit.undo")]
        string onCommandUndoText()
        {
            // Shows the pending action's description in the menu text, and null when there is
            // nothing to undo.
            if (_rack.UndoManager.CanUndo)
                return string.Format(Translation.T("&Undo {0}"), _rack.UndoManager.UndoDescription);

            return null;
        }

        [CommandText("edit.redo")]
        string onCommandRedoText()
        {
            if (_rack.UndoManager.CanRedo)
                return string.Format(Translation.T("&Redo {0}"), _rack.UndoManager.RedoDescription);

            return null;
        }


        [CommandState("edit.delete"), CommandState("edit.deleteKeepConnections"), 
        CommandState("edit.incrementFine"), CommandState("edit.decrementFine"),
        CommandState("edit.incrementCoarse"), CommandState("edit.decrementCoarse")]
        CommandState HaveSelection()
        {
            if (!SelectedStates.Any())
                return CommandState.Disabled;

            return default(CommandState);
        }

        IEnumerable<State> SelectedStates
        {
            get
            {
                // Drops the placeholder index and maps each remaining row to its State. The query
                // is lazy, so it reflects the selection at the moment it is enumerated.
                return _list.SelectedItems.Where(x => x < _rack.States.Count).Select(x => _rack.States[x]);
            }
        }
        [Command("edit.delete"), Command("edit.deleteKeepConnections")]
        void onDelete()
        {
            // The selection is copied to a list before deleting, because each deletion changes
            // States and the lazy query.
            var states = SelectedStates.ToList();
            if (states.Count == 0)
                return;

            DeleteStates(states);
        }

        void DeleteStates(List<State> states)
        {
            // A single undo group means one undo restores every deleted state. The label is
            // singular or plural by count.
            _rack.UndoManager.StartGroup(states.Count == 1 ? Translation.T("Delete State") : Translation.T("Delete States"));
            foreach (var state in states)
            {
                _rack.DeleteState(state);
            }
            _rack.UndoManager.EndGroup();
        }

        int SingleSelectionIndex
        {
            get
            {
                // Counts the raw selection, placeholder included. So selecting one state plus the
                // placeholder also yields -1.
                if (_list.SelectedItems.Count() != 1)
                    return -1;
                var i = _list.SelectedItems.First();
                if (i >= _rack.States.Count)
                    return -1;
                return i;
            }
        }

        [CommandState("edit.moveUp")]
        CommandState CanMoveUp()
        {
            if (!SelectedItems.Any())
                return CommandState.Disabled;

            // Disabled when the topmost selected row is already row 0.
            if (SelectedItems.Min(x => x) <= 0)
                return CommandState.Disabled;

            return default(CommandState);
        }

        [CommandState("edit.moveDown")]
        CommandState CanMoveDown()
        {
            if (!SelectedItems.Any())
                return CommandState.Disabled;

            int max = SelectedItems.Max(x => x);
            // Disabled when the lowest selected row is already the last real state.
            if (max < 0 || max + 1 >= _rack.States.Count)
                return CommandState.Disabled;

            return default(CommandState);
        }

        public IEnumerable<int> SelectedItems
        {
            get
            {
                // Row indexes of selected real states, leaving out the placeholder and any
                // negative index.
                return _list.SelectedItems.Where(x => x >= 0 && x < _rack.States.Count);
            }
        }

        #region IObjectWithBasicColor

        BasicColor IObjectWithBasicColor.Color
        {
            get
            {
                // Returns the shared color when every selected state has the same one, and Auto
                // when the colors differ or nothing is selected.
                var first = SelectedStates.FirstOrDefault();
                if (first != null)
                {
                    var color = first.Color;
                    if (SelectedStates.All(x => x.Color == color))
                        return color;
                }

                return BasicColor.Auto;
            }
            set
            {
                // Sets every selected state inside one undo group named "Set Color".
                _rack.UndoManager.StartGroup(Translation.T("Set Color"));
                SelectedStates.ForEach(x => _rack.SetStateColor(x, value));
                _rack.UndoManager.EndGroup();
            }
        }

        #endregion

        [Command("edit.moveUp")]
        void OnMoveUp()
        {
            if (!SelectedItems.Any())
                return;

            // Uses only the selection's outer bounds. MoveState(min - 1, max) takes the state just
            // above the block to the block's bottom position. For example, with rows 2 to 4
            // selected, the state at row 1 goes to row 4 and the block ends up at rows 1 to 3.
            var min = SelectedItems.Min(x => x);
            var max = SelectedItems.Max(x => x);

            if (min > 0)
                _rack.MoveState(min - 1, max);
        }

        [Command("edit.moveDown")]
        void OnMoveDown()
        {
            if (!SelectedItems.Any())
                return;

            var min = SelectedItems.Min(x => x);
            var max = SelectedItems.Max(x => x);

            // Mirror of OnMoveUp: the state just below the block moves to the block's top
            // position. For example, with rows 1 to 3 selected, the state at row 4 goes to row 1
            // and the block ends up at rows 2 to 4.
            if (max >= 0 && max + 1 < _rack.States.Count)
                _rack.MoveState(max + 1, min);
        }

        [CommandState("edit.rename")]
        CommandState CanRename()
        {
            if (SingleSelectionIndex < 0)
                return CommandState.Disabled;

            return default(CommandState);
        }

        [Command("edit.rename")]
        void OnRename()
        {
            int index = SingleSelectionIndex;
            if (index < 0)
                return;

            var state = _rack.States[index];

            EditState(state);
        }

        void EditState (State state)
        {
            EditState(_rack, state);
        }

        /// <summary>
        /// Public helper to edit a state
        /// </summary>
        public static void EditState(RackBase rack, State state)
        {
            var dlg = new StateDialog(false);
            dlg.Name = state.Name;
            dlg.ProgramNumber = state.ProgramNumber;
            dlg.ResetOnLoad = state.ResetOnLoad;
            dlg.Locked = state.Locked;
            // Rejects a name used by another state. The state's own current name passes, so it can
            // be saved unchanged.
            dlg.Validate = () =>
            {
                var existing_state = rack.FindState(dlg.Name);
                if (existing_state != null && existing_state != state)
                    throw new InvalidOperationException(Translation.T("A state with this name already exists"));
            };

            if (!dlg.DoModal())
                return;

            // The edit and the lock change go into one undo group, so one undo reverts both.
            rack.UndoManager.StartGroup("Edit State");
            rack.EditState(state, dlg.Name, dlg.ProgramNumber, dlg.ResetOnLoad);
            rack.LockState(state, dlg.Locked);
            rack.UndoManager.EndGroup();
        }

        [CommandText("edit.rename")]
        string OnRenameText()
        {
            return Translation.T("&Edit State...");
        }

        [Command("state.newLinkedClone")]
        void OnCreateLinkedClone()
        {
            var states = SelectedStates.ToList();
            if (states.Count != 1)
                return;

            // Creates a new state from the single selected one, opening the same dialog as a fresh
            // state.
            InsertNewState(true, states[0]);
        }

        [CommandState("state.newLinkedClone")]
        CommandState OnCreateLinkedCloneState()
        {
            if (SelectedStates.Count() == 1)
                return CommandState.Enabled;

            return CommandState.Disabled;
        }

        [Command("state.unlinkClone")]
        void OnUnlinkClone()
        {
            var states = SelectedStates.ToList();
            if (states.Count != 1)
                return;

            // Acts only when exactly one real state is selected. The menu enables this only for a
            // linked clone.
            _rack.UnlinkState(states[0]);
        }

        [CommandState("state.unlinkClone")]
        CommandState OnUnlinkCloneState()
        {
            var states = SelectedStates.ToList();
            if (states.Count == 1 && states[0].IsLinkedClone)
                return CommandState.Enabled;

            return CommandState.Disabled;
        }




        [CommandText("edit.incrementFine")]
        string OnIncrementFineText()
        {
            return Translation.T("Increment Program Number");
        }

        [CommandText("edit.decrementFine")]
        string OnDecrementFineText()
        {
            return Translation.T("Decrement Program Number");
        }

        [Command("edit.incrementFine"), Command("edit.decrementFine"), Command("edit.incrementCoarse"), Command("edit.decrementCoarse")]
        void OnIncDecProgramNumber(string command)
        {
            int amount = 0;
            switch (command)
            {
                case "edit.incrementFine": amount = 1; break;
                case "edit.decrementFine": amount = -1; break;
                case "edit.incrementCoarse": amount = 128; break;
                case "edit.decrementCoarse": amount = -128; break;
            }

            var selected = SelectedStates.ToList();
            if (selected.Count == 0)
                return;

            _rack.UndoManager.StartGroup(selected.Count == 1 ? Translation.T("Adjust Program Number") : Translation.T("Adjust Program Numbers"));
            foreach (var state in selected)
            {
                // Each new number goes through AddClamped instead of plain addition. All changes
                // share one undo group.
                _rack.ChangeProgramNumber(state, ProgramNumber.AddClamped(state.ProgramNumber, amount));
            }
            _rack.UndoManager.EndGroup();
        }

        [Command("edit.sortByName")]
        void onSortByName()
        {
            if (_rack == null)
                return;

            // Case-insensitive name order, because string.Compare is called with ignoreCase set to
            // true.
            _rack.SortStates((a, b) => string.Compare(a.Name, b.Name, true));
        }

        [Command("edit.sortByProgramNumber")]
        void onSortByProgramNumber()
        {
            if (_rack == null)
                return;

            // Orders by ascending program number using the difference of the two numbers as the
            // comparison result.
            _rack.SortStates((a, b) => a.ProgramNumber - b.ProgramNumber);
        }

        [Command("edit.reassignProgramNumbers")]
        void onReassignProgramNumbers()
        {
            var selection = SelectedStates.ToList();
            if (selection.Count < 1)
                return;

            // The dialog is told whether several states are selected, and starts from the first
            // selected state's program number.
            var dlg = new ReassignProgramNumbersDialog(selection.Count > 1, selection[0].ProgramNumber);
            if (!dlg.DoModal())
                return;

            if (dlg.ReassignAll)
            {
                // Choosing ReassignAll replaces the selection with every state in list order.
                selection = _rack.States.ToList();
            }

            int pn = dlg.StartingProgramNumber;
            _rack.UndoManager.StartGroup(Translation.T("Re-assign Program Numbers"));
            foreach (var state in selection)
            {
                _rack.ChangeProgramNumber(state, pn);
                // The next number is AddClamped applied to the state's program number as read
                // after the change, plus one. Starting at 5 with three states gives 5, 6 and 7.
                pn = ProgramNumber.AddClamped(state.ProgramNumber, 1);
            }
            _rack.UndoManager.EndGroup();
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // With no pointer position, as when the menu comes from the keyboard, it opens at x =
            // 120 beside the centre of the current row. With no current row either, it falls back
            // to (5, 5).
            if (!pt.HasValue && _list.CurrentItem != -1)
            {
                var itemRect = _list.GetItemRect(_list.CurrentItem);
                pt = new Vector(120, _list.ConvertCoordsTo(this, itemRect.Center).Y);
            }
            TrackPopupMenu(GetContextMenu(), pt ?? new Vector(5, 5), pointerKind);
        }


        private Menu _contextMenu;

        Menu GetContextMenu()
        {
            // Built once on first use and kept for the panel's lifetime. Items name command ids,
            // so the same menu object works for any rack.
            if (_contextMenu == null)
                _contextMenu = new Menu()
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(Translation.T("&Edit..."), "edit.rename"),
                        new MenuItem(Translation.T("Create &Linked Clone..."), "state.newLinkedClone"),
                        new MenuItem(Translation.T("Unl&ink Clone..."), "state.unlinkClone"),
                        new ColorMenu(this),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("&Locked"), "edit.locked"),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("Sort by Program Number"), "edit.sortByProgramNumber"),
                        new MenuItem(Translation.T("Sort by Name"), "edit.sortByName"),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("Re-assign Program Numbers..."), "edit.reassignProgramNumbers"),
                        new MenuItem(Translation.T("Increment Pr&ogram Number"), "edit.incrementFine"),
                        new MenuItem(Translation.T("Decrement &Program Number"), "edit.decrementFine"),
                        new MenuSeparator(),
                        new MenuItem(Translation.T("&Delete"), "edit.delete"),
                        new MenuSeparator(),

                        new CreateBindingMenuItem(),
                    },
                };

            return _contextMenu;
        }

        /// <summary>
        /// Sets a program number typed as quick entry on the single selected state. Returns false
        /// when no single real state is selected, so the entry is not handled here.
        /// </summary>
        public bool OnQuickEntry(string str)
        {
            // Get view
            var index = SingleSelectionIndex;
            if (index < 0)
                return false;

            // Parse
            var pn = ProgramNumber.Parse(str);
            // A negative result from Parse means the text is not a program number, and the failure
            // is raised as a FormatException.
            if (pn < 0)
                throw new FormatException(Translation.T("Invalid program number"));

            // Assign program number
            _rack.ChangeProgramNumber(_rack.States[index], pn);
            return true;
        }

        protected override void OnFocusPresenceChanged()
        {
            base.OnFocusPresenceChanged();
        }

        /// <summary>
        /// Returns without a dialog when no rack is attached. With cloneFrom set, the new state
        /// copies from it and the dialog suggests an incremented copy of its name that no existing
        /// state uses.
        /// </summary>
        public void InsertNewState(bool autoSaveOldState, State cloneFrom)
        {
            if (_rack == null)
                return;

            var dlg = new StateDialog(true);
            dlg.Locked = MainWindow.Instance.LockNewStates;
            if (cloneFrom != null)
                dlg.Name = NumberedString.Increment(cloneFrom.Name, x => _rack.FindState(x) == null);
            // Suggests the program number that NextIndex computes from all existing states'
            // numbers.
            dlg.ProgramNumber = ProgramNumber.NextIndex(_rack.States.Select(x => x.ProgramNumber));

            // Any existing state with the chosen name is refused, because the new state has no
            // name of its own to exempt.
            dlg.Validate = () =>
            {
                if (_rack.FindState(dlg.Name) != null)
                    throw new InvalidOperationException(Translation.T("A state with this name already exists"));
            };

            if (!dlg.DoModal())
                return;

            // The dialog's lock choice becomes the default for the next new state.
            MainWindow.Instance.LockNewStates = dlg.Locked;

            _rack.InsertState(dlg.Name, dlg.ProgramNumber, cloneFrom, dlg.ResetOnLoad, dlg.Locked);
        }

        [Command("state.update")]
        void onUpdateState()
        {
            if (_rack == null)
                return;

            // With no current state there is nothing to save into, so this opens the new-state
            // dialog instead.
            if (_rack.CurrentState == null)
            {
                onInsertState();
                return;
            }

            _rack.CurrentState.Save();
        }

        [Command("state.new")]
        void onInsertState()
        {
            InsertNewState(false, null);
        }

        bool AreSelectedStatesLocked()
        {
            // Vacuously true for an empty selection.
            return SelectedStates.All(x => x.Locked);
        }

        void LockUnlockStates(List<State> states, bool Locked)
        {
            // An empty list creates no undo group. The group label is built from "Lock" or
            // "Unlock" plus "State" or "States".
            if (states.Count == 0)
                return;

            string strGroupText = string.Format("{0} {1}",
                Locked ? Translation.T("Lock") : Translation.T("Unlock"), 
                states.Count == 1 ? Translation.T("State") : Translation.T("States"));

            _rack.UndoManager.StartGroup(strGroupText);
            foreach (var state in states)
            {
                _rack.LockState(state, Locked);
            }
            _rack.UndoManager.EndGroup();
        }

        [Command("edit.locked")]
        void onLockState()
        {
            // Toggles as a group: if every selected state is locked they are all unlocked,
            // otherwise all are locked. Only states whose flag actually changes go into the undo
            // group. For example, two locked and one unlocked give a lock of just the one.
            bool Locked = !AreSelectedStatesLocked();

            LockUnlockStates(SelectedStates
                .Where(x=>x.Locked != Locked)
                .ToList(), Locked);
        }

        [CommandState("edit.locked")]
        CommandState onLockStateState()
        {
            // Shown checked only when every selected state is locked.
            if (AreSelectedStatesLocked())
                return CommandState.Checked;
            else
                return CommandState.Enabled;
        }

        RackBase IViewWithBindingLocation.GetBindingLocation()
        {
            return _rack;
        }

        string IViewWithBindingTarget.GetBindingTargetName()
        {
            if (_rack == null)
                return null;

            // Reports the rack-states or song-states binding target to match the attached object.
            if (_rack.IsRack)
                return RackStates.InvokeName;
            else
                return SongStates.InvokeName;
        }

        [Command("state.lockAll")]
        void onLockAll()
        {
            LockUnlockStates(_rack.States.ToList(), true);
        }

        [Command("state.unlockAll")]
        void onUnlockAll()
        {
            LockUnlockStates(_rack.States.ToList(), false);
        }

        [Command("state.toggleLockAll")]
        void onToggleLockAll()
        {
            if (_rack.States.Count > 0)
            {
                // The new lock value for all states is the opposite of the current state's lock.
                // With no current state, the first state's lock is used instead.
                LockUnlockStates(_rack.States.ToList(), !(_rack.CurrentState ?? _rack.States[0]).Locked);
            }
        }

        [CommandState("state.lockAll"), CommandState("state.unlockAll"), CommandState("state.toggleLockAll")]
        CommandState onLockUnlockAllState()
        {
            // The three lock-all commands are disabled with no rack or an empty state list.
            if (_rack == null || _rack.States.Count == 0)
                return CommandState.Disabled;

            return CommandState.Enabled;
        }

        [CommandState("state.edit"), CommandState("state.update"), CommandState("state.delete")]
        CommandState onNeedCurrentState()
        {
            if (_rack == null || _rack.CurrentState == null)
                return CommandState.Disabled;

            return CommandState.Enabled;
        }

        [Command("state.edit")]
        void onEditCurrentState()
        {
            if (_rack == null || _rack.CurrentState == null)
                return;

            EditState(_rack.CurrentState);
        }

        [CommandText("state.edit")]
        string onEditStateText()
        {
            if (_rack == null || _rack.CurrentState == null)
                return null;

            return string.Format(Translation.T("&Edit '{0}'..."), _rack.CurrentState.Name);
        }

        [CommandText("state.update")]
        string onUpdateStateText()
        {
            if (_rack == null || _rack.CurrentState == null)
                return null;

            return string.Format(Translation.T("&Update '{0}'"), _rack.CurrentState.Name);
        }

        [CommandText("state.delete")]
        string onDeleteStateText()
        {
            if (_rack == null || _rack.CurrentState == null)
                return null;

            return string.Format(Translation.T("&Delete '{0}'"), _rack.CurrentState.Name);
        }

        [CommandText("state.locked")]
        string onLockedStateText()
        {
            if (_rack == null || _rack.CurrentState == null)
                return null;

            return string.Format(Translation.T("&Lock '{0}'"), _rack.CurrentState.Name);
        }

        /// <summary>
        /// Saves into the current state and does nothing when there is none.
        /// </summary>
        [Command("state.update")]
        void onUpdateCurrentState()
        {
            if (_rack == null || _rack.CurrentState == null)
                return;

            _rack.CurrentState.Save();
        }

        [Command("state.delete")]
        void onDeleteCurrentState()
        {
            if(_rack == null || _rack.CurrentState == null)
                return;

            // Goes through DeleteStates so the single deletion still gets its own undo group.
            DeleteStates(new List<State>() { _rack.CurrentState });
        }

        [Command("state.locked")]
        void onCurrentStateLocked()
        {
            if (_rack != null && _rack.CurrentState != null)
                _rack.LockState(_rack.CurrentState, !_rack.CurrentState.Locked);
        }

        [CommandState("state.locked")]
        CommandState onCurrentStateLockedState()
        {
            if (_rack == null || _rack.CurrentState == null)
                return CommandState.Disabled;

            if (_rack.CurrentState.Locked)
                return CommandState.Checked;
            else
                return CommandState.Enabled;
        }

        [Command("state.reset")]
        void onRevertCurrentState()
        {
            if (_rack != null)
                _rack.ResetCurrentState();
        }

        [Command("state.allRacksSetReset"), Command("state.allRacksClearReset")]
        void onAllRacksReset(string command)
        {
            bool setReset = command == "state.allRacksSetReset";
            _rack.SetResetForAllRacks(setReset);
        }

        #region IVirtualListProviderWithMoveSupport Members

        bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items)
        {
            if (_rack == null)
                return false;

            // Allows a drag as long as it includes at least one real state. A drag of only the
            // placeholder is refused.
            return items.Any(x => x < _rack.States.Count);
        }

        bool IVirtualListProviderWithMoveSupport.CanMove(IEnumerable<int> items, ref int targetItem)
        {
            if (_rack == null)
                return false;

            // A drop on or after the placeholder row is clamped to States.Count, so the dragged
            // states land at the end of the real list.
            if (targetItem >= _rack.States.Count)
                targetItem = _rack.States.Count;

            return true;
        }

        void IVirtualListProviderWithMoveSupport.Move(IEnumerable<int> items, int targetItem)
        {
            // The dragged rows are resolved to State objects first, because every MoveState shifts
            // indexes. Each state's position is looked up again inside the loop. An undo group is
            // opened only when more than one state moves.
            var itemObjects = items.Where(x=>x < _rack.States.Count).Select(x => _rack.States[x]).ToList();
            if (itemObjects.Count > 1)
                _rack.UndoManager.StartGroup("Move States");

            foreach (var item in itemObjects)
            {
                var from = _rack.States.IndexOf(item);

                // If MoveState(from, to) moves one state from index from to index to, a forward
                // move targets one less, because removing the item shifts later rows up. For
                // example, with A, B, C, D and rows 0 and 1 dropped at 3, A moves from 0 to 2,
                // then B moves from 0 to 2, giving C, A, B, D.
                var to = targetItem;
                if (to > from)
                    to--;

                _rack.MoveState(from, to);

                // After a backward move, the target advances so the next item lands after the one
                // just placed. For example, with rows 2 and 3 dropped at 0, C moves to 0, the
                // target becomes 1, and D moves to 1.
                if (from >= to)
                    targetItem++;
            }

            if (itemObjects.Count > 1)
                _rack.UndoManager.EndGroup();
        }

        #endregion

        void OnFileMenu()
        {
            // Built fresh on every click, because the auto-scroll submenu title depends on whether
            // a song is attached.
            _list.TakeFocus();

            var MainMenu = new Menu
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Translation.T("&New..."), "state.new"),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("L&ock All"), "state.lockAll"),
                    new MenuItem(Translation.T("Unloc&k All"), "state.unlockAll"),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("&Reset"), "state.reset"),
                    new MenuSeparator(),
                    new Menu (_rack is Song ? Translation.T("Auto Scroll (Song Parts)") : Translation.T("Auto Scroll (Rack States)"))
                    {
                        InitItems = new MenuBase[]
                        {
                            new AutoScrollMenuItem(this, AutoScrollBehaviour.NearTop),
                            new AutoScrollMenuItem(this, AutoScrollBehaviour.NearMiddle),
                            new AutoScrollMenuItem(this, AutoScrollBehaviour.AwayFromEdges),
                            new AutoScrollMenuItem(this, AutoScrollBehaviour.Visible),
                        }
                    },
                    new MenuSeparator(),
                    new MenuItem(Translation.T("&Printable State List"), "tools.printableStateList"),
                }
            };
            _title.MenuButton.TrackPopupMenu(MainMenu, Gravity.BottomLeft, PointerKind.Mouse);
        }

        public AutoScrollBehaviour AutoScroll
        {
            get
            {
                // Songs and racks keep separate auto-scroll settings on the main window, chosen by
                // the attached object's type.
                if (_rack is Song)
                    return MainWindow.Instance.AutoScrollSongParts;
                else
                    return MainWindow.Instance.AutoScrollRackStates;
            }

            set
            {
                if (_rack is Song)
                    MainWindow.Instance.AutoScrollSongParts = value;
                else
                    MainWindow.Instance.AutoScrollRackStates = value;

                // A new setting scrolls to the current state at once, using the value just stored.
                if (_rack != null && _rack.CurrentState != null)
                    AutoScroller.AutoScrollTo(AutoScroll, _list, _rack.States.IndexOf(_rack.CurrentState));
            }
        }

        [Command("tools.printableStateList")]
        void onPrintableStateList()
        {
            if (_rack == null)
                return;

            try
            {
                // Renders the printable state list from a template resource. A missing template,
                // or any other exception, ends up as an error message box instead of escaping.
                var file = CantabileApp.Instance.FindResourceFile("printableStateList.txt");
                if (file == null)
                    throw new InvalidOperationException("Can't find printableStateList.txt template");

                // Wrap in shim object
                var documentObj = new RackBaseShim(_rack);

                // Setup a renderer
                var renderer = new Renderer(Parser.Parse(file), documentObj);

                // Save root to html file
                string outpath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), _rack.Title + ".html");
                using (var sw = new StreamWriter(outpath))
                {
                    renderer.Render(sw);
                }

                // Open file
                Platform.OpenFile(outpath);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        public void SelectState(State state)
        {
            // Selects the state's row if the state belongs to the rack. Focus moves to the list
            // even when it does not.
            int index = _rack.States.IndexOf(state);
            if (index >= 0)
            {
                _list.MoveCurrentItem(index, SelectMode.Default, true, true);
            }

            _list.TakeFocus();
        }
    }
}
