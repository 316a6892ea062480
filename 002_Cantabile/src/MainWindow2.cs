/*
 * The global alias makes every use of MainWindow in the project refer to MainWindow2. MainWindow2
 * is the main application window. Its constructor builds the split rack view, menu bar, keyboard
 * hooks and command routing, and subscribes to host events. OnStart loads the persisted settings
 * and then brings up the options, plugins, engine, set list and song in a fixed order. Commands
 * arrive through Command attributes and are routed to panels or to a CommandDispatcher. The
 * Json-attributed members persist layout and user settings; normal and live mode each keep their
 * own layout and tab set, and these are swapped in SetLiveMode.
 */
global using MainWindow = MainWindow2;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cantabile;
using Cantabile.Core;
using Cantabile.Racks;
using Cantabile.Tools.Ipc;
using Cantabile.Utils;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using Timer = Topten.GuiKit.Timer;

#nullable disable

public sealed partial class MainWindow2 : Window, IDropHandler, IJsonWriting, IProvideCommandTarget
{
    /// <summary>
    /// One-second timer that refreshes the host's variable store. It starts in the constructor and
    /// is stopped in OnDidClose.
    /// </summary>
    Timer m_ServicesTimer;
    /// <summary>
    /// Created with the window title. Its suspend and resume events stop and restart the engine,
    /// and the PreventPowerSuspend and PreventMonitorSuspend properties are stored here as the
    /// inverse of its Allow flags.
    /// </summary>
    PowerControl m_PowerManager;
    /// <summary>
    /// Last link of the bubbling command chain: GetObjectFocusParent returns it as the parent of
    /// this window and returns null as its parent, which ends the walk.
    /// </summary>
    RackCommandRouter m_RackCommandRouter;
    /// <summary>
    /// Set by the constructor, so it refers to the most recently constructed window.
    /// RackCommandRouter reaches the active rack through it.
    /// </summary>
    public static MainWindow2 Instance;
    /// <summary>
    /// Fallback target that GetCommandTarget(string) returns when no panel table claims a command,
    /// including for a null command.
    /// </summary>
    CommandDispatcher m_CommandDispatcher;
    /// <summary>
    /// Returned by both GetCommandTarget and GetMainCommandTarget. It starts at the inactive
    /// focused view and moves outward through GetObjectFocusParent until some object handles the
    /// command.
    /// </summary>
    BubblingCommandTarget<object> m_CommandTarget;
    /// <summary>
    /// While true, ProcessGlobalKeys ignores every key, so system-wide plugin bindings stop
    /// working. Keys inside this window are not affected.
    /// </summary>
    public bool KeyboardLocked;
    QuickController m_QuickController;
    /// <summary>
    /// Hook whose filter is ProcessSystemKeys. The KeyboardCaptureMode setter chooses its Kind, and
    /// SetKeyboardCaptureState switches it on and off in System mode.
    /// </summary>
    KeyboardHook m_kbCapture;
    /// <summary>
    /// System-wide hook that runs ProcessGlobalKeys. OnHotKeysChanged enables it only while the
    /// plugin entry provider reports system-wide bindings.
    /// </summary>
    KeyboardHook m_hkTrigger;
    /// <summary>
    /// Persisted through the KeyboardCaptureMode property, whose setter reconfigures m_kbCapture
    /// each time the value is assigned.
    /// </summary>
    KeyboardCaptureMode m_KeyboardCaptureMode;
    /// <summary>
    /// Whether note capture is on. It changes only through SetKeyboardCaptureState and is read by
    /// both key filters and by the capture command's state.
    /// </summary>
    bool m_KeyboardCaptureActive;
    public PrioritizedEvent SettingsDirty;
    SplitRackView m_View;
    MenuBarView m_MenuBar;
    /// <summary>
    /// Only stored and returned through SetReloading and IsReloading.
    /// </summary>
    bool m_Reloading;
    /// <summary>
    /// True only while RefreshState is re-running OnStart. IsCloseBlocked then defers any close
    /// request.
    /// </summary>
    bool m_RefreshingState;
    /// <summary>
    /// Set at the start of OnWillClose. From then on CanClose refuses every request and
    /// CloseIfAllowed does nothing, so the close sequence never runs twice.
    /// </summary>
    bool m_IsClosing;
    /// <summary>
    /// Records a close that CanClose refused while closing was blocked. CloseIfAllowed replays it
    /// once the block lifts.
    /// </summary>
    bool m_CloseRequested;
    /// <summary>
    /// Non-null only while a delayed engine start is pending. It is disposed when it fires, once
    /// the engine reports it has started, or on close.
    /// </summary>
    Timer m_EngineStartTimer;
    /// <summary>
    /// Tray icon. It exists only while ShowTrayIcon is on and a tray theme has been loaded, and
    /// UpdateNotifyIcon creates and disposes it.
    /// </summary>
    NotifyIcon m_notifyIcon;
    /// <summary>
    /// Images read from the theme's "tray-icon" class in OnLoadTheme. It stays null until a theme
    /// has loaded, and until then no tray icon is shown.
    /// </summary>
    ThemeDataNotifyIcon m_notifyIconTheme;
    /// <summary>
    /// Set when a power suspend stopped a running engine, so that only that case restarts the
    /// engine on resume. The flag is cleared as soon as the restart is scheduled.
    /// </summary>
    bool m_AutoRestartAudioEngine;
    /// <summary>
    /// Set in OnDragEnter when a single openable file is dragged in, and opened by OnDrop. The drop
    /// itself carries no file name.
    /// </summary>
    string m_filenameAwaitingDrop;
    string m_UserResourceFolder;
    /// <summary>
    /// Persisted default zoom for wiring diagrams; 1 means unscaled.
    /// </summary>
    [Json("defaultWiringScale")]
    public float DefaultWiringScale = 1f;
    /// <summary>
    /// Raised with the new value whenever live mode changes, and once in OnStart after settings
    /// load so the toolbar shows the restored mode.
    /// </summary>
    public PriorityEvent<bool> LiveModeChanged;
    /// <summary>
    /// The user's pointer-lock setting. GetPointerLockState combines it with the one-shot flag
    /// below.
    /// </summary>
    [Json("pointerLock")]
    bool m_PointerLockMode;
    /// <summary>
    /// One-shot suspension of pointer lock. TryReleasePointerLock consumes it, and
    /// SetPointerLockEnabled clears it whenever the mode changes.
    /// </summary>
    bool m_PointerLockModeDisableOnceRequest;
    public PriorityEvent<PointerLockState> PointerLockChanged;
    public PrioritizedEvent PointerLockDirty;
    /// <summary>
    /// Only stored and returned through its getter and setter.
    /// </summary>
    bool m_KeepSessionAlive;

        // Current view state
    [Json("normalViewState", KeepInstance = true)]
    WindowLayoutSettings normalViewState;

    /// <summary>
    /// Layout used while _liveMode is true. SetLiveMode checks its WindowPlacement being null to
    /// tell a first entry into live mode, and then shows the window un-maximized.
    /// </summary>
    [Json("liveModeViewState", KeepInstance = true)]
    WindowLayoutSettings liveModeViewState;

    /// <summary>
    /// Live-mode panel arrangement kept on the window. EnsureLiveTabSet fills it when the current
    /// song has no tab set marked LiveModeSet, and ApplyLiveTabSet falls back to it.
    /// </summary>
    [Json("liveModeTabSet")]
    SplitRackView.SplitLayoutState liveModeTabSet;

        // Saved view states
    [Json("savedViewStates", KeepInstance = true)]
    List<WindowLayoutSettings> savedViewStates;

    /// <summary>
    /// Placement strings for other windows and dialogs. This window only holds them so they are
    /// persisted alongside its own settings.
    /// </summary>
    string m_OptionsWindowPlacement;
    string m_ProfilerWindowPlacement;
    string m_ShowNotesEditorWindowPlacement;
    Dictionary<string, double> m_ProfilerWindowColumnLayout;
    double m_ProfilerSidePanelWidth;
    bool m_ProfilerTopNodes;
    /// <summary>
    /// Shortcut scheme that is persisted in the "userHotKeys" data next to the user's key
    /// differences.
    /// </summary>
    ShortcutKeyScheme m_DefaultScheme;
    bool m_PromptBeforeExit;
    bool m_WakeDisplayOnMidiInput;
    /// <summary>
    /// Backing list for ExternalTools. At the end of OnStart every entry with RunOnStartup set is
    /// executed.
    /// </summary>
    List<ToolMenuEntry> m_Tools;
    /// <summary>
    /// Recent song paths. OnSongChanged pushes paths into it, and ResolveStartupSong treats index 0
    /// as the song to offer under PromptLastSong.
    /// </summary>
    [Json("recentSongs")]
    List<string> m_recentSongs;
    [Json("recentSetLists")]
    List<string> m_recentSetLists;
    /// <summary>
    /// Persisted view mode of the set list picker.
    /// </summary>
    bool m_SetListPickerRecentMode;
    /// <summary>
    /// The four auto-save settings are tri-state. Null means ask the user, true means save without
    /// asking, and false means continue without saving; ConfirmSaveSongs chooses one of them by
    /// load source.
    /// </summary>
    bool? m_AutoSaveSongs;
    bool? m_AutoSaveSongsFromMidi;
    bool? m_AutoSaveSongsFromSetList;
    bool? m_AutoSaveSetLists;
    /// <summary>
    /// Set to LastSong in the constructor and overwritten when settings load. ResolveStartupSong
    /// and OnStart switch on it.
    /// </summary>
    StartupSongKind m_StartupSong;
    bool m_DontReloadSetList;
    bool m_PromptReloadSetList;
    /// <summary>
    /// The path that was loaded from settings. The LastSong getter reports the song open now
    /// instead, so the two can differ during a session.
    /// </summary>
    string m_storedLastSong;
    string m_startupSongFile;
    /// <summary>
    /// Set-list counterpart of m_storedLastSong. ResolveStartupSetList reopens it.
    /// </summary>
    string m_storedLastSetList;
    /// <summary>
    /// Song name compared against set-list entries when StartupSong is CurrentInSetList.
    /// </summary>
    string m_LastSetListSong;
    string m_MidiRouteSettingsDialogPlacement;
    Dictionary<string, bool> m_MidiRouteSettingsDialogLayout;
    string m_BindingSettingsDialogPlacement;
    string m_LearnBindingDialogPlacement;
    string m_TransposeDialogPlacement;
    string m_MediaPlayerDialogPlacement;
    Dictionary<int, double> m_MediaPlayerColumnLayout;
    string m_PluginSelectorDialogPlacement;
    Dictionary<int, double> m_PluginSelectorColumnLayout;
    /// <summary>
    /// These fields hold the panel values only while the feature flag behind each accessor is off.
    /// When the flag is on, the accessors read and write the live views instead.
    /// </summary>
    double m_BottomPanelHeight;
    bool m_BottomPanelVisible;
    double m_TopPanelHeight;
    bool m_TopPanelVisible;
    bool m_TimelineVisible;
    bool m_ControllerBarActive;
    bool m_TickerBarActive;
    bool m_TickerBarOptionA;
    bool m_TickerBarOptionB;
    double m_ControllerBarHeight;
    /// <summary>
    /// Invoked from OnJsonWriting just before the settings are written, so listeners can copy state
    /// into persisted members.
    /// </summary>
    public PrioritizedEvent SaveRequested;
    /// <summary>
    /// Set by RequestRestart. CanClose uses it to skip the exit prompt, and RestartApplication uses
    /// it to launch a new process after shutdown.
    /// </summary>
    bool m_RestartRequested;
    public PrioritizedEvent MidiRouteChanged;
    /// <summary>
    /// Current selection, exposed to the host through CurrentSelectionProvider. The preset commands
    /// cast it to IIndexedList.
    /// </summary>
    object m_Selection;
    public PrioritizedEvent SelectionChanged;
    /// <summary>
    /// Static value, read and written only through GetActiveWindow and SetActiveWindow.
    /// </summary>
    static Window m_ActiveWindow;
    /// <summary>
    /// Formatting options, pushed into the static formatters by FormattingSettings.ApplyToGlobals.
    /// </summary>
    [Json("formatting", KeepInstance = true)]
    public FormattingSettings Formatting;
    /// <summary>
    /// The constructor creates this and also hands the same instance to the host as flashSource.
    /// </summary>
    [Json("tempoIndicator", KeepInstance = true)]
    public FlashController TempoIndicator;
    /// <summary>
    /// Starts as the system's DPI mode and is replaced by the persisted value when settings load.
    /// </summary>
    DpiMode m_AppDpiMode = SystemMetrics.DpiMode;
    /// <summary>
    /// Backing field for EnableOpenGLRendering. A change through the property reinstalls the
    /// renderer.
    /// </summary>
    bool m_EnableOpenGLRendering;
    AutoScrollBehaviour m_AutoScrollSetList;
    AutoScrollBehaviour m_AutoScrollSongParts;
    AutoScrollBehaviour m_AutoScrollRackStates;
    MidiMonitorFilter m_MidiMonitorSettings = new MidiMonitorFilter();
    /// <summary>
    /// Older persisted form: set name mapped to a semicolon-separated list of port descriptions.
    /// GetRecorderPortSets converts it into m_RecorderPortSets2.
    /// </summary>
    Dictionary<string, string> m_RecorderPortSets;
    /// <summary>
    /// Current form of the recorder port sets. GetRecorderPortSets fills it from the old map only
    /// while it is still empty.
    /// </summary>
    [Json("recorderPortSets2", KeepInstance = true)]
    Dictionary<string, PortRecordingOptions> m_RecorderPortSets2;
    Dictionary<string, Dictionary<string, string>> m_StateBehaviourSets;
    string m_GlobalFindPlacement;
    Dictionary<int, double> m_GlobalFindColumnLayout;
    bool m_UsePerSongRecordingSet;
    /// <summary>
    /// Recent recording-set paths. OnStart reopens index 0 when sets are not per song.
    /// </summary>
    [Json("recentRecordingSets")]
    List<string> m_recentRecordingSets;
    bool m_ShowTrayIcon;
    /// <summary>
    /// Debounce timer for ScheduleThemeReload. It is non-null only while a reload is pending.
    /// </summary>
    Timer m_ReloadThemeTimer;
    /// <summary>
    /// Both port area widths are persisted, and each setter raises PortWiringDirty.
    /// </summary>
    [Json("inputPortAreaWidth")]
    double m_InportAreaWidth;
    [Json("outputPortAreaWidth")]
    double m_OutportAreaWidth;
    /// <summary>
    /// Wiring position for each port key. A key that is missing reads as 0 in
    /// GetPortWiringPosition.
    /// </summary>
    [Json("portWiringPositions")]
    Dictionary<string, double> m_PortPositions;
    public PrioritizedEvent PortWiringDirty;
    LayoutSettings m_ArrangePortOptions;
    OfflineRenderDialog.OfflineRenderSettings m_OfflineRenderSettings;

    /// <summary>
    /// Longest time WaitForCloseRequest keeps pumping events before it logs an error and gives up:
    /// 30 seconds.
    /// </summary>
    static readonly TimeSpan CloseWaitTimeout = TimeSpan.FromSeconds(30L);

    /// <summary>
    /// File-kind strings compared with AppEnvironment.GetFileKind in CanOpenFile and OpenFile. The
    /// legacy file name is also matched exactly against the whole file name.
    /// </summary>
    static readonly string SongFileKind = StringDecoder.GetString(1410053098);
    static readonly string ScriptFileKind = StringDecoder.GetString(1409985140);
    static readonly string SetListFileKind = StringDecoder.GetString(1410052658);
    static readonly string LegacyFileKind = StringDecoder.GetString(1409985160);
    static readonly string LegacyFileName = StringDecoder.GetString(1409985186);

    /// <summary>
    /// Command-name tables read by GetCommandTarget(string). Commands in this first table go to the
    /// active rack view of the active panel.
    /// </summary>
    static readonly string[] ActivePanelRackCommands = DecodeAll(1410055405, 1410060213, 1410059863, 1410055386, 1410059813, 1410059919, 1410060177);
    /// <summary>
    /// Commands that go to the active panel's own target.
    /// </summary>
    static readonly string[] ActivePanelCommands = DecodeAll(1410055626, 1410055674, 1410055181, 1410055366, 1409976878, 1410055204, 1410041608, 1409976931, 1409987212, 1410041637, 1410041079);
    /// <summary>
    /// Commands that always go to the plan panel of the side panel.
    /// </summary>
    static readonly string[] PlanPanelCommands = DecodeAll(1410054898, 1410054869, 1410055438);
    /// <summary>
    /// Commands tried on the active panel first. When it returns no target they fall through to the
    /// prefix check and then the dispatcher.
    /// </summary>
    static readonly string[] ActivePanelOptionalCommands = DecodeAll(1410054387, 1410054970, 1410054614, 1410054581, 1410054647, 1410054549, 1410054946, 1410054922);
    /// <summary>
    /// Commands that go to the pending panel only while the StatePanels flag is on. Otherwise they
    /// fall through to the dispatcher.
    /// </summary>
    static readonly string[] PendingPanelCommands = DecodeAll(1410041472, 1410041541, 1410041598, 1410054433, 1410054453, 1410041488, 1410041517, 1410041556, 1410041577, 1410054412);
    /// <summary>
    /// Commands that always go to the monitor panel.
    /// </summary>
    static readonly string[] MonitorPanelCommands = DecodeAll(1409987247, 1410041001, 1410040930, 1409987157, 1410040862, 1410041424, 1410041178, 1410041242, 1410040953, 1410041215, 1410041279, 1410041031, 1410040905, 1410041306, 1410041336);
    /// <summary>
    /// Commands that go to the edit (keyboard) view's target.
    /// </summary>
    static readonly string[] KeyboardCommands = DecodeAll(1409999992, 1409992496, 1409977069, 1409999939, 1409999875, 1409987180, 1409987278);

    /// <summary>
    /// Pairs of old and new shortcut ids. ResolveShortcutKeys decodes both sides and renames any
    /// key stored under the first id to the second. Several second ids also appear in the routing
    /// tables above, so renamed keys reach panel-routed commands.
    /// </summary>
    static readonly (int, int)[] RenamedShortcutIds =
    {
        (1409988373, 1409991127), (1409988401, 1409991087), (1409988425, 1410055366), (1409988454, 1410055386),
        (1409988482, 1410055405), (1409988513, 1410003179), (1409988533, 1410003033), (1409988553, 1410041378),
        (1409988591, 1410041401), (1409988109, 1409988139), (1409988161, 1410041556), (1409988186, 1410041488),
        (1409988213, 1410041472), (1409988234, 1410041598), (1409988255, 1410053265), (1409988277, 1410053299),
        (1409988306, 1410053331), (1409988328, 1410053357), (1409984780, 1410053921), (1409984823, 1409977956),
        (1409984848, 1409978013),
    };

    /// <summary>
    /// Decodes each id with StringDecoder.GetString and keeps the input order. No ids gives an
    /// empty array.
    /// </summary>
    static string[] DecodeAll(params int[] ids)
    {
        return ids.Select(id => StringDecoder.GetString(id)).ToArray();
    }

    /// <summary>
    /// Builds the views, hooks and event subscriptions. It loads no settings, so the Json-backed
    /// members hold the defaults set here until OnStart calls LoadPersistedState.
    /// </summary>
    public MainWindow2()
    {
        var app = AppHost.GetInstance();

        // Window state from shell?
        if (Topten.GuiKit.Application.ShellRequestedWindowsState != null)
            WindowState = Topten.GuiKit.Application.ShellRequestedWindowsState.Value;

        // Global instance
        Instance = this;

        // Events raised by this window
        SettingsDirty = new PrioritizedEvent();
        LiveModeChanged = new PriorityEvent<bool>();
        PointerLockChanged = new PriorityEvent<PointerLockState>();
        PointerLockDirty = new PrioritizedEvent();
        SaveRequested = new PrioritizedEvent();
        MidiRouteChanged = new PrioritizedEvent();
        SelectionChanged = new PrioritizedEvent();
        PortWiringDirty = new PrioritizedEvent();

        // Settings filled in place when loaded
        normalViewState = new WindowLayoutSettings(false);
        liveModeViewState = new WindowLayoutSettings(true);
        savedViewStates = new List<WindowLayoutSettings>();
        Formatting = new FormattingSettings();
        // Chained assignment, so the window's TempoIndicator and the host's flashSource are the
        // same FlashController.
        app.flashSource = TempoIndicator = new FlashController();
        m_RecorderPortSets2 = new Dictionary<string, PortRecordingOptions>();
        m_recentSongs = new List<string>();
        m_recentSetLists = new List<string>();
        m_recentRecordingSets = new List<string>();
        m_PortPositions = new Dictionary<string, double>();

        // Register for settings
        app.AddPersistedValue("mainWindow", this);

        // Quick Controller
        QuickController = new QuickController(app.GetVariableStore());

        // Capture keyboard initially just for bindings
        m_hkTrigger = new KeyboardHook();
        // This hook starts disabled. OnHotKeysChanged enables it once system-wide bindings exist,
        // and DisableInTextFields false means a focused text field does not suspend it.
        m_hkTrigger.Filter = ProcessGlobalKeys;
        m_hkTrigger.Kind = KeyboardHookKind.System;
        m_hkTrigger.DisableInTextFields = false;
        m_hkTrigger.Enabled = false;
        // Re-checks whether the system-wide hook is needed each time plugin entries change.
        app.GetPluginEntryProvider().AddChangedHandler(OnHotKeysChanged);

        // Capture keyboard for mouse input
        m_kbCapture = new KeyboardHook();
        // Starts as an Application hook. When the persisted KeyboardCaptureMode is assigned on
        // load, its Kind and Enabled are set again.
        m_kbCapture.Filter = ProcessSystemKeys;
        m_kbCapture.Kind = KeyboardHookKind.Application;
        m_kbCapture.DisableInTextFields = true;

        // Resizeable
        Resizeable = true;
        CanMinimize = true;
        MinimumSize = new Size(200, 150);
        Size = new Size(1000, 600);

        // Create the view
        Content = m_View = new SplitRackView();

        // Main menu
        m_MenuBar = new MenuBarView
        {
            Menu = Cantabile.MainMenu.Create(),
        };
        ((ViewHost)Client).MenuBarView = m_MenuBar;

        // Global shortcut keys
        ShortcutKeys = new MainWindowShortcutKeys();

        // Init stuff
        ExternalTools = new List<ToolMenuEntry>();
        StartupSong = StartupSongKind.LastSong;

        // Update title
        UpdateTitle();

        // Setup the renderer
        UpdateRenderer();

        // Shortcut keys are detached while the quick controller takes multi-key input
        ShortcutKeys saveShortcutKeys = null;
        // The captured local saveShortcutKeys lets the handler stash the keys only on the first
        // change away from Inactive, and restore them only on the return to Inactive.
        QuickController.ModeChanged.AddAction(() =>
        {
            if (QuickController.GetMode() != QuickController.InputMode.Inactive)
            {
                if (saveShortcutKeys == null)
                {
                    // If the mode moves between two non-inactive modes, saveShortcutKeys is
                    // already set, so the null assignment is left in place.
                    saveShortcutKeys = ShortcutKeys;
                    ShortcutKeys = null;
                }
            }
            else if (saveShortcutKeys != null)
            {
                ShortcutKeys = saveShortcutKeys;
                saveShortcutKeys = null;
            }
        }, 0);

        // Setup drop handler
        m_View.DropHandler = this;
        // Only file lists are offered to the drop handler, so other drag formats are never
        // delivered to OnDragEnter.
        m_View.DropFormats = new string[] { DataFormats.FileList };

        // Command routing
        m_CommandDispatcher = new CommandDispatcher(this);
        m_RackCommandRouter = new RackCommandRouter();
        // The context walk goes from the inactive focused view up through view superviews, then to
        // this window, then to m_RackCommandRouter, and stops.
        m_CommandTarget = new BubblingCommandTarget<object>
        {
            GetContext = GetInactiveFocusedObject,
            GetOuterContext = GetObjectFocusParent,
        };

        // Document changes
        app.rackStateEvent.AddAction(OnSetListChanged, 0);
        // Recent-path and title updates for document events. The handlers are registered at
        // priority 0.
        app.songLoadedEvent.AddAction(OnSongChanged, 0);
        app.recordingSetEvent.AddAction(OnRecordingSetChanged, 0);
        // Before a song unloads, its normal-mode panel arrangement is saved to it, or in live mode
        // the live tab set is captured.
        app.songUnloadedHandler.AddHandler(song => OnSongChangedStoreLiveModeState(), 0);
        app.songChangedHandler.AddHandler(OnCurrentSongChanged, 0);
        // Moves the title and track-change hooks from the old set list to the new one
        // (OnCurrentSetListChanged).
        app.currentRackChanged.AddHandler(OnCurrentSetListChanged, 0);

        // Show plugin editor handler
        app.trackSelectionHandler = OnEditorPanelVisibilitySet;

        // The host's selection (the preset commands' list) is this window's
        app.CurrentSelectionProvider = GetSelection;

        // Errors the host reports
        app.ErrorReported = message => MessageBox.Error(message);

        // Delayed loads show their popup; the load completes when it closes
        app.loadRequested = text => MessagePopup.ShowMessage(text, app.CompleteDelayedLoad);

        // Update time based variables once a second
        m_ServicesTimer = new Timer(1, t => app.GetVariableStore().Refresh());
        // Starts at once, so variables refresh even before OnStart runs.
        m_ServicesTimer.Start();

        // Default tooltips mode
        TooltipsMode = TooltipsMode.Full;

        // Power control
        m_PowerManager = new PowerControl(Title);
        // Stopping the engine on suspend and restarting it on resume are paired through
        // m_AutoRestartAudioEngine.
        m_PowerManager.OnPowerResume += ResumeEngineAfterSleep;
        m_PowerManager.OnPowerSuspend += SuspendEngineForSleep;

        // Update the notify icon when busy
        BusyIndicator.AddBusyListener(busy => UpdateNotifyIcon());

        // Update the notify icon when the engine starts/stops
        app.RunningChanged.AddAction(UpdateNotifyIcon, 0);
    }

    /// <summary>
    /// Startup order matters. Settings load first, then the options dialog shows if no audio driver
    /// is configured, then the window opens, which must happen before plugin editors. After that
    /// the plugin list loads and the engine starts, followed by the set list, the song and the
    /// recording set.
    /// </summary>
    public void OnStart()
    {
        var app = AppHost.GetInstance();

        // Load settings from previous session (the crash check's fourth option skips them)
        if (!OptionsDialog2.FourthOptionChecked)
        {
            // Loading runs the Json setters in this class, for example the shortcut-key setters
            // and the KeyboardCaptureMode setter that reconfigures the hook.
            app.LoadPersistedState();

            // Was live mode set on the command line
            if (CommandLineOptions.Instance.GetTrace())
                _liveMode = true;

            // Restore view state
            UpdateViewFromSettings();

            // Let the toolbar know about live mode and pointer lock state
            LiveModeChanged.Raise(_liveMode);
            // Raised after live mode has its final value, so listeners see the restored state and
            // not the default.
            PointerLockChanged.Raise(GetPointerLockState());

            // Slider and knob settings
            Slider.MouseWheelMode = (Slider.MouseWheelModes)app.MouseWheelMode;
            // The same host value feeds both controls. Slider needs a cast to its own enum.
            KnobControl.MouseWheelMode = app.MouseWheelMode;
        }

        // First run, or no audio driver set: show the options
        if (app.GetLastRunVersion() == null || app.GetAudioDriver() == null || app.GetAudioDriver().Key() == null)
        {
            // Initialize some defaults
            app.CreateDefaultPorts();

            // Show the options dialog
            OptionsWindow.ShowOptions(null, null, true);
        }

        // Rename and drop old shortcut ids
        ResolveShortcutKeys();

        // Need to open before showing plugin editors
        Open();

        // Load the plugin list, scanning the plugin folders first unless the crash check said not to
        app.GetPluginCache().RescanPlugins(OptionsDialog2.ThirdOptionChecked);

        // Calculate delay before starting engine (none after the crash check's first option)
        int delay = CommandLineOptions.Instance.GetThreadCount();
        // The delay is in milliseconds. Zero starts the engine immediately, a positive value
        // starts it through a timer (for example 500 gives a 0.5 second timer), and -1 from the
        // crash check's first option means the engine is not started automatically.
        if (OptionsDialog2.FirstOptionChecked)
            delay = -1;

        // Start the audio engine now or after a delay
        if (delay == 0)
        {
            app.StartEngine();
        }
        else if (delay > 0)
        {
            // The Timer takes seconds, hence the division by 1000.0.
            m_EngineStartTimer = new Timer(delay / 1000.0, OnEngineStartTimer);
            m_EngineStartTimer.Start();
        }

        // Open the set list
        string setList = ResolveStartupSetList();
        // When no set list resolves, an unnamed one is created through LoadRackFromName(null), so
        // a set list object exists either way.
        if (!string.IsNullOrEmpty(setList))
        {
            try
            {
                // If opening fails, an unnamed set list replaces it before the error is shown, so
                // startup continues.
                app.OpenRack(setList);
            }
            catch (Exception x)
            {
                // Failed to open set list so create a new one
                app.LoadRackFromName(null);

                MessageBox.Error(x.Message);
            }
        }
        else
        {
            app.LoadRackFromName(null);
        }

        // A set list from the command line without a song starts at its first song
        if (!string.IsNullOrEmpty(CommandLineOptions.Instance.GetServerName()) && string.IsNullOrEmpty(CommandLineOptions.Instance.GetInputPath()) && GetCurrentSetList() != null)
        {
            // A set list given on the command line without a song starts at its first entry
            // instead of consulting StartupSong.
            GetCurrentSetList().LoadFirstTrack(LoadTarget.User, LoadMode.Instant, null);
        }
        else
        {
            string state;
            // Also returns the set-list entry that goes with the song, which is non-null only when
            // the song came from the command line.
            string song = ResolveStartupSong(out state);
            if (!string.IsNullOrEmpty(song))
            {
                // OpenFile runs the save confirmation and dispatches on the file kind. A failure
                // there leaves no song, and the step below creates one.
                OpenFile(song, state);
            }
            else if (GetCurrentSetList() != null)
            {
                // Reached only when no song path resolved. LastSong, SpecifiedSong, PromptLastSong
                // and NewSong do nothing here, and the "Must have a song" step covers them.
                switch (StartupSong)
                {
                    case StartupSongKind.FirstInSetList:
                        GetCurrentSetList().LoadFirstTrack(LoadTarget.User, LoadMode.Instant, null);
                        break;

                    case StartupSongKind.CurrentInSetList:
                        // Finds the entry whose song name matches the name saved from the previous
                        // session. If none matches, nothing is loaded and a new song is created
                        // below.
                        var performance = GetCurrentSetList().GetTracks().FirstOrDefault(IsLastSetListSong);
                        if (performance != null)
                            GetCurrentSetList().PlayTrack(LoadTarget.User, performance, StringDecoder.GetString(1410044173));
                        break;
                }
            }
        }

        // Must have a song
        if (app.GetCurrentSong() == null)
            app.CreateNewSong(null);

        // Open last used recording set
        if (!UsePerSongRecordingSet && app.GetActiveRecordingSet() == null && m_recentRecordingSets.Count > 0)
            app.CreateRecordingSet(m_recentRecordingSets[0], false);

        // Run startup tools
        ExternalTools.Where(x => x.RunOnStartup).ToList().ForEach(x => x.Execute());

        // Check for updates
        UpdateChecker.Instance.CheckForUpdatesIfDue();
    }

    /// <summary>
    /// Shows the key sequence typed so far, followed by " ...", in the name field of the master
    /// gain levels view, and clears it when no sequence is pending.
    /// </summary>
    protected override void OnPendingKeySequenceChanged()
    {
        var statusPanel = m_View.GetMasterGainLevelsView().GetNameField();
        var displayText = PendingKeySequenceDisplay;
        if (displayText != null)
        {
            statusPanel.SetSearchText(displayText + " ...");
        }
        else
        {
            statusPanel.SetSearchText(string.Empty);
        }

        base.OnPendingKeySequenceChanged();
    }

    /// <summary>
    /// Runs a command by id for external callers. It returns false when the window is disabled,
    /// when the command is disabled, or when anything throws, and returns true only after
    /// activating the window and executing the command.
    /// </summary>
    public bool ProcessShortcutKey(string keyID)
    {
        try
        {
            if (!Enabled)
                return false;

            if (GetMainCommandTarget().IsCommandEnabled(keyID))
            {
                // The window is activated first, so the command runs against this window's focus
                // and context.
                Activate();
                GetMainCommandTarget().ExecuteCommand(keyID, null);
                return true;
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Enables the system-wide hook only while plugin entries need it, so no global hook runs
    /// otherwise.
    /// </summary>
    private void OnHotKeysChanged()
    {
        m_hkTrigger.Enabled = AppHost.GetInstance().GetPluginEntryProvider().HasSystemWideBindings();
    }

    /// <summary>
    /// Title refresh when the song's state history changes, because the title includes the current
    /// state name.
    /// </summary>
    private void OnRackStateChanged(RackState state)
    {
        UpdateTitle();
    }

    /// <summary>
    /// Title refresh when set-list items are reordered.
    /// </summary>
    private void OnSetListItemChanged(int i, ColoredItem item)
    {
        UpdateTitle();
    }

    public override ICommandTarget GetCommandTarget()
    {
        return m_CommandTarget;
    }

    /// <summary>
    /// Plugin bindings with AnyWindow scope get the key before any window does. A match returns
    /// true, which stops the key from going further. Events with no token, and character events,
    /// are skipped.
    /// </summary>
    protected override bool OnPreviewGlobalKeyEvent(Key e)
    {
        // Try app-wide keys (if there's a matching system-wide key then stop it from propogating to other apps)
        if (e.Token != 0 && e.EventKind != KeyEventKind.Characters && AppHost.GetInstance().GetPluginEntryProvider().DispatchKey(e.EventKind == KeyEventKind.Press, WindowScope.AnyWindow, e.Token))
            return true;

        return base.OnPreviewGlobalKeyEvent(e);
    }

    /// <summary>
    /// Key order for the main window: MainWindow-scope plugin bindings, then note capture in
    /// MainWindow capture mode, then the quick controller, then on-screen keyboard note playing,
    /// and finally the base shortcut handling.
    /// </summary>
    protected override bool OnPreviewKeyEvent(Key e)
    {
        // Try app-wide keys first
        if (e.Token != 0 && e.EventKind != KeyEventKind.Characters && AppHost.GetInstance().GetPluginEntryProvider().DispatchKey(e.EventKind == KeyEventKind.Press, WindowScope.MainWindow, e.Token))
            return true;

        // In MainWindow capture mode the hook's Kind is None, so capture is handled here instead
        // of in ProcessSystemKeys.
        if (IsKeyboardCaptureActive() && m_KeyboardCaptureMode == KeyboardCaptureMode.MainWindow && m_View.GetEditView().GetKeyboard().ProcessKey(e, true))
            return true;

        // Give Quick controller a chance to handle the event
        QuickController.HandleKey(e);
        // The quick controller consumes a key by cancelling the event, and then nothing later in
        // this method sees it.
        if (e.IsCancelled)
            return true;

        // Let onscreenkeyboard check for playing notes
        if (GetKeyboardPanel().GetKeyboard().ActiveFocusPresence != Presence.Absent && m_View.GetEditView().GetKeyboard().ProcessKey(e, false))
            return true;

        return base.OnPreviewKeyEvent(e);
    }

    /// <summary>
    /// Walks from the focused view up through its superviews. The first IProvideCommandContext that
    /// gives a non-null context decides which shortcut set applies.
    /// </summary>
    public override string GetShortcutKeyContext()
    {
        for (var w = m_View.ActiveFocusedView; w != null; w = w.Superview)
        {
            var sk = w as IProvideCommandContext;
            if (sk != null)
            {
                var ctx = sk.GetCommandContext();
                if (ctx != null)
                    return ctx;
            }
        }

        return base.GetShortcutKeyContext();
    }

    /// <summary>
    /// Navigation and editing keys that the hook filters always pass through, so a global hook
    /// never takes arrows, Tab, Return, Escape, Space and similar keys from other applications.
    /// </summary>
    static bool IsSystemVirtualKey(int keyCode)
    {
        switch (keyCode)
        {
            case KeyCode.Backspace:
            case KeyCode.Tab:
            case KeyCode.Return:
            case KeyCode.Escape:
            case KeyCode.Space:
            case KeyCode.PageUp:
            case KeyCode.PageDown:
            case KeyCode.End:
            case KeyCode.Home:
            case KeyCode.Left:
            case KeyCode.Up:
            case KeyCode.Right:
            case KeyCode.Down:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Filter for the system-wide hook. Returning true swallows the key, which happens only when a
    /// SystemWide-scope plugin binding handles it.
    /// </summary>
    bool ProcessGlobalKeys(Key e)
    {
        if (KeyboardLocked)
            return false;

        // Never process system virtual keys at global scope...
        if (IsSystemVirtualKey(e.KeyCode))
            return false;

        // Try app-wide keys
        if (e.Token != 0 && e.EventKind != KeyEventKind.Characters && AppHost.GetInstance().GetPluginEntryProvider().DispatchKey(e.EventKind == KeyEventKind.Press, WindowScope.SystemWide, e.Token))
            return true;

        return false;
    }

    /// <summary>
    /// Filter for the capture hook. It toggles capture on the capture shortcut, and while capture
    /// is active it plays notes on the on-screen keyboard.
    /// </summary>
    bool ProcessSystemKeys(Key e)
    {
        // Don't process system wide keys when quick controller running
        if (QuickController.GetMode() != QuickController.InputMode.Inactive)
            return false;

        // Never process system virtual keys at global scope...
        if (IsSystemVirtualKey(e.KeyCode))
            return false;

        // The toggle is checked on presses only, so the release of the same key cannot toggle
        // capture back.
        if (e.EventKind == KeyEventKind.Press)
        {
            // Handle keyboard capture toggle
            if (IsKeyboardCaptureActive() || KeyboardCaptureMode != KeyboardCaptureMode.System)
            {
                // Only single-token bindings of tools.keyboardCapture are matched. A multi-key
                // sequence for that command is left to normal shortcut handling.
                foreach (var hk in ShortcutKeys.Where(x => x.id == "tools.keyboardCapture"))
                {
                    if (hk.Tokens.Length == 1 && hk.Tokens[0] == e.Token)
                    {
                        SetKeyboardCaptureState(!IsKeyboardCaptureActive());
                        return true;
                    }
                }
            }
        }

        // With capture off, every other key is passed on untouched.
        if (!IsKeyboardCaptureActive())
            return false;

        return m_View.GetEditView().GetKeyboard().ProcessKey(e, true);
    }

    /// <summary>
    /// Private setter, so only the constructor assigns it. KeepInstance loads the saved settings
    /// into that instance.
    /// </summary>
    [Json("quickController", KeepInstance = true)]
    public QuickController QuickController
    {
        get { return m_QuickController; }
        private set { m_QuickController = value; }
    }

    /// <summary>
    /// Mode to hook mapping: MainWindow sets Kind None (capture runs in OnPreviewKeyEvent);
    /// Application uses an application hook that is always enabled; System uses a system hook
    /// enabled only while capture is active; SystemCapturable uses a system hook that is always
    /// enabled.
    /// </summary>
    [Json("keyboardCaptureMode")]
    public KeyboardCaptureMode KeyboardCaptureMode
    {
        get { return m_KeyboardCaptureMode; }
        set
        {
            m_KeyboardCaptureMode = value;
            switch (m_KeyboardCaptureMode)
            {
                case KeyboardCaptureMode.MainWindow:
                    m_kbCapture.Kind = KeyboardHookKind.None;
                    break;
                case KeyboardCaptureMode.Application:
                    m_kbCapture.Kind = KeyboardHookKind.Application;
                    m_kbCapture.Enabled = true;
                    break;
                case KeyboardCaptureMode.System:
                    m_kbCapture.Kind = KeyboardHookKind.System;
                    m_kbCapture.Enabled = m_KeyboardCaptureActive;
                    break;
                case KeyboardCaptureMode.SystemCapturable:
                    m_kbCapture.Kind = KeyboardHookKind.System;
                    m_kbCapture.Enabled = true;
                    break;
            }
        }
    }

    public bool IsKeyboardCaptureActive()
    {
        return m_KeyboardCaptureActive;
    }

    /// <summary>
    /// No effect when the state is unchanged. Only System mode turns the hook on and off here,
    /// because the other modes keep their hook setting. Every change raises SettingsDirty.
    /// </summary>
    public void SetKeyboardCaptureState(bool value)
    {
        if (m_KeyboardCaptureActive != value)
        {
            m_KeyboardCaptureActive = value;

            if (m_KeyboardCaptureMode == KeyboardCaptureMode.System)
            {
                m_kbCapture.Enabled = value;
            }

            SettingsDirty.Invoke();
        }
    }

    /// <summary>
    /// Checks the tables in order; the first that contains the command decides its target. A rack
    /// or panel command returns null when there is no active panel. Optional commands with no panel
    /// target, and pending-panel commands with StatePanels off, fall through to the prefix check
    /// and then to the dispatcher.
    /// </summary>
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string command)
    {
        if (command != null)
        {
            if (ActivePanelRackCommands.Contains(command))
                return m_View.GetActivePanel()?.GetActiveRackView()?.GetCommandTarget(command);

            if (ActivePanelCommands.Contains(command))
                return m_View.GetActivePanel()?.GetCommandTarget(command);

            if (PlanPanelCommands.Contains(command))
                return m_View.GetBrowserView().GetPlanPanel().GetCommandTarget(command);

            if (ActivePanelOptionalCommands.Contains(command))
            {
                var target = m_View.GetActivePanel()?.GetCommandTarget(command);
                if (target != null)
                    return target;
            }
            else if (PendingPanelCommands.Contains(command))
            {
                if (AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
                    return m_View.GetBrowserView().GetPendingPanel().GetCommandTarget(command);
            }
            else if (MonitorPanelCommands.Contains(command))
            {
                return m_View.GetBrowserView().GetMonitorPanel().GetCommandTarget(command);
            }
            else if (KeyboardCommands.Contains(command))
            {
                return m_View.GetEditView().GetCommandTarget(command);
            }
        }

        // Commands with the decoded prefix first reveal and focus the timeline, then go to the
        // inspector view's target, so they act on a visible panel.
        if (command != null && command.StartsWith(StringDecoder.GetString(1409987308)))
        {
            ViewTimeline();
            return ((IProvideCommandTarget)m_View.GetInspectorView()).GetCommandTarget(command);
        }

        return m_CommandDispatcher;
    }

    public ICommandTarget GetMainCommandTarget()
    {
        return m_CommandTarget;
    }

    public bool IsReloading()
    {
        return m_Reloading;
    }

    public void SetReloading(bool value)
    {
        m_Reloading = value;
    }

    /// <summary>
    /// Re-runs the startup sequence with m_RefreshingState set, so closes requested meanwhile are
    /// deferred. The finally clears the flag even if OnStart throws. Afterwards the current
    /// document controller starts and any deferred close is replayed.
    /// </summary>
    public void RefreshState()
    {
        m_RefreshingState = true;
        try
        {
            OnStart();
        }
        finally
        {
            m_RefreshingState = false;
        }
        DocumentController.GetCurrent()?.Start();
        CloseIfAllowed();
    }

    /// <summary>
    /// Closing is blocked during RefreshState and while the program reports it is still
    /// initializing.
    /// </summary>
    private bool IsCloseBlocked()
    {
        return m_RefreshingState || Cantabile.Program.IsInitializing();
    }

    /// <summary>
    /// Replays a deferred close. The flag is cleared before InvokeClose, so a close that is refused
    /// again does not loop.
    /// </summary>
    public void CloseIfAllowed()
    {
        if (!m_CloseRequested || IsCloseBlocked() || m_IsClosing)
            return;

        m_CloseRequested = false;
        InvokeClose();
    }

    /// <summary>
    /// Pumps UI events every 5 ms until a close is requested. After CloseWaitTimeout (30 s) it logs
    /// an error and returns without one.
    /// </summary>
    private void WaitForCloseRequest()
    {
        AppLogger.Log(StringDecoder.GetString(1409987324));
        var stopwatch = Stopwatch.StartNew();
        while (!m_CloseRequested)
        {
            if (stopwatch.Elapsed > CloseWaitTimeout)
            {
                AppLogger.LogErrorMessage(StringDecoder.GetString(1409987906), new object[] { CloseWaitTimeout.TotalSeconds });
                return;
            }
            Topten.GuiKit.Application.ProcessEvents(false);
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>
    /// Renames old shortcut ids in place, then drops any key whose id is reserved. The removal runs
    /// after the renaming, so a key renamed into the reserved id is dropped too. Dictionary.Add
    /// throws if an old id appears twice in RenamedShortcutIds.
    /// </summary>
    private void ResolveShortcutKeys()
    {
        var idMap = new Dictionary<string, string>();
        foreach (var pair in RenamedShortcutIds)
            idMap.Add(StringDecoder.GetString(pair.Item1), StringDecoder.GetString(pair.Item2));

        // The set holds a single decoded id. User shortcuts for it are always removed.
        var systemIds = new HashSet<string> { StringDecoder.GetString(1409984882) };

        ShortcutKeys.ForEach(key =>
        {
            if (idMap.ContainsKey(key.id))
                key.id = idMap[key.id];
        });
        ShortcutKeys.RemoveAll(key => systemIds.Contains(key.id));
    }

    /// <summary>
    /// A command-line input path wins, with the command-line output path as its set-list entry.
    /// Otherwise StartupSong decides: LastSong returns the stored path, SpecifiedSong returns the
    /// configured file when one is set, and PromptLastSong offers the most recent song. Every other
    /// kind returns null.
    /// </summary>
    private string ResolveStartupSong(out string setListEntry)
    {
        string inputPath = CommandLineOptions.Instance.GetInputPath();
        if (!string.IsNullOrEmpty(inputPath))
        {
            setListEntry = CommandLineOptions.Instance.GetOutputPath();
            return inputPath;
        }

        setListEntry = null;
        switch (StartupSong)
        {
            case StartupSongKind.LastSong:
                return m_storedLastSong;

            case StartupSongKind.SpecifiedSong:
                if (!string.IsNullOrEmpty(GetStartupSongFile()))
                    return GetStartupSongFile();
                break;

            case StartupSongKind.PromptLastSong:
                if (m_recentSongs.Count > 0)
                {
                    // The recent list stores paths with a root token, so the path is expanded
                    // before it is shown or opened.
                    string path = DataDirectory.ExpandRootToken(m_recentSongs[0]);
                    // Under any trace option the prompt is skipped and the song opens directly, so
                    // unattended runs never block on a dialog.
                    if (CommandLineOptions.Instance.HasAnyTrace())
                        return path;
                    if (MessageBox.PromptYesNo(string.Format(Localizer.Translate(StringDecoder.GetString(1409984742), null), path)))
                        return path;
                }
                break;
        }

        return null;
    }

    /// <summary>
    /// Order: the crash check's second option disables reopening, then a set list from the command
    /// line is used, then DontReloadSetList stops it, then the user is asked when
    /// PromptReloadSetList is on and a stored set list exists (not under trace), and otherwise the
    /// stored path is returned.
    /// </summary>
    private string ResolveStartupSetList()
    {
        if (OptionsDialog2.SecondOptionChecked)
            return null;

        string serverName = CommandLineOptions.Instance.GetServerName();
        if (!string.IsNullOrEmpty(serverName))
            return serverName;

        if (DontReloadSetList)
            return null;

        if (m_storedLastSetList != null && PromptReloadSetList && !CommandLineOptions.Instance.HasAnyTrace() &&
            !MessageBox.PromptYesNo(string.Format(StringDecoder.GetString(1409985292), m_storedLastSetList)))
            return null;

        return m_storedLastSetList;
    }

    /// <summary>
    /// Refuses while closing. While blocked it records the request and logs only the first refusal.
    /// Otherwise it runs the exit prompt, the song save check and the set list check in that order.
    /// </summary>
    public override bool CanClose()
    {
        if (m_IsClosing)
            return false;

        if (IsCloseBlocked())
        {
            if (!m_CloseRequested)
                AppLogger.Log(m_RefreshingState ? StringDecoder.GetString(1409985417) : StringDecoder.GetString(1409985340));
            m_CloseRequested = true;
            return false;
        }

        // The restart flag is taken down during the prompts and put back only when every check
        // passes, so a close the user cancels also drops a pending restart.
        bool restartRequested = m_RestartRequested;
        m_RestartRequested = false;

        // A requested restart, or the dump option, skips the exit prompt.
        if (!restartRequested && PromptBeforeExit && !CommandLineOptions.Instance.GetDump() &&
            !MessageBox.PromptYesNo(Localizer.Translate(StringDecoder.GetString(1409985489), null)))
            return false;

        if (!ConfirmSaveSongs(LoadTarget.User))
            return false;

        if (AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists) && !m_View.GetBrowserView().GetMonitorPanel().GetSelectionState().ConfirmCloseSetList())
            return false;

        m_RestartRequested = restartRequested;
        return base.CanClose();
    }

    /// <summary>
    /// The window title is the versioned folder, then the set name, then the data root, then the
    /// document text. The document text holds one segment for the set list, one for the song and
    /// one for its state, each starting with the same separator, with a marker added for a dirty
    /// set list or a modified song.
    /// </summary>
    private void UpdateTitle()
    {
        var app = AppHost.GetInstance();
        string title = AppEnvironment.GetVersionedFolder();
        if (!string.IsNullOrEmpty(app.GetCurrentSetName()))
            title += string.Format(StringDecoder.GetString(1410056628), app.GetCurrentSetName());
        if (DataDirectory.HasDataRoot())
            title += string.Format(StringDecoder.GetString(1409985524), DataDirectory.GetDataRoot());

        string documents = string.Empty;
        var setList = GetCurrentSetList();
        if (setList != null && !string.IsNullOrEmpty(setList.GetSourcePath()))
        {
            documents += StringDecoder.GetString(1410044274);
            documents += System.IO.Path.GetFileNameWithoutExtension(setList.GetSourcePath());
            if (setList.GetDirty())
                documents += StringDecoder.GetString(1409976097);
        }

        var song = app.GetCurrentSong();
        if (song != null)
        {
            documents += StringDecoder.GetString(1410044274);
            documents += song.GetDocumentName();
            if (song.IsModified())
                documents += StringDecoder.GetString(1409976097);
            if (song.GetCurrentState() != null)
            {
                documents += StringDecoder.GetString(1410044274);
                documents += song.GetCurrentState().GetName();
            }
        }

        Title = title + documents;

        // In full screen the menu bar shows the document text without its first three characters;
        // with three characters or fewer it shows nothing. Outside full screen it always shows
        // nothing.
        if (IsFullScreen())
        {
            if (documents.Length > 3)
                m_MenuBar.Title = documents.Substring(3);
            else
                m_MenuBar.Title = null;
        }
        else
        {
            m_MenuBar.Title = null;
        }

        // The tray tooltip mirrors the full window title.
        if (m_notifyIcon != null)
            m_notifyIcon.Tooltip = Title;
    }

    /// <summary>
    /// Once the engine runs, any pending start timer is disposed so it cannot start the engine
    /// again. The icon is removed while the tray is off or no theme is loaded. Otherwise the image
    /// is picked by engine running or stopped, combined with busy or idle.
    /// </summary>
    private void UpdateNotifyIcon()
    {
        var app = AppHost.GetInstance();
        if (app.IsEngineStarted())
        {
            m_EngineStartTimer?.Dispose();
            m_EngineStartTimer = null;
        }

        if (!ShowTrayIcon || m_notifyIconTheme == null)
        {
            m_notifyIcon?.Dispose();
            m_notifyIcon = null;
            return;
        }

        if (m_notifyIcon == null)
        {
            m_notifyIcon = new NotifyIcon();
            m_notifyIcon.Interact = notifyIcon_Interact;
        }

        if (app.IsEngineStarted())
            m_notifyIcon.Icon = BusyIndicator.IsBusy() ? m_notifyIconTheme.IconBusy : m_notifyIconTheme.IconRunning;
        else
            m_notifyIcon.Icon = BusyIndicator.IsBusy() ? m_notifyIconTheme.IconStoppedBusy : m_notifyIconTheme.IconStopped;
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        AppHost.GetInstance().OnAppActivated();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        AppHost.GetInstance().OnAppDeactivated();
    }

    /// <summary>
    /// Colors are refreshed before the base open so the first paint already uses the current
    /// scheme.
    /// </summary>
    protected override void OnWillOpen()
    {
        ColorScheme.RefreshColors();
        base.OnWillOpen();
        m_View.FocusActivePanel(false);
    }

    /// <summary>
    /// m_IsClosing is set first so a second close request is refused. Modeless windows close and
    /// the view layout is read back into settings before the engine shuts down, all under the busy
    /// indicator.
    /// </summary>
    protected override void OnWillClose()
    {
        m_IsClosing = true;
        using (BusyIndicator.BeginBusy())
        {
            // Close all modeless windows
            CloseModelessWindows();

            // Update settings from view
            UpdateSettingsFromView();

            AppHost.GetInstance().ShutdownEngine();
        }

        base.OnWillClose();
    }

    /// <summary>
    /// Teardown order: timers, then the profiler, then the keyboard hooks, then the program
    /// singletons. The process relaunch comes after Program.Shutdown, and the tray icon is released
    /// last. The host's current instance is cleared only if it is still the one this window started
    /// with.
    /// </summary>
    protected override void OnDidClose()
    {
        var app = AppHost.GetInstance();

        m_EngineStartTimer?.Dispose();
        ProfilerHost.CloseWindow();

        // Stop tick timer
        m_ServicesTimer.Stop();
        AnimationTimer.Stop();

        // Release keyboard capture
        m_kbCapture.Dispose();
        m_hkTrigger.Dispose();

        // Shut down the singletons
        Cantabile.Program.Shutdown();
        RestartApplication();

        // Release Notifyicon
        m_notifyIcon?.Dispose();
        m_notifyIcon = null;

        base.OnDidClose();

        if (AppHost.GetInstance() == app)
            AppHost.SetCurrent(null);
    }

    /// <summary>
    /// Reads the tray images from the theme, then rebuilds the icon, which creates it if the tray
    /// is enabled.
    /// </summary>
    protected override void OnLoadTheme()
    {
        m_notifyIconTheme = Theme.GetClass<ThemeDataNotifyIcon>("tray-icon");
        UpdateNotifyIcon();

        base.OnLoadTheme();
    }

    /// <summary>
    /// A primary click restores and activates the window. A secondary click opens a menu: its first
    /// item restores the window, and the others carry command ids that ContainedItemClicked runs
    /// through the main command target.
    /// </summary>
    void notifyIcon_Interact(PointerEvent e, ScreenCoord pos)
    {
        switch (e)
        {
            case PointerEvent.PrimaryUp:
                WindowState = WindowState.Restore;
                Activate();
                break;

            case PointerEvent.AltUp:

                // Show the context menu
                var popup = new Menu(null)
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409985046), null), null)
                        {
                            Clicked = _ =>
                            {
                                WindowState = WindowState.Restore;
                                Activate();
                            },
                        },
                        new MenuSeparator(),
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409975259), null), "file.newSong"),
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409974799), null), "file.newSetList"),
                        new MenuSeparator(),
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976753), null), "file.exit")
                    },
                };
                // Items that have a command id are executed through the bubbling target, as if
                // chosen from the main menu.
                popup.ContainedItemClicked = mi =>
                {
                    GetMainCommandTarget().ExecuteCommand(mi.Id, null);
                };

                m_notifyIcon.TrackPopupMenu(popup, pos, PointerKind.Mouse);
                break;
        }
    }

    /// <summary>
    /// The engine is stopped only if it was running, and that is remembered so resume restarts only
    /// an engine this method stopped.
    /// </summary>
    protected void SuspendEngineForSleep()
    {
        if (AppHost.GetInstance()?.IsEngineStarted() ?? false)
        {
            AppLogger.Log("Restarting audio engine...");
            m_AutoRestartAudioEngine = true;
            AppHost.GetInstance().StopEngine();
        }
    }

    /// <summary>
    /// The restart waits DelayOnResume milliseconds (converted to seconds for the timer). The flag
    /// is cleared when the restart is scheduled, not when the timer fires.
    /// </summary>
    protected void ResumeEngineAfterSleep()
    {
        if (m_AutoRestartAudioEngine)
        {
            AppLogger.Log("Continuing audio engine restart...");
            Timer.OneShot(AppHost.GetInstance().DelayOnResume / 1000d, () => AppHost.GetInstance()?.StartEngine());
            m_AutoRestartAudioEngine = false;
        }
    }

    /// <summary>
    /// Accepts songs always, scripts and set lists only when their feature flags are on, and
    /// nothing else. Legacy files are not accepted here, so drag and drop rejects them even though
    /// OpenFile can load them.
    /// </summary>
    public bool CanOpenFile(string filename)
    {
        if (filename == null)
            return false;

        var kind = AppEnvironment.GetFileKind(filename);
        if (kind == SongFileKind)
            return true;
        if (kind == ScriptFileKind)
            return AppEnvironment.IsFormatEnabled(FeatureFlag.Scripts);
        if (kind == SetListFileKind)
            return AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists);
        return false;
    }

    /// <summary>
    /// First confirms: songs and scripts ask to save the current song, and set lists ask to close
    /// the current one. Then it dispatches on the file kind. Legacy and unknown kinds skip the
    /// confirmation. Any exception shows an error naming the file and returns false.
    /// </summary>
    public bool OpenFile(string filename, string setListEntry)
    {
        if (filename == null)
            return false;

        var kind = AppEnvironment.GetFileKind(filename);
        if (kind == SongFileKind || kind == ScriptFileKind)
        {
            if (!ConfirmSaveSongs(LoadTarget.User))
                return false;
        }
        else if (kind == SetListFileKind)
        {
            if (AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists) && !m_View.GetBrowserView().GetMonitorPanel().GetSelectionState().ConfirmCloseSetList())
                return false;
        }

        try
        {
            var app = AppHost.GetInstance();
            if (kind == SongFileKind)
                return app.OpenSong(filename, setListEntry);

            // A script is opened only while the Scripts flag is on. With the flag off, it reaches
            // the unsupported-type message below.
            if (AppEnvironment.IsFormatEnabled(FeatureFlag.Scripts) && kind == ScriptFileKind)
                return app.OpenScriptFile(filename);

            // Legacy files are matched by their kind or by their exact file name.
            if (kind == LegacyFileKind || filename == LegacyFileName)
                return app.LoadSongFile(filename);

            // After a set list opens, its first entry loads immediately, and true is returned even
            // if no set list became current.
            if (AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists) && kind == SetListFileKind)
            {
                app.OpenRack(filename);
                if (app.GetCurrentRack() != null)
                    app.GetCurrentRack().LoadFirstTrack(LoadTarget.User, LoadMode.Instant, null);
                return true;
            }

            // The message names the extension of the file that could not be opened.
            MessageBox.Information(string.Format(Localizer.Translate(StringDecoder.GetString(1409985216), null), System.IO.Path.GetExtension(filename)));
            return false;
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409985270), null), filename), x);
            return false;
        }
    }

    /// <summary>
    /// Returns true when the caller may go on replacing or closing the song. There is nothing to do
    /// without a song, when it is unmodified, or when it is still loaded elsewhere (not its last
    /// reference in the session).
    /// </summary>
    public bool ConfirmSaveSongs(LoadTarget source)
    {
        var app = AppHost.GetInstance();
        var song = app.GetCurrentSong();
        if (song == null)
            return true;

        if (!song.IsModified())
            return true;

        if (!app.GetSession().IsActive(song))
            return true;

        // User loads use AutoSaveSongs, and MIDI and set-list loads use their own settings.
        bool? autoSave = AutoSaveSongs;
        switch (source)
        {
            case LoadTarget.Midi:
                autoSave = AutoSaveSongsFromMidi;
                break;
            case LoadTarget.SetList:
                autoSave = AutoSaveSongsFromSetList;
                break;
        }

        // With no setting and the dump option on, the song is treated as not to be saved, so no
        // prompt appears.
        if (!autoSave.HasValue && CommandLineOptions.Instance.GetDump())
            autoSave = false;

        // True saves (detaches) the song and proceeds only if that succeeds. False proceeds
        // without saving, and the modified flag stays set.
        if (autoSave.HasValue)
            return !autoSave.Value || SafeOperations.TryDetach(song, false);

        // Only with no setting does the user get asked, naming the song.
        switch (MessageBox.PromptYesNoCancel(string.Format(Localizer.Translate(StringDecoder.GetString(1409985814), null), song.GetDocumentName())))
        {
            case MessageBox.Result.Yes:
                return SafeOperations.TryDetach(song, false);

            case MessageBox.Result.No:
                // Answering No clears the modified flag, so later checks on the same song do not
                // ask again.
                song.ClearModified();
                return true;

            // Cancel, or a closed prompt, aborts any pending file open on the app side and
            // announces the song and state again.
            default:
                app.CancelFileOpen();
                app.RefreshSongState();
                return false;
        }
    }

    [Command("file.saveCurrentSong")]
    public void SaveCurrentSong()
    {
        try
        {
            SafeOperations.TryDetach(AppHost.GetInstance().GetCurrentSong(), true);
        }
        catch (Exception x)
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409985854), null), x);
        }
    }

    /// <summary>
    /// Saves in order: the song, the set list when it has songs, the global pre and post racks that
    /// have a file path, and finally the settings. A failed song or set-list save stops the
    /// sequence, so the settings are not written.
    /// </summary>
    [Command("file.saveAll")]
    public void SaveAll()
    {
        try
        {
            var app = AppHost.GetInstance();

            // Save song
            if (!SafeOperations.TryDetach(app.GetCurrentSong(), true))
                return;

            // Save set list
            var sl = app.GetCurrentRack();
            // A set list with no songs is skipped rather than saved.
            if (sl != null && sl.GetSongs().Count > 0 && !m_View.GetBrowserView().GetMonitorPanel().GetSelectionState().SaveSetList())
                return;

            // Save global racks
            NodeBase rack = app.GetGlobalPreRack();
            if (rack != null && !string.IsNullOrEmpty(rack.GetFilePath()))
                rack.SaveFile(rack.GetFilePath(), true);

            rack = app.GetGlobalPostRack();
            if (rack != null && !string.IsNullOrEmpty(rack.GetFilePath()))
                rack.SaveFile(rack.GetFilePath(), true);

            // Save settings
            app.SavePersistedState();
        }
        catch (Exception x)
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409985878), null), x);
        }
    }

    [Command("file.offlineRender")]
    void CommandFileOfflineRender()
    {
        try
        {
            var win = new OfflineRenderDialog();
            win.DoModal();
        }
        catch (Exception x)
        {
            MessageBox.Error(x.Message);
        }
    }

    /// <summary>
    /// Accepts exactly one file that CanOpenFile allows and remembers its name for OnDrop. Several
    /// files, or an unsupported one, give None.
    /// </summary>
    DragAction IDropHandler.OnDragEnter(IDragOperation op)
    {
        if (op.DataBundle.QueryFormat(DataFormats.FileList))
        {
            var files = op.DataBundle.GetData<FileList>(DataFormats.FileList);
            if (files.Count == 1 && CanOpenFile(files[0]))
            {
                m_filenameAwaitingDrop = files[0];
                return DragAction.Link;
            }
        }

        return DragAction.None;
    }

    DragAction IDropHandler.OnDragOver(IDragOperation op)
    {
        return DragAction.Link;
    }

    void IDropHandler.OnDragLeave()
    {
    }

    /// <summary>
    /// Opens the name remembered in OnDragEnter, with no set-list entry. OpenFile returns false
    /// when that name is null.
    /// </summary>
    bool IDropHandler.OnDrop(IDragOperation op)
    {
        OpenFile(m_filenameAwaitingDrop, null);
        return true;
    }

    [Json("lastSelectedOptionsPage")]
    public string LastSelectedOptionsPage { get; set; }

    [Json("lockNewStates")]
    public bool LockNewStates { get; set; }

    [Json("theme")]
    public string ThemeName { get; set; }

    public string GetResourceFolder()
    {
        return m_UserResourceFolder;
    }

    public void SetResourceFolder(string value)
    {
        m_UserResourceFolder = value;
    }

    /// <summary>
    /// Persisted relative to the data directory and expanded again on load, so the folder follows a
    /// moved data root.
    /// </summary>
    [Json("resourceFolder")]
    string StoredResourceFolder
    {
        get { return DataDirectory.ToRelativePathString(GetResourceFolder()); }
        set { SetResourceFolder(DataDirectory.ExpandPathString(value)); }
    }

    /// <summary>
    /// Persisted live-mode flag. SetLiveMode is the path that also swaps layouts; direct assignment
    /// happens only in OnStart.
    /// </summary>
    [Json("liveMode")]
    bool _liveMode { get; set; }

    public bool IsLiveMode()
    {
        return _liveMode;
    }

    /// <summary>
    /// Order matters: read the current view into the outgoing mode's layout, save the outgoing tab
    /// set, switch the flag, write the incoming layout to the window, raise LiveModeChanged, then
    /// restore the incoming tab set.
    /// </summary>
    public void SetLiveMode(bool value)
    {
        if (_liveMode == value)
            return;

        UpdateSettingsFromView();
        // Leaving live mode captures the live tab set; leaving normal mode stores the panel
        // arrangement on the song.
        if (_liveMode)
        {
            EnsureLiveTabSet();
        }
        else
        {
            SaveTabSetToSong();
        }
        _liveMode = value;
        UpdateViewFromSettings();
        LiveModeChanged.Raise(_liveMode);
        if (_liveMode)
        {
            ApplyLiveTabSet();
        }
        else
        {
            RestoreNormalTabSet();
        }
        // On the first entry into live mode there is no saved placement, so the window is shown
        // un-maximized.
        if (_liveMode && liveModeViewState.WindowPlacement == null)  // Initialize to not-maximized
            WindowState = WindowState.Normal;
    }

    /// <summary>
    /// Disabled when lock mode is off. When it is on, the state is Enabled, or DisabledOne while a
    /// one-shot suspension is pending.
    /// </summary>
    public PointerLockState GetPointerLockState()
    {
        if (m_PointerLockMode)
        {
            if (!m_PointerLockModeDisableOnceRequest)
                return PointerLockState.Enabled;
            return PointerLockState.DisabledOne;
        }
        return PointerLockState.Disabled;
    }

    /// <summary>
    /// Arms the one-shot suspension only when lock mode is on, and raises PointerLockChanged only
    /// if the state changed, so repeated calls stay silent.
    /// </summary>
    [Command("view.pointerLockOffOnce")]
    public void PointerLockOffOnce()
    {
        var oldMode = GetPointerLockState();
        if (m_PointerLockMode)
            m_PointerLockModeDisableOnceRequest = true;

        if (GetPointerLockState() != oldMode)
        {
            PointerLockChanged.Raise(GetPointerLockState());
        }
    }

    public bool IsPointerLockEnabled()
    {
        return m_PointerLockMode;
    }

    /// <summary>
    /// A real change of mode also drops any pending one-shot suspension, then announces the new
    /// state.
    /// </summary>
    public void SetPointerLockEnabled(bool value)
    {
        if (m_PointerLockMode != value)
        {
            m_PointerLockMode = value;
            m_PointerLockModeDisableOnceRequest = false;

            PointerLockChanged.Raise(GetPointerLockState());
        }
    }

    public bool GetKeepSessionAlive()
    {
        return m_KeepSessionAlive;
    }

    public void SetKeepSessionAlive(bool value)
    {
        m_KeepSessionAlive = value;
    }

    /// <summary>
    /// Returns whether pointer lock applies now. A pending one-shot is consumed, announced, and
    /// gives false. Otherwise PointerLockDirty is raised while lock is on, and the mode is
    /// returned.
    /// </summary>
    public bool TryReleasePointerLock()
    {
        if (m_PointerLockModeDisableOnceRequest)
        {
            m_PointerLockModeDisableOnceRequest = false;
            PointerLockChanged.Raise(GetPointerLockState());
            return false;
        }

        if (m_PointerLockMode)
            PointerLockDirty.Invoke();

        return m_PointerLockMode;
    }

    /// <summary>
    /// Reads the window into the layout of the current mode only, so the other mode's saved layout
    /// stays as it was.
    /// </summary>
    void UpdateSettingsFromView()
    {
        if (_liveMode)
        {
            // Update live mode view state from view
            liveModeViewState.ReadSettings(this);
            return;
        }

        normalViewState.ReadSettings(this);
    }

    /// <summary>
    /// Writes the current mode's layout to the window.
    /// </summary>
    void UpdateViewFromSettings()
    {
        if (_liveMode)
        {
            liveModeViewState.WriteSettings(this, true);
            return;
        }

        normalViewState.WriteSettings(this, true);
    }

    public WindowLayoutSettings GetActiveViewState()
    {
        if (!_liveMode)
            return normalViewState;
        return liveModeViewState;
    }

    [Json("optionsWindowPlacement")]
    public string OptionsWindowPlacement
    {
        get { return m_OptionsWindowPlacement; }
        set { m_OptionsWindowPlacement = value; }
    }

    [Json("profilerWindowPlacement")]
    public string ProfilerWindowPlacement
    {
        get { return m_ProfilerWindowPlacement; }
        set { m_ProfilerWindowPlacement = value; }
    }

    [Json("showNotesEditorWindowPlacement")]
    public string ShowNotesEditorWindowPlacement
    {
        get { return m_ShowNotesEditorWindowPlacement; }
        set { m_ShowNotesEditorWindowPlacement = value; }
    }

    [Json("profilerWindowColumnLayout")]
    public Dictionary<string, double> ProfilerWindowColumnLayout
    {
        get { return m_ProfilerWindowColumnLayout; }
        set { m_ProfilerWindowColumnLayout = value; }
    }

    [Json("profilerSidePanelWidth")]
    public double ProfilerSidePanelWidth
    {
        get { return m_ProfilerSidePanelWidth; }
        set { m_ProfilerSidePanelWidth = value; }
    }

    [Json("profilerTopNodes")]
    public bool ProfilerTopNodes
    {
        get { return m_ProfilerTopNodes; }
        set { m_ProfilerTopNodes = value; }
    }

    public string GetPlacement()
    {
        return Placement;
    }

    /// <summary>
    /// Menu styling depends on the placement, so the dynamic menus and the title are refreshed
    /// after it is set.
    /// </summary>
    public void SetPlacement(string value)
    {
        Placement = value;
        UpdateDynamicMenus();
    }

    public ShortcutKeyScheme GetShortcutScheme()
    {
        return m_DefaultScheme;
    }

    public void SetShortcutScheme(ShortcutKeyScheme scheme)
    {
        m_DefaultScheme = scheme;
    }

    /// <summary>
    /// The getter stores only the keys that differ from the defaults. The setter rebuilds the list
    /// from the defaults merged with those differences, renames old ids, and refreshes the menu
    /// accelerator text.
    /// </summary>
    [Json("userHotKeys")]
    public UserHotKeysData UserHotKeysV3
    {
        get
        {
            return new UserHotKeysData
            {
                scheme = GetShortcutScheme(),
                userKeys = ShortcutKey.FindDifferences(new MainWindowShortcutKeys(), ShortcutKeys).Select(x => UserShortcutKeyEntry.FromShortcutKey(x)).ToList(),
            };
        }
        set
        {
            SetShortcutScheme(value.scheme);
            ShortcutKeys.Clear();
            ShortcutKeys.AddRange(ShortcutKey.MergeDifferences(new MainWindowShortcutKeys(), value.userKeys.Select(a => a.ToShortcutKey()).ToList()));
            ResolveShortcutKeys();
            ShortcutKeys.UpdateMenu(m_MenuBar.Menu, false);
        }
    }

    /// <summary>
    /// Older settings form that is read only. It merges like the current form but forces the
    /// Classic scheme.
    /// </summary>
    [Json("UserShortcutKeys", Deprecated = true)]
    public List<UserShortcutKeyEntry> HotKeysV2
    {
        set
        {
            ShortcutKeys.Clear();
            ShortcutKeys.AddRange(ShortcutKey.MergeDifferences(new MainWindowShortcutKeys(), value.Select(a => a.ToShortcutKey()).ToList()));
            SetShortcutScheme(ShortcutKeyScheme.Classic);
            ResolveShortcutKeys();
            ShortcutKeys.UpdateMenu(m_MenuBar.Menu, false);
        }
    }

    /// <summary>
    /// Oldest form. It replaces the whole list as stored, with no merge with defaults and no id
    /// renaming.
    /// </summary>
    [Json("HotKeys", Deprecated = true)]
    public List<ShortcutKey> HotKeysV1
    {
        get { return ShortcutKeys.ToList(); }
        set
        {
            ShortcutKeys.Clear();
            ShortcutKeys.AddRange(value);
            ShortcutKeys.UpdateMenu(m_MenuBar.Menu, false);
        }
    }

    [Json("promptBeforeExit")]
    public bool PromptBeforeExit
    {
        get { return m_PromptBeforeExit; }
        set { m_PromptBeforeExit = value; }
    }

    /// <summary>
    /// Stored inverted on the power controller, so true means suspend is not allowed.
    /// </summary>
    [Json("preventPowerSuspend")]
    public bool PreventPowerSuspend
    {
        get { return !m_PowerManager.AllowPowerSuspend; }
        set { m_PowerManager.AllowPowerSuspend = !value; }
    }

    [Json("preventMonitorSuspend")]
    public bool PreventMonitorSuspend
    {
        get { return !m_PowerManager.AllowDisplaySuspend; }
        set { m_PowerManager.AllowDisplaySuspend = !value; }
    }

    [Json("wakeDisplayOnMidiInput")]
    public bool WakeDisplayOnMidiInput
    {
        get { return m_WakeDisplayOnMidiInput; }
        set { m_WakeDisplayOnMidiInput = value; }
    }

    [Json("externalTools")]
    public List<ToolMenuEntry> ExternalTools
    {
        get { return m_Tools; }
        set { m_Tools = value; }
    }

    /// <summary>
    /// Returns the recent list after RemoveInvalidEntries has filtered it.
    /// </summary>
    public List<string> GetRecentSongs()
    {
        return StringListExtensions.RemoveInvalidEntries(m_recentSongs);
    }

    public List<string> GetRecentSetLists()
    {
        return StringListExtensions.RemoveInvalidEntries(m_recentSetLists);
    }

    [Json("setListPickerRecentMode")]
    public bool SetListPickerRecentMode
    {
        get { return m_SetListPickerRecentMode; }
        set { m_SetListPickerRecentMode = value; }
    }

    [Json("autoSaveSongs")]
    public bool? AutoSaveSongs
    {
        get { return m_AutoSaveSongs; }
        set { m_AutoSaveSongs = value; }
    }

    [Json("autoSaveSongsFromMidi")]
    public bool? AutoSaveSongsFromMidi
    {
        get { return m_AutoSaveSongsFromMidi; }
        set { m_AutoSaveSongsFromMidi = value; }
    }

    [Json("autoSaveSongsFromSetList")]
    public bool? AutoSaveSongsFromSetList
    {
        get { return m_AutoSaveSongsFromSetList; }
        set { m_AutoSaveSongsFromSetList = value; }
    }

    [Json("autoSaveSetLists")]
    public bool? AutoSaveSetLists
    {
        get { return m_AutoSaveSetLists; }
        set { m_AutoSaveSetLists = value; }
    }

    [Json("startupSong")]
    public StartupSongKind StartupSong
    {
        get { return m_StartupSong; }
        set { m_StartupSong = value; }
    }

    [Json("dontReloadSetList")]
    public bool DontReloadSetList
    {
        get { return m_DontReloadSetList; }
        set { m_DontReloadSetList = value; }
    }

    [Json("promptReloadSetList")]
    public bool PromptReloadSetList
    {
        get { return m_PromptReloadSetList; }
        set { m_PromptReloadSetList = value; }
    }

    /// <summary>
    /// Asymmetric: the getter reports the current song's path relative to the data root (null
    /// without a song), while the setter stores the loaded value expanded into m_storedLastSong for
    /// startup.
    /// </summary>
    [Json("lastSong")]
    public string LastSong
    {
        get
        {
            if (AppHost.GetInstance().GetCurrentSong() != null)
                return DataDirectory.ToRootRelativePath(AppHost.GetInstance().GetCurrentSong().GetFilePath());
            else
                return null;
        }
        set
        {
            m_storedLastSong = DataDirectory.ExpandRootToken(value);
        }
    }

    public string GetStartupSongFile()
    {
        return m_startupSongFile;
    }

    public void SetStartupSongFile(string value)
    {
        m_startupSongFile = value;
    }

    /// <summary>
    /// Persisted relative to the data root and expanded when set.
    /// </summary>
    [Json("startupSongFile")]
    string StoredStartupSongFile
    {
        get { return DataDirectory.ToRootRelativePath(GetStartupSongFile()); }
        set { SetStartupSongFile(DataDirectory.ExpandRootToken(value)); }
    }

    /// <summary>
    /// Same asymmetry as LastSong: it saves the current set list's source path and loads into
    /// m_storedLastSetList.
    /// </summary>
    [Json("lastSetList")]
    public string LastSetList
    {
        get
        {
            if (AppHost.GetInstance().GetCurrentRack() != null)
                return DataDirectory.ToRootRelativePath(AppHost.GetInstance().GetCurrentRack().GetSourcePath());
            else
                return null;
        }
        set
        {
            m_storedLastSetList = DataDirectory.ExpandRootToken(value);
        }
    }

    /// <summary>
    /// Saves the name of the set list's current entry (null without a set list or entry). The
    /// loaded value drives CurrentInSetList startup.
    /// </summary>
    [Json("lastSetListSong")]
    public string LastSetListSong
    {
        get
        {
            if (AppHost.GetInstance().GetCurrentRack() != null)
            {
                var sli = AppHost.GetInstance().GetCurrentRack().GetCurrentTrack();
                if (sli != null)
                    return sli.GetSongName();
            }

            return null;
        }
        set
        {
            m_LastSetListSong = value;
        }
    }

    [Json("language")]
    public string Language
    {
        get;
        set;
    }

    /// <summary>
    /// Application-wide scale, read and written straight through.
    /// </summary>
    [Json("uiScale")]
    public double UIScale
    {
        get { return Topten.GuiKit.Application.UIScale; }
        set { Topten.GuiKit.Application.UIScale = value; }
    }

    [Json("midiRouteSettingsDialogPlacement")]
    public string MidiRouteSettingsDialogPlacement
    {
        get { return m_MidiRouteSettingsDialogPlacement; }
        set { m_MidiRouteSettingsDialogPlacement = value; }
    }

    [Json("midiRouteSettingsDialogLayout")]
    public Dictionary<string, bool> MidiRouteSettingsDialogLayout
    {
        get { return m_MidiRouteSettingsDialogLayout; }
        set { m_MidiRouteSettingsDialogLayout = value; }
    }

    [Json("bindingSettingsDialogPlacement")]
    public string BindingSettingsDialogPlacement
    {
        get { return m_BindingSettingsDialogPlacement; }
        set { m_BindingSettingsDialogPlacement = value; }
    }

    [Json("learnBindingDialogPlacement")]
    public string LearnBindingDialogPlacement
    {
        get { return m_LearnBindingDialogPlacement; }
        set { m_LearnBindingDialogPlacement = value; }
    }

    [Json("transposeDialogPlacement")]
    public string TransposeDialogPlacement
    {
        get { return m_TransposeDialogPlacement; }
        set { m_TransposeDialogPlacement = value; }
    }

    [Json("mediaPlayerDialogPlacement")]
    public string MediaPlayerDialogPlacement
    {
        get { return m_MediaPlayerDialogPlacement; }
        set { m_MediaPlayerDialogPlacement = value; }
    }

    [Json("mediaPlayerColumnLayout")]
    public Dictionary<int, double> MediaPlayerColumnLayout
    {
        get { return m_MediaPlayerColumnLayout; }
        set { m_MediaPlayerColumnLayout = value; }
    }

    [Json("pluginSelectorDialogPlacement")]
    public string PluginSelectorDialogPlacement
    {
        get { return m_PluginSelectorDialogPlacement; }
        set { m_PluginSelectorDialogPlacement = value; }
    }

    [Json("pluginSelectorColumnLayout")]
    public Dictionary<int, double> PluginSelectorColumnLayout
    {
        get { return m_PluginSelectorColumnLayout; }
        set { m_PluginSelectorColumnLayout = value; }
    }

    public RackTabsPanel GetRackForSplitPanel(SplitPanel panel)
    {
        return m_View.GetPanelForSplit(panel);
    }

    public RackTabsPanel GetActiveRack()
    {
        return m_View.GetActivePanel();
    }

    /// <summary>
    /// The getter returns the view's own map, so with KeepInstance the loader fills it in place. A
    /// plain assignment throws.
    /// </summary>
    [Json("mainTabPanelViewState", KeepInstance = true)]
    public JsonObjectMap MainTabPanelViewState
    {
        get
        {
            return m_View.GetPrimaryPanelState();
        }
        set
        {
            throw new InvalidOperationException();
        }
    }

    [Json("altTabPanelViewState", KeepInstance = true)]
    public JsonObjectMap AltTabPanelViewState
    {
        get
        {
            return m_View.GetSecondaryPanelState();
        }
        set
        {
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Older controller bar data. It is written as a snapshot of the fifth view, and reading it
    /// back throws.
    /// </summary>
    [Json("controllerBar", KeepInstance = true, Deprecated = true)]
    public ControllerBarView.LayoutState _deprecated_ControllerBars
    {
        get
        {
            return m_View.GetFifthView().CreateStateSnapshot();
        }
        set
        {
            throw new InvalidOperationException("Legacy ControllerBar not supported in this version of Cantabile");
        }
    }

    /// <summary>
    /// Static presets of the media player rack, persisted here.
    /// </summary>
    [Json("mediaFileAssignmentPresets")]
    public PresetLibrary MediaFileAssignmentPresets
    {
        get
        {
            return MediaPlayerRack.Presets;
        }
        set
        {
            MediaPlayerRack.Presets = value;
        }
    }

    /// <summary>
    /// Loaded in place into the fifth view; assignment throws.
    /// </summary>
    [Json("controllerBarNew", KeepInstance = true)]
    public ControllerBarView ControllerBar
    {
        get
        {
            return m_View.GetFifthView();
        }
        set
        {
            throw new InvalidOperationException("Legacy ControllerBar not supported in this version of Cantabile");
        }
    }

    /// <summary>
    /// Loaded in place into the fourth view; assignment throws.
    /// </summary>
    [Json("tickerBar", KeepInstance = true)]
    public ProgramNumberOptionsView TickerBar
    {
        get
        {
            return m_View.GetFourthView();
        }
        set
        {
            throw new InvalidOperationException("Legacy ControllerBar not supported in this version of Cantabile");
        }
    }

    public bool IsSidePanelVisible()
    {
        return !m_View.GetBrowserView().Gone;
    }

    public void SetSidePanelVisible(bool value)
    {
        m_View.GetBrowserView().Gone = !value;
    }

    public double GetSidePanelWidth()
    {
        return m_View.GetBrowserView().Width;
    }

    /// <summary>
    /// Clamped to the side panel's minimum width. For example, with a minimum of 150 a request of
    /// 100 sets 150.
    /// </summary>
    public void SetSidePanelWidth(double value)
    {
        if (value < m_View.GetBrowserView().MinWidth.Value)
            value = m_View.GetBrowserView().MinWidth.Value;
        m_View.GetBrowserView().Width = value;
    }

    public SidePanel GetSidePanelView()
    {
        return m_View.GetBrowserView();
    }

    public SidePanelTab GetSidePanelTab()
    {
        return m_View.GetBrowserView().GetSelectedTab();
    }

    public void SetSidePanelTab(SidePanelTab value)
    {
        m_View.GetBrowserView().SelectTab(value);
    }

    /// <summary>
    /// With StatePanels on, this is the logger panel's height. Otherwise it is the stored field, so
    /// the value survives while the panel does not exist.
    /// </summary>
    public double GetBottomPanelHeight()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
            return m_BottomPanelHeight;
        return m_View.GetBrowserView().GetLoggerPanel().Height;
    }

    public void SetBottomPanelHeight(double value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
            m_View.GetBrowserView().GetLoggerPanel().Height = value;
        else
            m_BottomPanelHeight = value;
    }

    public bool IsBottomPanelVisible()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
            return !m_View.GetBrowserView().GetLoggerPanel().Gone;
        return m_BottomPanelVisible;
    }

    public void SetBottomPanelVisible(bool value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
            m_View.GetBrowserView().GetLoggerPanel().Gone = !value;
        else
            m_BottomPanelVisible = value;
    }

    /// <summary>
    /// Same pattern: with StatePanels on, the settings panel alias; otherwise the stored field.
    /// </summary>
    public double GetTopPanelHeight()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
            return m_TopPanelHeight;
        return m_View.GetBrowserView().GetSettingsPanelAlias().Height;
    }

    public void SetTopPanelHeight(double value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
            m_View.GetBrowserView().GetSettingsPanelAlias().Height = value;
        else
            m_TopPanelHeight = value;
    }

    public bool IsTopPanelVisible()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
            return !m_View.GetBrowserView().GetSettingsPanelAlias().Gone;
        return m_TopPanelVisible;
    }

    public void SetTopPanelVisible(bool value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.StatePanels))
            m_View.GetBrowserView().GetSettingsPanelAlias().Gone = !value;
        else
            m_TopPanelVisible = value;
    }

    public KeyboardView GetKeyboardPanel()
    {
        return m_View.GetEditView();
    }

    public bool IsKeyboardPanelVisible()
    {
        return !m_View.GetEditView().Gone;
    }

    public void SetKeyboardPanelVisible(bool value)
    {
        m_View.GetEditView().Gone = !value;
    }

    /// <summary>
    /// Reads and writes the edit view's expanded height, clamped below by its expanded minimum.
    /// </summary>
    public double GetKeyboardPanelWidth()
    {
        return m_View.GetEditView().GetExpandedHeight();
    }

    public void SetKeyboardPanelWidth(double value)
    {
        if (value < m_View.GetEditView().GetExpandedMinHeight())
            value = m_View.GetEditView().GetExpandedMinHeight();
        m_View.GetEditView().SetExpandedHeight(value);
    }

    public double GetKeyboardPanelHeight()
    {
        return m_View.GetEditView().GetCollapsedHeight();
    }

    /// <summary>
    /// Reads and writes the edit view's collapsed height, clamped below by its compact minimum.
    /// </summary>
    public void SetKeyboardPanelHeight(double value)
    {
        if (value < m_View.GetEditView().GetCompactMinHeight())
            value = m_View.GetEditView().GetCompactMinHeight();
        m_View.GetEditView().SetCollapsedHeight(value);
    }

    public bool IsKeyboardOptionOne()
    {
        return m_View.GetEditView().IsCompact();
    }

    public void SetKeyboardOptionOne(bool value)
    {
        m_View.GetEditView().SetCompact(value);
    }

    public bool IsKeyboardOptionTwo()
    {
        return m_View.GetEditView().IsShowingKeyRangeTitles();
    }

    public void SetKeyboardOptionTwo(bool value)
    {
        m_View.GetEditView().SetShowKeyRangeTitles(value);
    }

    /// <summary>
    /// With the Timeline flag on, visibility is the inspector view's; otherwise it is the stored
    /// field.
    /// </summary>
    public bool IsTimelineVisible()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.Timeline))
            return !m_View.GetInspectorView().Gone;
        return m_TimelineVisible;
    }

    public void SetTimelineVisible(bool value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.Timeline))
            m_View.GetInspectorView().Gone = !value;
        else
            m_TimelineVisible = value;
    }

    public double GetTimelineHeight()
    {
        return m_View.GetInspectorView().Height;
    }

    public void SetTimelineHeight(double value)
    {
        if (value < m_View.GetInspectorView().MinHeight.Value)
            value = m_View.GetInspectorView().MinHeight.Value;
        m_View.GetInspectorView().Height = value;
    }

    public bool IsToolbarVisible()
    {
        return !m_View.GetMasterGainLevelsView().Gone;
    }

    public void SetToolbarVisible(bool value)
    {
        m_View.GetMasterGainLevelsView().Gone = !value;
    }

    public string GetStatusText()
    {
        return m_View.GetMasterGainLevelsView().GetHiddenControlNames();
    }

    public void SetStatusText(string value)
    {
        m_View.GetMasterGainLevelsView().SetHiddenControls(value);
    }

    /// <summary>
    /// With the flag on, the bar counts as visible only when it is not gone and has a positive
    /// height, so a bar collapsed to zero reads as hidden.
    /// </summary>
    public bool IsControllerBarVisible()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            return !m_View.GetFifthView().Gone && m_View.GetFifthView().Height > 0;
        return m_ControllerBarActive;
    }

    /// <summary>
    /// Showing the bar also raises its height to MinHeight when it is smaller, so a bar collapsed
    /// earlier reappears at a usable size.
    /// </summary>
    public void SetControllerBarVisible(bool value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
        {
            m_View.GetFifthView().Gone = !value;
            if (value && m_View.GetFifthView().Height < m_View.GetFifthView().MinHeight)
                m_View.GetFifthView().Height = m_View.GetFifthView().MinHeight ?? 100;
        }
        else
            m_ControllerBarActive = value;
    }

    /// <summary>
    /// The ticker bar and its two options follow the same rule: the fourth view's state with the
    /// flag on, and the stored fields without it.
    /// </summary>
    public bool IsTickerBarVisible()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            return !m_View.GetFourthView().Gone;
        return m_TickerBarActive;
    }

    public void SetTickerBarVisible(bool value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            m_View.GetFourthView().Gone = !value;
        else
            m_TickerBarActive = value;
    }

    public bool IsTickerBarOptionA()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            return m_View.GetFourthView().IsStatePanelShown();
        return m_TickerBarOptionA;
    }

    public void SetTickerBarOptionA(bool value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            m_View.GetFourthView().SetStatePanelShown(value);
        else
            m_TickerBarOptionA = value;
    }

    public bool IsTickerBarOptionB()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            return m_View.GetFourthView().IsSongPanelShown();
        return m_TickerBarOptionB;
    }

    public void SetTickerBarOptionB(bool value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            m_View.GetFourthView().SetSongPanelShown(value);
        else
            m_TickerBarOptionB = value;
    }

    public bool IsMetronomeVisible()
    {
        return !m_View.GetThirdView().Gone;
    }

    public void SetMetronomeVisible(bool value)
    {
        m_View.GetThirdView().Gone = !value;
    }

    public double GetControllerBarHeight()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            return m_View.GetFifthView().Height;
        return m_ControllerBarHeight;
    }

    public void SetControllerBarHeight(double value)
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.ControllerBar))
            m_View.GetFifthView().Height = value;
        else
            m_ControllerBarHeight = value;
    }

    /// <summary>
    /// Before settings are written: in live mode the live tab set is captured, listeners of
    /// SaveRequested push their state, and duplicate recent paths are removed.
    /// </summary>
    void IJsonWriting.OnJsonWriting(IJsonWriter writer)
    {
        if (_liveMode)
        {
            EnsureLiveTabSet();
        }

        SaveRequested.Invoke();

        StringListExtensions.RemoveDuplicates(m_recentSongs);
        StringListExtensions.RemoveDuplicates(m_recentSetLists);
        StringListExtensions.RemoveDuplicates(m_recentRecordingSets);
    }

    // Closes the main window so the application can be restarted
    public void RequestRestart()
    {
        // The flag makes CanClose skip the exit prompt and makes OnDidClose relaunch the process.
        m_RestartRequested = true;
        OnClose();
    }

    // Starts a program from its command line: the platform's (a test watches the restart here)
    internal static Action<string, string> Exec = Platform.Exec;

    /// <summary>
    /// Only after a requested restart: launches the current executable again with the summarized
    /// command-line options as its arguments. OnDidClose calls it after Program.Shutdown.
    /// </summary>
    public void RestartApplication()
    {
        if (m_RestartRequested)
        {
            var mainExePath = Process.GetCurrentProcess().MainModule.FileName;
            Exec(CommandLineQuoting.JoinArguments(new[] { CommandLineQuoting.QuoteArgument(mainExePath), CommandLineOptions.Instance.BuildSummary(true) }), null);
        }
    }

    [Command("help.blog")]
    public void OpenBlog()
    {
        // The blog is marked acknowledged even when there is no link to open.
        if (UpdateChecker.Instance.GetMostRecentBlogUrl() != null)
            Platform.OpenURL(UpdateChecker.Instance.GetMostRecentBlogUrl());
        UpdateChecker.Instance.AcknowledgeBlog();
    }

    /// <summary>
    /// Three outcomes: no release information gives an informational message, an available update
    /// shows the modal update dialog, and otherwise the user is told the build is current.
    /// </summary>
    public void ShowReleaseInfo()
    {
        if (UpdateChecker.Instance.ReleaseInfo == null)
        {
            MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1409985957), null));
            return;
        }

        if (UpdateChecker.Instance.IsUpdateAvailable())
        {
            var win = new UpdateDialog(UpdateChecker.Instance);
            win.DoModal();
            return;
        }

        MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1409985998), null));
    }

    /// <summary>
    /// After the save check, a chooser offers files with the default extension. With "keep choice"
    /// checked, the chosen file is opened as the song; otherwise a new song is created from it.
    /// </summary>
    [Command("file.newSong")]
    void CommandAppNew()
    {
        try
        {
            if (ConfirmSaveSongs(LoadTarget.User))
            {
                var dlg = new PluginChooserDialog(Localizer.Translate(StringDecoder.GetString(1410003016), null), "*." + AppEnvironment.GetDefaultExtension());
                if (dlg.ShowChooser())
                {
                    if (dlg.IsKeepChoiceChecked())
                    {
                        AppHost.GetInstance().OpenSong(dlg.GetSelected(), null);
                    }
                    else
                    {
                        AppHost.GetInstance().CreateNewSong(dlg.GetSelected());
                    }
                }
            }
        }
        catch (Exception x)
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409986031), null), x);
        }
    }

    /// <summary>
    /// Opens only files with the default extension, starting in the songs folder, through OpenFile,
    /// which dispatches by kind.
    /// </summary>
    [Command("file.open")]
    void CommandAppOpen()
    {
        string[] PresetFilter =
        {
            Localizer.Translate(StringDecoder.GetString(1409993081), null),
            "*." + AppEnvironment.GetDefaultExtension()
        };

        var song = new FileDialog() { LoadFileTypes = PresetFilter, Directory = AppHost.GetInstance().GetSongsFolder() };
        if (!DialogHelpers.PromptForFile(song))
            return;

        try
        {
            OpenFile(song.FileName, null);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409985551), null), song.FileName), x);
        }
    }

    /// <summary>
    /// Set lists are filtered by the transcode extension and start in the set lists folder.
    /// </summary>
    [Command("file.openSetList")]
    void CommandAppOpenSetList()
    {
        FileDialog open = new FileDialog();
        open.LoadFileTypes = new[]
        {
            Localizer.Translate(StringDecoder.GetString(1409985583), null),
            "*." + AppEnvironment.transcodeExtension
        };
        open.Directory = AppHost.GetInstance().GetSetListsFolder();

        if (!DialogHelpers.PromptForFile(open))
            return;

        try
        {
            OpenFile(open.FileName, null);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409987800), null), open.FileName), x);
        }
    }

    [Command("file.exit")]
    void CommandAppExit()
    {
        // Goes through the normal close path, so CanClose's prompts still apply.
        OnClose();
    }

    [Command("help.about")]
    void CommandHelpAbout()
    {
        OptionsWindow.ShowOptions(typeof(AboutPage), null, false);
    }

    [Command("help.guides")]
    void CommandHelpGuides()
    {
        Platform.OpenURL(StringDecoder.GetString(1409985602));
    }

    [Command("help.community")]
    void CommandHelpCommunityForum()
    {
        Platform.OpenURL(StringDecoder.GetString(1409985644));
    }

    [Command("help.support")]
    void CommandHelpSupportForum()
    {
        Platform.OpenURL(StringDecoder.GetString(1409985695));
    }

    [Command("help.videos")]
    void CommandHelpVideos()
    {
        Platform.OpenURL(StringDecoder.GetString(1409985736));
    }

    /// <summary>
    /// The options page follows the command's target: node trees open the list page, aliased
    /// channels the MIDI page, and anything else opens the options with no page chosen.
    /// </summary>
    [Command("tools.options")]
    void CommandToolsOptions(string id, object target)
    {
        Type page = null;
        if (target is INodeTree)
            page = typeof(ListOptionsPage);
        else if (target is IAliasedChannel)
            page = typeof(MidiOptionsPage);

        OptionsWindow.ShowOptions(page, target, false);
    }

    [Command("tools.audioPorts")]
    void CommandToolsAudioPorts(string id, object target)
    {
        OptionsWindow.ShowOptions(typeof(ListOptionsPage), target as INodeTree, false);
    }

    [Command("tools.midiPorts")]
    void CommandToolsMidiPorts(string id, object target)
    {
        OptionsWindow.ShowOptions(typeof(MidiOptionsPage), target as IAliasedChannel, false);
    }

    public void NotifyMidiRouteChanged()
    {
        MidiRouteChanged?.Invoke();
    }

    /// <summary>
    /// The crash check's fifth option forces OpenGL off. The renderer installed on the view host is
    /// OpenGL or Skia according to EnableOpenGLRendering, and the choice is logged.
    /// </summary>
    void UpdateRenderer()
    {
        if (OptionsDialog2.FifthOptionChecked)
        {
            EnableOpenGLRendering = false;
        }

        if (EnableOpenGLRendering)
        {
            AppLogger.Log("Using OpenGL renderer");
            (Client as ViewHost).Renderer = new OpenGLClientRenderer();
            return;
        }

        AppLogger.Log("Using skia renderer");
        (Client as ViewHost).Renderer = new SkiaClientRenderer();
    }

    /// <summary>
    /// A toggle. A running engine, or one whose last start threw, is stopped; otherwise it starts,
    /// and a failed start shows the exception.
    /// </summary>
    [Command("tools.startStopEngine")]
    void CommandToolsStartEngine()
    {
        var app = AppHost.GetInstance();
        if (app.IsEngineStarted() || app.GetEngineStartupException() != null)
        {
            app.StopEngine();
            return;
        }

        app.StartEngine();
        if (app.GetEngineStartupException() != null)
        {
            MessageBox.Error(app.GetEngineStartupException());
        }
    }

    /// <summary>
    /// The quick and full scans differ only in the flag passed to ScanPlugins.
    /// </summary>
    [Command("tools.scanPluginsQuick")]
    void CommandToolsScanPluginsQuick()
    {
        AppHost.GetInstance().GetPluginCache().ScanPlugins(true);
    }

    [Command("tools.scanPluginsFull")]
    void CommandToolsScanPluginsFull()
    {
        AppHost.GetInstance().GetPluginCache().ScanPlugins(false);
    }

    [CommandState("tools.startStopEngine")]
    CommandState CommandToolsStartEngineState()
    {
        if (!AppHost.GetInstance().IsEngineStarted())
            return default;
        return CommandState.Checked;
    }

    /// <summary>
    /// Shows the side panel on the set list tab and moves focus to its monitor panel.
    /// </summary>
    [Command("view.setList")]
    void CommandTogglePlaylistVisibility()
    {
        m_View.GetBrowserView().SelectTab(SidePanelTab.SetList);
        m_View.GetBrowserView().Gone = false;
        m_View.GetBrowserView().GetMonitorPanel().TakeFocus(false);
    }

    /// <summary>
    /// Opens the settings panel and grows it to at least its minimum height, so a panel collapsed
    /// to nothing becomes visible before it takes focus.
    /// </summary>
    [Command("view.songParts")]
    void CommandToggleSongPartsVisibility()
    {
        var sp = m_View.GetBrowserView().GetSettingsPanel();
        sp.Gone = false;

        m_View.GetBrowserView().SelectTab(SidePanelTab.SetList);
        m_View.GetBrowserView().Gone = false;
        if (sp.Height <= sp.MinHeight.Value)
            sp.Height = sp.MinHeight.Value;
        sp.TakeFocus(false);
    }

    [Command("view.states")]
    void CommandStates()
    {
        m_View.GetBrowserView().SelectTab(SidePanelTab.States);
        m_View.GetBrowserView().Gone = false;
        m_View.GetBrowserView().GetPendingPanel().TakeFocus(false);
    }

    /// <summary>
    /// Like view.states, but the logger panel is shown and focused.
    /// </summary>
    [Command("view.stateBehaviours")]
    void CommandStateBehaviours()
    {
        m_View.GetBrowserView().GetLoggerPanel().Gone = false;
        m_View.GetBrowserView().SelectTab(SidePanelTab.States);
        m_View.GetBrowserView().Gone = false;
        m_View.GetBrowserView().GetLoggerPanel().TakeFocus(false);
    }

    [Command("view.recordings")]
    void CommandRecordings()
    {
        m_View.GetBrowserView().SelectTab(SidePanelTab.Recordings);
        m_View.GetBrowserView().Gone = false;
        m_View.GetBrowserView().GetPlanPanel().TakeFocus(false);
    }

    /// <summary>
    /// Like view.recordings, but the visualizer panel is shown and focused.
    /// </summary>
    [Command("view.recorderPorts")]
    void CommandRecordingPortSets()
    {
        m_View.GetBrowserView().GetVisualizerPanel().Gone = false;
        m_View.GetBrowserView().SelectTab(SidePanelTab.Recordings);
        m_View.GetBrowserView().Gone = false;
        m_View.GetBrowserView().GetVisualizerPanel().TakeFocus(false);
    }

    [Command("view.monitorPanel")]
    void CommandMonitorPanel()
    {
        m_View.GetBrowserView().SelectTab(SidePanelTab.Monitor);
        m_View.GetBrowserView().Gone = false;
        m_View.GetBrowserView().GetMidiPanel().TakeFocus(false);
    }

    [Command("view.timeline")]
    void ViewTimeline()
    {
        m_View.GetInspectorView().Gone = false;
        m_View.GetInspectorView().TakeFocus(false);
    }

    /// <summary>
    /// Hiding the timeline hands focus back to the active panel, so focus does not stay on a hidden
    /// view.
    /// </summary>
    [Command("view.hideTimeline")]
    void ViewTimelineHide()
    {
        if (!m_View.GetInspectorView().Gone)
        {
            m_View.GetInspectorView().Gone = true;
            FocusActivePanel();
        }
    }

    [Command("view.toggleTimeline")]
    void ViewTimelineToggle()
    {
        if (m_View.GetInspectorView().Gone)
            ViewTimeline();
        else
            ViewTimelineHide();
    }

    [Command("view.metronome")]
    void ViewMetronome()
    {
        m_View.GetThirdView().Gone = false;
        m_View.GetThirdView().TakeFocus(false);
    }

    [Command("view.hideMetronome")]
    void ViewMetronomeHide()
    {
        if (!m_View.GetThirdView().Gone)
        {
            m_View.GetThirdView().Gone = true;
            FocusActivePanel();
        }
    }

    [Command("view.toggleMetronome")]
    void ViewMetronomeToggle()
    {
        if (m_View.GetThirdView().Gone)
            ViewMetronome();
        else
            ViewMetronomeHide();
    }

    /// <summary>
    /// Warns once that the menu stays reachable while hidden. The warning is recorded in the host's
    /// ShownUserWarnings, so it does not repeat.
    /// </summary>
    private void CheckMenuIsAvailable()
    {
        var app = AppHost.GetInstance();
        if (!IsMenuBarVisible() && (app.ShownUserWarnings & UserWarnings.UseAltToShowMenu) != UserWarnings.UseAltToShowMenu)
        {
            MessageBox.Warning(Localizer.Translate(StringDecoder.GetString(1409986362), null));
            app.ShownUserWarnings |= UserWarnings.UseAltToShowMenu;
        }
    }

    [Command("view.menuBar")]
    void CommandMenuBar()
    {
        SetMenuBarVisible(true);
    }

    [Command("view.hideMenuBar")]
    void CommandMenuBarHide()
    {
        SetMenuBarVisible(false);
        CheckMenuIsAvailable();
    }

    [Command("view.toggleMenuBar")]
    void CommandMenuBarToggle()
    {
        SetMenuBarVisible(!IsMenuBarVisible());
        CheckMenuIsAvailable();
    }

    public bool IsMenuBarVisible()
    {
        return !m_MenuBar.Gone;
    }

    public void SetMenuBarVisible(bool value)
    {
        m_MenuBar.Gone = !value;
    }

    public Menu GetMenu()
    {
        return m_MenuBar.Menu;
    }

    [CommandState("view.toggleMenuBar")]
    CommandState CommandMenuBarState()
    {
        if (!IsMenuBarVisible())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("view.toolBar")]
    void CommandToolBar()
    {
        m_View.GetMasterGainLevelsView().Gone = false;
    }

    [Command("view.hideToolbar")]
    void CommandToolBarHide()
    {
        m_View.GetMasterGainLevelsView().Gone = true;
    }

    [Command("view.toggleToolbar")]
    void CommandToolBarToggle()
    {
        m_View.GetMasterGainLevelsView().Gone = !m_View.GetMasterGainLevelsView().Gone;
    }

    [CommandState("view.toggleToolbar")]
    CommandState CommandToolBarState()
    {
        if (!m_View.GetMasterGainLevelsView().Gone)
            return CommandState.Checked;
        return CommandState.Enabled;
    }

    [Command("view.liveMode")]
    void CommandLiveMode()
    {
        SetLiveMode(true);
    }

    [Command("view.hideLiveMode")]
    void CommandHideLiveMode()
    {
        SetLiveMode(false);
    }

    [Command("view.toggleLiveMode")]
    void CommandToggleLiveMode()
    {
        SetLiveMode(!IsLiveMode());
    }

    [CommandState("view.toggleLiveMode")]
    CommandState CommandToggleLiveModeState()
    {
        if (!IsLiveMode())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("view.pointerLockOn")]
    void CommandPointerLockOn()
    {
        SetPointerLockEnabled(true);
    }

    [Command("view.pointerLockOff")]
    void CommandPointerLockOff()
    {
        SetPointerLockEnabled(false);
    }

    [Command("view.togglePointerLock")]
    void CommandTogglePointerLock()
    {
        SetPointerLockEnabled(!IsPointerLockEnabled());
    }

    [CommandState("view.togglePointerLock")]
    CommandState CommandTogglePointerLockState()
    {
        if (!IsPointerLockEnabled())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("view.controllerBar")]
    void CommandControllerBar()
    {
        SetControllerBarVisible(true);
    }

    [Command("view.hideControllerBar")]
    void CommandControllerBarHide()
    {
        SetControllerBarVisible(false);
    }

    [Command("view.toggleControllerBar")]
    void CommandControllerBarToggle()
    {
        SetControllerBarVisible(!IsControllerBarVisible());
    }

    [CommandState("view.toggleControllerBar")]
    CommandState CommandControllerBarState()
    {
        if (!IsControllerBarVisible())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("view.tickerBar")]
    void CommandTickerBar()
    {
        m_View.GetFourthView().Gone = false;
        m_View.GetFourthView().TakeFocus(false);
    }

    [Command("view.hideTickerBar")]
    void CommandTickerBarHide()
    {
        if (!m_View.GetFourthView().Gone)
        {
            m_View.GetFourthView().Gone = true;
            FocusActivePanel();
        }
    }

    [Command("view.toggleTickerBar")]
    void CommandTickerBarToggle()
    {
        m_View.GetFourthView().Gone = !m_View.GetFourthView().Gone;
        if (m_View.GetFourthView().Gone)
        {
            FocusActivePanel();
        }
    }

    [Command("view.sidePanel")]
    void CommandSidePanel()
    {
        m_View.GetBrowserView().Gone = false;
        m_View.GetBrowserView().TakeFocus(false);
    }

    [Command("view.hideSidePanel")]
    void CommandSidePanelHide()
    {
        if (!m_View.GetBrowserView().Gone)
        {
            m_View.GetBrowserView().Gone = true;
            FocusActivePanel();
        }
    }

    [Command("view.toggleSidePanel")]
    void CommandSidePanelToggle()
    {
        if (m_View.GetBrowserView().Gone)
            CommandSidePanel();
        else
            CommandSidePanelHide();
    }

    [Command("control.play", ContextSensitive = false)]
    void CommandTogglePlay()
    {
        AppHost.GetInstance().GetTransport().Play();
    }

    [Command("control.pause", ContextSensitive = false)]
    void CommandTogglePause()
    {
        AppHost.GetInstance().GetTransport().Pause();
    }

    [Command("control.stop", ContextSensitive = false)]
    void CommandToggleStop()
    {
        AppHost.GetInstance().GetTransport().Next();
    }

    [Command("control.loopMode", ContextSensitive = false)]
    void CommandToggleLoopPlay()
    {
        ButtonExtensions.RefreshItemText(AppHost.GetInstance().GetTransport().GetCurrentItem());
    }

    [Command("control.togglePlayStop", ContextSensitive = false)]
    void CommandTogglePlayStop()
    {
        AppHost.GetInstance().GetTransport().Stop();
    }

    [Command("control.togglePlayPause", ContextSensitive = false)]
    void CommandTogglePlayPause()
    {
        AppHost.GetInstance().GetTransport().Previous();
    }

    /// <summary>
    /// With no transport, or when IsPlaying is false, the state adds Disabled to Enabled. Otherwise
    /// Checked is added only in the Playing state.
    /// </summary>
    [CommandState("control.play")]
    CommandState CommandTogglePlayState()
    {
        var transport = AppHost.GetInstance().GetTransport();
        if (transport == null || !transport.IsPlaying())
            return CommandState.Enabled | CommandState.Disabled;

        if (transport.GetTransportState() == TransportState.Playing)
            return CommandState.Enabled | CommandState.Checked;
        else
            return CommandState.Enabled;
    }

    [CommandState("control.pause")]
    CommandState CommandTogglePauseState()
    {
        var transport = AppHost.GetInstance().GetTransport();
        if (transport == null || !transport.IsPlaying())
            return CommandState.Enabled | CommandState.Disabled;

        if (transport.GetTransportState() == TransportState.Paused)
            return CommandState.Enabled | CommandState.Checked;
        else
            return CommandState.Enabled;
    }

    [CommandState("control.stop")]
    CommandState CommandToggleStopState()
    {
        var transport = AppHost.GetInstance().GetTransport();
        if (transport == null || !transport.IsPlaying())
            return CommandState.Enabled | CommandState.Disabled;

        return CommandState.Enabled;
    }

    /// <summary>
    /// Both toggle commands share one state: enabled, plus Disabled when there is no transport or
    /// IsPlaying is false.
    /// </summary>
    [CommandState("control.togglePlayStop")]
    [CommandState("control.togglePlayPause")]
    CommandState CommandTogglePlayStopPauseState()
    {
        var transport = AppHost.GetInstance().GetTransport();
        return CommandState.Enabled | (transport == null || !transport.IsPlaying() ? CommandState.Disabled : default);
    }

    public Song GetCurrentSong()
    {
        return AppHost.GetInstance().GetCurrentSong();
    }

    public Playlist GetCurrentSetList()
    {
        return AppHost.GetInstance().GetCurrentRack();
    }

    public object GetSelection()
    {
        return m_Selection;
    }

    /// <summary>
    /// Setting the same reference does nothing. A real change raises SelectionChanged and then
    /// notifies the host.
    /// </summary>
    public void SetSelection(object value)
    {
        if (m_Selection == value)
            return;

        m_Selection = value;
        if (SelectionChanged != null)
            SelectionChanged.Invoke();
        AppHost.GetInstance().NotifySelectionChanged();
    }

    /// <summary>
    /// The navigation handlers below receive their command id. An id ending with the decoded suffix
    /// loads Instant; any other loads Delayed.
    /// </summary>
    private static LoadMode LoadModeFromCommandID(string modeString)
    {
        if (!modeString.EndsWith(StringDecoder.GetString(1410069488)))
            return LoadMode.Delayed;
        return LoadMode.Instant;
    }

    [Command("control.nextSongOrPartInstant")]
    [Command("control.nextSongOrPart")]
    void CommandNextSongOrPart(string modeString)
    {
        // Steps the playlist by one entry, with wrapping from the host's WrapAtEndOfSetList.
        Playlist.RequestTrackStep(LoadTarget.User, 1, LoadModeFromCommandID(modeString), AppHost.GetInstance().WrapAtEndOfSetList, null);
    }

    [Command("control.previousSongOrPartInstant")]
    [Command("control.previousSongOrPart")]
    void CommandPreviousSongOrPart(string modeString)
    {
        Playlist.RequestTrackStep(LoadTarget.User, -1, LoadModeFromCommandID(modeString), AppHost.GetInstance().WrapAtEndOfSetList, null);
    }

    [Command("control.nextSongPartInstant")]
    [Command("control.nextSongPart")]
    [Command("control.nextStateInstant")]
    [Command("control.nextState")]
    void CommandNextStateOrSongPart(string modeString)
    {
        // Steps the song's state by one; wrapping follows the song's own WrapsAtEnd.
        GetCurrentSong()?.LoadAdjacentState(1, LoadModeFromCommandID(modeString), GetCurrentSong().WrapsAtEnd(), null);
    }

    [Command("control.previousSongPartInstant")]
    [Command("control.previousSongPart")]
    [Command("control.previousStateInstant")]
    [Command("control.previousState")]
    void CommandPreviousStateOrSongPart(string modeString)
    {
        GetCurrentSong()?.LoadAdjacentState(-1, LoadModeFromCommandID(modeString), GetCurrentSong().WrapsAtEnd(), null);
    }

    [Command("control.firstSongPartInstant")]
    [Command("control.firstSongPart")]
    [Command("control.firstStateInstant")]
    [Command("control.firstState")]
    void CommandFirstStateOrSongPart(string modeString)
    {
        GetCurrentSong()?.LoadFirstState(LoadModeFromCommandID(modeString), null);
    }

    [Command("control.lastSongPartInstant")]
    [Command("control.lastSongPart")]
    [Command("control.lastStateInstant")]
    [Command("control.lastState")]
    void CommandLastStateOrSongPart(string modeString)
    {
        GetCurrentSong()?.LoadLastState(LoadModeFromCommandID(modeString), null);
    }

    [Command("control.nextSongInstant")]
    [Command("control.nextSong")]
    void CommandNextSetListSong(string modeString)
    {
        // These loads carry LoadTarget.SetList, so the save check in the track change filter uses
        // AutoSaveSongsFromSetList.
        GetCurrentSetList()?.LoadAdjacentTrack(LoadTarget.SetList, 1, LoadModeFromCommandID(modeString), AppHost.GetInstance().WrapAtEndOfSetList, StringDecoder.GetString(1410044173), null);
    }

    [Command("control.previousSongInstant")]
    [Command("control.previousSong")]
    void CommandPreviousSetListSong(string modeString)
    {
        GetCurrentSetList()?.LoadAdjacentTrack(LoadTarget.SetList, -1, LoadModeFromCommandID(modeString), AppHost.GetInstance().WrapAtEndOfSetList, StringDecoder.GetString(1410044173), null);
    }

    [Command("control.firstSongInstant")]
    [Command("control.firstSong")]
    void CommandFirstSetListSong(string modeString)
    {
        GetCurrentSetList()?.LoadFirstTrack(LoadTarget.SetList, LoadModeFromCommandID(modeString), null);
    }

    [Command("control.lastSongInstant")]
    [Command("control.lastSong")]
    void CommandLastSetListSong(string modeString)
    {
        GetCurrentSetList()?.LoadLastTrack(LoadTarget.SetList, LoadModeFromCommandID(modeString), null);
    }

    [Command("control.nextPreset")]
    void CommandNextPreset()
    {
        var list = AppHost.GetInstance().CurrentSelectionProvider.Invoke() as IIndexedList;
        if (list == null)
            return;

        if (list.GetItemCount() + 1 < list.GetCurrentIndex())
        {
            list.SetCurrentIndex(list.GetItemCount() + 1);
        }
    }

    [Command("control.previousPreset")]
    void CommandPreviousPreset()
    {
        var list = AppHost.GetInstance().CurrentSelectionProvider.Invoke() as IIndexedList;
        if (list == null)
            return;

        if (list.GetItemCount() > 0)
        {
            list.SetCurrentIndex(list.GetItemCount() - 1);
        }
    }

    [Command("control.firstPreset")]
    void CommandFirstPreset()
    {
        var list = AppHost.GetInstance().CurrentSelectionProvider.Invoke() as IIndexedList;
        if (list == null)
            return;

        list.SetCurrentIndex(0);
    }

    [Command("control.lastPreset")]
    void CommandLastPreset()
    {
        var list = AppHost.GetInstance().CurrentSelectionProvider.Invoke() as IIndexedList;
        if (list == null)
            return;

        list.SetCurrentIndex(list.GetCurrentIndex() - 1);
    }

    [Command("tools.allSoundsOff")]
    void CommandAllSoundsOff()
    {
        AppHost.GetInstance().AllSoundsOff();
    }

    [Command("tools.resetAll")]
    void CommandResetAll()
    {
        AppHost.GetInstance().ResetAll();
    }

    /// <summary>
    /// Collects every held note and controller from each audio input device, one line each with the
    /// device label and channel. Notes are formatted by NoteNumbers, which uses the octave offset
    /// from Formatting. When nothing is held, a short message is shown.
    /// </summary>
    [Command("tools.showHeldNotes")]
    void CommandShowHeldNotes()
    {
        // Build a list of all held notes and controllers
        var sb = new System.Text.StringBuilder();
        foreach (var md in AppHost.GetInstance().GetAudioInputDevices())
        {
            md.EnumHeldEvents((channel, noteOrController, isController) =>
            {
                if (isController)
                    sb.Append(String.Format("{0} - Channel {1} Controller {2}\n", md.GetLabel(), channel, noteOrController));
                else
                    sb.Append(String.Format("{0} - Channel {1} Note {2}\n", md.GetLabel(), channel, NoteNumbers.FormatNumbered(noteOrController)));
            });
        }

        if (sb.Length == 0)
        {
            MessageBox.Information("No currently held notes");
            return;
        }

        MessageBox.Information(sb.ToString());
    }

    [Command("edit.setTranspose")]
    void CommandSetTranspose()
    {
        TransposeDialog.ShowInstance();
    }

    /// <summary>
    /// Switches the quick controller on, and opens the command list in the name field when the
    /// controller shows no menu of its own.
    /// </summary>
    [Command("view.quickController")]
    void CommandQuickController()
    {
        QuickController.SetMode(QuickController.InputMode.Active);
        if (!QuickController.ShowMenu)
        {
            m_View.GetMasterGainLevelsView().GetNameField().ShowCommandList();
        }
    }

    /// <summary>
    /// True when the focused view or one of its ancestors is an IPathChecker that accepts the given
    /// path.
    /// </summary>
    bool IsContextInFocus(string context)
    {
        for (var w = m_View.ActiveFocusedView; w != null; w = w.Superview)
        {
            var checker = w as IPathChecker;
            if (checker != null && checker.IsValidPath(context))
                return true;
        }

        return false;
    }

    [Command("control.selectMasterTransport")]
    void CommandSelectMasterTransport()
    {
        m_View.GetMasterGainLevelsView().ShowSongMenu();
    }

    [Command("control.countdown.show")]
    void CommandCountdownShow()
    {
        m_View.GetMasterGainLevelsView().ShowPopupIfClosed();
    }

    [Command("control.countdown.start")]
    void CommandCountdownStart()
    {
        AppHost.GetInstance().CountdownTimer.Start();
    }

    /// <summary>
    /// Restart is stop followed by start.
    /// </summary>
    [Command("control.countdown.restart")]
    void CommandCountdownRestart()
    {
        AppHost.GetInstance().CountdownTimer.Stop();
        AppHost.GetInstance().CountdownTimer.Start();
    }

    [Command("control.countdown.pause")]
    void CommandCountdownPause()
    {
        AppHost.GetInstance().CountdownTimer.Pause();
    }

    [Command("control.countdown.stop")]
    void CommandCountdownStop()
    {
        AppHost.GetInstance().CountdownTimer.Stop();
    }

    [Json("timelinePanel", KeepInstance = true)]
    public TimelinePanel TimelinePanel
    {
        get
        {
            return m_View.GetInspectorView();
        }
        set
        {
        }
    }

    [Json("statusPanel", KeepInstance = true)]
    public QuickControlBar StatusPanel
    {
        get
        {
            return m_View.GetMasterGainLevelsView().GetNameField();
        }
        set
        {
            // Ignore, previously the status panel was a dockable panel
        }
    }

    /// <summary>
    /// Starting a recording is gated by RecordingListPanel.CheckRecordingAllowed. Stopping is never
    /// gated.
    /// </summary>
    [Command("control.startRecording")]
    void CommandStartRecording()
    {
        if (RecordingListPanel.CheckRecordingAllowed())
            AppHost.GetInstance().GetRecordingSettings().TryAutoRecord();
    }

    [Command("control.stopRecording")]
    void CommandStopRecording()
    {
        AppHost.GetInstance().GetRecordingSettings().ResumeRecording();
    }

    /// <summary>
    /// While busy, it calls ResumeRecording; otherwise it tries to start, subject to the same
    /// permission check.
    /// </summary>
    [Command("control.toggleRecord")]
    void CommandToggleRecord()
    {
        var rw = AppHost.GetInstance().GetRecordingSettings();
        if (rw.IsBusy())
            rw.ResumeRecording();
        else if (RecordingListPanel.CheckRecordingAllowed())
            rw.TryAutoRecord();
    }

    [CommandState("control.toggleRecord")]
    CommandState CommandToggleRecordState()
    {
        return AppHost.GetInstance().GetRecordingSettings().IsBusy() ? CommandState.Enabled | CommandState.Checked : CommandState.Enabled;
    }

    [Command("control.enableAutoRecord")]
    void CommandEnableAutoRecord()
    {
        if (!RecordingListPanel.CheckRecordingAllowed())
            return;
        AppHost.GetInstance().GetRecordingSettings().SetAutoRecordArmed(true);
    }

    [Command("control.disableAutoRecord")]
    void CommandDisableAutoRecord()
    {
        AppHost.GetInstance().GetRecordingSettings().SetAutoRecordArmed(false);
    }

    /// <summary>
    /// The permission check applies only when arming, so disarming always works.
    /// </summary>
    [Command("control.toggleAutoRecord")]
    void CommandToggleAutoRecord()
    {
        var recording = AppHost.GetInstance().GetRecordingSettings();
        if (!recording.IsAutoRecordArmed() && !RecordingListPanel.CheckRecordingAllowed())
            return;
        recording.SetAutoRecordArmed(!recording.IsAutoRecordArmed());
    }

    [CommandState("control.toggleAutoRecord")]
    CommandState CommandToggleAutoRecordState()
    {
        if (AppHost.GetInstance().GetRecordingSettings().IsAutoRecordArmed())
            return CommandState.Enabled | CommandState.Checked;
        return CommandState.Enabled;
    }

    [Command("control.toggleMetronomeMeasureSound")]
    void CommandToggleMetronomeMeasureSound()
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song != null)
            song.Metronome.SetMeasureSoundsEnabled(!song.Metronome.GetMeasureSoundsEnabled());
    }

    [CommandState("control.toggleMetronomeMeasureSound")]
    CommandState ToggleMetronomeMeasureSoundState()
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null)
            return CommandState.Disabled;

        if (song.Metronome.GetMeasureSoundsEnabled())
            return CommandState.Enabled | CommandState.Checked;

        return CommandState.Enabled;
    }

    // The background rack is the global pre-song rack (its settings file is read as this one's).
    [Command("view.globalPreRack")]
    [Command("view.backgroundRack")]
    void CommandGlobalPreRack()
    {
        GetActiveRack().GetOrCreateRackTab(AppHost.GetInstance().GetGlobalPreRack(), RackViewMode.Any);
    }

    [Command("view.globalPostRack")]
    void CommandGlobalPostRack()
    {
        GetActiveRack().GetOrCreateRackTab(AppHost.GetInstance().GetGlobalPostRack(), RackViewMode.Any);
    }

    /// <summary>
    /// Changes the main input's transpose by one step per call; this method applies no limit.
    /// </summary>
    [Command("control.transposeUp")]
    void CommandTransposeUp()
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song != null)
        {
            var t = song.GetMainInput();
            var v = t.GetTranspose();
            t.SetTranspose(v + 1);
        }
    }

    [Command("control.transposeDown")]
    void CommandTransposeDown()
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song != null)
        {
            var t = song.GetMainInput();
            var v = t.GetTranspose();
            t.SetTranspose(v - 1);
        }
    }

    [Command("view.hideActivePanel")]
    void CommandHideActivePanel()
    {
        m_View.HideFocusedView();
    }

    [CommandState("view.hideActivePanel")]
    CommandState CommandHideActivePanelState()
    {
        return m_View.GetHideCommandState();
    }

    /// <summary>
    /// Compares the current document before and after the dialog. Only a change offers a restart,
    /// which goes through RequestRestart.
    /// </summary>
    [Command("help.changeLicense")]
    void CommandUpdateLicense()
    {
        var oldLicense = AppEnvironment.GetCurrentDocument();
        var dlg = new SwappablePanelDialog(null);
        dlg.DoModal();
        if (oldLicense != AppEnvironment.GetCurrentDocument() && MessageBox.PromptYesNo(Localizer.Translate(StringDecoder.GetString(1409986484), null)))
        {
            RequestRestart();
        }
    }

    [Command("help.userPortal")]
    void CommandUserPortal()
    {
        LicenseManager.Instance.RefreshAsync();
    }

    [Command("tools.openSettingsFolder")]
    void OpenSettingsFolder()
    {
        Platform.OpenFolderInShell(AppHost.GetInstance().GetAppDataFolder());
    }

    /// <summary>
    /// Stored as the shared LinkPanel mask; the setter applies it to all panels.
    /// </summary>
    [Json("hiddenTips")]
    public TipFlag HiddenTips
    {
        get { return (TipFlag)LinkPanel.GetSharedMask(); }
        set { LinkPanel.ApplyMask((uint)value); }
    }

    /// <summary>
    /// Older boolean setting: true loads as Full, false as Values, and it always saves as false.
    /// </summary>
    [Json("enableTooltips", Deprecated = true)]
    public bool _deprecated_enableTooltips
    {
        get { return false; }
        set
        {
            TooltipsMode = value ? TooltipsMode.Full : TooltipsMode.Values;
        }
    }

    /// <summary>
    /// Mode None also turns tooltips off for the window as a whole.
    /// </summary>
    [Json("tooltipsMode")]
    public TooltipsMode TooltipsMode
    {
        get { return ValueTooltipInfo.TooltipDisplayMode; }
        set
        {
            ValueTooltipInfo.TooltipDisplayMode = value;
            EnableTooltips = value != TooltipsMode.None;
        }
    }

    [Command("help.tooltipsFull")]
    public void SetTooltipsFull()
    {
        TooltipsMode = TooltipsMode.Full;
    }

    [Command("help.tooltipsValues")]
    public void SetTooltipsValues()
    {
        TooltipsMode = TooltipsMode.Values;
    }

    [Command("help.tooltipsNone")]
    public void SetTooltipsNone()
    {
        TooltipsMode = TooltipsMode.None;
    }

    [CommandState("help.tooltipsFull")]
    public CommandState GetTooltipsFullState()
    {
        return ValueTooltipInfo.TooltipDisplayMode == TooltipsMode.Full ? CommandState.Checked : CommandState.Enabled;
    }

    [CommandState("help.tooltipsValues")]
    public CommandState GetTooltipsValuesState()
    {
        return ValueTooltipInfo.TooltipDisplayMode == TooltipsMode.Values ? CommandState.Checked : CommandState.Enabled;
    }

    [CommandState("help.tooltipsNone")]
    public CommandState GetTooltipsNoneState()
    {
        return ValueTooltipInfo.TooltipDisplayMode == TooltipsMode.None ? CommandState.Checked : CommandState.Enabled;
    }

    /// <summary>
    /// When the mask equals either of the two listed values, it is set to 0. Any other mask becomes
    /// 2147483647 (int.MaxValue). GetInAppTipsText uses the same test to choose its label.
    /// </summary>
    [Command("help.inAppTips")]
    public void ToggleInAppTips()
    {
        if (LinkPanel.GetSharedMask() == 251u || LinkPanel.GetSharedMask() == 2147483647u)
            LinkPanel.ApplyMask(0u);
        else
            LinkPanel.ApplyMask(2147483647u);
    }

    [CommandText("help.inAppTips")]
    public string GetInAppTipsText()
    {
        if (LinkPanel.GetSharedMask() == 251u || LinkPanel.GetSharedMask() == 2147483647u)
            return Localizer.Translate(StringDecoder.GetString(1409980177), null);
        else
            return Localizer.Translate(StringDecoder.GetString(1409986059), null);
    }

    public static Window GetActiveWindow()
    {
        return m_ActiveWindow;
    }

    public static void SetActiveWindow(Window value)
    {
        m_ActiveWindow = value;
    }

    [CommandState("tools.keyboardCapture")]
    CommandState CommandKeyboardCaptureState()
    {
        return m_KeyboardCaptureActive ? CommandState.Checked : default;
    }

    [Command("tools.keyboardCapture")]
    void CommandKeyboardCapture()
    {
        SetKeyboardCaptureState(!IsKeyboardCaptureActive());
    }

    [Command("control.flashTempo")]
    void CommandFlashTempo()
    {
        TempoIndicator.SetFlashEnabled(!TempoIndicator.GetFlashEnabled());
    }

    [Command("control.tapTempoSettings")]
    void CommandToolsTapTempoSettings()
    {
        var win = new TempoSettingsDialog();
        win.DoModal();
    }

    [CommandState("control.flashTempo")]
    CommandState CommandFlashTempoState()
    {
        return TempoIndicator.GetFlashEnabled() ? CommandState.Checked : CommandState.Enabled;
    }

    [Command("control.flashTempoWhenStopped")]
    void CommandFlashTempoWhenStopped()
    {
        TempoIndicator.SetFlashTempoWhenStopped(!TempoIndicator.GetFlashTempoWhenStopped());
    }

    [CommandState("control.flashTempoWhenStopped")]
    CommandState CommandFlashTempoWhenStoppedState()
    {
        return TempoIndicator.GetFlashTempoWhenStopped() ? CommandState.Checked : CommandState.Enabled;
    }

    [Command("view.togglePopups", ContextSensitive = false)]
    void ShowHideAllModelessWindows()
    {
        ToggleModelessWindows();
    }

    [Command("view.closePopups", ContextSensitive = false)]
    void CloseAllModelessWindows()
    {
        OnCloseModelessWindows();
    }

    public void FocusActivePanel()
    {
        m_View.GetActivePanel()?.TakeFocus(false);
    }

    [Command("control.tapTempo")]
    void TapTempo()
    {
        TempoIndicator.SyncMetronome();
    }

    [Json("dpiMode")]
    public DpiMode AppDpiMode
    {
        get { return m_AppDpiMode; }
        set { m_AppDpiMode = value; }
    }

    /// <summary>
    /// The renderer is reinstalled only when the value actually changes.
    /// </summary>
    [Json("enableOpenGLRendering")]
    public bool EnableOpenGLRendering
    {
        get { return m_EnableOpenGLRendering; }
        set
        {
            if (m_EnableOpenGLRendering != value)
            {
                m_EnableOpenGLRendering = value;
                UpdateRenderer();
            }
        }
    }

    [Json("processRelatedSongFiles")]
    public bool ProcessRelatedSongFiles { get; set; }

    [Command("view.profiler")]
    void CommandAppShowProfiler()
    {
        ProfilerHost.ShowWindow();
    }

    [Json("autoScrollSetList")]
    public AutoScrollBehaviour AutoScrollSetList
    {
        get { return m_AutoScrollSetList; }
        set { m_AutoScrollSetList = value; }
    }

    [Json("autoScrollSongParts")]
    public AutoScrollBehaviour AutoScrollSongParts
    {
        get { return m_AutoScrollSongParts; }
        set { m_AutoScrollSongParts = value; }
    }

    [Json("autoScrollRackStates")]
    public AutoScrollBehaviour AutoScrollRackStates
    {
        get { return m_AutoScrollRackStates; }
        set { m_AutoScrollRackStates = value; }
    }

    [Json("midiMonitorSettings")]
    public MidiMonitorFilter MidiMonitorSettings
    {
        get { return m_MidiMonitorSettings; }
        set { m_MidiMonitorSettings = value; }
    }

    [Json("recorderPortSets", Deprecated = true)]
    public Dictionary<string, string> _deprecatedRecorderPortSets
    {
        get { return m_RecorderPortSets; }
        set { m_RecorderPortSets = value; }
    }

    /// <summary>
    /// Converts the older map only while the new one is empty, so the conversion runs once. The
    /// converted entries are then saved under the new key.
    /// </summary>
    public Dictionary<string, PortRecordingOptions> GetRecorderPortSets()
    {
        // Convert old setup
        if (_deprecatedRecorderPortSets != null && m_RecorderPortSets2.Count == 0)
        {
            foreach (var kv in _deprecatedRecorderPortSets)
            {
                // Every listed name is kept in RecordPorts. Only names with an enabled MIDI input
                // port whose description matches exactly go into AutoRecordPorts.
                var names = kv.Value.Split(';');
                // A port counts as selected only when an enabled MIDI port with that description
                // exists and is an input. Names with no matching input stay in RecordPorts but
                // not in AutoRecordPorts.
                var enabledPorts = names.Where(a =>
                {
                    var n = a;
                    var source = AppHost.GetInstance().GetMidiInputPorts().FirstOrDefault(x => x.Enabled && x.Describe() == n);
                    if (source == null)
                        return false;
                    else
                        return source.IsInput();
                }).ToArray();

                m_RecorderPortSets2.Add(kv.Key, new PortRecordingOptions
                {
                    RecordPorts = names,
                    AutoRecordPorts = enabledPorts,
                });
            }
        }

        return m_RecorderPortSets2;
    }

    [Json("stateBehaviourSets", KeepInstance = true)]
    public Dictionary<string, Dictionary<string, string>> StateBehaviourSets
    {
        get { return m_StateBehaviourSets; }
        set { m_StateBehaviourSets = value; }
    }

    public bool IsFullScreen()
    {
        return FullScreen;
    }

    public void SetFullScreen(bool enable)
    {
        FullScreen = enable;
        UpdateDynamicMenus();
    }

    /// <summary>
    /// Switches the menu bar's theme class between full-screen and normal, updates the title (which
    /// sets the menu bar title in full screen), and posts the menu repaint so it runs after the
    /// current callback.
    /// </summary>
    void UpdateDynamicMenus()
    {
        m_MenuBar.ThemeClass = IsFullScreen() ? "dynamic-fullscreen" : "dynamic-normal";

        UpdateTitle();

        // Repaint the menu
        PostedCallback.Invoke(InvalidateMenuBar);
    }

    [Command("view.fullScreen")]
    void CommandFullScreen()
    {
        SetFullScreen(!IsFullScreen());
    }

    [CommandState("view.fullScreen")]
    CommandState CommandFullScreenState()
    {
        if (IsFullScreen())
            return CommandState.Checked;
        return CommandState.Enabled;
    }

    /// <summary>
    /// Persisted straight from the ColorScheme statics.
    /// </summary>
    [Json("customColors")]
    ColorScheme.ColorEntry[] CustomColors
    {
        get { return ColorScheme.GetColorEntries(); }
        set { ColorScheme.SetColorEntries(value); }
    }

    /// <summary>
    /// Setting the opacity refreshes the colors immediately.
    /// </summary>
    [Json("customColorBackgroundOpacity")]
    float CustomColorBackgroundOpacity
    {
        get { return ColorScheme.fadeAlpha; }
        set { ColorScheme.fadeAlpha = value; ColorScheme.RefreshColors(); }
    }

    /// <summary>
    /// The visible note range and note-name display are persisted straight from the on-screen
    /// keyboard.
    /// </summary>
    [Json("onscreenKeyboardRangeMin")]
    public int OnscreenKeyboardRangeMin
    {
        get { return GetKeyboardPanel().GetKeyboard().GetVisibleLow(); }
        set { GetKeyboardPanel().GetKeyboard().SetVisibleLow(value); }
    }

    [Json("onscreenKeyboardRangeMax")]
    public int OnscreenKeyboardRangeMax
    {
        get { return GetKeyboardPanel().GetKeyboard().GetVisibleHigh(); }
        set { GetKeyboardPanel().GetKeyboard().SetVisibleHigh(value); }
    }

    [Json("onscreenKeyboardShowMidiNoteNumbers")]
    public bool OnscreenKeyboardShowMidiNoteNumbers
    {
        get { return GetKeyboardPanel().GetKeyboard().GetShowNoteNames(); }
        set { GetKeyboardPanel().GetKeyboard().SetShowNoteNames(value); }
    }

    [Command("edit.globalFind")]
    public void ShowGlobalFind()
    {
        var win = new FindRoutableDialog();
        win.DoModal();
    }

    [Json("globalFindPlacement")]
    public string GlobalFindPlacement
    {
        get { return m_GlobalFindPlacement; }
        set { m_GlobalFindPlacement = value; }
    }

    [Json("globalFindColumnLayout")]
    public Dictionary<int, double> GlobalFindColumnLayout
    {
        get { return m_GlobalFindColumnLayout; }
        set { m_GlobalFindColumnLayout = value; }
    }

    [Json("usePerSongRecordingSet")]
    public bool UsePerSongRecordingSet
    {
        get { return m_UsePerSongRecordingSet; }
        set { m_UsePerSongRecordingSet = value; }
    }

    public List<string> GetRecentRecordingSets()
    {
        return StringListExtensions.RemoveInvalidEntries(m_recentRecordingSets);
    }

    /// <summary>
    /// A change adds or removes the tray icon right away.
    /// </summary>
    [Json("showTrayIcon")]
    public bool ShowTrayIcon
    {
        get { return m_ShowTrayIcon; }
        set
        {
            if (m_ShowTrayIcon != value)
            {
                m_ShowTrayIcon = value;
                UpdateNotifyIcon();
            }
        }
    }

    [Json("minimizeToTray")]
    public bool MinimizeToTray
    {
        get
        {
            return HideWhenMinimized;
        }
        set
        {
            HideWhenMinimized = value;
        }
    }

    [Command("tools.reloadTheme")]
    public void ReloadTheme()
    {
        Theme.Reload();
    }

    /// <summary>
    /// Debounces theme reloads on the UI thread. Each call within 0.1 s restarts the pending timer,
    /// so a burst of calls causes one reload after the last one.
    /// </summary>
    public void ScheduleThemeReload()
    {
        UIThread.Callback(() =>
        {
            if (m_ReloadThemeTimer == null)
            {
                m_ReloadThemeTimer = new Timer(0.1, () =>
                {
                    m_ReloadThemeTimer.Dispose();
                    m_ReloadThemeTimer = null;
                    ReloadTheme();
                }, true);
            }
            else
            {
                m_ReloadThemeTimer.Restart();
            }
        });
    }

    [Command("tools.autoRenewSubscription")]
    void CommandAppAutoRenewSubscription()
    {
        var win = new ActivationDialog(AppEnvironment.GetCurrentDocument());
        win.DoModal();
    }

    /// <summary>
    /// Shows the update dialog with made-up release data on a new UpdateChecker, leaving
    /// UpdateChecker.Instance untouched.
    /// </summary>
    [Command("tools.updateAvailable")]
    void CommandAppDebugShowUpdateAvailable()
    {
        // Populate some update info
        var checker = new UpdateChecker();
        var package = new ReleaseInfo
        {
            Build = 4999,
            ReleaseDate = "2023-09-13T15:23:11.146Z",
            SetupUrl = "https://files.example/downloads/5_x_y/Setup_5_x_y.exe",
            ZipUrl = "https://files.example/downloads/5_x_y/Package_5_x_y.zip",
        };
        var info = new ReleaseInfo2();
        info.Series = "5.x.y";
        info.ReleaseNotesUrl = "https://blog.example/";
        info.Stable = package;
        info.Experimental = package;
        checker.ReleaseInfo = info;

        // Show the dialog
        var win = new UpdateDialog(checker);
        win.DoModal();
    }

    public double GetInputPortAreaWidth()
    {
        return m_InportAreaWidth;
    }

    public void SetInputPortAreaWidth(double value)
    {
        m_InportAreaWidth = value;
        PortWiringDirty.Invoke();
    }

    public double GetOutputPortAreaWidth()
    {
        return m_OutportAreaWidth;
    }

    public void SetOutputPortAreaWidth(double value)
    {
        m_OutportAreaWidth = value;
        PortWiringDirty.Invoke();
    }

    /// <summary>
    /// A port key with no stored position reads as 0.
    /// </summary>
    public double GetPortWiringPosition(string portKey)
    {
        double value;
        if (m_PortPositions.TryGetValue(portKey, out value))
            return value;
        return 0;
    }

    public void SetPortWiringPosition(string portKey, double wiringPos)
    {
        m_PortPositions[portKey] = wiringPos;
        PortWiringDirty.Invoke();
    }

    [Json("arrangePortsOptions")]
    public LayoutSettings ArrangePortOptions
    {
        get { return m_ArrangePortOptions; }
        set { m_ArrangePortOptions = value; }
    }

    [Json("offlineRenderSettings")]
    public OfflineRenderDialog.OfflineRenderSettings OfflineRenderSettings
    {
        get { return m_OfflineRenderSettings; }
        set { m_OfflineRenderSettings = value; }
    }

    /// <summary>
    /// Adding a layout replaces any saved one with the same name. Any other layout holding the same
    /// slot Index loses it (Index -1), so each slot has at most one layout.
    /// </summary>
    private void AddSavedViewState(WindowLayoutSettings vs)
    {
        savedViewStates.RemoveAll(o => o.Name == vs.Name);
        EnumerableExtensions2.ForEachItem(savedViewStates.Where(o => o.Index == vs.Index), o => { o.Index = -1; });
        savedViewStates.Add(vs);
    }

    /// <summary>
    /// Normal mode only. The current layout is cloned and read from the window, and gets the first
    /// free slot of 0 to 9 with a numbered name. If all ten slots are taken, it keeps the default
    /// name and the clone's index. When the dialog is confirmed, it is saved and becomes the
    /// current layout.
    /// </summary>
    [Command("view.saveLayout")]
    void CommandSaveViewState()
    {
        if (IsLiveMode())
            return;

        var vs = Json.Clone(normalViewState);
        vs.ReadSettings(this);
        vs.Name = Localizer.Translate(StringDecoder.GetString(1410016354), null);

        for (int i = 0; i < 10; i++)
        {
            if (!savedViewStates.Any(o => o.Index == i))
            {
                vs.Index = i;
                vs.Name = string.Format(Localizer.Translate(StringDecoder.GetString(1409982788), null), i + 1);
                break;
            }
        }

        var win = new SlotEditDialog(vs, true);
        if (win.DoModal())
        {
            AddSavedViewState(vs);
            normalViewState = vs;
        }
    }

    /// <summary>
    /// Overwrites the saved layout that has the current layout's name with the window as it is now.
    /// It does nothing in live mode or when the current layout is unnamed.
    /// </summary>
    [Command("view.updateLayout")]
    void CommandUpdateViewState()
    {
        if (IsLiveMode())
            return;

        if (string.IsNullOrEmpty(normalViewState.Name))
            return;

        var vs = Json.Clone(normalViewState);
        vs.ReadSettings(this);
        AddSavedViewState(vs);
    }

    [CommandText("view.updateLayout")]
    string CommandUpdateViewStateText()
    {
        if (IsLiveMode() || string.IsNullOrEmpty(normalViewState.Name))
            return Localizer.Translate(StringDecoder.GetString(1409974743), null);
        else
            return string.Format(Localizer.Translate(StringDecoder.GetString(1409982810), null), normalViewState.Name);
    }

    [CommandState("view.updateLayout")]
    CommandState CommandUpdateViewStateState()
    {
        if (IsLiveMode() || string.IsNullOrEmpty(normalViewState.Name))
            return CommandState.Disabled;
        else
            return CommandState.Enabled;
    }

    [CommandState("view.saveLayout")]
    [CommandState("view.manageLayouts")]
    CommandState CommandSaveViewStateState()
    {
        if (IsLiveMode())
            return CommandState.Disabled;
        else
            return CommandState.Enabled;
    }

    [Command("view.layout1")]
    [Command("view.layout2")]
    [Command("view.layout3")]
    [Command("view.layout4")]
    [Command("view.layout5")]
    [Command("view.layout6")]
    [Command("view.layout7")]
    [Command("view.layout8")]
    [Command("view.layout9")]
    [Command("view.layout10")]
    void CommandViewState(string id)
    {
        // The slot comes from the id's last character: "view.layout3" gives 3 - 1 = 2, and
        // "view.layout10" ends in '0', giving -1, which maps to slot 9.
        var index = id[id.Length - 1] - '0' - 1;
        if (index < 0)
            index = 9;
        var vs = savedViewStates.FirstOrDefault(o => o.Index == index);
        if (vs == null)
            return;

        ActivateViewState(vs);
    }

    /// <summary>
    /// Leaves live mode first, so the chosen layout becomes the normal layout. The window placement
    /// is applied only if the layout includes it.
    /// </summary>
    void ActivateViewState(WindowLayoutSettings vs)
    {
        SetLiveMode(false);
        normalViewState = vs;
        vs.WriteSettings(this, vs.IncludeWindowPlacement);
    }

    /// <summary>
    /// Removes everything from the first separator to the end. It then adds a separator, the
    /// slotted layouts in slot order bound to the view.layoutN commands, and the unslotted ones by
    /// name, each activated by a click handler.
    /// </summary>
    public void PopulateLayoutMenu(Menu menu)
    {
        int firstSavedItem = -1;
        for (int i = 0; i < menu.Items.Count; i++)
        {
            // Once a separator is found, it and every later item are removed, and i-- keeps the
            // index on the next item.
            if (menu.Items[i] is MenuSeparator)
                firstSavedItem = i;
            if (firstSavedItem >= 0)
            {
                menu.Items.RemoveAt(i);
                i--;
            }
        }
        if (savedViewStates.Count == 0)
            return;

        menu.Items.Add(new MenuSeparator());
        foreach (var vs in savedViewStates.Where(o => o.Index >= 0).OrderBy(o => o.Index))
        {
            menu.Items.Add(new MenuItem($"&{vs.Index + 1}: {vs.Name}", $"view.layout{vs.Index + 1}"));
        }
        foreach (var vs in savedViewStates.Where(o => o.Index < 0).OrderBy(o => o.Name))
        {
            menu.Items.Add(new MenuItem(vs.Name, null)
            {
                Clicked = (sender) =>
                {
                    ActivateViewState(vs);
                }
            }
            );
        }

        ShortcutKeys.UpdateMenu(menu, false);
    }

    /// <summary>
    /// The dialog edits a clone, so cancelling leaves the saved layouts unchanged. If the current
    /// layout's name no longer exists after editing, the name is cleared.
    /// </summary>
    [Command("view.manageLayouts")]
    void CommandManageViewStates()
    {
        var win = new ShortcutsDialog(Json.Clone(savedViewStates));
        if (win.DoModal())
        {
            savedViewStates = win.GetItems();
            if (!string.IsNullOrEmpty(normalViewState.Name) && !savedViewStates.Any(IsCurrentLayout))
            {
                normalViewState.Name = null;
            }
        }
    }

    /// <summary>
    /// Same slot rules as saved layouts, but the list lives in the song's ViewState together with
    /// the name of the current tab set. The song is marked modified with the ViewState source. The
    /// song is not null here because GetCurrentTabSets returned a list.
    /// </summary>
    void AddSavedTabSet(SplitRackView.SplitLayoutState ts)
    {
        var tabSets = GetCurrentTabSets();
        if (tabSets == null)
            return;

        tabSets.RemoveAll(o => o.Name == ts.Name);
        EnumerableExtensions2.ForEachItem(tabSets.Where(x => x.Index == ts.Index), x => x.Index = -1);
        tabSets.Add(ts);

        var song = AppHost.GetInstance().GetCurrentSong();
        song.ViewState.SetValue(StringDecoder.GetString(1409982840), ts.Name);
        song.ViewState.SetValue(StringDecoder.GetString(1409982830), tabSets);
        song.MarkModified(false, ModifySource.ViewState);
    }

    /// <summary>
    /// Captures the current panel arrangement, gives it the first free slot of 0 to 9 with a
    /// numbered name, and saves it to the song once the dialog is confirmed. It does nothing
    /// without a song.
    /// </summary>
    [Command("view.saveTabSet")]
    void CommandAddTabSet()
    {
        var tabSets = GetCurrentTabSets();
        if (tabSets == null)
            return;

        var ts = m_View.SaveState(string.Empty, false);
        ts.Name = Localizer.Translate(StringDecoder.GetString(1409982864), null);

        for (int i = 0; i < 10; i++)
        {
            if (!tabSets.Any(x => x.Index == i))
            {
                ts.Index = i;
                ts.Name = string.Format(Localizer.Translate(StringDecoder.GetString(1409982886), null), i + 1);
                break;
            }
        }

        var dlg = new SlotEditDialog2(ts, true);
        if (dlg.DoModal())
        {
            AddSavedTabSet(ts);
        }
    }

    [CommandState("view.saveTabSet")]
    [CommandState("view.manageTabSets")]
    CommandState CommandTabSetState()
    {
        if (IsLiveMode())
            return CommandState.Disabled;
        else
            return CommandState.Enabled;
    }

    [Command("view.tabset1")]
    [Command("view.tabset2")]
    [Command("view.tabset3")]
    [Command("view.tabset4")]
    [Command("view.tabset5")]
    [Command("view.tabset6")]
    [Command("view.tabset7")]
    [Command("view.tabset8")]
    [Command("view.tabset9")]
    [Command("view.tabset10")]
    void CommandTabSet(string id)
    {
        // Same slot mapping as the layout commands: the last digit minus one, with '0' meaning
        // slot 9.
        var index = id[id.Length - 1] - '0' - 1;
        if (index < 0)
            index = 9;
        var tabSets = GetCurrentTabSets();
        if (tabSets == null)
            return;
        var ts = tabSets.FirstOrDefault(o => o.Index == index);
        if (ts == null)
            return;

        ActivateTabSet(ts);
    }

    /// <summary>
    /// Records the tab set's name as current on the song, then restores the arrangement in the
    /// view.
    /// </summary>
    void ActivateTabSet(SplitRackView.SplitLayoutState ts)
    {
        AppHost.GetInstance().GetCurrentSong().ViewState.SetValue(StringDecoder.GetString(1409982840), ts.Name);
        m_View.RestoreState(ts);
    }

    /// <summary>
    /// Rebuilt the same way as the layout menu, but from the current song's tab sets. Without a
    /// song, or with none saved, only the removal happens.
    /// </summary>
    public void PopulateTabSetMenu(Menu menu)
    {
        int firstSavedItem = -1;
        for (int i = 0; i < menu.Items.Count; i++)
        {
            if (menu.Items[i] is MenuSeparator)
                firstSavedItem = i;
            if (firstSavedItem >= 0)
            {
                menu.Items.RemoveAt(i);
                i--;
            }
        }
        var tabSets = GetCurrentTabSets();
        if (tabSets == null)
            return;
        if (tabSets.Count == 0)
            return;

        menu.Items.Add(new MenuSeparator());
        foreach (var vs in tabSets.Where(x => x.Index >= 0).OrderBy(x => x.Index))
        {
            menu.Items.Add(new MenuItem($"&{vs.Index + 1}: {vs.Name}", $"view.tabset{vs.Index + 1}"));
        }

        foreach (var vs in tabSets.Where(x => x.Index < 0).OrderBy(x => x.Name))
        {
            menu.Items.Add(new MenuItem(vs.Name, null)
            {
                Clicked = (sender) =>
                {
                    ActivateTabSet(vs);
                }
            }
            );
        }

        ShortcutKeys.UpdateMenu(menu, false);
    }

    /// <summary>
    /// Live mode only. If the song already has a tab set marked LiveModeSet, that one is kept.
    /// Otherwise the current arrangement is snapshotted into the window's liveModeTabSet.
    /// </summary>
    public void EnsureLiveTabSet()
    {
        if (!_liveMode)
            return;

        var tabSets = GetCurrentTabSets();
        var liveSet = tabSets?.FirstOrDefault(x => x.LiveModeSet);
        if (liveSet != null)
            return;

        liveModeTabSet = m_View.SaveState(string.Empty, true);
    }

    /// <summary>
    /// Live mode only. Priority: the song's live tab set, then the window's snapshot, then a
    /// freshly built default.
    /// </summary>
    public void ApplyLiveTabSet()
    {
        if (!_liveMode)
            return;

        var tabSets = GetCurrentTabSets();
        var ts = tabSets?.FirstOrDefault(x => x.LiveModeSet);

        if (ts == null)
            ts = liveModeTabSet;

        m_View.RestoreState(ts ?? CreateDefaultLiveModeTabSet());
    }

    /// <summary>
    /// Normal mode only. It stores the current arrangement on the song's ViewState without marking
    /// the song modified, unlike AddSavedTabSet.
    /// </summary>
    public void SaveTabSetToSong()
    {
        if (_liveMode)
            return;

        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null)
            return;

        var ts = m_View.SaveState(string.Empty, false);
        song.ViewState.SetValue(StringDecoder.GetString(1409982925), ts);
    }

    /// <summary>
    /// The current song's saved tab sets (an empty list while it has none), or null with no song.
    /// </summary>
    List<SplitRackView.SplitLayoutState> GetCurrentTabSets()
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null)
            return null;

        return song.ViewState.GetValueAs<List<SplitRackView.SplitLayoutState>>(StringDecoder.GetString(1409982830)) ?? new List<SplitRackView.SplitLayoutState>();
    }

    /// <summary>
    /// Only in normal mode. Brings back the panel arrangement SaveTabSetToSong stored on the song;
    /// with none stored, an empty one: a single panel, given the song's tab (RestoreState).
    /// </summary>
    void RestoreNormalTabSet()
    {
        if (_liveMode)
            return;

        var ts = AppHost.GetInstance().GetCurrentSong()?.ViewState.GetValueAs<SplitRackView.SplitLayoutState>(StringDecoder.GetString(1409982925));
        m_View.RestoreState(ts ?? new SplitRackView.SplitLayoutState());
    }

    public SplitRackView GetViewLayout()
    {
        return m_View;
    }

    /// <summary>
    /// A single panel with no split, whose one tab is chosen by the host's PreferRoutingDiagram. It
    /// takes no slot and has no name.
    /// </summary>
    private SplitRackView.SplitLayoutState CreateDefaultLiveModeTabSet()
    {
        var ts = new SplitRackView.SplitLayoutState();
        ts.Index = -1;
        ts.Name = null;
        ts.SplitMode = SplitMode.None;
        ts.Panels = new List<RackTabsPanel.SavedTabLayout>
        {
            new RackTabsPanel.SavedTabLayout
            {
                id = StringDecoder.GetString(1409982945),
                Tabs = new List<string>
                {
                    AppHost.GetInstance().PreferRoutingDiagram ? StringDecoder.GetString(1409982973) : StringDecoder.GetString(1409982958),
                },
                ActiveTabId = StringDecoder.GetString(1409982483),
            }
        };
        ts.ActivePanel = StringDecoder.GetString(1409982945);
        return ts;
    }

    public SplitMode GetSplitMode()
    {
        return m_View.GetSplitMode();
    }

    public void SetSplitMode(SplitMode value)
    {
        m_View.SetSplitMode(value);
    }

    public RackViewHost GetRackCommandHandler(RackDocument rack, bool activate)
    {
        return m_View.ShowRackView(rack, activate);
    }

    /// <summary>
    /// Each set-list change updates the title and pushes the current set list's path onto the
    /// recent list.
    /// </summary>
    private void OnSetListChanged()
    {
        UpdateTitle();
        if (AppHost.GetInstance().GetCurrentRack() != null)
            StringListExtensions.PushRecentPath(m_recentSetLists, AppHost.GetInstance().GetCurrentRack().GetSourcePath());
    }

    private void OnSongChanged()
    {
        UpdateTitle();
        if (AppHost.GetInstance().GetCurrentSong() != null)
            StringListExtensions.PushRecentPath(m_recentSongs, AppHost.GetInstance().GetCurrentSong().GetFilePath());
    }

    /// <summary>
    /// A recording set is remembered only when sets are not per song and the set has been saved (is
    /// not new and untitled).
    /// </summary>
    private void OnRecordingSetChanged()
    {
        UpdateTitle();
        var recordingSet = AppHost.GetInstance().GetActiveRecordingSet();
        if (!UsePerSongRecordingSet && recordingSet != null && !recordingSet.IsNewUntitled())
            StringListExtensions.PushRecentPath(m_recentRecordingSets, recordingSet.GetFilePath());
    }

    /// <summary>
    /// Runs as a song unloads: in live mode it captures the live tab set, otherwise it stores the
    /// normal arrangement on the song.
    /// </summary>
    private void OnSongChangedStoreLiveModeState()
    {
        if (AppHost.GetInstance().GetCurrentSong() != null)
        {
            if (_liveMode)
            {
                EnsureLiveTabSet();
                return;
            }

            SaveTabSetToSong();
        }
    }

    /// <summary>
    /// Clears the selection, moves the state-history and modified handlers from the previous song
    /// to the new one, and reattaches the metronome and edit views (with null when no song is
    /// loaded). It then closes the transpose dialog and restores the layout of the current mode.
    /// </summary>
    private void OnCurrentSongChanged(Song previous)
    {
        SetSelection(null);

        if (previous != null)
        {
            previous.stateHistory.RemoveHandler(OnRackStateChanged);
            previous.modifiedChanged.RemoveAction(UpdateTitle);
        }

        var song = AppHost.GetInstance().GetCurrentSong();
        if (song != null)
        {
            song.stateHistory.AddHandler(OnRackStateChanged, 0);
            song.modifiedChanged.AddAction(UpdateTitle, 0);
        }

        m_View.GetThirdView().SetMetronome(song);
        m_View.GetEditView().AttachDocument(song);
        TransposeDialog.CloseInstance();

        if (song != null)
        {
            if (_liveMode)
            {
                ApplyLiveTabSet();
                return;
            }

            RestoreNormalTabSet();
        }
    }

    /// <summary>
    /// Moves the reorder, dirty and track-change hooks from the previous set list to the new one.
    /// The previous set list's filter is cleared so it no longer opens songs through this window.
    /// </summary>
    private void OnCurrentSetListChanged(Playlist previous)
    {
        if (previous != null)
        {
            previous.ReorderedItems.RemoveHandler(OnSetListItemChanged);
            previous.TrackChangeFilter = null;
            previous.DirtyChanged.RemoveAction(UpdateTitle);
        }

        var setList = AppHost.GetInstance().GetCurrentRack();
        if (setList != null)
        {
            setList.ReorderedItems.AddHandler(OnSetListItemChanged, 0);
            // Decides whether a set-list track change goes ahead. Only switching to a different
            // song file asks to save, using the request's source. The song is then opened with the
            // entry, and any exception shows an error and cancels the change.
            setList.TrackChangeFilter = (source, performance, setListEntry) =>
            {
                try
                {
                    if (GetCurrentSong() != null && GetCurrentSong().GetFilePath() != performance.GetSongFilePath() && !ConfirmSaveSongs(source))
                        return false;

                    return AppHost.GetInstance().OpenSong(performance.GetSongFilePath(), setListEntry);
                }
                catch (Exception x)
                {
                    MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409987125), null), performance.GetSongFilePath()), x);
                    return false;
                }
            };
            setList.DirtyChanged.AddAction(UpdateTitle, 0);
        }

        UpdateTitle();
    }

    object GetObjectForFocusRing()
    {
        return GetSelection();
    }

    object GetInactiveFocusedObject()
    {
        return m_View.InactiveFocusedView;
    }

    /// <summary>
    /// Parent chain for command bubbling: a view leads to its superview, the root view or null
    /// leads to this window, this window leads to the rack router, and the router leads to null.
    /// Any other object is cast to View.
    /// </summary>
    object GetObjectFocusParent(object o)
    {
        if (o == m_RackCommandRouter)
            return null;
        if (o == this)
            return m_RackCommandRouter;
        if (o == m_View || o == null)
            return this;

        return ((View)o).Superview;
    }

    /// <summary>
    /// An editor that is not open is always shown floating. A floating request with a secondary
    /// observer only attaches it, on takeFocus. A docked observer whose visibility disagrees is
    /// deactivated, and one that agrees is attached on takeFocus, which ends the call. Otherwise a
    /// docked request opens a plugin tab in the active rack, and anything else shows the editor
    /// window.
    /// </summary>
    private void OnEditorPanelVisibilitySet(PluginHost host, bool floating, bool docked, bool takeFocus)
    {
        var instance = host.GetPluginInstance();
        if (instance == null)
            return;

        if (!host.GetPluginInstance().IsEditorOpen())
            floating = true;

        if (floating && instance.GetSecondaryObserver() != null)
        {
            if (takeFocus)
                instance.GetSecondaryObserver().OnAttached();
            return;
        }

        if (!floating && instance.GetPrimaryObserver() != null)
        {
            if (docked != instance.GetPrimaryObserver().IsVisible())
            {
                instance.GetPrimaryObserver().OnActiveChanged(false);
            }
            else if (takeFocus)
            {
                instance.GetPrimaryObserver().OnAttached();
                return;
            }
        }

        if (!floating && docked)
        {
            GetActiveRack().OpenPluginTab(host, takeFocus);
            return;
        }

        PluginEditorWindow.Show(host, floating);
    }

    /// <summary>
    /// Only refreshes the tray icon.
    /// </summary>
    private void OnOpenGLChanged(bool value)
    {
        UpdateNotifyIcon();
    }

    private void OnWillSwitchAwayFromSong()
    {
        SaveTabSetToSong();
    }

    /// <summary>
    /// Both handlers show the item's rack view and activate it before adding the item. If no view
    /// host is returned, nothing is added.
    /// </summary>
    private void OnPluginAdded(RoutableObject plugin)
    {
        GetRackCommandHandler(plugin.GetDocument(), true)?.AddPluginInstance(plugin);
    }

    private void OnRoutableAdded(RoutableObject2 item)
    {
        GetRackCommandHandler(item.GetRoute().GetDocument(), true)?.AddRackItem(item);
    }

    /// <summary>
    /// Exact name match against the song name saved from the previous session.
    /// </summary>
    private bool IsLastSetListSong(SongPerformance performance)
    {
        return performance.GetSongName() == m_LastSetListSong;
    }

    /// <summary>
    /// Starts the engine once and releases the timer, so it never fires twice.
    /// </summary>
    private void OnEngineStartTimer(Timer timer)
    {
        AppHost.GetInstance().StartEngine();
        m_EngineStartTimer?.Dispose();
        m_EngineStartTimer = null;
    }

    private void InvalidateMenuBar()
    {
        m_MenuBar.Invalidate();
    }

    /// <summary>
    /// Layouts are identified by name alone.
    /// </summary>
    private bool IsCurrentLayout(WindowLayoutSettings layout)
    {
        return layout.Name == normalViewState.Name;
    }

    /// <summary>
    /// Persisted form of one shortcut difference. It copies key, id and the deleted flag both ways,
    /// and deleted records a default binding that the user removed.
    /// </summary>
    public sealed class UserShortcutKeyEntry
    {
        [Json("key")]
        public string Key;

        [Json("id")]
        public string id;

        [Json("deleted")]
        public bool deleted;

        public ShortcutKey ToShortcutKey()
        {
            return new ShortcutKey { Key = Key, id = id, deleted = deleted };
        }

        public static UserShortcutKeyEntry FromShortcutKey(ShortcutKey key)
        {
            return new UserShortcutKeyEntry { Key = key.Key, id = key.id, deleted = key.deleted };
        }
    }

    /// <summary>
    /// Container for the scheme and the user's key differences, persisted as "userHotKeys".
    /// </summary>
    public sealed class UserHotKeysData
    {
        [Json("scheme")]
        public ShortcutKeyScheme scheme;

        [Json("userKeys")]
        public List<UserShortcutKeyEntry> userKeys;
    }

    /// <summary>
    /// Formatting values pushed into static formatters. The constructor applies the defaults at
    /// once, and OnJsonLoaded applies the loaded values. HasChanges is true when any static differs
    /// from these values.
    /// </summary>
    public sealed class FormattingSettings : IJsonLoaded
    {
        int m_BaseProgramNumber;
        ProgramNumberFormat m_ProgramNumberFormat;
        RpnFormat m_RpnFormat;
        int m_OctaveOffset;
        TempoFormat m_TempoFormat;

        public FormattingSettings()
        {
            BaseProgramNumber = 1;
            ProgramNumberFormat = ProgramNumberFormat.SeparateBanks;
            RpnFormat = RpnFormat.Combined;
            OctaveOffset = 1;
            TempoFormat = TempoFormat.Auto;
            ApplyToGlobals();
        }

        [Json("baseProgramNumber")]
        public int BaseProgramNumber
        {
            get { return m_BaseProgramNumber; }
            set { m_BaseProgramNumber = value; }
        }

        /// <summary>
        /// Older boolean setting: true loads as CombinedBanks, false as SeparateBanks, and it
        /// always saves as false.
        /// </summary>
        [Json("combinedProgramBanks", Deprecated = true)]
        public bool _CombinedProgramBanks
        {
            get { return false; }
            set
            {
                if (value)
                {
                    ProgramNumberFormat = ProgramNumberFormat.CombinedBanks;
                    return;
                }
                ProgramNumberFormat = ProgramNumberFormat.SeparateBanks;
            }
        }

        [Json("programNumberFormat")]
        public ProgramNumberFormat ProgramNumberFormat
        {
            get { return m_ProgramNumberFormat; }
            set { m_ProgramNumberFormat = value; }
        }

        [Json("rpnFormat")]
        public RpnFormat RpnFormat
        {
            get { return m_RpnFormat; }
            set { m_RpnFormat = value; }
        }

        [Json("octaveOffset")]
        public int OctaveOffset
        {
            get { return m_OctaveOffset; }
            set { m_OctaveOffset = value; }
        }

        [Json("tempoFormat")]
        public TempoFormat TempoFormat
        {
            get { return m_TempoFormat; }
            set { m_TempoFormat = value; }
        }

        public bool HasChanges()
        {
            return OctaveOffset != NoteNumbers.OctaveOffset ||
                   ProgramNumberFormat != ProgramNumbers.NumberFormat ||
                   BaseProgramNumber != OneBasedValueFormatter.DisplayOffset ||
                   RpnFormat != RpnHelper.format ||
                   !(TempoFormat == TempoFormatter.GetFormat());
        }

        public void ApplyToGlobals()
        {
            NoteNumbers.OctaveOffset = OctaveOffset;
            ProgramNumbers.NumberFormat = ProgramNumberFormat;
            OneBasedValueFormatter.DisplayOffset = BaseProgramNumber;
            RpnHelper.format = RpnFormat;
            TempoFormatter.SetFormat(TempoFormat);
        }

        void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
        {
            ApplyToGlobals();
        }
    }

    /// <summary>
    /// Last stop of the bubbling chain. Listed rack commands go to the active rack view through
    /// MainWindow2.Instance; anything else returns null, which ends the search.
    /// </summary>
    private sealed class RackCommandRouter : IProvideCommandTarget
    {
        static readonly string[] RackCommands = DecodeAll(1410003179, 1410003712, 1410003744, 1410003786, 1410003833, 1410003928);

        public ICommandTarget GetCommandTarget(string command)
        {
            if (RackCommands.Contains(command))
                return MainWindow2.Instance.GetActiveRack()?.GetActiveRackView()?.GetCommandTarget(command);

            return null;
        }
    }

    /// <summary>
    /// Filled from the theme's "tray-icon" class. UpdateNotifyIcon chooses one image from engine
    /// running or stopped, combined with busy or idle.
    /// </summary>
    private class ThemeDataNotifyIcon
    {
        public Image IconBusy;
        public Image IconRunning;
        public Image IconStopped;
        public Image IconStoppedBusy;
    }

    /// <summary>
    /// An unrecognized stored value loads as LastSong.
    /// </summary>
    [JsonUnknown(StartupSongKind.LastSong)]
    public enum StartupSongKind
    {
        /// <summary>
        /// SpecifiedSong opens the configured startup file. NewSong resolves no path, so OnStart
        /// creates a new song.
        /// </summary>
        SpecifiedSong,
        NewSong,
        LastSong,
        PromptLastSong,
        FirstInSetList,
        CurrentInSetList,
    }
}
