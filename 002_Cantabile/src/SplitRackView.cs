/*
 * Builds the main window's view tree: meters, banners, a side panel, one or two rack-tab panels in
 * a splitter, a timeline, a keyboard and a controller bar. It routes rack view requests to a panel
 * and tracks which rack panel is active. It switches the splitter between a single panel, a
 * left/right split and a top/bottom split, and remembers the size of each split. It saves and
 * restores that layout, along with the open plugin editors, through SplitLayoutState. Focus
 * changes go through OnChildFocus, which records the active panel and updates the selection and
 * the side panel's rack.
 */
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.JsonKit;

// Main document view

public sealed class SplitRackView : LinearLayout, IProvideCommandTarget
{
    /// <summary>
    /// Command target handed out for every target name by GetCommandTarget.
    /// </summary>
    CommandDispatcher _mainCommandDispatcher;
    /// <summary>
    /// Last rack panel resolved while focus moved, so GetActivePanel still has an answer when focus
    /// sits outside any rack panel.
    /// </summary>
    RackTabsPanel? _lastResolvedPanel;
    TransportBar _masterGainMeter;
    PromoBanner _topBar;
    MetronomeControls _bottomBar;
    ProgramNumberOptionsView _programNumberOptions;
    RackTabsPanel _mainPanel;
    /// <summary>
    /// Per-panel state maps. The secondary map outlives the second panel, so a second panel
    /// recreated by SetSplitMode gets the same map back.
    /// </summary>
    JsonObjectMap _primaryPanelState = new JsonObjectMap();
    JsonObjectMap _secondaryPanelState = new JsonObjectMap();
    TimelinePanel _timeline;
    KeyboardView _keyboard;
    ControllerBarView _controllerBar;
    SidePanel _sidePanel;
    /// <summary>
    /// Holds one RackTabsPanel, or two when split. Its child count and orientation are the only
    /// record of the split mode.
    /// </summary>
    Splitter _splitterPanel;

	public SplitRackView() : base(Orientation.Vertical)
	{
        // Create initial command dispatcher
        _mainCommandDispatcher = new CommandDispatcher(this);
        
        // Setup layout
        Id = "main-view";
        ThemeClass = "main-view";

		// This main view contains all the user interface views.
		// We use the splitters to arrange the views

		InitSubViews=
		[
            new CommandListenerView(),
            _masterGainMeter = new TransportBar(),
            _topBar = new PromoBanner(),
            _bottomBar = new MetronomeControls(),
            _programNumberOptions = new ProgramNumberOptionsView(),
            new Splitter(Orientation.Vertical)
			{
                CanHideResizableView = true,
                InitSubViews =
                [
                    new Splitter(Orientation.Horizontal)
                    {
                        // Lets this splitter hide its resizable pane.
                        CanHideResizableView = true,
                        InitSubViews =
                        [
                            _sidePanel = new SidePanel(),
                            _splitterPanel = new Splitter(Orientation.Vertical)
                            {
                                InitSubViews =
                                [
                                    _mainPanel = new RackTabsPanel(StringDecoder.GetString(1409982945), _primaryPanelState),
                                ],
                            },
                        ]
                    },
                    _timeline = new TimelinePanel(),
                    _keyboard = new KeyboardView(),
                    _controllerBar = new ControllerBarView(),
                ]
            },
        ];

        // Hide timeline if not enabled
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.Timeline))
            _timeline.RemoveFromSuperview();

        // Hide controller bar if not enabled
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            _controllerBar.RemoveFromSuperview();

        // Make sure rendering is always on
        WantsAnimationTimer = true;

        // Hook up rack view requests
        RackDocument.viewModeChanged = (rack, viewMode, side) =>
        {
            // Work out which panel to use
            if (side==SplitPanel.Any)
            {
                // First choice for SplitPanel.Any: an existing tab in any panel that already shows
                // this rack in this exact view mode is simply activated.
                var p = GetAllPanels().SelectMany(x => x.GetRackTabItems()).FirstOrDefault(x => x.GetRackSource() == rack && x.GetViewMode() == viewMode);
                if (p!=null)
                {
                    p.Activate2();
                    return;
                }

                // Second choice: the first panel holding any tab for this rack, so different view
                // modes of one rack stay together in one panel.
                var s = GetAllPanels().FirstOrDefault(cc =>
                {
                    return cc.GetRackTabItems().Any(x => x.GetRackSource() == rack);
                });
                if (s!=null)
                {
                    s.GetOrCreateRackTab(rack, viewMode);
                    return;
                }

                // No panel shows this rack yet, so the request falls through to the active panel.
                side = SplitPanel.Active;
            }

            // The assignment to viewModeChanged replaces any handler stored earlier, so the most
            // recently built view receives the requests.
            GetPanelForSplit(side).GetOrCreateRackTab(rack, viewMode);
        };
    }

    /// <summary>
    /// Primary always gives the main panel. Secondary turns splitting on if needed
    /// (SplitMode.Either reuses the last orientation) and then returns the last panel. Any other
    /// value, and Secondary when no panel is found, returns the active panel.
    /// </summary>
    public RackTabsPanel GetPanelForSplit(SplitPanel splitPanel)
    {
        switch (splitPanel)
        {
            case SplitPanel.Primary:
                return _mainPanel;

            case SplitPanel.Secondary:
                {
                    if (GetSplitMode() == SplitMode.None)
                        SetSplitMode(SplitMode.Either);
                    var sideView = GetAllPanels().LastOrDefault();
                    if (sideView is not null)
                        return sideView;

                    break;
                }
        }

        return GetActivePanel();
    }

    public RackTabsPanel GetActivePanel()
    {
        // Prefers the rack panel enclosing the focused view, then the one last recorded in
        // OnChildFocus, then the first panel in the splitter.
        var panel = ActiveFocusedView?.SuperviewOfType<RackTabsPanel>();
        panel ??= _lastResolvedPanel ?? _splitterPanel.SubViews.OfType<RackTabsPanel>().FirstOrDefault();
        return panel!;
    }

    public IEnumerable<RackTabsPanel> GetAllPanels() => _splitterPanel.SubViews.OfType<RackTabsPanel>();

    public RackViewHost ShowRackView(RackDocument rack, bool wantManual)
    {
        // Candidates are tabs showing this exact rack instance, compared by reference. Both sort
        // keys are booleans (false before true) and LastOrDefault takes the end of the order. So
        // tabs whose key matches wantManual win, and among those an active tab wins. For example,
        // with wantManual true, an inactive Wiring tab beats an active tab in another mode.
        var v = _splitterPanel.SubViews.OfType<RackTabsPanel>().SelectMany(x => x.GetRackTabItems())
                        .Where(x => ReferenceEquals(x.GetRackSource(), rack))
                        .OrderBy(x => (x.GetViewMode() == RackViewMode.View || x.GetViewMode() == RackViewMode.Wiring) == wantManual) // manual cues have same value for these two modes
                        .ThenBy(x => x.IsActive())
                        .LastOrDefault();

        // When no tab exists, a new one opens in the active panel: in Manual mode for a rack in
        // routing-diagram view, otherwise in View mode.
        v ??= GetActivePanel().GetOrCreateRackTab(rack, rack.IsRoutingDiagramView() ? RackViewMode.Manual : RackViewMode.View);
        return v.Activate2();
    }

    // Handle animation timer for constantly updating UI
    protected override void OnAnimationTimer()
    {
        // Variables and peak meters refresh at the frame rate.
        AppHost.GetInstance().GetVariableStore().Refresh();
        // The frame's tick id is passed so the tap-tempo state can measure against the animation
        // clock.
        AppHost.GetInstance().tempoTapState.Update(AnimationTimer.TickID);
    }

    // Command handling
    ICommandTarget? IProvideCommandTarget.GetCommandTarget(string? targetName)
    {
        // targetName is ignored; every command lookup reaches the same dispatcher.
        return _mainCommandDispatcher;
    }

#region Hide Panes

    /// <summary>
    /// Accessors with their names as they stand; each returns the field shown.
    /// </summary>
    public SidePanel GetBrowserView() => _sidePanel;
    public TransportBar GetMasterGainLevelsView() => _masterGainMeter;
    public MetronomeControls GetThirdView() => _bottomBar;
    public KeyboardView GetEditView() => _keyboard;
    public TimelinePanel GetInspectorView() => _timeline;
    public ControllerBarView GetFifthView() => _controllerBar;
    public ProgramNumberOptionsView GetFourthView() => _programNumberOptions;

    /// <summary>
    /// Maps a view to the hideable pane containing it, matching the pane itself or any descendant.
    /// Panes are tested in this order and the first hit wins. Only these five panes are recognised,
    /// so focus in a rack panel yields null.
    /// </summary>
    public View? FindOwningPanelView(View? focus)
    {
        if (focus == null)
            return null;

        if (focus==_keyboard || _keyboard.IsSuperviewOf(focus))
            return _keyboard;

        if (focus==_bottomBar || _bottomBar.IsSuperviewOf(focus))
            return _bottomBar;

        if (focus==_sidePanel || _sidePanel.IsSuperviewOf(focus))
            return _sidePanel;

        if (focus==_timeline || _timeline.IsSuperviewOf(focus))
            return _timeline;

        if (focus==_programNumberOptions || _programNumberOptions.IsSuperviewOf(focus))
            return _programNumberOptions;

        return null;
    }

    public void FocusActivePanel(bool assignInitialFocus)
    {
        GetActivePanel()?.TakeFocus(assignInitialFocus);
    }

    internal void HideFocusedView()
    {
        // Focus is moved to the active rack panel before the pane is marked Gone, so the pane
        // being hidden no longer holds focus.
        var focussedPane = FindOwningPanelView(InactiveFocusedView);
        if (focussedPane!=null)
        {
            FocusActivePanel(false);
            focussedPane.Gone = true;
        }
    }

    /// <summary>
    /// Enabled only while focus lies inside one of the panes that FindOwningPanelView recognises.
    /// </summary>
    internal CommandState GetHideCommandState()
    {
        var focussedPane = FindOwningPanelView(InactiveFocusedView);
        if (focussedPane!=null)
            return CommandState.Supported;
        else
            return CommandState.Disabled;
    }

    protected override void OnPreviewKey(Key key)
    {
        // Only a bare Escape press is handled; Escape with modifiers, and key releases, pass
        // straight through.
        if (key.IsPress && key.KeyCode == KeyCode.Escape && key.Modifiers == KeyModifier.None)
        {
            var pane = FindOwningPanelView(key.TargetView);
            if (pane!=null)
            {
                // On the keyboard pane, a first Escape only hides the key ranges. A later Escape,
                // once they are hidden, takes the other branch and leaves the pane.
                if (pane == GetEditView() && GetEditView().IsKeyRangesVisible())
                {
                    GetEditView().SetKeyRangesVisible(false);
                    key.Cancel();
                    return;
                }
                else
                {
                    // The key is cancelled and focus goes back to the active rack panel, and
                    // base.OnPreviewKey still runs afterwards.
                    key.Cancel();
                    FocusActivePanel(false);
                }
            }
        }

        base.OnPreviewKey(key);
    }

    protected override void OnChildFocus(View child)
    {
        base.OnChildFocus(child);
        // Re-resolved on every focus change. Because GetActivePanel falls back to this field, it
        // keeps its old value while focus is outside the rack panels.
        _lastResolvedPanel = GetActivePanel();
        UpdateActivePluginEditor();
        UpdateActiveRackView();
    }

    public void UpdateActiveRackView()
    {
        // Falls back to the current song when no panel or no active rack source is found. The side
        // panel is only updated if it has a pending panel.
        var rack = GetActivePanel()?.GetActiveRackSource() ?? AppHost.GetInstance().GetCurrentSong();
        GetBrowserView().GetPendingPanel()?.ShowRack(rack);
    }

    public void UpdateActivePluginEditor()
    {
        // Walks from the focused view up to this view and stops at the first ancestor implementing
        // IBooleanState. If that state reports IsReady, the selection is left untouched; otherwise
        // it becomes that ancestor's GetState value. With no such ancestor, the selection is
        // cleared.
        for (var view = InactiveFocusedView; view != null && view != this; view = view.Superview)
        {
            if (view is IBooleanState state)
            {
                if (state.IsReady())
                    return;
                MainWindow2.Instance.SetSelection(state.GetState());
                return;
            }
        }
        MainWindow2.Instance.SetSelection(null);
    }

    protected override void OnContextMenu(PointerKind kind, View? source, Vector? p)
    {
        // Right-click and context menus anywhere in this view go to the binding menu, with the
        // pointer kind, source view and position.
        BindingMenuItem.ShowMenuAt(this, kind, source, p);
    }

    [CommandState("insert.createBinding")]
    CommandState CreateBindingCommandStateHandler()
    {
        return BindingMenuItem.GetCommandState(this);
    }

    [Command("insert.createBinding")]
    public void CreateBinding()
    {
        BindingMenuItem.RunBinding(this);
    }

    [Command("view.masterGainLevels")]
    void MasterGainLevelsCommandHandler()
    {
        // The true argument is passed through to TakeFocus, as FocusActivePanel does with
        // assignInitialFocus.
        _masterGainMeter.TakeFocus(true);
    }
#endregion

    #region Splitter Stuff

    /// <summary>
    /// A single child means no split. A horizontal splitter lays its panels side by side
    /// (LeftRight); a vertical one stacks them (TopBottom).
    /// </summary>
    public SplitMode GetSplitMode()
    {
        if (_splitterPanel.SubViews.Count==1)
            return SplitMode.None;
        if (_splitterPanel.Orientation!=Orientation.Vertical)
            return SplitMode.LeftRight;
        else
            return SplitMode.TopBottom;
    }

    /// <summary>
    /// The size of the second panel along the split axis: width for LeftRight, height for
    /// TopBottom. It reads 0 when not split, and a set while not split does nothing.
    /// </summary>
    double SplitPosition
    {
        get
        {
            switch (GetSplitMode())
            {
                case SplitMode.LeftRight:
                    return _splitterPanel.SubViews[1].Width;
                case SplitMode.TopBottom:
                    return _splitterPanel.SubViews[1].Height;
                default:
                    return 0;
            }
        }
        set
        {
            switch (GetSplitMode())
            {
                case SplitMode.LeftRight:
                    _splitterPanel.SubViews[1].Width = value;
                    break;
                case SplitMode.TopBottom:
                    _splitterPanel.SubViews[1].Height = value;
                    break;
            }
        }
    }
	/// <summary>
	/// Remembered split sizes, one per orientation. They start at 500 and are updated whenever a
	/// split is left.
	/// </summary>
	double _lastSplitHorzSize = 500;
	double _lastSplitVertSize = 500;
    /// <summary>
    /// Orientation to restore when SplitMode.Either is asked for while unsplit.
    /// </summary>
    SplitMode _lastSplit = SplitMode.LeftRight;

    public void SetSplitMode(SplitMode splitMode)
    {
        // Either resolves to the current mode when already split, or to the last used orientation
        // when not, so it never leaves a split unchanged-yet-different.
        if (splitMode == SplitMode.Either)
        {
            if (GetSplitMode() == SplitMode.None)
                splitMode = _lastSplit;
            else
                splitMode = GetSplitMode();
        }

        // After Either is resolved, asking for the current mode is a no-op.
        var old = GetSplitMode();
        if (old==splitMode)
            return;

        // The outgoing size is saved before anything changes. For example, leaving LeftRight with
        // the second panel 420 wide stores 420 in _lastSplitHorzSize.
        if (old== SplitMode.LeftRight)
        {
            _lastSplitHorzSize = SplitPosition;
        }
        else if (old== SplitMode.TopBottom)
        {
            _lastSplitVertSize = SplitPosition;
        }

        switch (splitMode)
        {
            case SplitMode.None:
                _lastSplit = old;
                // Tabs move from the second panel into the main panel before the second panel is
                // removed, so closing the split does not drop its tabs.
                _mainPanel.AdoptRackTabFrom((RackTabsPanel)_splitterPanel.SubViews[1]);
                _splitterPanel.SubViews[1].RemoveFromSuperview();
                break;

            case SplitMode.LeftRight:
                _splitterPanel.Orientation = Orientation.Horizontal;
                break;

            case SplitMode.TopBottom:
                _splitterPanel.Orientation = Orientation.Vertical;
                break;
        }

        if (splitMode!=SplitMode.None)
        {
            if (_splitterPanel.SubViews.Count == 1)
            {
                // The second panel is created only when missing. Changing orientation keeps the
                // existing panel and its tabs.
                _splitterPanel.SubViews.Add(new RackTabsPanel(StringDecoder.GetString(1409975908), _secondaryPanelState));
            }
            // Both remembered sizes are applied, and the splitter orientation decides which one
            // counts. Continuing the example, switching to TopBottom gives width 420 and height
            // 500, and only the 500 height sets the split.
            _splitterPanel.SubViews[1].Width = _lastSplitHorzSize;
            _splitterPanel.SubViews[1].Height = _lastSplitVertSize;

            // Focus moves to the new panel only when a split is first opened, not when the
            // orientation flips.
            if (old== SplitMode.None)
                _splitterPanel.SubViews[1].TakeFocus(false);
        }
        else
        {
            // Focus returns to the main panel, since the second panel no longer exists.
            _mainPanel.TakeFocus(false);
        }
    }
    [Command("view.splitNone")]
    void SplitNoneCommandHandler() => SetSplitMode(SplitMode.None);

    [Command("view.splitLeftRight")]
    void SplitLeftRightCommandHandler() => SetSplitMode(SplitMode.LeftRight);

    [Command("view.splitTopBottom")]
    void SplitTopBottomCommandHandler() => SetSplitMode(SplitMode.TopBottom);

    /// <summary>
    /// Each split command is shown ticked and disabled while its mode is already active.
    /// </summary>
    [CommandState("view.splitNone")]
    CommandState SplitNoneCommandStateHandler() => GetSplitMode() != SplitMode.None
                                                                    ? CommandState.Supported
                                                                    : CommandState.TickedDisabled;

    [CommandState("view.splitLeftRight")]
    CommandState SplitLeftRightCommandStateHandler() => GetSplitMode() != SplitMode.LeftRight ? CommandState.Supported : CommandState.TickedDisabled;

    [CommandState("view.splitTopBottom")]
    CommandState SplitTopBottomCommandStateHandler() => GetSplitMode() != SplitMode.TopBottom ? CommandState.Supported : CommandState.TickedDisabled;

    [Command("view.toggleActivePane")]
    void ToggleActivePaneCommandHandler()
    {
        var current = GetActivePanel();
        // Picks the first panel that is not the active one. With a single panel, next is null and
        // nothing happens.
        var next = GetAllPanels().FirstOrDefault(x => x != current);

        if (next != null)
            next.TakeFocus(true);
    }
#endregion

#region Save / Restore
    /// <summary>
    /// Empty when no song is loaded. Otherwise it yields the song's plugins that have an instance,
    /// and under the FoundationMode flag it also drops those whose GUI state flag is set.
    /// </summary>
    public IEnumerable<PluginHost> GetPluginEditors()
    {
        if (AppHost.GetInstance().GetCurrentSong() == null)
            return [];

        var rv = AppHost.GetInstance().GetCurrentSong()!.CollectPlugins().Where(x => x.GetPluginInstance() != null);
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.FoundationMode))
            rv = rv.Where(x => !x.HasGuiStateFlag());

        return rv;
    }

    IEnumerable<PluginEditorState> GetOpenPluginEditors()
    {
        // Yields up to two entries per plugin, told apart by the Type tag. The first records a GUI
        // editor that is not attached to its instance; the second records an open parameter
        // editor. RestoreState matches on the same tags.
        foreach (var plugin in GetPluginEditors())
        {
            if (plugin.HasGuiEditor() && !plugin.GetPluginInstance()!.IsEditorAttached())
            {
                yield return new PluginEditorState()
                {
                    Id = plugin.GetId(),
                    Type = StringDecoder.GetString(1409962291),
                };
            }

            if (plugin.HasParameterEditor())
            {
                yield return new PluginEditorState()
                {
                    Id = plugin.GetId(),
                    Type = StringDecoder.GetString(1410059244),
                };
            }
        }
    }

    public SplitLayoutState SaveState(string? name, bool restoreLiveMode)
    {
        // Panels are saved in splitter order (primary first). Plugin editor entries are left null
        // when restoreLiveMode is set.
        var result = new SplitLayoutState()
        {
            Name = name,
            SplitMode = GetSplitMode(),
            SplitPosition = SplitPosition,
            Panels = GetAllPanels().Select(x => x.SaveLayout(restoreLiveMode)).ToList(),
            ActivePanel = GetActivePanel().Id,
            PluginEditors = restoreLiveMode
                                            ? null
                                            : GetOpenPluginEditors().ToList(),
        };
        return result;
    }

    public void RestoreState(SplitLayoutState settings)
    {
        // Set split mode and size
        SetSplitMode(settings.SplitMode);
        // Applied after the split mode is set, because the setter acts on the second panel and
        // ignores the value while unsplit.
        SplitPosition = settings.SplitPosition;

        // Load the panels
        foreach (var p in settings.Panels)
        {
            // Saved panels are matched by Id. A saved panel with no live counterpart, such as a
            // secondary panel under a None split, is skipped.
            var panel = GetAllPanels().FirstOrDefault(x => x.Id == p.id);

            panel?.RestoreLayout(p);
        }

        if (AppHost.GetInstance().ReopenPlugins)
        {
            // A null list, as SaveState writes when restoreLiveMode is set, is treated as empty,
            // which closes both editors on plugins whose GUI editor is not already open.
            var openPlugins = settings.PluginEditors ?? [];

            foreach (var plugin in GetPluginEditors())
            {
                // Plugins whose GUI editor is already open keep both editor states as they are.
                if (!plugin.IsGuiEditorOpen())
                {
                    plugin.SetGuiEditorOpen(openPlugins.Any(x => x.Id == plugin.GetId() && x.Type == StringDecoder.GetString(1409962291)));
                    plugin.SetParameterEditorOpen(openPlugins.Any(x => x.Id == plugin.GetId() && x.Type == StringDecoder.GetString(1410059244)));
                }
            }
        }


        // Check for empty panels
        if (AppHost.GetInstance().GetCurrentSong() != null)
        {
            // With a song loaded but no rack tab in any panel, the first panel is given one
            // through AdoptRackTabFrom(null), so the view is never left empty.
            if (GetAllPanels().All(x => !x.HasRackTab()))
            {
                GetAllPanels().First().AdoptRackTabFrom(null);
            }
        }

        // Set the active panel
        (GetAllPanels().FirstOrDefault(x => x.Id == settings.ActivePanel))?.TakeFocus(true);
    }

    public RackTabsPanel GetPrimaryPanel() => _mainPanel;
    public JsonObjectMap GetPrimaryPanelState() => _primaryPanelState;
    public JsonObjectMap GetSecondaryPanelState() => _secondaryPanelState;

    /// <summary>
    /// Serialised layout snapshot produced by SaveState and consumed by RestoreState.
    /// </summary>
    public sealed class SplitLayoutState
    {
        [Json("name", ExcludeIfNull = true)]
        public string? Name { get; set; }

        /// <summary>
        /// -1 acts as the unset value and is left out of the JSON.
        /// </summary>
        [Json("index", ExcludeIfEquals = -1)]
        public int Index { get; set; } = -1;

        [Json("splitMode")]
        public SplitMode SplitMode { get; set; }

        /// <summary>
        /// Defaults to 300 when the JSON omits it. RestoreState ignores it while unsplit.
        /// </summary>
        [Json("splitPosition")]
        public double SplitPosition { get; set; } = 300;

        /// <summary>
        /// KeepInstance is set on this list, and its entries are matched to live panels by id in
        /// RestoreState.
        /// </summary>
        [Json("panels", KeepInstance = true)]
        public List<RackTabsPanel.SavedTabLayout> Panels = [];

        [Json("activePanel")]
        public string? ActivePanel;

        /// <summary>
        /// Null when saved with restoreLiveMode.
        /// </summary>
        [Json("pluginEditors")]
        public List<PluginEditorState>? PluginEditors;

        [Json("liveModeSet")]
        public bool LiveModeSet { get; set; }
    }

    /// <summary>
    /// One entry per open editor. Type holds one of the two tags written by GetOpenPluginEditors.
    /// </summary>
    public sealed class PluginEditorState
    {
        [Json("id")]
        public string? Id;
        [Json("type")]
        public string? Type;
    }
#endregion

}

/// <summary>
/// JSON record of a channel number, an enabled flag and a peak value.
/// </summary>
internal sealed class ChannelMeterState
{
    [Json("channel")]
    public int Channel;

    [Json("enabled")]
    public bool Enabled;

    [Json("peak")]
    public float Peak;
}
