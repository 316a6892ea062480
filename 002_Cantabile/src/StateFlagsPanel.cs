/*
 * Shows the state entries of whichever ISourceBundle the main window has selected, one FlagRowView
 * per entry, and lets the user toggle flags for those entries on the bundle's sequence. A
 * selection change in MainWindow2 reaches the SelectedPlugin setter through OnSelectionChanged.
 * The setter snapshots the entries into _displayItems, reloads the VirtualList and restores the
 * scroll position cached for that bundle. Rows read and write the sequence directly through their
 * parent panel, while keys, the context menu and the header dropdown drive the attributed command
 * methods through a CommandDispatcher. Named behaviours live in MainWindow2.StateBehaviourSets,
 * keyed by sequence title, and map a name to a decimal string of OR-ed entry ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

#pragma warning disable CA1050 // Declare types in namespaces

public sealed class StateFlagsPanel : LinearLayout, IVirtualListProvider, IProvideCommandTarget
{
	/// <summary>
	/// Bit 62, value 4611686018427387904. Entries whose id carries this bit are left out of saved
	/// behaviour tokens and are not touched when a token is loaded.
	/// </summary>
	const long ExcludedFlag = 1L << 62;

	ThemeData _theme;

    CommandDispatcher _dispatcher;
    /// <summary>
    /// Written by the SelectedPlugin setter just before the selection moves away from a bundle, and
    /// read back when that same bundle is selected again.
    /// </summary>
    WeakKeyMap<ISourceBundle, object> _scrollStateCache = new();
    DropdownRow _header;
	VirtualList _list;
	/// <summary>
	/// Backing field for SelectedPlugin. It is null whenever the main window's selection is not an
	/// ISourceBundle.
	/// </summary>
	ISourceBundle _selectedPlugin;
	/// <summary>
	/// Entry snapshot taken at selection time. Row indexes from the VirtualList index straight into
	/// this list, so it must be replaced together with a list reload.
	/// </summary>
	List<IdNamePair> _displayItems;
    /// <summary>
    /// Maps a sequence title to the behaviour name last loaded or saved for it, which prefills the
    /// save dialog.
    /// </summary>
    Dictionary<string, string> _lastLoaded = new();

    public StateFlagsPanel()
        : base(Orientation.Vertical)
    {
        Id = "InspectorView";
        ThemeClass = "InspectorView";
        Width = AutoSize.FillParent;
        Height = 220;
        MinHeight = 20;
        MaxHeight = 400;

        _header = new DropdownRow
        {
            StateAlternate = true,
        };
        _header.SetLabelText(Localizer.Translate("Select a VST/AU plugin to view and edit the properties captured in a patch", null));
        // The dropdown button opens the same behaviour menu as the view.panelMenu command.
        _header.SetDropdownAction(ShowBehaviourMenu);
        _header.SetDropdownTooltip(new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409922068), null), Localizer.Translate(StringDecoder.GetString(1409922096), null)));

        InitSubViews = [
            _header,

			new ScrollView
			{
				ThemeClass = null, 
				ContentView = _list = new VirtualList { 
					Width = AutoSize.FillParent,
					Height = AutoSize.FillParent,
                    MultiSelect = true,
                }
			}
		];

		_list.Provider = this;
		((VirtualListVerticalLayout)_list.ListLayout).FixedItemHeight = 28;

		// Any selection change in the main window re-targets this panel.
		MainWindow2.Instance.SelectionChanged.AddAction(OnSelectionChanged, 0);

        // Command dispatcher
        _dispatcher = new(this);
    }

	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		// Theme data is fetched on every theme load, so the list's selection drawable follows
		// theme switches.
		_theme = Theme.GetClass<ThemeData>("InspectorView");
		_list.CombinedSelectionPostDrawable = _theme.Selection;
	}

    #region Command Target
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string command) => _dispatcher;
    #endregion

    #region Key presses
    /// <summary>
    /// Return toggles the selected rows and is consumed here. Ctrl+A selects every row and still
    /// falls through to the base handler.
    /// </summary>
    protected override void OnPreviewKey(Key e)
    {
        if (e.IsPress)
        {
            if (e.KeyCode == KeyCode.Return)
            {
                if (_selectedPlugin != null && _displayItems != null)
                {
                    var selectedItems = _list.SelectedItems.ToList();
                    if (selectedItems.Count > 0)
                    {
                        // With Control held, and only for bundles that support linked clones,
                        // Return toggles the hidden state instead of the flag.
                        bool linkedClones = false;
                        if (Keyboard.IsKeyPressed(KeyCode.Control))
                            linkedClones = FlagRowView.SupportsLinkedClones(_selectedPlugin);

                        // The new state is the inverse of the first selected row and is applied to
                        // every selected row, so a mixed selection becomes uniform. For example,
                        // with rows 2 and 5 selected, row 2 flagged and row 5 not, newState is
                        // false and both end up cleared.
                        bool newState;
                        if (linkedClones)
                            newState = !SelectedPlugin.GetSequence().IsHidden(_displayItems[selectedItems[0]].Id);
                        else
                            newState = !SelectedPlugin.GetSequence().HasFlag(_displayItems[selectedItems[0]].Id);

                        foreach (var item in selectedItems)
                        {
                            if (linkedClones)
                                SelectedPlugin.GetSequence().SetHidden(_displayItems[item].Id, newState);
                            else 
                                SelectedPlugin.GetSequence().SetFlag(_displayItems[item].Id, newState);

                            // Kinda visual messy but does the job to refresh checkbox state
                            var itemView = _list.FindActiveItem<FlagRowView>(item);
                            // Only rows that are currently realized need a refresh. Other rows
                            // pick up the new state when they are next bound.
                            if (itemView != null)
                                itemView.Refresh(_selectedPlugin);
                        }
                    }
                }
                // Returning skips base.OnPreviewKey, so Return is not handled any further.
                return;
            }

            if (e.CharCode == 'A' && _displayItems != null && _displayItems.Count > 0 && Keyboard.IsKeyPressed(KeyCode.Control))
            {
                // Select all
                _list.MoveCurrentItem(0, SelectMode.SetSelection, true, true);
                _list.MoveCurrentItem(_displayItems.Count - 1, SelectMode.ExtendSelection, true, true);
                _list.EnsureItemVisible(0);
            }
        }

        base.OnPreviewKey(e);
    }
    #endregion

    #region Plugin selection & Scroll State
    ISourceBundle SelectedPlugin
	{
		get => _selectedPlugin;
		set
		{
			// An unchanged value returns early, so the cached scroll state is not overwritten and
			// the list is not reloaded.
			if (_selectedPlugin == value)
				return;

			// Save previous view state
			if (_selectedPlugin != null)
				_scrollStateCache.Add(_selectedPlugin, _list.ViewState);

            // Set selected plugin
            _selectedPlugin = value;

			// The header reads the generic prompt when nothing is selected and appends " from "
			// plus GetName4() when a bundle is selected.
			string headerText = Localizer.Translate("Select a VST/AU plugin to view and edit the properties captured in a patch", null);
			if (_selectedPlugin != null)
			{
				_displayItems = _selectedPlugin.GetEntries().ToList();
				headerText += " from ";
				headerText += _selectedPlugin.GetName4();
			}
			else
			{
				_displayItems = null;
			}

			_header.SetLabelText(headerText);

			// Reload contents
			_list.ReloadData();

			// Get the new view state
			if (_displayItems?.Count > 0)
			{ 
				// Set first item as currentt
				_list.MoveCurrentItem(0, SelectMode.SetSelection, true, true);

				// Restore scroll position
				if (_scrollStateCache.TryGetValue(_selectedPlugin, out var viewState))
					_list.ViewState = viewState;
			}
		}
	}

	void OnSelectionChanged()
	{
		// A selection that is not an ISourceBundle becomes null, which empties the list and resets
		// the header.
		SelectedPlugin = MainWindow2.Instance.GetSelection() as ISourceBundle;
	}
	#endregion

    #region Context Menu
    protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
    {
        // Each item pairs a translated label with a command string, and the command is resolved
        // through GetCommandTarget.
        var menu = new Menu(null)
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409922176), null), StringDecoder.GetString(1410054501)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409922215), null), StringDecoder.GetString(1410054524)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409922232), null), StringDecoder.GetString(1409922256)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409922282), null), StringDecoder.GetString(1409922825)),
            }
        };

        // With no position given (keyboard), the menu opens at the view's origin.
        TrackPopupMenu(menu, position.GetValueOrDefault(), kind);
    }
    #endregion

	#region IVirtualListProvider
    void IVirtualListProvider.SetList(VirtualList list) { }
    /// <summary>
    /// Having no bundle yields zero rows.
    /// </summary>
    int IVirtualListProvider.GetItemCount() => _displayItems?.Count ?? 0;
    bool IVirtualListProvider.IsHeaderItem(int index) => false;
    // Rows have the fixed height set in the constructor, so no per-item size is asked for.
    Size IVirtualListProvider.GetItemSize(int index) => throw new NotSupportedException();

	/// <summary>
	/// Views are recycled by the list, so every call rebinds the view to the entry at index and
	/// refreshes its buttons.
	/// </summary>
	View IVirtualListProvider.GetItemView(int index)
	{
		var view = _list.CreateReusableView<FlagRowView>();
		view.Bind(_displayItems[index], _selectedPlugin);
		return view;
	}

	string? IVirtualListProvider.GetItemAutomationText(int index) => null;
	#endregion

	#region Commands
	/// <summary>
	/// Re-reads GetEntries rather than _displayItems and maps the list's selected indexes through
	/// it. The Select is lazy, so ids are produced only when the result is enumerated.
	/// </summary>
	public IEnumerable<long> GetSelectedFlagIds()
    {
        if (_selectedPlugin == null)
            return Enumerable.Empty<long>();
        var items = _selectedPlugin.GetEntries().ToList();
		return _list.SelectedItems.Select(x => items[x].Id);
    }

    [CommandState("state.updateAll")]
    public CommandState UpdateAllState()
    {
        // Enabled when at least one selected entry is flagged, otherwise Hidden. With no bundle
        // the id sequence is empty, so the lambda never runs and the result is Hidden.
        if (GetSelectedFlagIds().ToList().Any(id => _selectedPlugin.GetSequence().HasFlag(id)))
			return CommandState.Enabled;
        else
			return CommandState.Hidden;
    }

    [Command("state.updateAll")]
    public void UpdateAll()
    {
        if (_selectedPlugin == null)
			return;

        // Passes the stream's current state ids, together with the selected ids that are flagged,
        // to ReplaceRange. Any exception is reported in an error box instead of propagating.
        try
        {
        	// Ensure list of capturable values is up to date
	        var availableValues = _selectedPlugin.GetStream().GetStateList().Select(x => x.GetId());

			// Update
			_selectedPlugin.GetSequence().ReplaceRange(availableValues, GetSelectedFlagIds().Where(id => _selectedPlugin.GetSequence().HasFlag(id)));
        }
        catch (Exception x)
		{
			MessageBox.Error(Localizer.Translate("Failed to update patch capture property set", null), x);
		}
    }

    [Command("state.captureReset")]
    public void CaptureReset()
    {
        if (_selectedPlugin == null)
			return;

		// Removes the selected ids from the sequence. ReloadItems then redraws the rows so their
		// buttons match.
		_selectedPlugin.GetSequence().RemoveRange(GetSelectedFlagIds());
        _list.ReloadItems();
    }

    [Command("state.clearReset")]
    public void ClearReset()
    {
        if (_selectedPlugin == null)
			return;

		// The counterpart of CaptureReset: adds the selected ids to the sequence and redraws the
		// rows.
		_selectedPlugin.GetSequence().AddRange(GetSelectedFlagIds());
        _list.ReloadItems();
    }

    [Command("state.setDefaultBehaviour")]
    public void SetDefaultBehaviour()
    {
        if (_selectedPlugin == null)
			return;
        // Clears the sequence without reloading the rows.
        _selectedPlugin.GetSequence().Clear();
    }

    [Command("state.loadDefaultBehaviour")]
    public void LoadDefaultBehaviour()
    {
        if (_selectedPlugin == null)
			return;
        _selectedPlugin.GetSequence().Reset();
        _list.ReloadItems();
    }

    [Command("state.loadFactoryBehaviour")]
    public void LoadFactoryBehaviour()
    {
        if (_selectedPlugin == null)
			return;
        _selectedPlugin.GetSequence().Commit();
        _list.ReloadItems();
    }

    /// <summary>
    /// ORs together the ids of entries that are flagged and lack ExcludedFlag, then returns the sum
    /// as a decimal string. For example, flagged ids 1, 4 and 8 give 13, so the result is "13".
    /// With nothing flagged the result is "0".
    /// </summary>
    string GetCapturePropertySetToken()
    {
		return _selectedPlugin.GetEntries().Where(x => (x.Id & ExcludedFlag) == 0 && _selectedPlugin.GetSequence().HasFlag(x.Id)).Select(x => x.Id).Aggregate(0L, (a, b) => a | b).ToString();
    }

	private void SaveStateBehaviour()
	{
		if (_selectedPlugin == null)
			return;

		try
		{
			var behaviourName = _selectedPlugin.GetSequence().GetTitle();
			// When no name is recorded for this title, currentSetName stays null and is passed to
			// the dialog as its initial text.
			_lastLoaded.TryGetValue(behaviourName, out var currentSetName);

			// This is either the stored dictionary for the title or a new empty one, so writing
			// into it also changes the stored set in the first case.
			var cap = GetStatePropertySetBehaviours();

			// The callback asks for confirmation only when the name already exists. Declining
			// throws OperationCanceledException from inside the callback.
			var dlg = new TextInputDialog4(Localizer.Translate("Save current property set as behaviour: ", null), currentSetName, (name) =>
			{
				if (cap.ContainsKey(name))
				{
					if (!MessageBox.PromptYesNo("A property set named '" + name + "' already exists, overwriting it will remove it for ALL plugins. Are you sure?"))
						throw new OperationCanceledException();
				}
			});
			dlg.SetAllowEmpty(false);
			if (!dlg.DoModal())
				return;

			// Save new set
			cap[dlg.GetResultText()] = GetCapturePropertySetToken();

			// Save
            MainWindow2.Instance.StateBehaviourSets[behaviourName] = cap;
            // Recording the saved name prefills the dialog next time for this title.
            _lastLoaded[behaviourName] = dlg.GetResultText();
		}
        catch (Exception x)
		{
			MessageBox.Error(Localizer.Translate("Failed to create patch capture behaviour", null), x);
		}
	}

    /// <summary>
    /// Returns the stored set for the current sequence title, or a new case-insensitive dictionary
    /// when none exists. The new dictionary is stored only once SaveStateBehaviour assigns it.
    /// </summary>
    Dictionary<string, string> GetStatePropertySetBehaviours()
    {
		if (_selectedPlugin == null)
			return new Dictionary<string, string>();

		var behaviourName = _selectedPlugin.GetSequence().GetTitle();
        MainWindow2.Instance.StateBehaviourSets.TryGetValue(behaviourName, out var item);
		item ??= new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        return item;
    }

    /// <summary>
    /// Sets each non-excluded entry's flag according to whether its id shares any bit with the
    /// parsed token. With token "13", id 4 gives 13 &amp; 4 = 4, so it is set, and id 2 gives 0, so
    /// it is cleared. Parse failures end in the error box.
    /// </summary>
    private void DoLoadBehaviour(string name, string capToken)
	{
		try
		{
            _lastLoaded[_selectedPlugin.GetSequence().GetTitle()] = name;
			// The token is parsed as a long, the same width it is built with, so every id bit
			// takes part in the mask test.
			long set = long.Parse(capToken);
			foreach (var prop in _selectedPlugin.GetEntries().Where(x => (x.Id & ExcludedFlag) == 0))
            {
				_selectedPlugin.GetSequence().SetFlag(prop.Id, ((set & prop.Id) != 0));
            }
			_list.ReloadItems();
		}
		catch (Exception x)
		{
			MessageBox.Error(Localizer.Translate("Failed to load patch capture behaviour", null), x);
		}
	}
	#endregion

    #region Header Sections Menus

    [Command("view.panelMenu")]
    void OpenViewPanelMenu() => ShowBehaviourMenu();

	private void ShowBehaviourMenu()
	{
        // Moves focus to the list before the popup opens.
        _list.TakeFocus(true);
        var stateBehaviourMenu = new Menu(null)
        {
            InitItems = new MenuBase[]
            {
		        new MenuItem(Localizer.Translate("Use default behaviour for new VSTs", null), "state.setDefaultBehaviour"),
		        new MenuItem(Localizer.Translate("Load default behaviour for selected VST", null), "state.loadDefaultBehaviour"),
		        new MenuItem(Localizer.Translate("Load factory default behaviour for selected VST", null), "state.loadFactoryBehaviour"),
		        new MenuSeparator(),
		        new MenuItem(Localizer.Translate("Save All As Behaviour...", null), null) {
                    Clicked = (args) => SaveStateBehaviour()
                }
            }
        };

        // Only names stored under the current sequence title are listed.
        var behaviours = GetStatePropertySetBehaviours();
        Menu? behaviourMenu = null;
        // The "Delete Behaviour" submenu only exists when a set is saved; it lists delete entries for
        // each set.
        if (behaviours.Count > 0)
        {
            behaviourMenu = new Menu("Delete Behaviour");
            stateBehaviourMenu.Items.Add(behaviourMenu);
            stateBehaviourMenu.Items.Add(new MenuSeparator());
        }

        // Names appear in sorted key order, and each one loads its token when clicked.
        foreach (var kv in behaviours.OrderBy(a => a.Key))
        {
            stateBehaviourMenu.Items.Add(new MenuItem(kv.Key, null) {
                Clicked = (args) =>
                {
                    DoLoadBehaviour(kv.Key, kv.Value);
                }
            });
            if (behaviourMenu != null)
            {
				behaviourMenu.Items.Add(new MenuItem(kv.Key, null) {
                    Clicked = (args) =>
                    {
						// Deleting edits the shared dictionary, and the title entry is dropped
						// once its last name is gone.
						behaviours.Remove(kv.Key);
						if (behaviours.Count == 0)
                        {
                            MainWindow2.Instance.StateBehaviourSets.Remove(_selectedPlugin.GetSequence().GetTitle());
						}
					}
				});
            }
        }

        // The menu is anchored to the header's dropdown button.
        _header.GetDropdownButton().TrackPopupMenu(stateBehaviourMenu, Gravity.Top, PointerKind.None);
    }
	#endregion

    #region Capture Mode Menus
    /// <summary>
    /// If every selected entry is already locked, all of them are unlocked; otherwise all are
    /// locked. For example, one locked row plus one unlocked row ends with both locked. Only
    /// realized rows are refreshed.
    /// </summary>
    [Command("state.excludeFromLinkedClones")]
    void OnExcludeFromLinkedClones()
    {
        if (_selectedPlugin == null)
			return;

        var sequence = _selectedPlugin.GetSequence();
        bool allSelected = GetSelectedFlagIds().All(id => sequence.IsLocked(id));
        var selectedItems = _list.SelectedItems.ToList();
		for (int i = 0; i < selectedItems.Count; i++)
        {
			_selectedPlugin.GetSequence().SetLocked(_displayItems[selectedItems[i]].Id, !allSelected);

            var itemView = _list.FindActiveItem<FlagRowView>(selectedItems[i]);
            if (itemView != null)
                itemView.Refresh(_selectedPlugin);
        }
    }

    [CommandState("state.excludeFromLinkedClones")]
    CommandState OnExcludeFromLinkedClones_State()
    {
        if (_selectedPlugin == null)
            return CommandState.Hidden;

        var sequence = _selectedPlugin.GetSequence();
        // All() is true for an empty sequence, so an empty selection shows the item as Checked.
        if (GetSelectedFlagIds().All(id => sequence.IsLocked(id)))
            return CommandState.Checked;

        return CommandState.Enabled;
    }
	#endregion

    #region Row
    /// <summary>
    /// One list row. Its buttons mirror the entry's flag, hidden, locked and selected states on the
    /// owning panel's selected bundle.
    /// </summary>
    private sealed class FlagRowView : LinearLayout
    {
	    private IdNamePair _stateProperty;
	    private TextView _name; 
	    private Button _capture;
	    private Button _excludeFromLink;
	    private Button _reset;
	    private Button _excludeFromLinkLive;

	    public FlagRowView()
		    : base(Orientation.Horizontal)
	    {
		    ThemeClass = "Inspector_Row";
		    Gravity = Gravity.Left | Gravity.Middle;

		    InitSubViews = [
			    _excludeFromLink = new Button(string.Empty)
			    {
				    ThemeClass = "Inspector_Button_ExcludeFromLink", 
				    Width = 24,
				    Height = AutoSize.FillParent,
				    TakesFocus = false,
				    Click = () =>
				    {
					    // The row finds its owning panel through the view tree and toggles the
					    // entry's hidden state on that panel's bundle.
					    var window = SuperviewOfType<StateFlagsPanel>();
					    window._selectedPlugin.GetSequence().SetHidden(_stateProperty.Id, !window._selectedPlugin.GetSequence().IsHidden(_stateProperty.Id));
					    Refresh(window._selectedPlugin);
				    },
				    TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Linked Clone Set", null), Localizer.Translate("When enabled, changing patches won't update the state of the plugin if another plugin is already using the patch.", null)),
                    PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                },

			    _capture = new Button(string.Empty)
			    {
				    ThemeClass = "Inspector_Button_Capture",
				    Width = 24,
				    Height = AutoSize.FillParent,
				    TakesFocus = false,
				    Click = () =>
				    {
					    var window = SuperviewOfType<StateFlagsPanel>();
					    // Flips the entry's flag on the panel's bundle, then refreshes this row
					    // only.
					    window._selectedPlugin.GetSequence().SetFlag(_stateProperty.Id, !window._selectedPlugin.GetSequence().HasFlag(_stateProperty.Id));
					    Refresh(window._selectedPlugin);
				    },
				    TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Patch Capture", null), Localizer.Translate("When enabled, the plugin's state will be stored when saving a patch.", null)),
                    PointerLock = MainWindow2.Instance.TryReleasePointerLock,
			    },

			    _reset = new Button(string.Empty)
			    {
				    ThemeClass = "Inspector_Button_Reset",
				    Width = 24,
				    Height = AutoSize.FillParent,
				    TakesFocus = false,
				    TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Reset Capture", null), Localizer.Translate("When enabled, the current state will be saved when the transport is reset.", null)),
                    PointerLock = MainWindow2.Instance.TryReleasePointerLock,
			    },

			    _name = new TextView()
			    {
				    ThemeClass = "Inspector_Name",
				    Text = string.Empty,
				    Width = AutoSize.FillParent,
				    Height = AutoSize.WrapContent,
				    MaxLines = 1,
			    },

			    _excludeFromLinkLive = new Button(string.Empty)
			    {
				    ThemeClass = "Inspector_Button_ExcludeFromLinkLive",
				    Width = 20,
				    Height = AutoSize.FillParent,
				    TakesFocus = false,
                    StateChecked = true,
                    TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Is In Linked Clone Set", null), Localizer.Translate("This icon indicates that changing patches won't update the state of the plugin because another plugin is already using the patch.", null)),
				    Gone = true,
			    },
		    ];
	    }

	    /// <summary>
	    /// Performs the same flag toggle as the capture button's Click handler.
	    /// </summary>
	    public void ToggleFlag()
	    {
		    var window = SuperviewOfType<StateFlagsPanel>();
		    window._selectedPlugin.GetSequence().SetFlag(_stateProperty.Id, !window._selectedPlugin.GetSequence().HasFlag(_stateProperty.Id));
		    Refresh(window._selectedPlugin);
	    }

	    /// <summary>
	    /// Performs the same hidden-state toggle as the _excludeFromLink button's Click handler.
	    /// </summary>
	    public void ToggleCapture()
	    {
		    var window = SuperviewOfType<StateFlagsPanel>();
		    window._selectedPlugin.GetSequence().SetHidden(_stateProperty.Id, !window._selectedPlugin.GetSequence().IsHidden(_stateProperty.Id));
		    Refresh(window._selectedPlugin);
	    }

	    /// <summary>
	    /// False for a null device or for a stream that is a Song or NodeBase, and true otherwise.
	    /// </summary>
	    public static bool SupportsLinkedClones(ISourceBundle device)
	    {
		    if (device == null)
			    return false;

		    return !(device.GetStream() is Song) && !(device.GetStream() is NodeBase);
	    }

	    /// <summary>
	    /// The entry must be stored before Refresh, which reads _stateProperty.Id.
	    /// </summary>
	    public void Bind(IdNamePair item, ISourceBundle device)
	    {
		    _stateProperty = item;
		    _name.Text = item.Name;
		    _excludeFromLink.Gone = !SupportsLinkedClones(device);
            Refresh(device);
	    }

        /// <summary>
        /// When the sequence reports the entry as selected, the capture button is hidden and the
        /// reset button is shown; otherwise the reverse. The live icon appears only while the entry
        /// is locked.
        /// </summary>
        public void Refresh(ISourceBundle device)
        {
		    _capture.StateChecked = device.GetSequence().HasFlag(_stateProperty.Id);
		    _excludeFromLink.StateChecked = device.GetSequence().IsHidden(_stateProperty.Id);
		    _excludeFromLinkLive.Gone = !device.GetSequence().IsLocked(_stateProperty.Id);
		    _capture.Gone = device.GetSequence().IsSelected(_stateProperty.Id);
		    _reset.Gone = !_capture.Gone;

		    // Only devices that support linked clones adjust this button's visibility. Bind has
		    // already set Gone for the rest.
		    if (SupportsLinkedClones(device))
		        _excludeFromLink.Visible = !device.GetSequence().IsSelected(_stateProperty.Id);
        }
    }
    #endregion

    /// <summary>
    /// Drawables read from the InspectorView theme class in OnLoadTheme.
    /// </summary>
    class ThemeData
    {
        public IDrawable Selection;
    }
}
