/*
 * Hosts one plugin's editor: either the plugin's own native GUI in a centred, optionally scrolling
 * frame, or a generated list of parameter rows, both under a toolbar for presets, solo, bypass and
 * gain and a morph/randomize bar that shows only while morph mode is on. The constructor picks the
 * mode, falling back to the parameter list when the plugin offers no view, builds both bars,
 * subscribes to host and plugin events and registers itself with the host as parameter or GUI
 * editor; DisconnectPlugin undoes those registrations. Frame sizing runs through ConstrainSize and
 * SizeToFrame, which convert between points and plugin pixels and account for the bar heights.
 * Menu items and toolbar actions are command strings that a CommandDispatcher routes to the
 * [Command] and [CommandState] methods here. Parameter changes update visible rows, scroll to
 * changed parameters when tracking is on, and feed recently touched parameters to the binding
 * points used by the learn-binding dialog.
 */
using Cantabile.Core;
using Cantabile.Dialogs;
using Cantabile.Gui;
using Cantabile.Racks;
using Cantabile.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.GuiKit.Interop;
using Topten.GuiKit.Primitives;
using Topten.JsonKit;

namespace Cantabile
{
    /// <summary>
    /// Acts as the host's editor callback target, as the data provider for its own VirtualList and
    /// as the command target that supplies the dispatcher for menu and keyboard commands.
    /// </summary>
    public class PluginEditorView : LinearLayout, PluginHost.IEditor, IVirtualListProvider, IProvideCommandTarget
    {
        /// <summary>
        /// The site supplies frame services (docked state, close, resize, title);
        /// useParameterEditor asks for the parameter list but a GUI request can still end up as one
        /// if no plugin view can be created.
        /// </summary>
        public PluginEditorView(IPluginEditorViewSite site, Racks.Plugin plugin, bool useParameterEditor) : base(Orientation.Vertical)
        {
            // Both fields are read by the menu, bar and toolbar builders below, so they are set
            // before anything else.
            _site = site;
            _plugin = plugin;

            // Morph "editing" means the morph position sits exactly on A (0) or B (1);
            // OnMorphPositionChanged compares against this to decide when rows need reloading.
            _morphEditing = _plugin.MorphPosition == 0 || _plugin.MorphPosition == 1;

            // Remember parameter or GUI
            _parameterEditor = useParameterEditor;

            // Create command dispatch
            _commandDispatcher = new CommandDispatcher(this);

            // Factory preset files
            _factoryPresetFiles = _plugin.PluginHost.GetFactoryPresetFiles();

            // GUI Editor?
            if (!useParameterEditor)
            {
                // Try to get GUI editor
                _pluginView = plugin.PluginHost.CreateView();
                // A null view from CreateView means the plugin has no usable GUI, so both the
                // local flag and the field switch to the parameter list and the second branch
                // below builds the list instead.
                if (_pluginView == null)
                {
                    // Fall back to parameter editor
                    useParameterEditor = true;
                    // Setting the field as well as the local matters because the file menu text
                    // and the switch button's theme read _parameterEditor when they are built a
                    // few lines later.
                    _parameterEditor = true;
                }
                // When CreateView returns null, the parameter editor is used and stays resizeable.
                Resizeable = _pluginView?.CanResize ?? true;
            }
            else
            {
                // The parameter list can always be resized by the frame.
                Resizeable = true;
            }

            // Menu
            _fileMenu = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Translation.T("&Import Program or Bank...") ,  Command.Import),
                    new MenuItem(Translation.T("E&xport Program...") ,  Command.ExportProgram ),
                    new MenuItem(Translation.T("Export &Bank...") ,    Command.ExportBank),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("&Rename Program...") , Command.RenameProgram),
                    new MenuItem(Translation.T("Loc&k Program...") , Command.LockProgram),
                    new MenuItem(Translation.T("Cle&ar Program") , Command.ClearProgram),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("&Undo Program Changes"),  "edit.undo"),
                    new MenuItem(Translation.T("&Copy Program"),  "edit.copy"),
                    new MenuItem(Translation.T("&Paste Program"),  "edit.paste"),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("Pre&vious Program") ,  Command.PreviousProgram),
                    new MenuItem(Translation.T("&Next Program") ,   Command.NextProgram),
                    new MenuItem(Translation.T("C&hoose Program"),     Command.ChooseProgram),
                    new MenuItem(Translation.T("Plugin &Gain") ,    Command.GainControl),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("Cr&eate Parameter Binding") ,     "insert.createPluginParameterBinding"),
                    new MenuItem(Translation.T("&Track Parameter Changes") ,   "view.trackParameterChanges"),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("Enable &Morph and Randomize") ,    Command.MorphMode),
                    new MenuItem(Translation.T("Randomi&ze") ,    Command.Randomize),
                    new MenuSeparator(),
                    new MenuItem(_parameterEditor ? Translation.T("Show Plugin Editor") : Translation.T("Show Plugin Parameters") ,     Command.ToggleEditor),
                    new MenuItem(Translation.T("Dock&ed") ,     Command.Docked),
                    new MenuItem(Translation.T("Primary Vie&w") ,     Command.PrimaryView) { Hidden = !_site.IsDocked() },
                    new MenuItem(Translation.T("&Detached") ,     Command.Detached) { Hidden = _site.IsDocked() },
                    new MenuSeparator(),
                    new MenuItem(Translation.T("C&lose") ,      Command.Close),
                }
            };
            // Menu items are built in full and then passed to CommandAuth.FilterMenu before the
            // menu is stored.
            CommandAuth.FilterMenu(_fileMenu);

            // Build the fixed section of the view
            _morphBar = CreateMorphBar();
            // Both bars exist before the sub-view arrays below reference them; building the
            // toolbar also subscribes to plugin events and runs a first OnUpdateDisplay.
            _toolbar = CreateToolbar();

            // Subscribe to plugin events
            _plugin.PluginHost.ParameterChanged += OnParameterChanged;

            // Configure view
            Width = View.FillParent;
            // Filling the parent lets the frame decide the size; ConstrainSize and SizeToFrame
            // then negotiate with the plugin.
            Height = View.FillParent;
            // OnLoadTheme uses the theme background from this class to colour the native plugin
            // window.
            ThemeClass = "PluginEditor";

            // Uses the local rather than only the field so a GUI request that fell back is treated
            // as a parameter editor here too.
            if (useParameterEditor)
            {
                // Subscribe for events
                _plugin.PluginHost.ParameterSetChanged += OnParameterSetChanged;

                // Configure view
                InitSubViews = new View[] 
                {
                    // Toolbar
                    _toolbar,

                    // Morph Bar
                    _morphBar,

                    // Parameter editor
                    _scrollView = new ScrollView()
                    {
                        MinHeight = 0,
                        ContentView = _list = new VirtualList()
                        {
                            Width = View.FillParent,
                            Height = View.FillParent,
                            ListLayout = new VirtualListVerticalLayout()
                            {
                                FixedItemHeight = 25
                            },
                            ContentInsets = new EdgeInsets(5),
                            MaxMeasuredHeight = 320,
                        }
                    },
                };

                // Connect list to this
                _list.Provider = this;

                // Set as parameter editor
                _plugin.PluginHost.ParameterEditor = this;
            }
            else
            {
                // Work out whether we need to upscale
                if ((_plugin.PluginHost.CompatibilityFlags & 1u) == 0 && SystemMetrics.DpiMode == DpiMode.PerMonitorV2)
                    _upscalePlugin = true;

                // Set size request handler
                _pluginView.RequestResize = size =>
                {
                    // The plugin asked for a new size, so the native view is resized first and
                    // then the frame is told to fit around it.
                    SetPluginViewSize(size);
                    _site.ResizeFrame();
                };

                // In GUI mode the scroll view takes its content size from the plugin frame's
                // minimum size, and the placeholder native view starts at 320 by 160 until the
                // plugin reports its real size.
                InitSubViews = new View[]
                {
                    // Toolbar
                    _toolbar,

                    // Morph Bar
                    _morphBar,

                    // Plugin editor view
                    _scrollView = new ScrollView()
                    {
                        MinWidth = 0,
                        MinHeight = 0,
                        Width = View.FillParent,
                        Height = View.FillParent,
                        UseMinSizeAsContentSize = true,
                        KeepFocusVisible = false,
                        ContentView = new PluginFrameLayout()
                        {
                            ContentView = _pluginNativeView = new NativeViewWithoutSetFocus()
                            {
                                Width = 320,
                                Height = 160,
                                TakesFocus = true,
                                BackgroundColor = Color.Yellow,
                            }
                        }
                    },
                };

                // A docked editor already has its host, so the plugin window is created now; a
                // floating editor waits for OnHostAttached.
                if (_site.IsDocked())
                {
                    // Creates the plugin's native window, sizes it and starts the idle timer.
                    InitPluginView();
                }

                // Subscribe to parameter changes
                _plugin.PluginHost.GuiEditor = this;
            }

            // Update display
            OnUpdateDisplay();

            // Create binding points            
            _bindingPoints = new BindingPoints(1000);
            // Binding points are created last; posted parameter-change callbacks that run earlier
            // find them null and log an error instead of updating.
            _bindingPoints.Dynamic = true;
        }

        /// <summary>
        /// Null once DisconnectPlugin has run.
        /// </summary>
        public Racks.Plugin Plugin => _plugin;

        /// <summary>
        /// Set once in the constructor: true for the parameter list, otherwise whatever the plugin
        /// view reports via CanResize.
        /// </summary>
        public bool Resizeable { get; private set; }

        /// <summary>
        /// True when the plugin draws at system DPI and this view scales its pixel sizes itself;
        /// see ToPlugin and ToPoints.
        /// </summary>
        public bool Upscaled => _upscalePlugin;

        /// <summary>
        /// Scroll bars apply only to the GUI editor; the parameter list's own scroll settings are
        /// left alone by the setter, and the getter reports the horizontal bar style as the state
        /// of both.
        /// </summary>
        public bool Scrollable
        {
            get => _scrollView.HorizontalScrollBarStyle != ScrollBarStyle.None;
            set
            {
                // Both scroll bars are switched together, Automatic when scrolling is wanted and
                // None otherwise.
                if (!_parameterEditor)
                    _scrollView.VerticalScrollBarStyle = _scrollView.HorizontalScrollBarStyle = value ? ScrollBarStyle.Automatic : ScrollBarStyle.None;
            }
        }

        // Colour the plugin window
        protected override void OnLoadTheme()
        {
            // The base loads the theme first so ThemeBackground holds this view's value before it
            // is read.
            base.OnLoadTheme();

            // Only the GUI editor has a native view; the parameter list needs no extra colouring.
            if (_pluginNativeView != null)
            {
                var bg = ThemeBackground;
                // The theme background may be something other than a plain colour, in which case
                // the native view keeps its current colour.
                if (bg is Color)
                {
                    var color = (Color)bg;
                    _pluginNativeView.BackgroundColor = color;
                }
            }
        }

        // Helper to determine height of status and morph bars
        double HeightOfBars => DpiContent.ToPoints(DpiContent.ToPixels(_toolbar.Height) + (_morphBar.Gone ? 0 : DpiContent.ToPixels(_morphBar.Height)));

        /// <summary>
        /// True if the view is the parameter editor, false if it's the GUI editor
        /// </summary>
        public bool ParameterEditor => _parameterEditor;

        /// <summary>
        /// Get the settings key for storing window position etc...
        /// </summary>
        public string SettingsKey
        {
            // Parameter and GUI editors store their window placement under different keys so each
            // remembers its own size and position.
            get
            {
                if (_parameterEditor)
                    return "parameterEditorPlacement";
                else
                    return "guiEditorPlacement";
            }
        }

        // Convert points to plugin pixels
        Cantabile.Core.PluginView.Size ToPlugin(Size points)
        {
            // Points become physical pixels via the system DPI scale times the app UI scale; e.g.
            // 400 by 300 points at scale 1.5 and UI scale 1.0 give 600 by 450.
            points *= (SystemMetrics.SystemDpiScale * Application.UIScale);
            // An upscaled plugin works in unscaled pixels, so the DPI factor is taken back out:
            // the 600 by 450 example becomes 400 by 300.
            if (_upscalePlugin)
                points /= SystemMetrics.SystemDpiScale;
            Cantabile.Core.PluginView.Size sz;
            // Plugin sizes are whole pixels, so fractional values are rounded to the nearest
            // integer.
            sz.Width = (int)Math.Round(points.Width);
            sz.Height = (int)Math.Round(points.Height);
            return sz;
        }

        // Convert plugin pixels to points
        Size ToPoints(Cantabile.Core.PluginView.Size pixels)
        {
            // Exact inverse of ToPlugin: 600 by 450 pixels at scale 1.5 give 400 by 300 points, or
            // 600 by 450 points when upscaling.
            var pt = new Size(pixels.Width, pixels.Height);
            pt /= (SystemMetrics.SystemDpiScale * Application.UIScale);
            if (_upscalePlugin)
                pt *= SystemMetrics.SystemDpiScale;
            return pt;
        }

        /// <summary>
        /// Must run once a native parent window exists; it is called from the constructor when
        /// docked or from OnHostAttached when floating, and does nothing for the parameter list.
        /// </summary>
        void InitPluginView()
        {
            if (_parameterEditor)
                return;

            // The plugin builds its native window as a child of the native view's cropper handle;
            // FindNativeHandle then looks up the handle the native view works with.
            _pluginView.CreateView(_pluginNativeView.CropperHandle);
            _pluginNativeView.FindNativeHandle();
            if (_pluginView != null)
            {
                // Until this is set SetPluginViewSize ignores all sizes, so resize requests made
                // while the plugin window was still being created have no effect.
                _readyToSize = true;

                // Get plugin size, set view size and resize frame to match
                var sz = _pluginView.QuerySize();
                // The plugin's own reported size drives the first layout, and the frame is then
                // resized around it.
                SetPluginViewSize(sz);
                _site.ResizeFrame();
            }

            // Calls the plugin's OnIdle about sixty times a second for as long as a plugin view
            // exists; DisconnectPlugin disposes the timer.
            _timer = new Topten.GuiKit.Timer(1.0/60.0, timer =>
            {
                if (_pluginView != null)
                    _pluginView.OnIdle();
            });
            _timer.Start();
        }

        /// <summary>
        /// Floating editors create the plugin window here because their native parent exists only
        /// after the host is attached.
        /// </summary>
        protected override void OnHostAttached()
        {
            if (!_site.IsDocked())
            {
                InitPluginView();
            }
            // The base runs after the plugin window has been created.
            base.OnHostAttached();
        }

        // Callback when plugin changes its size (usually in response to a SetSize call below)
        private void SetPluginViewSize(Cantabile.Core.PluginView.Size size)
        {
            // Ensure not borked
            if (!_readyToSize || _resizingPlugin)
                return;

            // The last pixel size is kept so OnMorphModeChanged and SizeToFrame can reuse it.
            _pluginViewSize = size;

            var pt = ToPoints(size);
            _pluginNativeView.Width = pt.Width;
            _pluginNativeView.Height = pt.Height;
            // The new size reaches the scroll view and frame only after the next layout pass.
            InvalidateLayout();
        }

        // Use plugin to request a size that fits within a given size
        public Size ConstrainSize(Size originalSize)
        {
            // The parameter list, or a GUI editor whose view has been closed, accepts any size
            // unchanged.
            if (_pluginView == null)
                return originalSize;

            // Convert to plugin pixels
            Size origSize = originalSize / Application.UIScale;
            origSize.Height -= HeightOfBars;
            Cantabile.Core.PluginView.Size origPluginSize = ToPlugin(origSize);

            // Ask plugin to constrain
            var newPluginSize = _pluginView.ConstrainSize(origPluginSize);
            // If the plugin accepts the size as is, the caller gets back exactly what it passed
            // in.
            if (newPluginSize.Width == origPluginSize.Width && newPluginSize.Height == origPluginSize.Height)
                return originalSize;

            // Convert back to points
            Size newSize = ToPoints(newPluginSize);
            // The bars and UI scale are added back so the result is in the same units as
            // originalSize.
            newSize.Height += HeightOfBars;
            newSize *= Application.UIScale;
            // A change under 2 in both width and height is treated as no change, so the rounding
            // of the point-to-pixel round trip alone doesn't produce a different frame size.
            if (Math.Abs(newSize.Width - originalSize.Width) < 2 && Math.Abs(newSize.Height - originalSize.Height) < 2)
                return originalSize;

            // Done
            return newSize;
        }

        /// <summary>
        /// Called with a proposed frame size; tells the plugin its new size and returns the frame
        /// size that actually fits what the plugin chose.
        /// </summary>
        public Size SizeToFrame(Size size)
        {
            // Not resizeable?
            if (!Resizeable || _pluginView == null)
                return size;

            // Convert to plugin pixels, skipping the bars
            Size csize = size / Application.UIScale;
            // Same unit conversion as ConstrainSize: remove UI scale, then the toolbar and morph
            // bar heights.
            csize.Height -= HeightOfBars;

            // Ask plugin to resize
            var psize = ToPlugin(csize);
            // Raising _resizingPlugin makes SetPluginViewSize ignore any size the plugin reports
            // while inside SetSize.
            _resizingPlugin = true;
            _pluginView.SetSize(psize);
            _resizingPlugin = false;

            // Work out actual size.  Plugin is required to resize synchronously in response to SetSize but 
            // some plugins (*cough*, NI) don't always abide by this.
            var newPSize = _pluginView.QuerySize();
            // The size read back after SetSize is applied to the native view, whatever the plugin
            // settled on.
            SetPluginViewSize(newPSize);

            // Convert to points and add in spacer
            Size newSize = ToPoints(_pluginViewSize);
            newSize.Height += HeightOfBars;
            newSize *= Application.UIScale;
            // Returned in frame units: plugin area in points plus bars, times the UI scale.
            return newSize;
        }

        // Query views that can take the keyboard focus.
        protected override View FindViewToTakeFocus()
        {
            // Null in the parameter editor, which leaves focus to other views.
            return _pluginNativeView;
        }

        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            // All command ids go to the same dispatcher, which maps them to this view's [Command]
            // and [CommandState] methods.
            return _commandDispatcher;
        }

        /// <summary>
        /// Refreshes the toolbar and visible rows from plugin state; runs on the plugin's
        /// UpdateDisplay event and once during construction.
        /// </summary>
        void OnUpdateDisplay()
        {
            // Is plugin still valid?
            if (_plugin == null)
                return;

            // Update controls
            _gainSlider.Value = _plugin.Gain;
            // Program numbers are shown with ProgramNumber.BaseProgram added, so with a base of 1
            // the internal program 0 is shown as "1: name".
            _presetName.Text = string.Format("{0}: {1}", _plugin.PluginHost.SelectedProgram + ProgramNumber.BaseProgram, _plugin.PluginHost.SelectedProgramName);
            _bypassButton.StateChecked = _plugin.AudioBypass;
            _soloButton.SoloState = _plugin.SoloState;

            // The native preset button is hidden when the plugin has no native programs to pick
            // from (no preset model, or at most one native program) and there are no factory
            // preset files either.
            _nativePresetButton.Gone = (_plugin.PluginHost.PresetModel == PresetModel.None || _plugin.PluginHost.NativeProgramCount <= 1) && _factoryPresetFiles.Length == 0;
            // Locking applies only when a preset model exists.
            _lockedPresetButton.Gone = _plugin.PluginHost.PresetModel == PresetModel.None;
            _lockedPresetButton.StateChecked = _plugin.PluginHost.PresetLocked;

            // Only visible rows are refreshed; rows scrolled into view later are set up by
            // GetItemView.
            if (_parameterEditor)
            {
                if (_list != null)
                {
                    // Update each visible parameter row
                    foreach (var row in _list.GetActiveViews().Select(x => x.View).OfType<ParameterRow>())
                    {
                        row.UpdateDisplay();
                    }
                }
            }

            // Keeps the window title in step with the plugin's name.
            _site.UpdateTitle(Plugin.Name);
        }

        // Create the controls toolbar
        View CreateToolbar()
        {
            // The variable is declared first so the BoundsChanged lambda below can refer to the
            // toolbar being built.
            Toolbar toolbar = null;
            toolbar = new Toolbar()
            {
                Name = "Plugin Toolbar",
                Id = "toolbarPlugin",
                ThemeClass = ".Toolbar",
                Gravity = Gravity.Fill | Gravity.Center,
                BoundsChanged = () =>
                {
                    // Update auto-hidden items depending on width
                    _switchEditorButton.Gone = toolbar.VisibleBounds.Width < 225;
                    // The separator follows the switch button so no lone separator is left at the
                    // start.
                    _separator1.Gone = _switchEditorButton.Gone;
                    // Items are hidden as width drops: below 290 the previous and next buttons,
                    // below 225 the editor switch, below 180 the gain slider; e.g. at width 200
                    // only the gain slider of these stays.
                    _nextPresetButton.Gone = toolbar.VisibleBounds.Width < 290;
                    _prevPresetButton.Gone = _nextPresetButton.Gone;
                    _gainSlider.Gone = toolbar.VisibleBounds.Width < 180;
                },

                InitSubViews = new View[]
                {
                    _switchEditorButton = new Button("")
                    {
                        ThemeClass = _parameterEditor ? ".SwitchToGuiButton" : ".SwitchToParamsButton",
                        Width = 24,
                        Height = 24,
                        Click = () => ToggleEditor(),
                        TakesFocus = false,
                        TooltipInfo = _parameterEditor ? new CantabileTooltipInfo(Translation.T("Show Plugin Editor"), Translation.T("Open the plugin's built-in editor (if supported by the plugin).")) : new CantabileTooltipInfo(Translation.T("Show Plugin Parameters"), Translation.T("Edit the plugin parameters and select parameters for morph/randomize.")),
                    },
                    _separator1 = new ToolbarSeparator(),
                    _prevPresetButton = new Button("")
                    {
                        Id = "buttonPreviousPreset",
                        ThemeClass = ".PreviousPresetButton",
                        Width = 24,
                        Height = 24,
                        Click = () => _plugin.NextPreset(-1),
                        TakesFocus = false,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Previous Preset"), Translation.T("Loads the previous preset.")),
                    },
                    _nextPresetButton = new Button("")
                    {
                        Id = "buttonNextPreset",
                        ThemeClass = ".NextPresetButton",
                        Width = 24,
                        Height = 24,
                        Click = () => _plugin.NextPreset(1),
                        TakesFocus = false,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Next Preset"), Translation.T("Loads the next preset."))
                    },
                    _presetName = new Button("")
                    {
                        Id = "buttonPresetName",
                        ThemeClass = ".PresetDropDown",
                        Width = View.FillParent,
                        Height = 24,
                        MinWidth = new Nullable<double>(50),
                        TrackPopup = OnPresetPopup,
                        TakesFocus = false,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Preset"), Translation.T("Select a preset to load")),
                    },
                    _lockedPresetButton = new ButtonWithContextMenu()
                    {
                        Id = "buttonLocked",
                        Name = Translation.T("Locked Button"),
                        ThemeClass = ".LockedPresetButton",
                        Width = 24,
                        Height = 24,
                        TakesFocus = false,
                        Click = () => _plugin.PluginHost.PresetLocked = !_plugin.PluginHost.PresetLocked,
                        ContextMenu = (pointerKind, view, pt) =>
                        {
                            // The right-click menu locks or unlocks every preset at once, while a
                            // plain click toggles only the current one.
                            Menu menu = new Menu(null) 
                            { 
                                InitItems = new MenuItem[]
                                {
                                    new MenuItem(Translation.T("Lock All")) 
                                    { 
                                        // The menu items call the host directly, not through the
                                        // command dispatcher.
                                        Clicked = (mi) => _plugin.PluginHost.LockAllPresets()
                                    },
                                    new MenuItem(Translation.T("Unlock All")) 
                                    { 
                                        Clicked = (mi) => _plugin.PluginHost.UnlockAllPresets()
                                    },
                                },
                            };
                            // With no pointer position, as from a keyboard-invoked menu, the menu
                            // opens at the button's centre.
                            _lockedPresetButton.TrackPopupMenu(menu, pt ?? _lockedPresetButton.VisibleBounds.Center, pointerKind);
                        }
                    },
                    _nativePresetButton = new Button("")
                    {
                        Id = "buttonNativePreset",
                        ThemeClass = ".NativePresetButton",
                        Width = 24,
                        Height = 24,
                        TrackPopup = OnNativePresetPopup,
                        TakesFocus = false,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Load Native Preset"), Translation.T("Loads a native preset from the plugin")),
                    },
                    new ToolbarSeparator(),
                    _soloButton = new SoloModeButton()
                    {
                        Id = "buttonSoloMode",
                        Click = () =>
                        {
                            // Ctrl-click toggles this plugin's own solo flag; a plain click sets
                            // solo exclusively through the owning rack.
                            if (Keyboard.IsKeyPressed(VK.CONTROL))
                            {
                                // Toggle all-in-one solo state
                                _plugin.Solo = !_plugin.Solo;
                            }
                            else
                            {
                                // Exclusive solo
                                _plugin.Owner.SetSoloExclusive(_plugin, !_plugin.Solo);
                            }
                        },
                        TakesFocus = false,
                        InternalId = 5,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Solo"), Translation.T("Solo this plugin")),
                        GoneWhenHidden = true,
                    },
                    _bypassButton = new SymbolButton(".BypassButton")
                    {
                        Id = "buttonBypass",
                        Click = () => _plugin.AudioBypass = !_plugin.AudioBypass,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Audio Bypass"), Translation.T("Bypasses the audio signal around this plugin.")),
                        TakesFocus = false,
                    },
                    _gainSlider = new Slider
                    {
                        Id = "sliderGain",
                        Title = Translation.T("Plugin Gain"),
                        ValueChanged = () => _plugin.Gain = (float)_gainSlider.Value,
                        TakesFocus = false,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Plugin "), Translation.T("Adjust the output gain of this plugin.\n\n${value}"))
                    },
                    _fileMenuButton = new Button("")
                    {
                        Id = "buttonMenu",
                        ThemeClass = ".MenuButton",
                        Width = 24,
                        Height = 24,
                        TakesFocus = false,
                        TrackPopup = OnFileMenu,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Menu"), Translation.T("Displays a menu for working with this plugin.")),
                    },
                }
            };

            // Set after construction, once the slider instance is assigned to the field.
            _gainSlider.Kind = SliderKind.DbGain;

            // Subscribe to plugin changes
            _plugin.UpdateDisplay += OnUpdateDisplay;
            // These subscriptions are matched by unsubscriptions in DisconnectPlugin; any added
            // here must be removed there too.
            _plugin.MorphModeChanged += OnMorphModeChanged;
            _plugin.MorphParameterChanged += OnMorphParameterChanged;
            _plugin.MorphPositionChanged += OnMorphPositionChanged;
            _plugin.RandomizeSettingsChanged += ShowRandomizeSettings;

            // Update display
            OnUpdateDisplay();
            // Loads the randomize knob and constrain button from the plugin, since the morph bar
            // was built before this method ran.
            ShowRandomizeSettings();

            // Returned as View so the constructor can place it at the top of either layout.
            return toolbar;
        }

        /// <summary>
        /// Reached from the toolbar switch button and the file menu.
        /// </summary>
        [Command(Command.ToggleEditor)]
        void ToggleEditor()
        {
            // Rather than rebuilding in place, the app is asked to open the other editor kind for
            // the same plugin.
            if (_parameterEditor)
            {
                // A plugin without its own editor stays in the parameter list.
                if (!Plugin.PluginHost.HasEditor)
                    return;

                CantabileApp.Instance.OpenPluginEditor(_plugin, false);
            }
            else
            {
                CantabileApp.Instance.OpenPluginEditor(_plugin, true);
            }
        }

        // Create the morphing toolbar
        View CreateMorphBar()
        {
            // The bar is hidden while morph mode is off; OnMorphModeChanged shows or hides it and
            // adjusts the frame.
            var root = new LinearLayout(Orientation.Horizontal)
            {
                Name = "Morph and Randomize Toolbar",
                Id = "toolbarMorphRandomize",
                ThemeClass = ".MorphBar",
                Gone = !_plugin.MorphMode,
                Width = View.FillParent,
                Height = 28,
                Gravity = Gravity.Center | Gravity.Fill,
                Padding = new EdgeInsets(3, 0, 3, 0),
                Spacing = 5,
                InitSubViews = new View[]
                {
                    _AButton = new ABButton(0)
                    {
                        Id = "buttonA",
                        Name = Translation.T("Parameter Set A"),
                        ThemeClass = ".AButton",
                        Width = 48,
                        Height = 24,
                        TakesFocus = false,
                        StateChecked = _plugin.MorphPosition == 0,
                        Click = () => _morphSlider.SetValue(0, true),
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Load Parameter Set A"), Translation.T("Select to edit the start (aka \"A\") parameters for morphing"))
                    },
                    _morphSlider = new Slider
                    {
                        Id = "sliderMorph",
                        Name = Translation.T("Morph Position Slider"),
                        Title = Translation.T("Morph:"),
                        FormatValue = x => string.Format("{0:0}%", x * 100),
                        Value = _plugin.MorphPosition,
                        ValueChanged = () => _plugin.MorphPosition = (float)_morphSlider.Value,
                        Width = 150,
                        PopupAbove = true,
                        TakesFocus = false,
                        PopupTicks = new List<Slider.Tick>()
                        {
                            new Slider.Tick() { Value = 0, Major = true, Title = "A" },
                            new Slider.Tick() { Value = 0.25, Major = true, Title = "25%" },
                            new Slider.Tick() { Value = 0.50, Major = true, Title = "50%" },
                            new Slider.Tick() { Value = 0.75, Major = true, Title = "75%" },
                            new Slider.Tick() { Value = 1, Major = true, Title = "B" },
                        },
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Morph Position"), Translation.T("Morph parameters between start and end values.\n\n${value}"))
                    },
                    _BButton = new ABButton(1)
                    {
                        Id = "buttonB",
                        Name = Translation.T("Parameter Set B"),
                        ThemeClass = ".BButton",
                        Width = 48,
                        Height = 24,
                        TakesFocus = false,
                        StateChecked = _plugin.MorphPosition == 1,
                        Click = () => _morphSlider.SetValue(1, true),
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Load Parameter Set B"), Translation.T("Select to edit the end (aka \"B\") parameters for morphing"))
                    },
                    new ToolbarSeparator(),
                    _randomizeButton = new Button("")
                    {
                        Id = "buttonRandomize",
                        ThemeClass = ".RandomizeButton",
                        Text = Translation.T("Randomize"),
                        Gravity = Gravity.Center | Gravity.Left,
                        Width = View.WrapContent,
                        Height = 24,
                        Click = () => Randomize(),
                        TakesFocus = false,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Randomize"), Translation.T("Randomize the preset parameters"))
                    },
                    _constrainButton = new Button("")
                    {
                        Id = "buttonConstrain",
                        ThemeClass = ".ConstrainButton",
                        Width = 24,
                        Height = 24,
                        Click = () => _plugin.ConstrainRandomization = !_plugin.ConstrainRandomization,
                        TakesFocus = false,
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Constrain Randomization"), Translation.T("Constrain parameter randomization to the A-B range"))
                    },
                    _randomizeLimitKnob = new Knob()
                    {
                        Id = "knobRandomizeLimit",
                        FormatValue = x => string.Format("{0:0}%", x * 100),
                        TooltipInfo = new CantabileTooltipInfo(Translation.T("Randomize Limit"), Translation.T("Controls the maximum amount parameters are randomized by.\n\n${value}")),
                        ValueChanged = x => _plugin.RandomizeAmount = (float)x,
                        TakesFocus = false
                    },
                }
            };
            // Returned for the constructor to place between the toolbar and the editor area.
            return root;
        }

        /// <summary>
        /// Enabled by RandomizeState only while morph mode is on.
        /// </summary>
        [Command(Command.Randomize)]
        void Randomize()
        {
            _plugin.Randomize();
        }
        [CommandState(Command.Randomize)]
        CommandState RandomizeState()
        {
            // Randomizing needs morph mode because it works over the morph ranges.
            return _plugin.MorphMode ? CommandState.Enabled : CommandState.Disabled;
        }
        /// <summary>
        /// One handler serves both commands; the command id chooses end A (0) or B (1).
        /// </summary>
        [Command(Command.LoadAFromParameters), Command(Command.LoadBFromParameters)]
        void OnLoadFromParameters(string cmd)
        {
            // Copies the current parameter values into the chosen morph end.
            _plugin.UpdateAllMorphParameters(cmd == Command.LoadAFromParameters ? 0 : 1);
        }

        /// <summary>
        /// Opens a program picker and loads that program's values into the chosen morph end.
        /// </summary>
        [Command(Command.LoadAFromProgram), Command(Command.LoadBFromProgram)]
        void OnLoadFromProgram(string cmd)
        {
            // -1 means no program has been picked yet, so the dialog starts at the plugin's
            // current program; later it starts at the last one picked.
            if (_lastSelectedProgram < 0)
                _lastSelectedProgram = _plugin.SelectedProgram;
            var dlg = new ChooseProgramDialog(_plugin.PluginHost, _lastSelectedProgram);
            // Cancelling the dialog leaves the morph position and parameters unchanged.
            if (!dlg.DoModal())
                return;
            // The morph position moves to the chosen end before loading, and the same position
            // value is passed to the load.
            _plugin.MorphPosition = cmd == Command.LoadAFromProgram ? 0 : 1;
            _lastSelectedProgram = dlg.SelectedProgram;
            _plugin.LoadMorphParametersFromProgram(_plugin.MorphPosition, _lastSelectedProgram);
        }

        /// <summary>
        /// Reached from the A/B buttons' "Load from" item; which end is reset depends only on the
        /// current morph position.
        /// </summary>
        [Command(Command.ResetMorph)]
        void OnResetMorph()
        {
            _plugin.ResetMorph(_plugin.MorphPosition);
        }

        /// <summary>
        /// Exchanges the A and B values through the plugin.
        /// </summary>
        [Command(Command.SwapMorph)]
        void OnSwapMorph()
        {
            _plugin.SwapMorph();
        }

        /// <summary>
        /// Disabling drops every saved range, so it asks first; enabling needs no confirmation.
        /// </summary>
        [Command(Command.EnableAllMorphParameters), Command(Command.DisableAllMorphParameters)]
        void OnEnableDisableAllMorphParameters(string cmd)
        {
            bool enable = cmd == Command.EnableAllMorphParameters;
            if (!enable)
            {
                if (!MessageBox.PromptYesNo("This will delete the currently saved morph ranges for all parameters.\n\nAre you sure?"))
                {
                    return;
                }
            }

            // Applied to every host parameter by id, including ones not visible in the list.
            foreach (var pp in _plugin.PluginHost.Parameters)
            {
                _plugin.EnableParameterMorph(pp.Id, enable);
            }
        }

        /// <summary>
        /// Both commands are available only in morph mode, matching the row context menu, which
        /// appears only then.
        /// </summary>
        [CommandState(Command.EnableAllMorphParameters), CommandState(Command.DisableAllMorphParameters)]
        CommandState OnEnableDisableAllMorphParameters()
        {
            return _plugin.MorphMode ? CommandState.Enabled : CommandState.Disabled;
        }

        /// <summary>
        /// Turns off morph for parameters whose A and B values are equal, since they don't move
        /// while morphing.
        /// </summary>
        [Command(Command.DisableAllInactiveMorphParameters)]
        void OnEDisableAllInactiveMorphParameters(string cmd)
        {
            foreach (var pp in _plugin.PluginHost.Parameters)
            {
                var mp = _plugin.GetMorphParameter(pp.Id);
                // Parameters without morph enabled have no morph record and are skipped.
                if (mp == null)
                    continue;

                if (mp.StartValue == mp.EndValue)
                {
                    _plugin.EnableParameterMorph(pp.Id, false);
                }
            }
        }

        /// <summary>
        /// Copies the plugin's randomize settings into the morph bar; runs on
        /// RandomizeSettingsChanged and after morph mode changes.
        /// </summary>
        void ShowRandomizeSettings()
        {
            _randomizeLimitKnob.Value = (double)_plugin.RandomizeAmount;
            _constrainButton.StateChecked = _plugin.ConstrainRandomization;
        }

        // Respond to the parameter collection changing completely
        void OnParameterSetChanged()
        {
            // Only subscribed in parameter-editor mode, where _list exists; a whole new parameter
            // set means every row must be rebuilt.
            _list.ReloadData();
        }

        // Respond to a single parameter value changing
        void OnParameterChanged(PluginParameter pparam)
        {
            // If possible, reload just this list item
            if (_parameterEditor)
            {
                // A row is found only if it is currently realized; otherwise the parameter is off
                // screen.
                var row = _list.FindActiveItem<ParameterRow>(pparam.Index);
                if (row != null)
                {
                    row.UpdateDisplay();

                    // Scrolling to follow a change happens only when tracking is on and the change
                    // isn't part of a program switch or a batch update.
                    if (_plugin.TrackParameterChanges && !_plugin.PluginHost.IsSelectingProgram && !_plugin.PluginHost.InBatchParameterUpdate)
                    {
                        _list.EnsureItemVisible(pparam.Index, 0);
                    }
                }
                else
                {
                    if (_plugin.TrackParameterChanges && !_plugin.PluginHost.IsSelectingProgram && !_plugin.PluginHost.InBatchParameterUpdate)
                    {
                        // Off-screen changes are gathered in a set and handled in one posted
                        // callback, so many changes in one pass cause a single scroll-and-refresh
                        // round.
                        _changedParametersToScroll.Add(pparam);
                        if (!_scrollPending)
                        {
                            // The flag keeps only one callback posted at a time; it is cleared
                            // inside the callback before the set is processed.
                            _scrollPending = true;
                            PostedCallback.Invoke(() =>
                            {
                                _scrollPending = false;

                                // All changed rows are scrolled into view first, then refreshed in
                                // a second loop because they only exist once scrolled in.
                                foreach (var pp in _changedParametersToScroll)
                                {
                                    _list.EnsureItemVisible(pp.Index, 0);
                                }
                                foreach (var pp in _changedParametersToScroll)
                                {
                                    var r = _list.FindActiveItem<ParameterRow>(pp.Index);
                                    if (r != null)
                                    {
                                        r.UpdateDisplay();
                                    }
                                }

                                // Emptied only after both loops, so changes gathered before the
                                // callback runs are all handled together.
                                _changedParametersToScroll.Clear();

                            });
                        }
                    }
                }
            }

            // Track parameter changes
            if (_lastChangedParameter != pparam)
            {
                // Stores the time of the change in milliseconds from CoreEngine.SystemTimeMS.
                _changedParameters[pparam] = CoreEngine.SystemTimeMS();
                _lastChangedParameter = pparam;

                // Same one-callback scheme as the scroll path, using its own flag.
                if (!_postPending)
                {
                    _postPending = true;
                    PostedCallback.Invoke(() =>
                    {
                        _postPending = false;

                        // Entries older than 5000 ms are dropped, so only parameters touched in
                        // the last five seconds are offered.
                        var now = CoreEngine.SystemTimeMS();

                        if (_changedParameters != null)
                        {
                            // Work out which ones to remove
                            _changedParameters.Where(x => now - x.Value > 5000).Select(x => x.Key).ToList().ForEach(x => _changedParameters.Remove(x));

                            // Update bindings
                            if (_bindingPoints != null)
                            {
                                // Offered most recent first; e.g. parameters 3 (changed 100 ms
                                // ago) and 7 (2 s ago) give binding point ids 1003 then 1007.
                                _bindingPoints.Update(_changedParameters.OrderBy(x => now - x.Value).Select(x => (long)x.Key.Id + 1000L).ToArray());
                            }
                            else
                            {
                                Log.WriteError("PluginEditorDialog.OnParameterChanged (_bindingsPoints is null)");
                            }
                        }
                        else
                        {
                            Log.WriteError("PluginEditorDialog.OnParameterChanged (_changedParameters is null)");
                        }
                    });
                }
            }
        }

        // Close plugin view
        void ClosePluginView()
        {
            // Does nothing when the view was never created or is already closed.
            if (_pluginView != null)
            {
                using (BusyState.EnterSection())
                {
                    // The field is cleared before DestroyView so the idle timer, key, wheel and
                    // focus handlers all see null from then on.
                    var pluginView = _pluginView;
                    _pluginView = null;

                    pluginView.DestroyView();
                    // The resize callback is detached after the native window is destroyed and
                    // before the view is disposed.
                    pluginView.RequestResize = null;
                    pluginView.Dispose();
                }
            }
        }

        /// <summary>
        /// Remove plugin from the editor and clean up.
        /// </summary>
        public void DisconnectPlugin()
        {
            if (_plugin == null)
                return;

            // Unsubscribe for events
            _plugin.PluginHost.ParameterChanged -= OnParameterChanged;

            // Event removal mirrors what the constructor added for each mode.
            if (_parameterEditor)
            {
                _plugin.PluginHost.ParameterSetChanged -= OnParameterSetChanged;
            }
            else
            {
                ClosePluginView();

                // The timer exists only if InitPluginView ran.
                if (_timer != null)
                    _timer.Dispose();
            }

            // Tell the host we're done
            if (_parameterEditor)
            {
                // Clears the host's reference to this editor, set in the constructor, for the
                // matching mode.
                _plugin.PluginHost.ParameterEditor = null;
            }
            else
            {
                _plugin.PluginHost.GuiEditor = null;
            }

            // Mirrors the subscriptions made in CreateToolbar.
            _plugin.UpdateDisplay -= OnUpdateDisplay;
            _plugin.MorphModeChanged -= OnMorphModeChanged;
            _plugin.MorphParameterChanged -= OnMorphParameterChanged;
            _plugin.MorphPositionChanged -= OnMorphPositionChanged;
            _plugin.RandomizeSettingsChanged -= ShowRandomizeSettings;

            // OnUpdateDisplay and other callers check this for null after the plugin has been
            // disconnected.
            _plugin = null;
        }

        // Show the popup menu to select programs
        void OnPresetPopup()
        {
            // Is plugin still valid?
            if (_plugin.PluginHost == null)
                return;

            // Create menu
            var popup = new PopupMenu<int>(Translation.T("Choose Preset"))
            {
                FormatItem = index => string.Format("{0}: {1}{2}", index + ProgramNumber.BaseProgram, _plugin.PluginHost.GetProgramName(index), _plugin.PluginHost.IsPresetLocked(index) ? " 🔒": ""),
                ClickItem = index => _plugin.PluginHost.SelectedProgram = index,
                LoadItems = Enumerable.Range(0, _plugin.PluginHost.ProgramCount),
                AccessoryView = new LinearLayout(Orientation.Horizontal)
                {
                    Width = View.FillParent,
                    Height = View.WrapContent,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        new TextView(string.Format(Translation.T("Preset Model: {0}"), PluginUtils.PresetModelDisplayName(_plugin.PluginHost.PresetModel)))
                        {
                            // Top padding shifts the label slightly down next to the button.
                            Padding = new EdgeInsets(0,2,0,0),
                            Width = View.FillParent,
                        },
                        new Button(Translation.T("Change..."))
                        {
                            Id = "buttonChangePresetModel",
                            ThemeClass = "SubtleButton",
                            Click = () =>
                            {
                                // All open popups are closed before the modal dialog opens.
                                PopupWindow.EndTrackAll();
                                var dlg = new PresetModelDialog(_plugin);
                                dlg.DoModal();
                            },
                        }
                    },
                },
                SelectedItem = _plugin.PluginHost.SelectedProgram,
            };

            // Show it
            popup.Track(_presetName, Gravity.BottomLeft);
        }

        // Show the popup menu to select programs
        void OnNativePresetPopup()
        {
            // Is plugin still valid?
            if (_plugin.PluginHost == null)
                return;

            // Create menu
            CheckBox copyProgramName = null;
            // The title and items depend on whether the plugin has its own native programs or only
            // factory preset files.
            var popup = new PopupMenu<int>(Translation.T("Load Plugin Program"))
            {
                AccessoryView = copyProgramName = new CheckBox(Translation.T("Copy Program Name"))
                {
                    Width = View.FillParent,
                    Checked = !_plugin.PluginHost.IsCustomPresetName,
                },
                SelectedItem = _plugin.PluginHost.NativeSelectedProgram,
            };

            // More than one native program takes priority over factory files; with neither, the
            // popup shows no items.
            if (_plugin.PluginHost.NativeProgramCount > 1)
            {
                // Native presets
                popup.FormatItem = index => string.Format("{0}: {1}", index + ProgramNumber.BaseProgram, _plugin.PluginHost.GetNativeProgramName(index));
                popup.LoadItems = Enumerable.Range(0, _plugin.PluginHost.NativeProgramCount);
                popup.ClickItem = index =>
                {
                    // Selecting the native program is done first so its name can then be read
                    // back.
                    _plugin.PluginHost.NativeSelectedProgram = index;
                    // The checkbox starts ticked only when the current preset has no custom name,
                    // so a custom name isn't overwritten unless the user asks for it.
                    if (copyProgramName.StateChecked)
                    {
                        var name = _plugin.PluginHost.NativeSelectedProgramName;
                        // Empty native names are not copied.
                        if (!string.IsNullOrEmpty(name))
                        {
                            _plugin.PluginHost.SetPresetName(name, false);
                        }
                    }
                };
            }
            else if (_factoryPresetFiles.Length > 0)
            {
                // Factory presets
                popup.Title = Translation.T("Load Factory Preset");
                // Factory files are shown and named by file name without extension.
                popup.FormatItem = ((index) => Path.GetFileNameWithoutExtension(_factoryPresetFiles[index]));
                popup.LoadItems = Enumerable.Range(0, _factoryPresetFiles.Length);
                popup.ClickItem = index =>
                {
                    // Loads the file through the host, then optionally copies the file's base name
                    // as the preset name.
                    _plugin.PluginHost.LoadProgram(_factoryPresetFiles[index]);
                    if (copyProgramName.StateChecked)
                    {
                        _plugin.PluginHost.SetPresetName(Path.GetFileNameWithoutExtension(_factoryPresetFiles[index]), false);
                    }
                };
            }

            popup.Track(_nativePresetButton, Gravity.CenterLeft);

        }

        /// <summary>
        /// Before the menu opens, focus moves to the plugin's native view if focus is not already
        /// inside it, or otherwise to the parameter list when there is one.
        /// </summary>
        void OnFileMenu()
        {
            if (_pluginNativeView != null && _pluginNativeView.ActiveFocusPresence == Presence.Absent)
                _pluginNativeView.TakeFocus(true);
            else
                _list?.TakeFocus(true);
            // The menu built in the constructor is reused on each opening.
            _fileMenuButton.TrackPopupMenu(_fileMenu);
        }

        /// <summary>
        /// Exposes the same menu the toolbar shows.
        /// </summary>
        public Menu FileMenu => _fileMenu;

        [Command(Command.NextProgram)]
        void onNextProgram()
        {
            _plugin.NextPreset(1);
        }

        [Command(Command.PreviousProgram)]
        void onPreviousProgram()
        {
            _plugin.NextPreset(-1);
        }

        /// <summary>
        /// Opens the preset name button's popup, the same as clicking it.
        /// </summary>
        [Command(Command.ChooseProgram)]
        void onChooseProgram()
        {
            _presetName.OnTrackPopup();
        }

        /// <summary>
        /// Opens the gain slider's popup for keyboard adjustment.
        /// </summary>
        [Command(Command.GainControl)]
        void onGainControl()
        {
            _gainSlider.TrackPopup();
        }

        [Command(Command.ShowMenu)]
        void onShowMenu()
        {
            _fileMenuButton.OnTrackPopup();
        }

        /// <summary>
        /// A second command id that opens the same file menu as ShowMenu.
        /// </summary>
        [Command("view.panelMenu")]
        void onPanelMenu()
        {
            _fileMenuButton.OnTrackPopup();
        }

        /// <summary>
        /// Closing through the site ends with the editor being disconnected; see onDocked.
        /// </summary>
        [Command(Command.Close)]
        public void onClose()
        {
            _site.Close();
        }

        /// <summary>
        /// Renaming is enabled only when the host lets the preset name be set.
        /// </summary>
        [CommandState(Command.RenameProgram)]
        CommandState onRenameProgramCommandState()
        {
            if (_plugin.PluginHost.CanSetPresetName)
                return CommandState.Enabled;
            return CommandState.Disabled;
        }

        [Command(Command.RenameProgram)]
        void onRenameProgram()
        {
            // The dialog is read for its NewName after DoModal returns, so the callback does
            // nothing.
            var dlg = new RenameDialog(Translation.T("Rename Program"), _plugin.PluginHost.SelectedProgramName, newName => {
            });
            if (dlg.DoModal())
            {
                // An empty name with a preset model clears the custom name, so the preset goes
                // back to its default name.
                if (string.IsNullOrEmpty(dlg.NewName) && _plugin.PluginHost.PresetModel != PresetModel.None )
                {
                    _plugin.PluginHost.SetPresetName(null, false);
                }
                else if (dlg.NewName != _plugin.PluginHost.SelectedProgramName)
                {
                    _plugin.PluginHost.SetPresetName(dlg.NewName, true);
                }
            }
        }

        /// <summary>
        /// The static helpers take the plugin as an argument, so these three commands pass this
        /// editor's plugin.
        /// </summary>
        [Command(Command.Import)]
        void onImport()
        {
            ImportProgramOrBank(_plugin);
        }

        [Command(Command.ExportBank)]
        void onExportBank()
        {
            ExportBank(_plugin);
        }

        [Command(Command.ExportProgram)]
        void onExportProgram()
        {
            ExportProgram(_plugin);
        }

        /// <summary>
        /// Turning morph mode off asks first because it discards the program's morph and randomize
        /// settings; turning it on doesn't ask.
        /// </summary>
        [Command(Command.MorphMode)]
        public void onMorphMode()
        {
            if (_plugin.MorphMode)
            {
                if (!MessageBox.PromptYesNo("Disabling Morph and Randomize will clear all morph and randomize settings (including all A-B parameter ranges) for this program.  Other programs will not be affected.\n\nAre you sure?"))
                {
                    return;
                }
            }

            _plugin.MorphMode = !_plugin.MorphMode;
        }

        /// <summary>
        /// Runs whenever the plugin's morph mode changes, from this menu or elsewhere.
        /// </summary>
        void OnMorphModeChanged()
        {
            // True when the bar's visibility is about to flip: hidden while morph is now on, or
            // shown while it is now off.
            var adjusted = _morphBar.Gone == _plugin.MorphMode;
            _morphBar.Gone = !_plugin.MorphMode;
           
            // Manually resize ourself to the parameter edit list
            if (_parameterEditor)
            {
                // The parameter editor grows or shrinks the frame by the bar height so the list
                // area stays the same size; e.g. turning morph on adds 28 points.
                if (adjusted)
                {
                    _site.AdjustFrameSize(0, _morphBar.Height * (_morphBar.Gone ? -1 : 1));
                }
                // Rows are reloaded so each row shows or hides its morph check button.
                _list.ReloadItems();
            }
            else
            {
                // The GUI editor reapplies its stored pixel size to trigger a layout with the new
                // bar height; a zero width or height means no size has been received yet.
                if (_pluginViewSize.Width != 0 && _pluginViewSize.Height != 0)
                {
                    SetPluginViewSize(_pluginViewSize);
                }
            }

            ShowRandomizeSettings();

        }

        /// <summary>
        /// Only the row for that parameter is refreshed, and only if it is on screen.
        /// </summary>
        void OnMorphParameterChanged(PluginParameter pparam)
        {
            // Update display
            if (_parameterEditor)
            {
                var row = _list.FindActiveItem<ParameterRow>(pparam.Index);
                if (row != null)
                    row.UpdateMorphSettings();
            }
        }

        /// <summary>
        /// Keeps the slider and A/B buttons in step with the plugin's morph position, however it
        /// was changed.
        /// </summary>
        void OnMorphPositionChanged()
        {
            var pos = _plugin.MorphPosition;
            var newMorphEditing = pos == 0 || pos == 1;

            // Assigning Value here doesn't write back to the plugin; only SetValue with true, as
            // the A/B buttons use, reaches ValueChanged.
            _morphSlider.Value = pos;
            _AButton.StateChecked = pos == 0;
            _BButton.StateChecked = pos == 1;

            // Rows are reloaded only when the position moves between an end (0 or 1) and a point
            // between, since that switch changes how rows draw their ranges.
            if (_list != null && newMorphEditing != _morphEditing)
            {
                _morphEditing = newMorphEditing;
                _list.ReloadItems();
            }
        }

        /// <summary>
        /// Morph mode is shown as a checked, always enabled menu item.
        /// </summary>
        [CommandState(Command.MorphMode)]
        CommandState onMorphModeState()
        {
            if (_plugin.MorphMode)
                return CommandState.Checked;
            else
                return CommandState.Enabled;
        }

        /// <summary>
        /// Close this editor
        /// </summary>
        void PluginHost.IEditor.Close()
        {
            // The host calls these through the IEditor interface; each is passed on to the site.
            _site.Close();
        }

        /// <summary>
        /// Focus this editor
        /// </summary>
        void PluginHost.IEditor.Activate()
        {
            _site.Activate();
        }

        /// <summary>
        /// Save the window layout
        /// </summary>
        void PluginHost.IEditor.SaveLayout()
        {
            _site.SaveLayout();
        }

        /// <summary>
        /// The list is assigned in the constructor, so nothing is kept here.
        /// </summary>
        public void SetList(VirtualList list)
        {
            // No need to implement
        }

        public int GetItemCount()
        {
            // Returns 0 once the plugin is disconnected or has no host, so the list shows nothing.
            return _plugin?.PluginHost?.ParameterCount ?? 0;
        }

        public bool IsHeaderItem(int item)
        {
            // The parameter list has no section headers.
            return false;
        }

        /// <summary>
        /// Reuses a row view from the list's pool and rebinds it to the parameter at this index.
        /// </summary>
        public View GetItemView(int row)
        {
            var r = _list.CreateReusableView<ParameterRow>();

            var pp = _plugin.PluginHost.ParameterByIndex(row);
            // Init fully resets the reused row, including its change flag, so no state carries
            // over from its previous parameter.
            r.Init(_plugin, pp);
            return r;
        }

        public Size GetItemSize(int row)
        {
            // An empty size; rows are laid out at the list layout's fixed height of 25.
            return default(Size);
        }

        public void OnItemClicked(int row, PointerKind pointerKind)
        {
        }

        /// <summary>
        /// No separate automation text is supplied for rows.
        /// </summary>
        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }

        // A row in the parameter list
        class ParameterRow : LinearLayout
        {
            public ParameterRow() : base(Orientation.Horizontal)
            {
                base.ThemeClass = ".ParameterRow";
                base.Spacing = 5;
                base.Gravity = Gravity.CenterVertical;
                InitSubViews = new View[]
                {
                    new MidiActivityIndicator()
                    {
                        // The indicator polls DidChange, so it lights for half a second after each
                        // value change seen by UpdateDisplay.
                        LevelProvider = () => DidChange() ? MidiActivityLevel.Normal : MidiActivityLevel.Off,
                        DisplayPeriodSeconds = 0.5,
                    },
                    _number = new TextView("00000")
                    {
                        ThemeClass = ".Number",
                        MeasurementText = "00000",
                        Width = View.WrapContent,
                        MaxLines = 1,
                    },
                    _title = new TextView(Translation.T("Parameter NN"))
                    {
                        ThemeClass = ".Name",
                        MinWidth = null,
                        Weight = 2,
                        Width = View.FillParent,
                        MaxLines = 1,
                        MeasurementText = "XXXXX"
                    },
                    _checkButton = new Button("")
                    {
                        ThemeClass = ".EnableMorphCheck",
                        Width = 24,
                        Height = View.FillParent,
                        TakesFocus = false,
                        Click = () => 
                        {
                            // Non-automatable parameters can't be morphed, so the user is told and
                            // the button state stays unchanged.
                            if (!_parameter.CanAutomate)
                            {
                                MessageBox.Information("This parameter doesn't support automation");
                                return;
                            }
                            // The button state is flipped locally and the same state is sent to
                            // the plugin.
                            _checkButton.StateChecked = !_checkButton.StateChecked;
                            _plugin.EnableParameterMorph(_parameter.Id, _checkButton.StateChecked);
                        },
                    },
                    _slider = new Slider
                    {
                        MarginTop = 5,
                        Width = View.FillParent,
                        Weight = 2,
                        MaxWidth = 180,
                        TrackInPopup = false,
                        HideHandleWhenDisabled = false,
                        ShowValueOnChange = false,
                        ValueChanged = () =>
                        {
                            // Writes the slider value into the parameter and then fires its change
                            // notification.
                            _parameter.Value = _slider.Value;
                            _parameter.FireChange();
                        }
                    },
                    _value = new TextView(Translation.T("Value Label")) 
                    {
                        ThemeClass = ".Value",
                        Width = View.FillParent,
                        MaxWidth = 120,
                        MaxLines = 1,
                        MeasurementText = "XXXXX"
                    },
                };
            }

            /// <summary>
            /// Calls only the base implementation.
            /// </summary>
            protected override void OnLoadTheme()
            {
                base.OnLoadTheme();
            }

            /// <summary>
            /// Called for each new or reused row; every field and control is reset from the
            /// parameter given.
            /// </summary>
            public void Init(Racks.Plugin plugin, PluginParameter pparam)
            {
                _plugin = plugin;
                _pluginHost = plugin.PluginHost;
                _parameter = pparam;

                // The morph check button shows only while morph mode is on; OnMorphModeChanged
                // reloads rows so this is re-evaluated.
                _checkButton.Gone = !_plugin.MorphMode;
                _slider.StateDisabled = !_parameter.CanAutomate;
                _number.Text = _parameter.Id.ToString();
                _title.Text = _parameter.Name;

                // Both updates run first and then the change flag is cleared, so binding a row
                // doesn't light its indicator.
                UpdateDisplay();
                UpdateMorphSettings();
                _didChange = false;
            }

            /// <summary>
            /// Returns whether a change was seen since the last call and clears the flag.
            /// </summary>
            bool DidChange()
            {
                var oldValue = _didChange;
                _didChange = false;
                return oldValue;
            }

            public void UpdateDisplay()
            {
                // Compared before SetValue so the flag reflects a real change; passing false to
                // SetValue avoids firing ValueChanged back into the parameter.
                _didChange |= _slider.Value != _parameter.Value;
                _slider.SetValue(_parameter.Value, false);
                // Null display value or label are shown as empty, e.g. "1200 Hz" or "0.5 ".
                _value.Text = string.Format("{0} {1}", _parameter.DisplayValue ?? "", _parameter.Label ?? "");
            }

            public void UpdateMorphSettings()
            {
                // A null morph parameter means morphing is off for this parameter.
                var mp = _plugin.GetMorphParameter(_parameter.Id);

                if (mp == null)
                {
                    _slider.ShowRangeMode = Slider.RangeMode.None;
                }
                else
                {
                    _slider.RangeStart = mp.StartValue;
                    _slider.RangeEnd = mp.EndValue;

                    // At an end (A or B) the full A-B range is drawn for editing; between them
                    // only a line is shown.
                    var showRanges = _plugin.MorphPosition == 0 || _plugin.MorphPosition == 1;
                    _slider.ShowRangeMode = showRanges ? Slider.RangeMode.Range : Slider.RangeMode.RangeLine;
                }

                // The check button mirrors whether a morph parameter exists.
                _checkButton.StateChecked = mp != null;
            }


            /// <summary>
            /// The context menu appears only in morph mode; its commands go through the command
            /// routing to the all-parameter handlers.
            /// </summary>
            protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
            {
                if (_plugin.MorphMode)
                {
                    var menu = new Menu(null) 
                    {
                        InitItems = new MenuBase[]
                        {
                            new MenuItem(Translation.T("&Enable All"), Command.EnableAllMorphParameters), 
                            new MenuItem(Translation.T("&Disable All"), Command.DisableAllMorphParameters), 
                            new MenuItem(Translation.T("&Disable All Inactive"), Command.DisableAllInactiveMorphParameters), 
                        }
                    };

                    TrackPopupMenu(menu, pt ?? VisibleBounds.Center, pointerKind);
                }
            }


            // The plugin
            private bool _didChange;
            /// <summary>
            /// The row's current plugin and parameter, replaced by each Init call.
            /// </summary>
            private Racks.Plugin _plugin;
            private PluginHost _pluginHost;
            private PluginParameter _parameter;

            // The title
            private Button _checkButton;
            /// <summary>
            /// Child controls created in the constructor and updated by Init and the update
            /// methods.
            /// </summary>
            private TextView _number;
            private TextView _title;
            private Slider _slider;
            private TextView _value;
        }

        /// <summary>
        /// A native view whose focus-presence handler does nothing.
        /// </summary>
        class NativeViewWithoutSetFocus : NativeView
        {
            protected override void OnFocusPresenceChanged()
            {
            }
        }

        /// <summary>
        /// A button that passes its context-menu event to an assignable delegate, used for the lock
        /// button's Lock All / Unlock All menu.
        /// </summary>
        class ButtonWithContextMenu : Button
        {
            public ButtonWithContextMenu() : base("")
            {
            }

            public Action<PointerKind, View, Vector?> ContextMenu;

            protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
            {
                // With no delegate assigned, right-clicking does nothing.
                ContextMenu?.Invoke(pointerKind, subView, pt);
            }
        }

        /// <summary>
        /// Holds one content view at its minimum measured size and centres it in the visible area.
        /// </summary>
        class PluginFrameLayout : LayoutContainer
        {
            public PluginFrameLayout() : base()
            {
            }

            public View ContentView
            {
                get
                {
                    // The content is the single sub view, or null if none was set.
                    if (SubViews.Count > 0)
                        return SubViews[0];
                    else
                        return null;
                }
                set
                {
                    // Any earlier content is removed so only the new view remains.
                    while (SubViews.Count > 0)
                    {
                        SubViews.RemoveAt(0);
                    }
                    SubViews.Add(value);
                }
            }

            protected override void OnLayoutSubviews()
            {
                var contentView = ContentView;
                if (contentView != null)
                {
                    // The content is measured at its minimum size, which for the native view is
                    // the plugin size set by SetPluginViewSize.
                    var size = contentView.Measure(DpiContent, MeasureKind.Minimum);

                    // Centred in both directions; e.g. 600 pixels of content in an 800-pixel frame
                    // sits at x = 100.
                    var xpos = (VisibleBoundsPixels.Width - size.Width) / 2;
                    var ypos = (VisibleBoundsPixels.Height - size.Height) / 2;

                    // When the content is larger than the frame it is pinned to the top-left
                    // instead of going negative.
                    if (xpos < 0)
                        xpos = 0;
                    if (ypos < 0)
                        ypos = 0;

                    contentView.FramePixels = new RectangleI(xpos, ypos, size.Width, size.Height);
                }

                base.OnLayoutSubviews();
            }

            protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
            {
                // Measures to the content's size, which is what the scroll view uses as its
                // content size.
                return ContentView?.MeasureContent(dpi, measureKind, parentWidth, parentHeight) ?? SizeI.Empty;
            }
        }

        /// <summary>
        /// The A and B morph buttons; the stored position (0 for A, 1 for B) chooses which commands
        /// the context menu sends.
        /// </summary>
        class ABButton : Button
        {
            private float _morphPosition;

            public ABButton(float morphPosition) : base("")
            {
                _morphPosition = morphPosition;
            }

            protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
            {
                // The "Load from" and "Swap with" items name the opposite end; e.g. on the A
                // button they read "Load from B" and "Swap with B".
                var menu = new Menu(null)
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(Translation.T("&Load from Current Settings") , _morphPosition == 0 ? PluginEditorView.Command.LoadAFromParameters : PluginEditorView.Command.LoadBFromParameters),
                        new MenuItem(Translation.T("&Load from Program...") , _morphPosition == 0 ? PluginEditorView.Command.LoadAFromProgram : PluginEditorView.Command.LoadBFromProgram),
                        new MenuSeparator(),
                        new MenuItem(string.Format(Translation.T("Load from &{0}"), _morphPosition == 0 ? "B" : "A"), PluginEditorView.Command.ResetMorph),
                        new MenuItem(string.Format(Translation.T("&Swap with {0}"), _morphPosition == 0 ? "B" : "A"), PluginEditorView.Command.SwapMorph),
                    }
                };

                // With no pointer position the menu opens at the button's centre.
                TrackPopupMenu(menu, pt ?? VisibleBounds.Center, pointerKind);
            }
        }

        /// <summary>
        /// Command ids used by the file menu, context menus and [Command]/[CommandState]
        /// attributes; each value must match the attribute that handles it.
        /// </summary>
        public static class Command
        {
            public const string Import = "pluginEditor.import";
            public const string ExportProgram = "pluginEditor.exportProgram";
            public const string ExportBank = "pluginEditor.exportBank";
            public const string RenameProgram = "pluginEditor.renameProgram";
            public const string PreviousProgram = "pluginEditor.previousProgram";
            public const string NextProgram = "pluginEditor.nextProgram";

            public const string ChooseProgram = "pluginEditor.chooseProgram";

            public const string GainControl = "pluginEditor.gainControl";
            public const string ShowMenu = "pluginEditor.showMenu";
            public const string Close = "pluginEditor.close";

            public const string MorphMode = "pluginEditor.morphMode";
            public const string Randomize = "pluginEditor.randomize";
            public const string ToggleEditor = "pluginEditor.toggleEditor";


            public const string LoadAFromProgram = "pluginEditor.loadAFromProgram";
            public const string LoadBFromProgram = "pluginEditor.loadBFromProgram";
            public const string LoadAFromParameters = "pluginEditor.loadAFromParameters";
            public const string LoadBFromParameters = "pluginEditor.loadBFromParameters";

            public const string ResetMorph = "pluginEditor.resetMorph";
            public const string SwapMorph = "pluginEditor.swapMorph";

            public const string EnableAllMorphParameters = "pluginEditor.enableAllMorphParameters";
            public const string DisableAllMorphParameters = "pluginEditor.disableAllMorphParameters";
            public const string DisableAllInactiveMorphParameters = "pluginEditor.disableAllInactiveMorphParameters";

            public const string Docked = "pluginEditor.docked";
            public const string PrimaryView = "pluginEditor.primaryView";
            public const string Detached = "pluginEditor.detached";

            public const string LockProgram = "pluginEditor.lockProgram";
            public const string ClearProgram = "pluginEditor.clearProgram";
        }


        /// <summary>
        /// _resizingPlugin is set only while SizeToFrame is inside SetSize; _readyToSize is set
        /// once InitPluginView has sized the plugin.
        /// </summary>
        private bool _resizingPlugin;
        private bool _readyToSize;

        // Switch to GUI button
        private Button _switchEditorButton;
        /// <summary>
        /// Shown or hidden together with the switch editor button.
        /// </summary>
        private View _separator1;
        private Button _nextPresetButton;
        private Button _prevPresetButton;

        // Programs popup
        private int _lastSelectedProgram = -1;

        // Batch parameter update tracking
        private PluginParameter _lastChangedParameter;
        /// <summary>
        /// Maps each recently changed parameter to its change time in milliseconds; entries older
        /// than five seconds are removed in the posted callback.
        /// </summary>
        private Dictionary<PluginParameter, uint> _changedParameters = new Dictionary<PluginParameter, uint>();
        /// <summary>
        /// True while a binding-point update callback is posted but not yet run.
        /// </summary>
        bool _postPending;

        // Defered scroll to pending parameter changes
        HashSet<PluginParameter> _changedParametersToScroll = new HashSet<PluginParameter>();
        /// <summary>
        /// True while a deferred scroll callback is posted but not yet run.
        /// </summary>
        bool _scrollPending;

        private IPluginEditorViewSite _site;
        private Racks.Plugin _plugin;
        /// <summary>
        /// The plugin's native editor; null in the parameter list and after ClosePluginView.
        /// </summary>
        private Cantabile.Core.PluginView _pluginView;
        /// <summary>
        /// Last size reported by the plugin, in plugin pixels; zero until the first report.
        /// </summary>
        private Cantabile.Core.PluginView.Size _pluginViewSize;
        /// <summary>
        /// Null in the parameter editor, which the focus, wheel and theme code rely on.
        /// </summary>
        private NativeView _pluginNativeView;
        private Topten.GuiKit.Timer _timer;
        private View _toolbar;
        private View _morphBar;
        private ScrollView _scrollView;
        private VirtualList _list;
        private bool _parameterEditor;
        /// <summary>
        /// Fetched once in the constructor; used both to show the native preset button and to fill
        /// its popup.
        /// </summary>
        private string[] _factoryPresetFiles;

        // Buttons and controls
        private Button _presetName;
        private Button _lockedPresetButton;
        private Button _nativePresetButton;
        private SoloModeButton _soloButton;
        private Button _bypassButton;
        private Slider _gainSlider;
        private Slider _morphSlider;
        private Button _AButton;
        private Button _BButton;
        private Button _randomizeButton;
        private Button _constrainButton;
        private Knob _randomizeLimitKnob;
        private Button _fileMenuButton;
        private CommandDispatcher _commandDispatcher;
        private Menu _fileMenu;
        /// <summary>
        /// True when bit 0 of the host's compatibility flags is clear and the process runs in
        /// per-monitor-v2 DPI mode.
        /// </summary>
        private bool _upscalePlugin;

        /// <summary>
        /// Tracks whether the morph position was last at an end; see OnMorphPositionChanged.
        /// </summary>
        private bool _morphEditing;
        /// <summary>
        /// Default extensions for the next export dialog, replaced by the lowercased extension of
        /// each successful export.
        /// </summary>
        private string _lastProgramFileType = "CantabileProgram";
        private string _lastBankFileType = "CantabileBank";
        /// <summary>
        /// Last known focus state, so OnFocusPresenceChanged forwards only changes.
        /// </summary>
        private bool _hasFocus;
        /// <summary>
        /// Reports recently changed parameters to the learn-binding dialog.
        /// </summary>
        private BindingPoints _bindingPoints;

        // Clipboard format and data
        private const string ClipboardFormat = "Cantabile.ProgramData";

        public static string WildcardFromExtensions(string extensions)
        {
            // Turns a semicolon list of extensions into file-dialog wildcards; e.g.
            // "CantabileBank;abc" becomes "*.CantabileBank;*.abc".
            return string.Join(";", extensions.Split(';').Select(x => "*."+x));
        }

        static string BankExtensions(PluginHost plugin)
        {
            // The native extension, when there is one, comes after Cantabile's own, so the
            // Cantabile format is listed first.
            if (plugin.NativeBankExtension != null)
            {
                return "CantabileBank;" + plugin.NativeBankExtension;
            }
            else
            {
                return "CantabileBank";
            }
        }

        static string ProgramExtensions(PluginHost plugin)
        {
            if (plugin.NativeProgramExtension != null)
            {
                return "CantabileProgram;" + plugin.NativeProgramExtension;
            }
            else
            {
                return "CantabileProgram";
            }
        }

        /// <summary>
        /// Builds a file name from a display name and the first extension of a semicolon list, e.g.
        /// "Piano: A/B" with "CantabileProgram;abc" gives "Piano_ A_B.CantabileProgram".
        /// </summary>
        public static string MakeDefaultFileName(string baseName, string extensions)
        {
            // Remove bad chars
            baseName = baseName.Replace('/', '_');
            // Each of these characters is replaced with an underscore, since file names can't
            // contain them.
            baseName = baseName.Replace(':', '_');
            baseName = baseName.Replace('?', '_');
            baseName = baseName.Replace('*', '_');
            baseName = baseName.Replace('<', '_');
            baseName = baseName.Replace('>', '_');
            baseName = baseName.Replace('"', '_');
            baseName = baseName.Replace('|', '_');

            // Default extension
            var defaultExtension = extensions.Split(';').FirstOrDefault();

            if (defaultExtension!=null)
                return string.Format("{0}.{1}", baseName, defaultExtension);
            else
                return baseName;
        }

        /// <summary>
        /// Shows an open dialog for Cantabile and native program or bank files and loads the chosen
        /// file into the plugin by its extension.
        /// </summary>
        public static void ImportProgramOrBank(Racks.Plugin plugin)
        {
            try
            {
                var pluginHost = plugin.PluginHost;
                var bankExtensions = BankExtensions(pluginHost);
                var programExtensions = ProgramExtensions(pluginHost);

                // Build the list of file types
                var fileTypes = new List<string>();
                // The file type list alternates a label and its wildcard; the combined entry comes
                // first so the dialog opens with every supported file shown.
                if (bankExtensions != null && programExtensions != null)
                {
                    fileTypes.Add(Translation.T("Program and Bank Files"));
                    fileTypes.Add(string.Format("{0};{1}", WildcardFromExtensions(BankExtensions(pluginHost)), WildcardFromExtensions(ProgramExtensions(pluginHost))));
                }
                if (bankExtensions != null)
                {
                    fileTypes.Add(Translation.T("Bank Files"));
                    fileTypes.Add(WildcardFromExtensions(bankExtensions));
                }
                if (programExtensions != null)
                {
                    fileTypes.Add(Translation.T("Program Files"));
                    fileTypes.Add(WildcardFromExtensions(programExtensions));
                }

                // Prompt for the file
                var dlg = new FileDialog();
                dlg.LoadFileTypes = fileTypes.ToArray();
                // The dialog opens in the plugin database's presets folder.
                dlg.Directory = CantabileApp.Instance.PluginDatabase.PresetsFolder;
                if (!dlg.PromptOpen())
                    return;

                // Load it according to its type
                var ext = Path.GetExtension(dlg.FileName).ToLowerInvariant().Substring(1);
                if (ext == "cantabilebank")
                {
                    // A file that parses to null is ignored without a message.
                    var bank = Json.ParseFile<Racks.Plugin.BankState>(dlg.FileName);
                    if (bank == null)
                        return;
                    plugin.RestoreBankState(bank);
                }
                else if (ext == "cantabileprogram")
                {
                    var program = Json.ParseFile<Racks.Plugin.ProgramState>(dlg.FileName);
                    if (program == null)
                        return;
                    plugin.RestoreProgramState(program);
                }
                else if (pluginHost.NativeProgramExtension != null && pluginHost.NativeProgramExtension.ToLowerInvariant() == ext)
                {
                    pluginHost.LoadProgram(dlg.FileName);
                    pluginHost.FireModified(true);
                }
                else if (pluginHost.NativeBankExtension != null && pluginHost.NativeBankExtension.ToLowerInvariant() == ext)
                {
                    pluginHost.LoadBank(dlg.FileName);
                    pluginHost.FireModified(true);
                }
                else
                {
                    MessageBox.Error(string.Format(Translation.T("Unknown file type '{0}'"), ext));
                }
            }
            catch (Exception x)
            {
                // Any failure while choosing, parsing or loading is logged and shown to the user,
                // leaving the editor open.
                Log.Exception("Error importing program or bank", x);
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Exports the current program as Cantabile JSON or, when supported, the plugin's native
        /// program format, chosen by the extension of the saved file name.
        /// </summary>
        public void ExportProgram(Racks.Plugin plugin)
        {
            try
            {
                var dlg = new FileDialog();
                dlg.Directory = CantabileApp.Instance.PluginDatabase.PresetsFolder;

                // Build the list of file types
                var fileTypes = new List<string>();
                fileTypes.Add(Translation.T("Cantabile Program Files"));
                fileTypes.Add("*.cantabileProgram");
                if (plugin.PluginHost.NativeProgramExtension != null)
                {
                    fileTypes.Add(string.Format("Program Files ({0})", plugin.PluginHost.NativeProgramExtension));
                    fileTypes.Add(string.Format("*.{0}", plugin.PluginHost.NativeProgramExtension));
                }
                dlg.LoadFileTypes = fileTypes.ToArray();
                // The default name is plugin name and program name joined by a dash, with the last
                // used program extension; e.g. "Synth-Lead.CantabileProgram" the first time.
                dlg.FileName = string.Format("{0}-{1}.{2}", SafeFileSystem.CleanFileName(plugin.Name), SafeFileSystem.CleanFileName(plugin.PluginHost.SelectedProgramName), _lastProgramFileType);

                if (!dlg.PromptSave())
                    return;

                // Save according to the chosen type
                var ext = Path.GetExtension(dlg.FileName).ToLowerInvariant().Substring(1);
                if (ext == "cantabileprogram")
                {
                    var state = _plugin.CaptureProgramState();
                    // The program state is written atomically through Json.WriteFileAtomic.
                    Json.WriteFileAtomic(dlg.FileName, state);
                    // The chosen extension is remembered so the next export defaults to it.
                    _lastProgramFileType = ext;
                }
                else if (plugin.PluginHost.NativeProgramExtension != null && plugin.PluginHost.NativeProgramExtension.ToLowerInvariant() == ext)
                {
                    plugin.PluginHost.SaveProgram(dlg.FileName);
                    _lastProgramFileType = ext;
                }
                else
                {
                    MessageBox.Error(string.Format(Translation.T("Unknown file type '{0}'"), ext));
                }
            }
            catch (Exception x)
            {
                Log.Exception("Error exporting program", x);
                Topten.GuiKit.MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Same flow as ExportProgram but for the whole bank; the default name is just the plugin
        /// name.
        /// </summary>
        public void ExportBank(Racks.Plugin plugin)
        {
            try
            {
                var dlg = new FileDialog();
                dlg.Directory = CantabileApp.Instance.PluginDatabase.PresetsFolder;

                // Build the list of file types
                var fileTypes = new List<string>();
                fileTypes.Add(Translation.T("Cantabile Bank Files"));
                fileTypes.Add("*.cantabileBank");
                if (plugin.PluginHost.NativeBankExtension != null)
                {
                    fileTypes.Add(string.Format("Bank Files ({0})", plugin.PluginHost.NativeBankExtension));
                    fileTypes.Add(string.Format("*.{0}", plugin.PluginHost.NativeBankExtension));
                }
                dlg.LoadFileTypes = fileTypes.ToArray();
                dlg.FileName = string.Format("{0}.{1}", SafeFileSystem.CleanFileName(plugin.Name), _lastBankFileType);

                if (!dlg.PromptSave())
                    return;

                // Save according to the chosen type
                var ext = Path.GetExtension(dlg.FileName).ToLowerInvariant().Substring(1);
                if (ext == "cantabilebank")
                {
                    // Captures every program's state, not only the current one.
                    var state = _plugin.CaptureBankState();
                    Json.WriteFileAtomic(dlg.FileName, state);
                    _lastBankFileType = ext;
                }
                else if (plugin.PluginHost.NativeBankExtension != null && plugin.PluginHost.NativeBankExtension.ToLowerInvariant() == ext)
                {
                    plugin.PluginHost.SaveBank(dlg.FileName);
                    _lastBankFileType = ext;
                }
                else
                {
                    MessageBox.Error(string.Format(Translation.T("Unknown file type '{0}'"), ext));
                }
            }
            catch (Exception x)
            {
                Log.Exception("Error exporting bank", x);
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// The base handles the key first; if it cancels the key, the plugin never sees it.
        /// </summary>
        protected override void OnPreviewKey(Key key)
        {
            base.OnPreviewKey(key);

            // Send key to plugin View
            if (!key.IsCancelled && _pluginView != null)
            {
                // Down and up events go to separate calls with the OS key code.
                if (key.EventKind == KeyEventKind.Down)
                {
                    _pluginView.OnKeyDown(key.OSKeyCode);
                }
                if (key.EventKind == KeyEventKind.Up)
                {
                    _pluginView.OnKeyUp(key.OSKeyCode);
                }
            }
        }


        /// <summary>
        /// Exposes the native view; null in the parameter editor.
        /// </summary>
        public NativeView PluginNativeView => _pluginNativeView;

        protected override void OnWheel(Vector point, Vector delta)
        {
            // Send mouse wheel events to the plugin view
            if (delta.Y != 0 && _pluginNativeView != null && _pluginView != null)
            {
                // The point is converted into the native view's own coordinates before the bounds
                // test.
                var pt = ConvertCoordsTo(_pluginNativeView, point);
                if (_pluginNativeView.VisibleBounds.Contains(pt))
                {
                    _pluginView.OnMouseWheel((float)delta.Y);
                }
            }
        }

        // Track focus
        protected override void OnFocusPresenceChanged()
        {
            // Any focus presence other than Absent counts as focused, so focus inside child views
            // also counts.
            var newHasFocus = ActiveFocusPresence != Presence.Absent;
            if (newHasFocus != _hasFocus)
            {
                _hasFocus = newHasFocus;
                if (_pluginView != null)
                {
                    if (_hasFocus)
                    {
                        _pluginView.OnGotFocus();
                    }
                    else
                    {
                        _pluginView.OnLostFocus();
                    }
                }
            }

            // The base runs after the plugin has been told.
            base.OnFocusPresenceChanged();
        }

        /// <summary>
        /// Opens the learn-binding dialog with this plugin's binding points, whose order reflects
        /// recently changed parameters.
        /// </summary>
        [Command("insert.createPluginParameterBinding")]
        void onCreatePluginParameterBinding()
        {
            // A plugin with no parameters has nothing to bind.
            if (_plugin.PluginHost.ParameterCount == 0)
                return;

            LearnBindingDialog.Present(new LearnBindingContext
            {
                BindingLocations = new List<RackBase> { _plugin.Owner as RackBase },
                BindingPoints = _bindingPoints,
                TargetObjectClass = _plugin,
                PresentingWindow = new WeakReference<Window>(ContainingWindow as Window)
            });
        }

        /// <summary>
        /// Failures are logged and shown rather than thrown.
        /// </summary>
        [Command("edit.undo")]
        void onUndoProgram()
        {
            try
            {
                _plugin.RestoreUndoState();
            }
            catch (Exception x)
            {
                Log.Exception("Error undoing program changes", x);
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Copy, paste, undo and export program share one state method that enables them; paste
        /// also has onPasteProgramState.
        /// </summary>
        [CommandState("edit.copy"), CommandState("edit.paste"), CommandState("edit.undo"), CommandState(Command.ExportProgram)]
        CommandState onProgramCommandState()
        {
            return CommandState.Enabled;
        }

        [Command("edit.copy")]
        void onCopyProgram()
        {
            try
            {
                // Create the data object
                var data = new DataBundle();
                // The full program state goes on the clipboard as JSON under the private format,
                // so paste can restore it exactly.
                data.Add(ClipboardFormat, Json.Format(_plugin.CaptureProgramState()));

                // Store preset data in CSV floating point format for other programs
                StringBuilder sb = new StringBuilder();
                foreach (var pp in _plugin.PluginHost.Parameters)
                {
                    // One line per parameter, value with round-trip "R" format; e.g. id 3 "Cutoff"
                    // at 0.5 showing "1200" "Hz" gives #3,"Cutoff",0.5,"1200 Hz".
                    sb.AppendLine(string.Format("#{0},\"{1}\",{2:R},\"{3} {4}\"", pp.Id, pp.Name, pp.Value, pp.DisplayValue, pp.Label));
                }
                // The CSV copy is ASCII bytes with a trailing zero byte; the same text is also
                // added as plain text.
                data.Add("CSV", Encoding.ASCII.GetBytes(sb.ToString()+"\0"));
                data.Add(DataFormats.Text, sb.ToString());

                // Put on clipboard
                data.SetClipboard();
            }
            catch (Exception x)
            {
                Log.Exception("Error copying program", x);
                MessageBox.Error(x.Message);
            }
        }

        [Command("edit.paste")]
        void onPasteProgram()
        {
            try
            {
                // Get the clipboard data
                var data = DataBundle.FromClipboard();
                // Clipboard contents without the private format are ignored.
                if (!data.QueryFormat(ClipboardFormat))
                    return;

                // Parse it
                var program = Json.Parse<Racks.Plugin.ProgramState>(data.GetData<string>(ClipboardFormat));
                // Data that parses to null is ignored; a parse exception goes to the catch below.
                if (program == null)
                    return;

                // Restore it
                _plugin.RestoreProgramState(program);
            }
            catch (Exception x)
            {
                Log.Exception("Error pasting program", x);
                MessageBox.Error(x.Message);
            }
        }

        [CommandState("edit.paste")]
        CommandState onPasteProgramState()
        {
            // Paste is enabled only while the clipboard holds the private program format.
            return DataBundle.FromClipboard().QueryFormat(ClipboardFormat) ? CommandState.Enabled : CommandState.Disabled;
        }

        [CommandState("view.trackParameterChanges")]
        CommandState onTrackParameterChangesState()
        {
            // Tracking applies only to the parameter list, so the GUI editor shows the item
            // disabled.
            if (!_parameterEditor)
                return CommandState.Disabled;
            return _plugin.TrackParameterChanges ? CommandState.Checked : CommandState.Enabled;
        }

        [Command("view.trackParameterChanges")]
        void OnTrackParameterChanges()
        {
            _plugin.TrackParameterChanges = !_plugin.TrackParameterChanges;
        }

        [Command(Command.LockProgram)]
        void OnLockProgram()
        {
            _plugin.PluginHost.PresetLocked = !_plugin.PluginHost.PresetLocked;
        }

        [CommandState(Command.LockProgram)]
        CommandState OnLockProgramState()
        {
            // Locking needs a preset model; otherwise the item is disabled.
            if (_plugin.PluginHost.PresetModel ==PresetModel.None)
                return CommandState.Disabled;

            return _plugin.PluginHost.PresetLocked ? CommandState.Checked : CommandState.Enabled;
        }

        /// <summary>
        /// Looks forward from the current program for the next one in use; e.g. from program 2 it
        /// checks 3, 4, 5 and so on, returning 0 if none is found.
        /// </summary>
        int FindProgramToSelectAfterClear()
        {
            int currentProgram = _plugin.PluginHost.SelectedProgram;
            for (int i = 0; i < _plugin.PluginHost.ProgramCount; i++)
            {
                if (_plugin.PluginHost.IsPresetUsed(i + 1 + currentProgram))
                    return i + 1 + currentProgram;
            }
            return 0;
        }

        [CommandState(Command.ClearProgram)]
        CommandState OnClearProgramState()
        {
            // Clearing is disabled without a preset model and when program 0 is selected.
            if (_plugin.PluginHost.PresetModel == PresetModel.None)
                return CommandState.Disabled;
            if (_plugin.PluginHost.SelectedProgram == 0)
                return CommandState.Disabled;

            return CommandState.Enabled;
        }

        [Command(Command.ClearProgram)]
        void OnClearProgram()
        {
            if (_plugin.PluginHost.PresetModel == PresetModel.None)
                return;

            // The program is switched away from before it is cleared, so the selected program is
            // not the one being cleared.
            var programToClear = _plugin.PluginHost.SelectedProgram;

            // Find program to select after clearing
            _plugin.PluginHost.SelectedProgram = FindProgramToSelectAfterClear();

            // Clear program
            _plugin.PluginHost.ClearProgram(programToClear);
        }

        [Command(Command.Docked)]
        void onDocked()
        {
            var plugin = _plugin;         // Close(); unassigns _plugin
            // Reopens the editor with the opposite docked state after closing this one.
            var wasDocked = _site.IsDocked();
            _site.Close();
            CantabileApp.Instance.OpenPluginEditor(plugin, false, !wasDocked);
        }

        [CommandState(Command.Docked)]
        CommandState onDockedState()
        {
            return _site.IsDocked() ? CommandState.Checked : CommandState.Enabled;
        }

        [Command(Command.PrimaryView)]
        void onPrimaryView()
        {
            // Does nothing if the plugin isn't part of a song.
            var song = _plugin.FindSong();
            if (song == null)
                return;

            // Toggles this plugin as the song's primary view, clearing it if it already is.
            if (song.PrimaryView == _plugin)
            {
                song.PrimaryView = null;
            }
            else
            {
                song.PrimaryView = _plugin;
            }
            // The song is marked modified with PrimaryView as the source.
            song.SetModified(false, ModifySource.PrimaryView);
        }

        [CommandState(Command.PrimaryView)]
        CommandState onPrimaryViewState()
        {
            var song = _plugin.FindSong();
            // A plugin with no song shows the item as enabled but unchecked.
            return song?.PrimaryView == _plugin ? CommandState.Checked : CommandState.Enabled;
        }

        protected override void OnGeometryChanged(GeometryFlag flags)
        {
            if ((flags & GeometryFlag.HasSizeChange) != 0)
            {
                // Bridged plugins sometimes need a prod to force a refresh
                if (_plugin.PluginHost.IsBridged)
                {
                    // The redraw runs once, 50 ms (1/20 s) after a size change, and only if the
                    // native view still exists then.
                    Topten.GuiKit.Timer.OneShot(1.0 / 20.0, () =>
                    {
                        if (_pluginNativeView != null)
                        {
                            // Invalidates the plugin's native window and all its children so they
                            // repaint.
                            WinApi.RedrawWindow(_pluginNativeView.NativeHandle, IntPtr.Zero, IntPtr.Zero, RedrawWindowFlags.RDW_INVALIDATE | RedrawWindowFlags.RDW_ALLCHILDREN);
                        }
                    });
                }
            }

            // The base handles the geometry change after the redraw has been scheduled.
            base.OnGeometryChanged(flags);
        }
    }
}
