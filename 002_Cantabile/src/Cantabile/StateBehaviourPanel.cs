/*
 * Shows the state behaviours supported by the main window's active object as a checklist, and lets
 * the user turn each one on or off for state control. It can also mark behaviours as exported,
 * reset-captured or non-linked. The TargetObject setter is the single place the panel switches
 * objects: it rebuilds the behaviour list, reloads the virtual list and restores that object's
 * earlier scroll and selection. Row views read and write flags directly through the target's
 * StateManager. Attributed methods reached through the CommandDispatcher handle menu commands.
 * Named behaviour sets are kept per object kind in MainWindow.Instance.StateBehaviourSets, stored
 * as the decimal string of a bitwise OR of behaviour ids.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using System.Linq;
using Cantabile.Dialogs;
using Cantabile.Racks;

namespace Cantabile
{
    public class StateBehaviourPanel : LinearLayout, IVirtualListProvider, IProvideCommandTarget
    {
        public StateBehaviourPanel() : base(Orientation.Vertical)
        {
            Id = "StateBehaviourPanel";
            ThemeClass = "StateBehaviourPanel";
            Width = -1;
            Height = 220;
			MinHeight = 20;
			MaxHeight = 400;

			InitSubViews = 
                new View[]{

                        _title = new PanelTitle(){
                                        StateAlternate = true,
                                        Text = Translation.T("State Behaviour"),
										MenuClick = OnFileMenu,
                                        TooltipInfo = new CantabileTooltipInfo(Translation.T("State Behaviours Menu"), Translation.T("Commands for saving and loading state behaviour sets")),
                        },

						new ScrollView()
						{
							ThemeClass = null,
							ContentView = _list = new VirtualList()
							{
								Width = -1,
								Height = -1,
								MultiSelect = true
							},
						},
                    };

            _list.Provider = this;
            (_list.ListLayout as VirtualListVerticalLayout).FixedItemHeight = 28;

            // The panel follows the main window's active object; an object that does not implement
            // IObjectWithState becomes null, which empties the list.
            MainWindow.Instance.ActiveObjectChanged += () =>
            {
                TargetObject = MainWindow.Instance.ActiveObject as IObjectWithState;
            };

			// Every command id asked of this panel goes to this one dispatcher, which routes to
			// the Command and CommandState methods below.
			_commandDispatcher = new CommandDispatcher(this);
        }

		ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
		{
			return _commandDispatcher;
		}

		/// <summary>
		/// Return toggles the selected rows, Ctrl+Return toggles their exported flag instead, and
		/// Ctrl+A selects every row; other keys go to the base class.
		/// </summary>
		protected override void OnPreviewKey(Key key)
        {
            if (key.IsPress)
            {
                if (key.KeyCode == (int)KeyCode.Return)
                {
                    if (_targetObject!=null && _behaviours!=null)
					{
						var selection = _list.SelectedItems.ToList();
						if (selection.Count > 0)
						{
							bool isExportParameter = false;

							// Check for special case - Ctrl+Return toggles isExportIndicator
							if (Keyboard.IsKeyPressed(Keyboard.KeyCtrl))
							{
								// Ctrl only switches to the export flag when the export column is
								// shown for this object; otherwise Ctrl+Return acts like plain
								// Return.
								isExportParameter = StateView.ShouldShowExportBehaviours(_targetObject);
							}

							// The new value is the inverse of the first selected row's flag and is
							// applied to every selected row, so a mixed selection becomes uniform.
							// For example, if row 2 is on and row 5 is off, both end up off.
							bool setting;
							if (isExportParameter)
							{
								setting = !TargetObject.StateManager.GetExternalBehaviour(_behaviours[selection[0]].id);
							}
							else
							{
								setting = !TargetObject.StateManager.GetBehaviour(_behaviours[selection[0]].id);
							}

							for (int i = 0; i < selection.Count; i++)
							{
								if (isExportParameter)
								{
									TargetObject.StateManager.SetExternalBehaviour(_behaviours[selection[i]].id, setting);
								}
								else
								{
									TargetObject.StateManager.SetBehaviour(_behaviours[selection[i]].id, setting);
								}

								// Only rows that currently have a realised view need refreshing;
								// scrolled-out rows read fresh values when their views are created
								// again.
								var item = _list.FindActiveItem<StateView>(selection[i]);
								if (item!=null)
									item.UpdateCheck(_targetObject);
							}
						}
					}
                    // Return is consumed here whether or not anything changed, so the base class
                    // never sees it.
                    return;
                }

                if (key.CharCode=='A')
                {
					if (_behaviours!=null && _behaviours.Count>0 && Keyboard.IsKeyPressed(Keyboard.KeyCtrl))
					{
	                    // Selects row 0 alone, then extends to the last row to select the whole
	                    // range, and scrolls back to the top.
	                    _list.MoveCurrentItem(0, SelectMode.Single);
	                    _list.MoveCurrentItem(_behaviours.Count-1, SelectMode.Extend);
	                    _list.EnsureItemVisible(0, 0);
					}
                }

            }
            base.OnPreviewKey(key);
        }

        /// <summary>
        /// One list row: export and enable toggle buttons, a reset-captured indicator that takes
        /// the enable button's place, the behaviour name, and an icon shown only for non-linked
        /// behaviours.
        /// </summary>
        class StateView : LinearLayout
        {
            public StateView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".Item";
                Gravity = Gravity.Top|Gravity.LeftRight;

                InitSubViews = new View[]
                {
                    _exportButton = new Button()
                    {
                        ThemeClass = ".ExportButton",
                        Width = 24,
                        Height = -1,
                        TakesFocus = false,
                        Click = OnCheckArrowClick,
						TooltipInfo = new CantabileTooltipInfo(Translation.T("Exported Behaviour"), Translation.T("Select to have this behaviour controlled by the parent song.")),
						PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                    },
                    _checkButton = new Button()
                    {
                        ThemeClass = ".EnableButton",
                        Width = 24,
                        Height = -1,
                        TakesFocus = false,
						Click = OnCheckClick,
						TooltipInfo = new CantabileTooltipInfo(Translation.T("Enable State Control"), Translation.T("Select to have this behaviour controlled by states.")),
						PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				    },
                    _resetSymbol = new Button()
                    {
                        ThemeClass = ".ResetIcon",
                        Width = 24,
                        Height = -1,
                        TakesFocus = false,
						TooltipInfo = new CantabileTooltipInfo(Translation.T("Reset State Captured"), Translation.T("Indicates this behaviour has a captured reset state.  (Right click to re-capture or clear the captured state)")),
						PointerLock = () => MainWindow.Instance.IsPointerLocked(),
				    },
                    _labelName = new TextView()
                    {
                        ThemeClass = ".Text",
                        Text = "",
                        Width = -1,
                        Height = -2,
                        MaxLines = 1,
                    },
                    _nonLinkedIcon = new Button()
                    {
                        ThemeClass = ".NonLinkedIcon",
                        Width = 20,
                        Height = -1,
                        TakesFocus = false,
                        StateChecked = true,
                        Gone = true,
						TooltipInfo = new CantabileTooltipInfo(Translation.T("Non-Linked Behaviour"), Translation.T("Store separate values in each state for this behaviour - even across linked clones.")),
                    },
                };
            }

            StateBehaviour _behaviour;
            TextView _labelName;
            Button _checkButton;
            Button _exportButton;
            Button _resetSymbol;
            Button _nonLinkedIcon;

            /// <summary>
            /// Flips the behaviour's state-control flag on the panel's current target and redraws
            /// this row from the stored values.
            /// </summary>
            public void OnCheckClick()
            {
                var panel = SuperviewOfType<StateBehaviourPanel>();
                panel.TargetObject.StateManager.SetBehaviour(_behaviour.id, !panel.TargetObject.StateManager.GetBehaviour(_behaviour.id));
                UpdateCheck(panel.TargetObject);
            }

            public void OnCheckArrowClick()
            {
                var panel = SuperviewOfType<StateBehaviourPanel>();
                panel.TargetObject.StateManager.SetExternalBehaviour(_behaviour.id, !panel.TargetObject.StateManager.GetExternalBehaviour(_behaviour.id));
                UpdateCheck(panel.TargetObject);
            }

            /// <summary>
            /// The export column applies only to objects whose rack is neither a Song nor the
            /// application's background rack; with no target it is always hidden.
            /// </summary>
            public static bool ShouldShowExportBehaviours(IObjectWithState targetObject)
            {
                if (targetObject==null)
                    return false;

                return !(targetObject.RackBase is Song) && targetObject.RackBase!=CantabileApp.Instance.BackgroundRack;
            }

            /// <summary>
            /// Row views are reused, so every field is reset here from the given behaviour rather
            /// than kept from a previous row.
            /// </summary>
            public void Init(StateBehaviour behaviour, IObjectWithState targetObject)
            {
                _behaviour = behaviour;
                _labelName.Text = behaviour.Name;

                _exportButton.Gone = !ShouldShowExportBehaviours(targetObject);

                UpdateCheck(targetObject);
            }

            /// <summary>
            /// When a reset state is captured, the enable button is hidden and the reset symbol
            /// appears in its place. Otherwise the reverse holds. Where the export column applies,
            /// the export button is also made invisible while a reset state is captured.
            /// </summary>
            public void UpdateCheck(IObjectWithState targetObject)
            {
                _checkButton.StateChecked = targetObject.StateManager.GetBehaviour(_behaviour.id);
                _exportButton.StateChecked = targetObject.StateManager.GetExternalBehaviour(_behaviour.id);
                _nonLinkedIcon.Gone = !targetObject.StateManager.GetNonLinkedBehaviour(_behaviour.id); ;
                _checkButton.Gone = targetObject.StateManager.GetResetBehaviour(_behaviour.id);
                _resetSymbol.Gone = _checkButton.Gone == false;
                if (ShouldShowExportBehaviours(targetObject))
                {
                _exportButton.Visible = targetObject.StateManager.GetResetBehaviour(_behaviour.id)==false;
	            }
            }

        }

        /// <summary>
        /// Enabled only if at least one selected behaviour is under state control; with no target
        /// the selection is empty, so the command is disabled.
        /// </summary>
        [CommandState("state.updateAll")]
        public CommandState UpdateAllStatesState()
        {
            if (!SelectedBehaviours.ToList().Any(x => TargetObject.StateManager.GetBehaviour(x)))
            {
                return CommandState.Disabled;
            }
            return CommandState.Normal;
        }

        [Command("state.updateAll")]
        public void UpdateAllStates()
        {
            if (TargetObject == null)
                return;

            try
            {
                // Every state in the target's rack is updated, but only for selected behaviours
                // that are currently enabled.
                var states = TargetObject.RackBase.States.Select(x => x.id);
                TargetObject.StateManager.UpdateMultipleStates(states, SelectedBehaviours.Where(x => TargetObject.StateManager.GetBehaviour(x)));
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Captures reset values for the selected behaviours, then reloads the rows so their enable
        /// buttons and reset symbols swap.
        /// </summary>
        [Command("state.captureReset")]
        public void OnCaptureResetState()
        {
            if (TargetObject == null)
                return;

            TargetObject.StateManager.CaptureResetBehaviour(SelectedBehaviours);
            _list.ReloadItems();
        }

        [Command("state.clearReset")]
        public void OnClearResetState()
        {
            if (TargetObject == null)
                return;

            TargetObject.StateManager.ClearResetBehaviour(SelectedBehaviours);
            _list.ReloadItems();
        }

        [Command("state.setDefaultBehaviour")]
        public void OnSetDefaultBehaviour()
        {
            if (TargetObject == null)
                return;

            // No reload is needed because storing the default mask does not change the displayed
            // flags.
            TargetObject.StateManager.SetDefaultBehaviourMask();
        }

        [Command("state.loadDefaultBehaviour")]
        public void OnLoadDefaultBehaviour()
        {
            if (TargetObject == null)
                return;

            TargetObject.StateManager.LoadDefaultBehaviourMask();
            _list.ReloadItems();
        }

        [Command("state.loadFactoryBehaviour")]
        public void OnLoadFactoryBehaviour()
        {
            if (TargetObject == null)
                return;

            TargetObject.StateManager.LoadFactoryBehaviourMask();
            _list.ReloadItems();
        }

        /// <summary>
        /// Despite its name, this gathers every enabled supported behaviour, not just the selected
        /// ones. It skips ids with the 0x4000000000000000 bit set and ORs the remaining ids
        /// together as bit flags. For example, enabled ids 1, 4 and 16 give "21".
        /// </summary>
        string SaveSelectedBehaviours()
        {
            // Save behaviours
            return TargetObject.GetSupportedBehaviours()
                .Where(x => (x.id & 0x4000000000000000L)==0)
                .Where(x => TargetObject.StateManager.GetBehaviour(x.id))
                .Select(x => x.id)
                .Aggregate(0L, (acc, x) => acc | x)
                .ToString();

        }


        /// <summary>
        /// Asks for a set name, offering the last name saved or loaded for this object kind, and
        /// stores the current mask under it for that kind. Errors are shown in a message box.
        /// </summary>
        void SavePortSet()
        {
            if (TargetObject==null)
                return;

            try
            {
                var objectKind = TargetObject.StateManager.ObjectKindName;

                _lastLoadedSet.TryGetValue(objectKind, out var lastName);

                var sets = SetsForObjectKind();
                // The validation callback refuses an existing name unless the user agrees to
                // overwrite it, by throwing OperationCanceledException.
                var dlg = new RenameDialog(Translation.T("Save Behaviour Set"), lastName, (newName) =>
                {
                    if (sets.ContainsKey(newName))
                    {
                        if (!MessageBox.PromptYesNo($"Are you sure you want to overwrite existing behaviour set named '{newName}'"))
                            throw new OperationCanceledException();
                    }
                });
                dlg.CancelIfRedundant = false;
                if (!dlg.DoModal())
                    return;

                sets[dlg.NewName] = SaveSelectedBehaviours();

                // The dictionary is written back because SetsForObjectKind may have created a new
                // one that is not yet stored.
                MainWindow.Instance.StateBehaviourSets[objectKind] = sets;
                _lastLoadedSet[objectKind] = dlg.NewName;
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }
        
        /// <summary>
        /// Returns the stored set dictionary for the target's object kind, or a new empty one that
        /// is not stored. A newly created dictionary matches names ignoring case, so "Live" and
        /// "live" name the same set.
        /// </summary>
        Dictionary<string, string> SetsForObjectKind()
        {
            if (TargetObject == null)
                return new Dictionary<string, string>();

            var objectKind = TargetObject.StateManager.ObjectKindName;
            MainWindow.Instance.StateBehaviourSets.TryGetValue(objectKind, out var sets);
            if (sets == null)
                sets = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            return sets;
        }

        /// <summary>
        /// Applies a saved mask: each supported behaviour without the 0x4000000000000000 bit is
        /// enabled exactly when its id shares a bit with the mask. With "21", id 4 is enabled (21
        /// &amp; 4 = 4) and id 2 is disabled (21 &amp; 2 = 0).
        /// </summary>
        void LoadPortSet(string setName, string set)
        {
            try
            {
                // Get who it was for
                var objectKind = TargetObject.StateManager.ObjectKindName;
                // The name is recorded before parsing, so it becomes the save dialog's default
                // even if the text fails to parse and the error box is shown.
                _lastLoadedSet[objectKind] = setName;

                // Get the list
                long val = long.Parse(set);

                // Apply to target
                foreach (var behaviour in TargetObject.GetSupportedBehaviours().Where(x=>(x.id & 0x4000000000000000L)==0))
                {
                    TargetObject.StateManager.SetBehaviour(behaviour.id, (val & behaviour.id) != 0);
                }
                _list.ReloadItems();
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }


        /// <summary>
        /// Last set name saved or loaded, per object kind, used to prefill the save dialog; it
        /// lives only as long as this panel.
        /// </summary>
        Dictionary<string, string> _lastLoadedSet = new Dictionary<string, string>();

		[Command("view.panelMenu")]
		void onPanelMenu()
		{
			OnFileMenu();
		}

        /// <summary>
        /// Builds the title-bar menu: the default and factory commands, Save, a Delete submenu when
        /// sets exist, and one entry per saved set in name order that loads it when clicked.
        /// </summary>
        void OnFileMenu()
        {
			_list.TakeFocus(true);

            var menu = new Menu(null, 
                new MenuItem(Translation.T("Set As Default Behaviour"), "state.setDefaultBehaviour"),
                new MenuItem(Translation.T("Load Default Behaviour"), "state.loadDefaultBehaviour"),
                new MenuItem(Translation.T("Load Factory Behaviour"), "state.loadFactoryBehaviour"),
            	new MenuSeparator(),
                new MenuItem(Translation.T("&Save..."), null)
                {
                    Clicked = mi => SavePortSet()
                }
            );

			var sets = SetsForObjectKind();
            Menu submenu = null;
			if (sets.Count > 0)
            {
                submenu = new Menu("&Delete");
                menu.Items.Add(submenu);

    			// Separator between file menu and list of sets
                menu.Items.Add(new MenuSeparator());
            }

			// Each lambda captures its own s, so every item loads or deletes its own set.
			foreach (var s in sets.OrderBy(x=>x.Key))
            {
                menu.Items.Add(new MenuItem(s.Key, null)
                {
                    Clicked = mi => LoadPortSet(s.Key, s.Value),
                });

				// Deleting removes the entry from the same dictionary held in StateBehaviourSets.
				// When the last set goes, the whole object-kind entry is removed.
				if (submenu!=null)
	                submenu.Items.Add(new MenuItem(s.Key, null)
	                {
	                    Clicked = mi =>
	                    {
	                        // Remove set
	                        sets.Remove(s.Key);
	
	                        // Remove parameter group if last port removed
	                        if (sets.Count==0)
	                            MainWindow.Instance.StateBehaviourSets.Remove(TargetObject.StateManager.ObjectKindName);
	                    }
	                });
            }

            _title.MenuButton.TrackPopupMenu(menu, Gravity.Top | Gravity.Right, PointerKind.Mouse);
        }

		/// <summary>
		/// Object whose behaviours are listed; null means the list is empty and most commands do
		/// nothing.
		/// </summary>
		IObjectWithState _targetObject;

        /// <summary>
        /// Snapshot of the target's supported behaviours, taken when the target changes; row
        /// indices in the list index into it.
        /// </summary>
        List<StateBehaviour> _behaviours;
        /// <summary>
        /// Saved list view state for each object previously shown, restored when that object
        /// becomes the target again.
        /// </summary>
        WeakKeyDictionary<IObjectWithState, object> _viewStates = new WeakKeyDictionary<IObjectWithState, object>();
		CommandDispatcher _commandDispatcher;
		PanelTitle _title;
		VirtualList _list;

        /// <summary>
        /// Setting the same object again does nothing. Otherwise the outgoing object's view state
        /// is saved, the behaviour list and title are rebuilt, and the list is reloaded.
        /// </summary>
        IObjectWithState TargetObject
        {
            get
            {
                return _targetObject;
            }
            set
            {
                if (_targetObject == value)
                    return;

                // Save view state
                if (_targetObject != null)
                {
                    _viewStates.Add(_targetObject, _list.ViewState);
                }

                // Update
                _targetObject = value;

                // Update title
                var title = Translation.T("State Behavior");
                if (_targetObject != null)
                {
                    _behaviours = _targetObject.GetSupportedBehaviours().ToList();
                    title += " - ";
                    title += _targetObject.ObjectKindDisplayName;
                }
                else
                {
                    _behaviours = null;
                }
                _title.Text = title;


                // Update content
                _list.ReloadData();

                // Initial selection
                if (_behaviours != null && _behaviours.Count > 0)
                {
                    // The first row is selected first so a new object always has a current item. A
                    // saved view state, if present, then overrides it.
                    _list.MoveCurrentItem(0, SelectMode.Single);
                    if (_viewStates.TryGetValue(_targetObject, out object st))
                    {
                        _list.ViewState = st;
                    }
                }
            }
        }



		/// <summary>
		/// Right-click menu for the list; its items are command ids handled by this panel's Command
		/// methods.
		/// </summary>
		protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            Menu menu = new Menu(null,
                new MenuItem(Translation.T("Capture Defaults for Reset"), "state.captureReset"),
                new MenuItem(Translation.T("Discard Defaults"), "state.clearReset"),
                new MenuSeparator(),
                new MenuItem(Translation.T("Update All States"), "state.updateAll"),
                new MenuSeparator(),
                new MenuItem(Translation.T("Exclude from Link Clones"), "state.excludeFromLinkedClones")
            );
            // With no position given (keyboard), the menu opens at the view's origin.
            TrackPopupMenu(menu, pt.GetValueOrDefault(), pointerKind);
        }


        void IVirtualListProvider.SetList(VirtualList list)
        {
        }

        /// <summary>
        /// Zero rows when there is no target, since _behaviours is then null.
        /// </summary>
        int IVirtualListProvider.GetItemCount()
        {
            return _behaviours!=null ? _behaviours.Count : 0;
        }

        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            return false;
        }

        View IVirtualListProvider.GetItemView(int row)
        {
            // Reuses a pooled row view and reinitialises it for the requested row.
            var view = _list.CreateReusableView<StateView>();
			view.Init(_behaviours[row], _targetObject);
			return view;
        }

        /// <summary>
        /// Returns an empty size; the list layout was given a fixed item height of 28 in the
        /// constructor.
        /// </summary>
        Size IVirtualListProvider.GetItemSize(int row)
        {
            return default(Size);
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }

        /// <summary>
        /// Maps selected row indices to behaviour ids by re-querying the supported behaviours,
        /// which assumes the same order as _behaviours. The Select is lazy, so the ids are read
        /// each time the result is enumerated.
        /// </summary>
        public IEnumerable<long> SelectedBehaviours
        {
            get
            {
                if (TargetObject == null)
                    return Enumerable.Empty<long>();

                var behaviours = TargetObject.GetSupportedBehaviours().ToList();
                return _list.SelectedItems.Select(x => behaviours[x].id);
            }
        }

        /// <summary>
        /// Performs the same assignment as the ActiveObjectChanged handler in the constructor.
        /// </summary>
        private void UpdateTargetObject()
        {
            TargetObject = MainWindow.Instance.ActiveObject as IObjectWithState;
        }

		[Command("state.excludeFromLinkedClones")]
		void onExcludeFromLinkedClones()
		{
			if (TargetObject == null)
				return;

			var sm = TargetObject.StateManager;

			// If every selected behaviour is already non-linked, all are cleared; otherwise all
			// are set. With two selected and only one non-linked, All is false and both become
			// non-linked. An empty selection changes nothing.
			var val = SelectedBehaviours.All(x => sm.GetNonLinkedBehaviour(x));

			var selection = _list.SelectedItems.ToList();
			for (int i = 0; i < selection.Count; i++)
			{
                TargetObject.StateManager.SetNonLinkedBehaviour(_behaviours[selection[i]].id, !val);

				var item = _list.FindActiveItem<StateView>(selection[i]);
				if (item!=null)
					item.UpdateCheck(_targetObject);
			}
		}

		/// <summary>
		/// Shown as checked when every selected behaviour is non-linked. With nothing selected, All
		/// over an empty sequence is true, so the command also shows as checked.
		/// </summary>
		[CommandState("state.excludeFromLinkedClones")]
		CommandState onExcludeFromLinkedClonesState()
		{
            if (TargetObject==null)
                return CommandState.Disabled;
                
			var sm = TargetObject.StateManager;

			var val = SelectedBehaviours.All(x => sm.GetNonLinkedBehaviour(x));
			if (val)
				return CommandState.Checked;
			else
				return CommandState.Normal;
		}
	}
}
