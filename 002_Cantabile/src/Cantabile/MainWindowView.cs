/*
 * Builds the main window's root view as a vertical stack: command listener, toolbar, promo bar,
 * metronome panel, ticker bar, then a vertical splitter. That splitter holds a horizontal splitter
 * (side panel beside a frame that swaps racks for the set list grid), then the timeline, keyboard
 * panel and controller bar. Panels whose edition feature is missing are detached right after
 * construction, and an animation timer pushes transport and audio peak updates on every tick.
 * Escape handling, the hide-active-panel command and focus tracking all rely on FindParentPanel to
 * map a focused view to the panel that owns it. ContentTakeFocus and SetListGridVisible decide
 * which content view is shown and focused.
 */
using Topten.GuiKit;

namespace Cantabile
{
    class MainWindowView : LinearLayout, IProvideCommandTarget
    {
        public MainWindowView() : base(Orientation.Vertical)
        {
            // Every command id asked of GetCommandTarget resolves to this one dispatcher, built
            // around this view.
            _commandDispatcer = new CommandDispatcher(this);

            ThemeClass = "CantabileWindow";

            Id = "CantabileMainWindowRoot";
            // Array order is layout order, so the toolbars sit above the splitter and the three
            // bottom panels sit below the side panel and content frame.
            InitSubViews = new[]
            {
                // Menu bar...
                new CommandListenerView(),

                // Toolbar
                _toolbar = new MainToolbar(),

                // Promo bar
                _promoBar = new PromoBar(),

                // Metronome panel
                _metronomePanel = new MetronomePanel(),

                // Ticker bar
                _tickerBar = new TickerBar(),

                // Resizable splitter between content and toolbars
                new Splitter(Orientation.Vertical)
                {
                    CanHideResizableView = true,
                    InitSubViews = new [] {
                        // Side panel + main rack area
                        new Splitter(Orientation.Horizontal)
                        {
                            CanHideResizableView = true,
                            InitSubViews = new View[] {
                                _sidePanel = new SidePanel(),
                                new FrameLayout()
                                {
                                    InitSubViews = new [] {
                                        _racksContainer = new RacksContainer() {  Gone = false},
                                        _setListGrid = new SetListGrid() { Gone = true},
                                    }
                                },
                            }
                        },
                        _timelinePanel = new TimelinePanel(),
                        _keyboardPanel = new KeyboardPanel(),
                        _controllerBar = new ControllerBar(),
                    }
                }
            };

            // Removal happens after the fields are assigned, so _timelinePanel and _controllerBar
            // still refer to the detached views and the accessors below still return them.
            if (!Edition.Has(Feature.MultiSong))
            {
                _timelinePanel.RemoveFromSuperview();
            }

            if (!Edition.Has(Feature.MIDIClockGeneration))
            {
                _controllerBar.RemoveFromSuperview();
            }

            // Without this flag OnAnimationTimer is not called, and transport variables and peak
            // bindings stop refreshing.
            WantsAnimationTimer = true;
        }

        /// <summary>
        /// Runs once per animation tick and hands the tick's id to the peak bindings manager along
        /// with it.
        /// </summary>
        protected override void OnAnimationTimer()
        {
            CantabileApp.Instance.UpdateTransportVariables();
            CantabileApp.Instance.AudioPeakBindingsManager.Update(AnimationTimer.TickID);
        }

        #region ICommandTargetProvider
        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            return _commandDispatcer;
        }
        #endregion

        #region Commands
        public SidePanel SidePanel => _sidePanel;
        public MainToolbar Toolbar => _toolbar;
        public MetronomePanel MetronomePanel => _metronomePanel;
        public KeyboardPanel KeyboardPanel => _keyboardPanel;
        public TimelinePanel TimelinePanel => _timelinePanel;
        public ControllerBar ControllerBar => _controllerBar;
        public TickerBar TickerBar => _tickerBar;
        public RacksContainer RacksContainer => _racksContainer;
        public SetListGrid SetListGrid => _setListGrid;


        /// <summary>
        /// Checks in a fixed order: keyboard, metronome, side panel, timeline, ticker bar. A view
        /// in the toolbar, controller bar, racks or set list grid gives null, and OnPreviewKey
        /// treats null as being in the content area.
        /// </summary>
        public View FindParentPanel(View view)
        {
            if (view == null)
                return null;

            if (view == _keyboardPanel || _keyboardPanel.IsSuperviewOf(view))
                return _keyboardPanel;

            if (view == _metronomePanel || _metronomePanel.IsSuperviewOf(view))
                return _metronomePanel;

            if (view == _sidePanel || _sidePanel.IsSuperviewOf(view))
                return _sidePanel;

            if (view == _timelinePanel || _timelinePanel.IsSuperviewOf(view))
                return _timelinePanel;

            if (view == _tickerBar || _tickerBar.IsSuperviewOf(view))
                return _tickerBar;

            return null;
        }

        /// <summary>
        /// Visibility picks the target, so after SetListGridVisible flips the Gone flags the focus
        /// lands on whichever of the two is now shown.
        /// </summary>
        public void ContentTakeFocus(bool active)
        {
            if (_setListGrid.Visible)
            {
                _setListGrid.TakeFocus(active);
            }
            else
            {
                _racksContainer.TakeFocus(active);
            }
        }

        /// <summary>
        /// Focus goes to the content, passing false, before the panel is set Gone, so focus is not
        /// left inside the view being hidden.
        /// </summary>
        internal void onHideActivePanel()
        {
            var p = FindParentPanel(InactiveFocusedView);
            if (p != null)
            {
                ContentTakeFocus(false);
                p.Gone = true;
            }
        }

        /// <summary>
        /// Uses the same test as onHideActivePanel, so the command is enabled exactly when invoking
        /// it would hide something.
        /// </summary>
        internal CommandState onHideActivePanelState()
        {
            if (FindParentPanel(InactiveFocusedView) == null)
                return CommandState.Disabled;

            return CommandState.Enabled;
        }

        protected override void OnPreviewKey(Key key)
        {
            // Only a plain Escape press is handled here; with any modifier, or on release, the key
            // goes straight to the base handler.
            if (key.IsPress && key.KeyCode == (int)KeyCode.Escape && key.Modifiers == KeyModifier.None)
            {
                // In most cases, escape key means "focus content".  However
                // this only applies if we're not in some other editing mode
                var p = FindParentPanel(key.TargetView);
                // Inside a panel, only the keyboard panel's range edit mode consumes Escape; every
                // other panel case falls through to the content-focus check below.
                if (p != null)
                {
                    if (p == this.KeyboardPanel && this.KeyboardPanel.RangeEditMode)
                    {
                        this.KeyboardPanel.RangeEditMode = false;
                        return;
                    }
                }
                else
                {
                    // In the content area Escape backs out one level per press: hide the set list
                    // grid, else pop a rack, else close the window if that option is set.
                    if (SetListGridVisible)
                    {
                        SetListGridVisible = false;
                        return;
                    }

                    // Focus song/racks
                    if (_racksContainer.PopRack())
                    {
                        // Just exited a rack
                        return;
                    }

                    if (MainWindow.Instance.EscapeKeyExits)
                    {
                        // Exit only if option enabled
                        MainWindow.Instance.OnClose();
                        return;
                    }
                }

                // Focus moves to the content only when neither content view already has inactive
                // focus; otherwise Escape reaches the base handler.
                if (_setListGrid.InactiveFocusPresence == Presence.Absent && _racksContainer.InactiveFocusPresence == Presence.Absent)
                {
                    ContentTakeFocus(true);
                    return;
                }
            }

            base.OnPreviewKey(key);
        }

        protected override void OnChildFocus(View view)
        {
            base.OnChildFocus(view);
            UpdateActiveObject();
        }

        /// <summary>
        /// Walks up from the focused view towards this view and stops at the first
        /// IViewWithActiveObject. If that view monitors the active object, the current value is
        /// left untouched; otherwise its ActiveObject becomes the window's. If no such view is
        /// found, the active object is cleared to null.
        /// </summary>
        public void UpdateActiveObject()
        {
            for (var v = InactiveFocusedView; v != null && v != this; v = v.Superview)
            {
                if (v is IViewWithActiveObject vwao)
                {
                    if (vwao.MonitorsActiveObject)
                        return;

                    MainWindow.Instance.ActiveObject = vwao.ActiveObject;
                    return;
                }
            }

            MainWindow.Instance.ActiveObject = null;
        }

        /// <summary>
        /// All context menus under this view are handled by CreateBindingMenuItem, with the view
        /// itself passed as context.
        /// </summary>
        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            CreateBindingMenuItem.OnContextMenu(this, pointerKind, subView, pt);
        }

        /// <summary>
        /// Enable state and invocation for "insert.createBinding" both delegate to
        /// CreateBindingMenuItem with this view.
        /// </summary>
        [CommandState("insert.createBinding")]
        CommandState onCreateBindingState()
        {
            return CreateBindingMenuItem.GetCommandState(this);
        }

        [Command("insert.createBinding")]
        public void onCreateBinding()
        {
            CreateBindingMenuItem.Invoke(this);
        }

        /// <summary>
        /// The master gain levels command only moves focus to the toolbar.
        /// </summary>
        [Command("view.masterGainLevels")]
        void onViewMasterGainLevels()
        {
            _toolbar.TakeFocus(true);
        }

        #endregion

        #region State Accessors

        /// <summary>
        /// The getter reads only the grid's Gone flag. The setter does nothing unless the value
        /// changes; otherwise it sets the two Gone flags to opposite values so exactly one content
        /// view shows, then gives that view focus with false.
        /// </summary>
        public bool SetListGridVisible
        {
            get => !_setListGrid.Gone;
            set
            {
                if (SetListGridVisible != value)
                {
                    _setListGrid.Gone = !value;
                    _racksContainer.Gone = value;
                    ContentTakeFocus(false);
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Returned for every command id by GetCommandTarget.
        /// </summary>
        CommandDispatcher   _commandDispatcer;

        // Main visual elements
        MainToolbar _toolbar;
        /// <summary>
        /// Kept only as a field; no accessor exposes it.
        /// </summary>
        PromoBar    _promoBar;
        MetronomePanel _metronomePanel;
        TickerBar _tickerBar;
        TimelinePanel _timelinePanel;
        KeyboardPanel _keyboardPanel;
        ControllerBar _controllerBar;
        RacksContainer _racksContainer;
        SidePanel _sidePanel;
        SetListGrid _setListGrid;
        #endregion
    }
}
