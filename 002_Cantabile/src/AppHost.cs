// The readable copy calls this class CantabileApp (CantabileApp.Instance): one class under two names.
global using CantabileApp = AppHost;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cantabile;
using Cantabile.Core;
using Topten.JsonKit;

public sealed partial class AppHost : PerformanceSession, IBindableObjectProvider, IJsonLoaded, IJsonWriting
{
    /// <summary>
    /// Holds the host that Instance and GetInstance return. The constructor never assigns it, so it
    /// stays null until SetCurrent is called.
    /// </summary>
    private static AppHost current;
    /// <summary>
    /// Receives a formatted message for each failure caught while saving settings, saving songs or
    /// racks, opening racks, loading curve files or creating recording sets. Those paths call it
    /// without a null check, so it has to be assigned before they run.
    /// </summary>
    public Action<string> ErrorReported;
    /// <summary>
    /// Built in the constructor from this host and the variable store. It suspends, resumes and
    /// releases the song, the recording entries and embedded racks, and supplies the counts shown
    /// in the status tree.
    /// </summary>
    private NameMatcher itemManager;
    private SystemVariableStore variableStore;
    /// <summary>
    /// StopSession releases this handle only when it is non-zero, then zeroes it so a later release
    /// is skipped.
    /// </summary>
    private IntPtr engineCallbackHandle;
    /// <summary>
    /// IsEngineSuspended reports true whenever this count is not zero.
    /// </summary>
    private uint activeCount;
    private bool timingValid;
    private double lastTempo;
    private int lastNumerator;
    private int lastDenominator;
    private double lastPosition;
    private double lastDuration;
    private long lastTimestamp;
    public Func<IEnumerable<object>> GetPluginEntries;
    /// <summary>
    /// KeepInstance makes the settings loader fill the server object the constructor created
    /// instead of replacing it, so references taken earlier stay valid.
    /// </summary>
    [Json("networkServer", KeepInstance = true)]
    private StaticFileModule networkServer;
    /// <summary>
    /// Holds the documents folder returned by AppEnvironment.GetDocumentsFolder.
    /// </summary>
    private string userDataFolder;
    /// <summary>
    /// Set to the data root when DataDirectory gives one; otherwise it is a folder under the
    /// roaming application-data folder. The session-state file, the settings file and the default
    /// global rack files are all placed here.
    /// </summary>
    private string appDataFolder;
    /// <summary>
    /// Holds the dictionary parsed by the last LoadPersistedState call. It is null before that call
    /// and when no session-state file exists.
    /// </summary>
    private Dictionary<string, object> loadedPersistedValues;
    private string currentSetName;
    /// <summary>
    /// Set by StartSession and cleared by the next OnBeforeFlush. That flush raises
    /// sessionStartedEvent once per StartSession.
    /// </summary>
    private bool pendingSessionStart;
    /// <summary>
    /// True only while RunUpdate is running, including when it exits by an exception, because the
    /// finally block clears it.
    /// </summary>
    private bool isUpdating;
    /// <summary>
    /// Non-zero while an update timer is pending. OnUpdateTimer ignores any callback whose handle
    /// differs from this one, so only the latest registration acts.
    /// </summary>
    private IntPtr updateTimerHandle;
    /// <summary>
    /// Stored root-relative by SetSongsFolder and expanded again by GetSongsFolder. The settings
    /// file therefore keeps a path that still works if the data root moves.
    /// </summary>
    [Json("SongsFolder")]
    private string songsFolder;
    [Json("RacksFolder")]
    private string racksFolder;
    [Json("SetListsFolder")]
    private string setListsFolder;
    /// <summary>
    /// Unlike the other folders, this one is kept as an absolute path. It is converted to and from
    /// the root-relative form only when the StoredMediaFilesFolder property is saved or loaded.
    /// </summary>
    private string mediaFilesFolder;
    [Json("TemplatesFolder")]
    private string templatesFolder;
    /// <summary>
    /// A null value after loading makes OnJsonLoaded try to take the value from backgroundRackFile,
    /// or from a default file in the app-data folder.
    /// </summary>
    [Json("GlobalPreRackFile")]
    private string globalPreRackFile;
    [Json("BackgroundRackFile")]
    private string backgroundRackFile;
    [Json("GlobalPostRackFile")]
    private string globalPostRackFile;
    [Json("showEnvironmentPortsInRacks")]
    private bool showEnvironmentPorts;
    [Json("showLoopbackPorts")]
    private bool showLoopbackPorts;
    private bool defaultSoloControlOn;
    private MouseWheelMode mouseWheelMode;
    /// <summary>
    /// Read only when BindableObjects first builds its cached list, so states set after that call
    /// are not added to it.
    /// </summary>
    private IEnumerable<ValueBinding> songStates;
    public ShortcutCommands pluginEntryProvider;
    /// <summary>
    /// Built on the first BindableObjects call and then reused; null means not built yet.
    /// </summary>
    private List<IAliasable> bindableObjects;
    private bool isBusy;
    /// <summary>
    /// Returned both by GetMasterRack and by GetFallbackBindableProvider. Changing it through
    /// SetSongRecordingEntry raises recordingSongChanged.
    /// </summary>
    private BoundedList songRecordingEntry;
    private MetronomePlugin rackRecordingEntry;
    private Song currentSong;
    /// <summary>
    /// Optional veto consulted by OpenRack after the file is read. If it returns false, the current
    /// rack is kept; a null delegate allows every load.
    /// </summary>
    public Func<Playlist, bool> canLoadRack;
    private Playlist currentRack;
    private PluginCatalog pluginCatalog;
    private long licenseId;
    private bool werRegistrationPrompted;
    private string lastRunVersion;
    /// <summary>
    /// At most one load waits here. LoadWithMode passes false to a waiting callback before it
    /// replaces it, and CompleteDelayedLoad passes true.
    /// </summary>
    private Action<bool> delayedLoadCallback;
    /// <summary>
    /// Called by LoadWithMode with the message for the Delayed and InstantWithPopup modes, without
    /// a null check.
    /// </summary>
    public Action<string> loadRequested;
    /// <summary>
    /// The constructor sets it to post the action to the native host. ScheduleDeferredUpdate relies
    /// on it to run RunDeferredUpdate later rather than inline.
    /// </summary>
    public Action<Action> deferredInvoker;
    public Func<List<TileSize>> TimeSignaturePresets;
    public Func<List<double>> TempoPresets;
    private RecordingSettings recordingSettings;
    private IItemCollection midiHost;
    public Action<PluginHost, bool, bool, bool> trackSelectionHandler;
    private bool wrapAtEndOfSetList;
    private bool wrapAtEndOfSongStates;
    private bool wrapAtEndOfRackStates;
    private UiScaleConfig primaryGainCurve;
    private UiScaleConfig levelMeterCurve;
    private UiScaleConfig midiGainCurve;
    private List<UiScaleConfig> controlCurves;
    [Json("resourceFolder")]
    private string resourceFolder;
    /// <summary>
    /// A list of root folders separated by Path.PathSeparator. The file and folder searches check
    /// these roots and then the entry assembly's folder. It is null until SetSearchPath is called.
    /// </summary>
    private string searchPath;
    /// <summary>
    /// Coalesces requests: while it is true, ScheduleDeferredUpdate posts nothing, so a burst of
    /// calls yields one RunDeferredUpdate.
    /// </summary>
    private bool deferredUpdatePending;
    public FlashSource flashSource;
    private UserWarnings shownUserWarnings;
    [Json("usePerSongRecordingSets")]
    private bool usePerSongRecordingSets;
    /// <summary>
    /// Created lazily by the DefaultRecordingSet getter. It serves as the template cloned for songs
    /// that have no recording-set file of their own.
    /// </summary>
    private RecordingSet defaultRecordingSet;
    /// <summary>
    /// The set currently attached to the recording settings. It is changed only through
    /// SetActiveRecordingSet, which detaches the old set and attaches the new one.
    /// </summary>
    private RecordingSet activeRecordingSet;
    private bool autoOpenPlugins;
    private CountdownTimerService countdownTimer = new CountdownTimerService();
    /// <summary>
    /// Holds the exception from the last failed StartEngine. A successful start and StopEngine both
    /// reset it to null.
    /// </summary>
    private Exception engineStartupException;

    /// <summary>
    /// Runs once, before the first use of AppHost, so the type and factory registrations exist
    /// before any settings or documents are parsed.
    /// </summary>
    static AppHost()
    {
        ObjectOrNumber.EnsureInitialized();
        RoutableObject.RegisterTypes();
        RoutableObject2.RegisterJsonFactory();
        ColoredItem.RegisterFactory();
    }

    public PriorityEvent<Dictionary<string, object>> persistedStateChanged = new PriorityEvent<Dictionary<string, object>>();
    private int previousSongIndex = -1;
    private int previousStateIndex = -1;
    /// <summary>
    /// Defaults to true and is saved as musicalTransportPosition; its setter raises
    /// displayOptionsEvent on every assignment.
    /// </summary>
    private bool musicalTransportPosition = true;
    /// <summary>
    /// -1 means no set entry is current; ResetCurrentSetIndex returns it to that value and then
    /// calls UpdateSetIndex.
    /// </summary>
    private int currentSetIndex = -1;
    public PrioritizedEvent songChanged = new PrioritizedEvent();
    public PrioritizedEvent rackLoadedEvent = new PrioritizedEvent();
    public Func<object> CurrentSelectionProvider = () => null;
    private Dictionary<string, object> persistedValues = new Dictionary<string, object>();
    public PrioritizedEvent recordingSongChanged = new PrioritizedEvent();
    public PrioritizedEvent rackRecordingEntryChanged = new PrioritizedEvent();
    public PriorityEvent<string> setNameChanged = new PriorityEvent<string>();
    /// <summary>
    /// Starts true, so firstRunEvent fires on the first OnAfterFlush only; startupEvent fires on
    /// every one.
    /// </summary>
    private bool isFirstStartup = true;
    public PrioritizedEvent startupEvent = new PrioritizedEvent();
    public PrioritizedEvent beforeFlushEvent = new PrioritizedEvent();
    public PrioritizedEvent firstRunEvent = new PrioritizedEvent();
    public PrioritizedEvent sessionStartedEvent = new PrioritizedEvent();
    public PrioritizedEvent songStateRefreshed = new PrioritizedEvent();
    public PrioritizedEvent transportReset = new PrioritizedEvent();
    public PrioritizedEvent displayOptionsEvent = new PrioritizedEvent();
    private bool preferRoutingDiagram = true;
    /// <summary>
    /// Default for DelayOnResume, saved under delayOnResume.
    /// </summary>
    private int delayOnResume = 1500;
    public PrioritizedEvent persistedStateLoaded = new PrioritizedEvent();
    public PrioritizedEvent songsReordered = new PrioritizedEvent();
    public PrioritizedEvent trackEvent = new PrioritizedEvent();
    public PrioritizedEvent songStateEvent = new PrioritizedEvent();
    public PriorityEvent<Song> songChangedHandler = new PriorityEvent<Song>();
    public PrioritizedEvent songLoadedEvent = new PrioritizedEvent();
    public PriorityEvent<Song> songUnloadedHandler = new PriorityEvent<Song>();
    public PriorityEvent<Playlist> currentRackChanged = new PriorityEvent<Playlist>();
    public PrioritizedEvent rackStateEvent = new PrioritizedEvent();
    /// <summary>
    /// The primary-gain and level-meter names are read from the same encoded entry, so both start
    /// out naming the same curve.
    /// </summary>
    private string primaryGainCurveName = StringDecoder.GetString(1410045316);
    private string midiGainCurveName = StringDecoder.GetString(1410045342);
    private string levelMeterCurveName = StringDecoder.GetString(1410045316);
    public PrioritizedEvent primaryGainCurveChanged = new PrioritizedEvent();
    public PrioritizedEvent levelMeterCurveEvent = new PrioritizedEvent();
    public PriorityEvent<List<RouteConfig>> setListSongsChanged = new PriorityEvent<List<RouteConfig>>();
    public PriorityEvent<string> pathChanged = new PriorityEvent<string>();
    /// <summary>
    /// Holds weak references, so registering a warning does not keep it alive; ShowUserWarnings
    /// resets only the ones still alive.
    /// </summary>
    private WeakReferenceList<IResettable> userWarnings = new WeakReferenceList<IResettable>();
    public PrioritizedEvent userWarningEvent = new PrioritizedEvent();
    public PeakMeterTracker tempoTapState = new PeakMeterTracker();
    [Json("tempoDetector", KeepInstance = true)]
    public TempoDetector tempoDetector = new TempoDetector();
    public PriorityEvent<RecordingSet> recordingSetChanged = new PriorityEvent<RecordingSet>();
    public PrioritizedEvent recordingSetEvent = new PrioritizedEvent();
    // Actions polled while the host runs (the web server's sessions and connections), by priority.
    public PrioritizedEvent ManagedScheduler = new PrioritizedEvent();
    public PrioritizedEvent UnmanagedScheduler = new PrioritizedEvent();
    [Json("PatchListMap")]
    private Dictionary<string, string> patchListMap = new Dictionary<string, string>();
    /// <summary>
    /// Defaults to true and is saved as reopenPlugins.
    /// </summary>
    private bool reopenPlugins = true;
    public PriorityEvent<int> rackChanged = new PriorityEvent<int>();
    /// <summary>
    /// Holds the rack indices whose rackChanged event is being raised right now, so
    /// NotifyRackChanged can drop nested raises for the same index.
    /// </summary>
    private HashSet<int> rackChangeReentry = new HashSet<int>();

    /// <summary>
    /// The order of steps matters. The recording settings are created before they are registered as
    /// a persisted value, and the plugin catalog before it becomes the resolver. Each
    /// AddPersistedValue key names an object that LoadPersistedState later fills and
    /// SavePersistedState writes. The host registers itself, so its [Json] members go to the
    /// session-state file. LoadControlCurves runs before SetSearchPath is ever called, so curve
    /// files come only from the entry assembly's folder.
    /// </summary>
    public AppHost(SessionOptions options) : base(options)
    {
        // Falls back to a folder named after the documents folder inside the roaming
        // application-data folder when DataDirectory has no data root.
        appDataFolder = DataDirectory.GetDataRoot() ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppEnvironment.documentsFolderName);
        userDataFolder = AppEnvironment.GetDocumentsFolder();
        // Creates the folder if needed; it already exists on later runs, so the call has no effect
        // then. Saving session state needs the folder.
        Directory.CreateDirectory(appDataFolder);
        variableStore = new SystemVariableStore();
        itemManager = new NameMatcher(this, variableStore);
        // Actions handed to deferredInvoker are queued on the native host rather than run inside
        // the caller.
        deferredInvoker = action => GetNativeHost().Post(action);
        SetSongsFolder(AppEnvironment.GetDocumentsFolder());
        SetRacksFolder(Path.Combine(AppEnvironment.GetDocumentsFolder(), StringDecoder.GetString(1410045375)));
        SetResourceFolder(GetDefaultSearchRoot());
        SetTemplatesFolder(Path.Combine(AppEnvironment.GetDocumentsFolder(), StringDecoder.GetString(1410045387)));
        SetSetListsFolder(AppEnvironment.GetDocumentsFolder());
        // Must run before GetRecordingSettings is first called, which happens when the recording
        // settings are registered a few lines below.
        SetControlCurveHost(new RecordingSettings(this));
        // Registering the host itself means the session-state file saves the folders, flags, curve
        // names and other [Json] members declared in this class.
        AddPersistedValue(StringDecoder.GetString(1410045403), this);
        pluginCatalog = new PluginCatalog(this);
        AddPersistedValue(StringDecoder.GetString(1410045417), pluginCatalog);
        networkServer = new StaticFileModule(this);
        AddPersistedValue(StringDecoder.GetString(1410047985), GetRecordingSettings());
        AddPersistedValue("engine", GetSettingsJsonProxy());
        // Routes plugin lookups to this catalog. StopSession clears the resolver only if it still
        // points at this catalog's FindPlugin.
        PluginHost.PluginResolver = new Func<string, string, PluginInfo2>(pluginCatalog.FindPlugin);
        // Empties the shared dictionaries behind DefaultStateBehaviours and
        // DefaultNonLinkedStateBehaviours. Their contents then come only from the settings this
        // host loads.
        LongValueRegistry.LongValuesPrimary.Clear();
        LongValueRegistry.LongValuesSecondary.Clear();
        TransportController.SetFastForwardMetrics(FastForwardMetrics.Default);
        // Rack changes, a song load and the per-song recording set are linked here. Every
        // songLoadedEvent also re-picks the recording set when per-song sets are on.
        rackStateEvent.AddAction(OnRackStateChanged, 0);
        songLoadedEvent.AddAction(OnSongLoaded, 0);
        songLoadedEvent.AddAction(UpdatePerSongRecordingSet, 0);
        ChangeNotifier.Instance.AddChangedHandler(OnChangeNotifierChanged);
        // The meters draw on the level meter's curve and the volume sliders on the primary gain
        // curve; the curves load before the settings name theirs
        levelMeterCurveEvent.AddAction(() => MeterView.SetSharedScale(levelMeterCurve), 0);
        primaryGainCurveChanged.AddAction(() => GainSlider.SetScaleConfig(primaryGainCurve), 0);
        // Each completed profiler frame fills its status tree from the current song and the item
        // manager through PopulateStatus.
        GetProfiler().FrameCompleted = PopulateStatus;
        // Resolves the three curve names set in the field initializers against the curves found.
        // The setters raise the curve events, so the meters and sliders get their first curve
        // here.
        LoadControlCurves();
        DefaultSoloControlOn = true;
        MouseWheelMode = MouseWheelMode.OnlyWithKey;
        this.RegisterExtension<Registry2>(new Registry2(), null);
        this.RegisterExtension<OnscreenKeyboardDevice>(new OnscreenKeyboardDevice(this), null);
    }

    public static AppHost GetInstance()
    {
        return current;
    }

    public static AppHost Instance => current;

    /// <summary>
    /// Replaces the host seen through Instance and GetInstance; passing null clears it.
    /// </summary>
    public static void SetCurrent(AppHost host)
    {
        current = host;
    }

    public NameMatcher GetSession()
    {
        return itemManager;
    }

    /// <summary>
    /// Strips two path levels; for example "C:\a\b\c.txt" becomes "C:\a". A path with too few
    /// levels gives null.
    /// </summary>
    private static string GetGrandParentDirectory(string path)
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(path));
    }

    /// <summary>
    /// Resets the index to -1, then recalculates it through UpdateSetIndex.
    /// </summary>
    private void ResetCurrentSetIndex()
    {
        currentSetIndex = -1;
        UpdateSetIndex();
    }

    /// <summary>
    /// A null track gives an empty string rather than null, so callers can format the result
    /// directly.
    /// </summary>
    private string GetTrackName(PluginHost track)
    {
        if (track == null)
            return string.Empty;
        return track.GetName();
    }

    private string GetTrackPath(PluginHost track)
    {
        if (track == null)
            return string.Empty;
        return track.GetPluginInstance().GetFilePath();
    }

    /// <summary>
    /// Gives the file name without folder or extension, for example "C:\Songs\Intro.song" becomes
    /// "Intro", or the default when the path is null or empty.
    /// </summary>
    private static string GetTitleOrDefault(string path, string defaultTitle)
    {
        if (string.IsNullOrEmpty(path))
            return defaultTitle;
        return Path.GetFileNameWithoutExtension(path);
    }

    /// <summary>
    /// Null and empty paths come back unchanged, so an empty string stays empty rather than turning
    /// into null.
    /// </summary>
    private static string GetDirectoryOrNull(string path)
    {
        if (string.IsNullOrEmpty(path))
            return path;
        return Path.GetDirectoryName(path);
    }

    /// <summary>
    /// Uses the first MediaPlayerRack among the current song's objects. It returns null when there
    /// is no song, no player, or no selected file.
    /// </summary>
    private string GetMediaPlayerFilePath()
    {
        if (GetCurrentSong() == null)
            return null;
        MediaPlayerRack player = GetCurrentSong().GetObjects().OfType<MediaPlayerRack>().FirstOrDefault();
        if (player == null)
            return null;
        if (player.GetSelectedFile() == null)
            return null;
        return player.GetSelectedFile().GetFileName();
    }

    private string GetMediaPlayerTitle()
    {
        if (GetCurrentSong() == null)
            return null;
        MediaPlayerRack player = GetCurrentSong().GetObjects().OfType<MediaPlayerRack>().FirstOrDefault();
        if (player == null)
            return null;
        if (player.GetSelectedFile() == null)
            return null;
        return player.GetSelectedFile().GetName();
    }

    /// <summary>
    /// Looks at the object returned by CurrentSelectionProvider, which is null by default. The
    /// result is null unless that object is a MediaPlayerRack with a selected file.
    /// </summary>
    private string GetSelectedMediaPlayerFilePath()
    {
        MediaPlayerRack player = CurrentSelectionProvider() as MediaPlayerRack;
        if (player == null)
            return null;
        if (player.GetSelectedFile() == null)
            return null;
        return player.GetSelectedFile().GetFileName();
    }

    private string GetSelectedMediaPlayerTitle()
    {
        MediaPlayerRack player = CurrentSelectionProvider() as MediaPlayerRack;
        if (player == null)
            return null;
        if (player.GetSelectedFile() == null)
            return null;
        return player.GetSelectedFile().GetName();
    }

    /// <summary>
    /// Follows the transport's current item to the media player stored in its Tag. It gives null
    /// when the item is not a TransportClip, has no player tag, or the player has no selected file.
    /// </summary>
    private string GetTransportMediaFilePath()
    {
        MediaPlayerRack player = (GetTransport().GetCurrentItem() as TransportClip)?.Tag as MediaPlayerRack;
        if (player == null)
            return null;
        if (player.GetSelectedFile() == null)
            return null;
        return player.GetSelectedFile().GetFileName();
    }

    private string GetTransportMediaTitle()
    {
        MediaPlayerRack player = (GetTransport().GetCurrentItem() as TransportClip)?.Tag as MediaPlayerRack;
        if (player == null)
            return null;
        if (player.GetSelectedFile() == null)
            return null;
        return player.GetSelectedFile().GetName();
    }

    [Json("musicalTransportPosition")]
    public bool MusicalTransportPosition
    {
        get { return musicalTransportPosition; }
        // Unlike the port-visibility setters, this raises displayOptionsEvent even when the value
        // does not change.
        set
        {
            musicalTransportPosition = value;
            RaiseDisplayOptionsChanged();
        }
    }

    public int GetCurrentSetIndex()
    {
        return currentSetIndex;
    }

    public bool IsEngineSuspended()
    {
        return activeCount != 0;
    }

    /// <summary>
    /// Sets the session-start flag first, so the next command-queue flush raises
    /// sessionStartedEvent. It saves settings while the song and rack are still open, then closes
    /// the song, then the rack, then the recording set. ShutdownEngine calls it at the main
    /// window's close.
    /// </summary>
    public void StartSession()
    {
        using (AppLogger.Scope(StringDecoder.GetString(1410043664)))
        {
            pendingSessionStart = true;
            PrepareState();
            SavePersistedState();
            CloseSong();
            ClearRack();
            ClearRecordingSet();
        }
    }

    /// <summary>
    /// Tears the host down. Its listeners hear of the shutdown first; then the engine callback is
    /// released so nothing calls back during shutdown. Dispose runs last, and the host must not be used afterwards.
    /// </summary>
    public void StopSession()
    {
        using (AppLogger.Scope(StringDecoder.GetString(1410043689)))
        {
            // Listeners run while the song, the recording entries and the server are still
            // present.
            shutdownEvent.Invoke();
            if (engineCallbackHandle != IntPtr.Zero)
            {
                NativeHost.Current.ReleaseHandle(engineCallbackHandle);
                engineCallbackHandle = IntPtr.Zero;
            }
            // Only after this does the current song close and the recording entries get released.
            networkServer?.Stop3();
            SetCurrentSong(null, true);
            ReleaseRackRecordingEntry();
            ReleaseSongRecordingEntry();
            ChangeNotifier.Instance.RemoveChangedHandler(OnChangeNotifierChanged);
            // Puts the shared transpose value back to zero if this host left it elsewhere.
            if (ChangeNotifier.Instance.GetValue() != 0)
                ChangeNotifier.Instance.SetValue(0);
            // Delegate equality compares the target and the method, so a fresh delegate over the
            // same FindPlugin equals the one the constructor installed. Another host's resolver is
            // left untouched.
            if (PluginHost.PluginResolver == new Func<string, string, PluginInfo2>(pluginCatalog.FindPlugin))
                PluginHost.PluginResolver = null;
            // Clears the shared server reference only if it is still this host's server.
            if (StaticFileModule.Instance == networkServer)
                StaticFileModule.Instance = null;
            RackDocument.ClearCachedPaths();
            CommandQueue.Instance.Reset();
        }
        AppLogger.Log(StringDecoder.GetString(1410043713));
        // Runs after the last log entry; the host must not be used once Dispose returns.
        Dispose();
    }

    /// <summary>
    /// A start that fails leaves the engine stopped and keeps the error for
    /// GetEngineStartupException, so the caller can show it; stopping clears it.
    /// </summary>
    public void StartEngine()
    {
        // Cleared before the attempt, so a successful start leaves no stale error behind.
        engineStartupException = null;
        try
        {
            Start();
        }
        catch (Exception x)
        {
            engineStartupException = x;
        }
        // Listeners get the failure message, or null when the start worked.
        AudioEngineErrorChanged.Raise(engineStartupException?.Message);
    }

    public void StopEngine()
    {
        engineStartupException = null;
        Stop();
        AudioEngineErrorChanged.Raise(null);
    }

    /// <summary>
    /// The documents in use process while the engine runs: they start after the engine has
    /// started and, if it ran, stop before it stops (the clock must hold no items then), as a batch
    /// (NameMatcher.RunBatched) stops and restarts them. The recorder is registered with the
    /// engine's clock once it runs and unregistered before it stops, as are the documents.
    /// </summary>
    public override void Start()
    {
        base.Start();
        itemManager.SuspendAll();
        CommandQueue.Instance.WaitForFlush();
        recordingSettings.StartRecording();
    }

    public override void Stop()
    {
        // The recording and item steps undo those Start performed and run only while the engine is
        // running. base.Stop is called either way.
        if (IsRunning())
        {
            recordingSettings.StopRecording();
            itemManager.ResumeAll();
            CommandQueue.Instance.WaitForFlush();
        }
        base.Stop();
    }

    /// <summary>
    /// At the main window's close: the settings are saved and the song, rack and recording set
    /// closed (StartSession), then the engine stops and the host is torn down (StopSession).
    /// </summary>
    public void ShutdownEngine()
    {
        // The order is needed: the settings are saved and the documents closed while the engine
        // still runs, and StopSession must come last because it disposes the host.
        StartSession();
        StopEngine();
        StopSession();
    }

    public bool IsEngineStarted()
    {
        // Started means a clock exists, which can differ from IsEngineRunning, as that asks the
        // base session whether it is running.
        return GetClock() != null;
    }

    public bool IsEngineRunning()
    {
        return IsRunning();
    }

    public Exception GetEngineStartupException()
    {
        return engineStartupException;
    }

    public StaticFileModule GetNetworkServer()
    {
        return networkServer;
    }

    public string BuildAppInfo()
    {
        // Fills the format with the documents-folder name, the build number and one of two labels
        // chosen by Environment.Is64BitProcess.
        return string.Format(StringDecoder.GetString(1410043747), AppEnvironment.documentsFolderName, AppEnvironment.GetBuildNumber(), Environment.Is64BitProcess ? StringDecoder.GetString(1410045818) : StringDecoder.GetString(1410045804));
    }

    public string GetUserDataFolder()
    {
        return userDataFolder;
    }

    public string GetAppDataFolder()
    {
        return appDataFolder;
    }

    public Dictionary<string, object> GetPersistedValues()
    {
        // Gives the raw parsed dictionary, not the live registered objects. It is null before
        // loading and when no state file existed.
        return loadedPersistedValues;
    }

    public void AddPersistedValue(string key, object value)
    {
        // Dictionary.Add throws ArgumentException on a duplicate key, so each key can be
        // registered only once.
        persistedValues.Add(key, value);
    }

    public string GetSessionStatePath()
    {
        return Path.Combine(GetAppDataFolder(), StringDecoder.GetString(1410043760));
    }

    public string GetSettingsPath()
    {
        return Path.Combine(GetAppDataFolder(), StringDecoder.GetString(1410043780));
    }

    /// <summary>
    /// Writes every registered object under its key through an atomic write. A failed write is
    /// reported through ErrorReported and not thrown. The path notification and
    /// RefreshSettingsState then run in either case.
    /// </summary>
    public void SavePersistedState()
    {
        AppLogger.Log(StringDecoder.GetString(1410043801));
        try
        {
            Json.WriteFileAtomic(GetSessionStatePath(), persistedValues, JsonOptions.None, null);
        }
        catch (Exception ex)
        {
            ErrorReported(string.Format(StringDecoder.GetString(1410043827), ex.Message));
        }
        NotifyPathChanged(GetSessionStatePath());
        RefreshSettingsState();
    }

    public void LoadPersistedState()
    {
        AppLogger.Log(StringDecoder.GetString(1410043863));
        // Without a state file the dictionary becomes null, and every registered object keeps the
        // values it already had.
        loadedPersistedValues = SafeIo.FileExists(GetSessionStatePath()) ? Json.ParseFile<Dictionary<string, object>>(GetSessionStatePath()) : null;
        if (loadedPersistedValues != null)
        {
            // Loops over the registered keys, not the file's keys. Keys found only in the file are
            // ignored, and objects missing from the file are left as they were.
            foreach (KeyValuePair<string, object> pair in persistedValues)
            {
                object value;
                if (loadedPersistedValues.TryGetValue(pair.Key, out value))
                {
                    Json.Format(value, JsonOptions.None);
                    // Fills the existing registered object with the parsed value, so references to
                    // that object stay valid.
                    Json.ReparseInto(pair.Value, value);
                }
            }
        }
        // Replaces the active recording set only when the settings return one. A null result keeps
        // whatever set is active.
        RecordingSet recordingSet = GetRecordingSettings().LoadRecordingSettings();
        if (recordingSet != null)
            SetActiveRecordingSet(recordingSet);
        RefreshSettingsState();
        if (persistedStateLoaded != null)
            persistedStateLoaded.Invoke();
    }

    /// <summary>
    /// Shuts the entry down, hands it back to the item manager and releases it. Clearing it last
    /// raises recordingSongChanged. With no entry this method does nothing.
    /// </summary>
    private void ReleaseSongRecordingEntry()
    {
        if (songRecordingEntry != null)
        {
            songRecordingEntry.Shutdown();
            itemManager.ResumeItem(songRecordingEntry);
            itemManager.ReleaseItem(songRecordingEntry, null);
            SetSongRecordingEntry(null);
        }
    }

    private void ReleaseRackRecordingEntry()
    {
        if (rackRecordingEntry != null)
        {
            rackRecordingEntry.Shutdown();
            itemManager.ResumeItem(rackRecordingEntry);
            itemManager.ReleaseItem(rackRecordingEntry, null);
            SetRackRecordingEntry(null);
        }
    }

    public string GetCurrentSetName()
    {
        return currentSetName;
    }

    /// <summary>
    /// Raises setNameChanged only when the name actually changes; the comparison is ordinal string
    /// equality.
    /// </summary>
    public void SetCurrentSetName(string name)
    {
        if (currentSetName != name)
        {
            currentSetName = name;
            setNameChanged?.Raise(currentSetName);
        }
    }

    /// <summary>
    /// Runs the native host's loop until the engine reports idle. It returns at once when there is
    /// no engine.
    /// </summary>
    public void WaitForEngineIdle()
    {
        if (GetEngine() == null)
            return;
        NativeHost.Current.Run(new ConditionCallback(() => GetEngine().IsIdle()));
    }

    public bool IsUpdateRunning()
    {
        return isUpdating;
    }

    /// <summary>
    /// Does nothing while the engine is stopped. The finally block clears the flag and runs the
    /// deferred actions even when PrepareState or ApplyUpdate throws.
    /// </summary>
    public void RunUpdate()
    {
        if (!IsEngineRunning())
            return;
        try
        {
            isUpdating = true;
            PrepareState();
            ApplyUpdate();
        }
        finally
        {
            isUpdating = false;
            DeferredActions.Invoke();
        }
    }

    private void StartUpdateTimer()
    {
        // Each call overwrites the stored handle, so a callback from an earlier registration fails
        // the handle check in OnUpdateTimer.
        updateTimerHandle = NativeHost.Current.RegisterCallback(100, false, new Action<IntPtr>(OnUpdateTimer));
    }

    private void StopUpdateTimer()
    {
        // A zero handle means no timer is pending, so there is nothing to release.
        if (updateTimerHandle == IntPtr.Zero)
            return;
        NativeHost.Current.ReleaseHandle(updateTimerHandle);
        updateTimerHandle = IntPtr.Zero;
    }

    /// <summary>
    /// Clears the item manager's pending work after the state refresh, then tells listeners the
    /// song state was refreshed.
    /// </summary>
    public void RefreshSongState()
    {
        RefreshState();
        itemManager.ClearPending();
        songStateRefreshed?.Invoke();
    }

    /// <summary>
    /// The song refreshes first, then the transport advances and listeners hear of the reset;
    /// RefreshSongState runs last.
    /// </summary>
    public void ResetTransport()
    {
        if (currentSong != null)
            currentSong.RefreshAfterStateChange();
        GetTransport().Next();
        if (transportReset != null)
            transportReset.Invoke();
        RefreshSongState();
    }

    public string GetSongsFolder()
    {
        return DataDirectory.ExpandRootToken(songsFolder);
    }

    public void SetSongsFolder(string folder)
    {
        // Empty input stores null; anything else is stored relative to the data root.
        // GetSongsFolder expands it back.
        songsFolder = string.IsNullOrEmpty(folder) ? null : DataDirectory.ToRootRelativePath(folder);
    }

    public string GetRacksFolder()
    {
        return DataDirectory.ExpandRootToken(racksFolder);
    }

    public void SetRacksFolder(string folder)
    {
        racksFolder = string.IsNullOrEmpty(folder) ? null : DataDirectory.ToRootRelativePath(folder);
    }

    public string GetSetListsFolder()
    {
        return DataDirectory.ExpandRootToken(setListsFolder);
    }

    public void SetSetListsFolder(string folder)
    {
        setListsFolder = string.IsNullOrEmpty(folder) ? null : DataDirectory.ToRootRelativePath(folder);
    }

    public string GetMediaFilesFolder()
    {
        return mediaFilesFolder;
    }

    public void SetMediaFilesFolder(string folder)
    {
        mediaFilesFolder = folder;
    }

    [Json("MediaFilesFolder")]
    private string StoredMediaFilesFolder
    {
        // Converts only when the settings are written or read, so the field keeps the absolute
        // path in between.
        get { return DataDirectory.ToRootRelativePath(mediaFilesFolder); }
        set { mediaFilesFolder = DataDirectory.ExpandRootToken(value); }
    }

    public string GetTemplatesFolder()
    {
        return DataDirectory.ExpandRootToken(templatesFolder);
    }

    public void SetTemplatesFolder(string folder)
    {
        templatesFolder = string.IsNullOrEmpty(folder) ? null : DataDirectory.ToRootRelativePath(folder);
    }

    public string GetGlobalPreRackFile()
    {
        // With no file configured, it falls back to a fixed file name in the app-data folder.
        if (string.IsNullOrEmpty(globalPreRackFile))
            return Path.Combine(GetAppDataFolder(), StringDecoder.GetString(1410040120));
        return DataDirectory.ExpandRootToken(globalPreRackFile);
    }

    private static bool PathEquals(string path, string normalizedPath)
    {
        // Only the first path is normalized, so the second must already be in normalized form for
        // the comparison to match.
        return DataDirectory.NormalizePath(path) == normalizedPath;
    }

    void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
    {
        // When settings carry no pre-rack file, the background rack file is used instead, or a
        // fixed file in the app-data folder. It is adopted only if that file exists; otherwise the
        // field stays null and GetGlobalPreRackFile returns its default.
        if (globalPreRackFile == null)
        {
            string file = DataDirectory.ExpandRootToken(backgroundRackFile);
            if (file == null)
                file = Path.Combine(GetAppDataFolder(), StringDecoder.GetString(1410040156));
            if (SafeIo.FileExists(file))
                globalPreRackFile = DataDirectory.ToRootRelativePath(file);
        }
    }

    void IJsonWriting.OnJsonWriting(IJsonWriter writer)
    {
        // Normalizes each stored path just before the settings are serialized, so the written file
        // holds the normalized forms. The resource folder, set through ToRelativePathString, uses
        // the path-string variant.
        songsFolder = DataDirectory.NormalizePath(songsFolder);
        racksFolder = DataDirectory.NormalizePath(racksFolder);
        setListsFolder = DataDirectory.NormalizePath(setListsFolder);
        templatesFolder = DataDirectory.NormalizePath(templatesFolder);
        globalPreRackFile = DataDirectory.NormalizePath(globalPreRackFile);
        backgroundRackFile = DataDirectory.NormalizePath(backgroundRackFile);
        globalPostRackFile = DataDirectory.NormalizePath(globalPostRackFile);
        resourceFolder = DataDirectory.NormalizePathString(resourceFolder);
        DataDirectory.NormalizeDictionaryPaths<string>(patchListMap);
    }

    public string GetGlobalPostRackFile()
    {
        // Like the pre-rack file, an empty setting falls back to a fixed file name in the app-data
        // folder.
        if (string.IsNullOrEmpty(globalPostRackFile))
            return Path.Combine(GetAppDataFolder(), StringDecoder.GetString(1410040192));
        return DataDirectory.ExpandRootToken(globalPostRackFile);
    }

    public void RaiseDisplayOptionsChanged()
    {
        displayOptionsEvent?.Invoke();
    }

    public bool GetShowEnvironmentPorts()
    {
        return showEnvironmentPorts;
    }

    public void SetShowEnvironmentPorts(bool value)
    {
        // Raises displayOptionsEvent only on an actual change; SetShowLoopbackPorts follows the
        // same rule.
        if (showEnvironmentPorts != value)
        {
            showEnvironmentPorts = value;
            RaiseDisplayOptionsChanged();
        }
    }

    public bool GetShowLoopbackPorts()
    {
        return showLoopbackPorts;
    }

    public void SetShowLoopbackPorts(bool value)
    {
        if (showLoopbackPorts != value)
        {
            showLoopbackPorts = value;
            RaiseDisplayOptionsChanged();
        }
    }

    [Json("preferRoutingDiagram")]
    public bool PreferRoutingDiagram
    {
        get { return preferRoutingDiagram; }
        set { preferRoutingDiagram = value; }
    }

    [Json("defaultSoloControlOn")]
    public bool DefaultSoloControlOn
    {
        get { return defaultSoloControlOn; }
        set { defaultSoloControlOn = value; }
    }

    [Json("delayOnResume")]
    public int DelayOnResume
    {
        get { return delayOnResume; }
        set { delayOnResume = value; }
    }

    [Json("mouseWheelMode")]
    public MouseWheelMode MouseWheelMode
    {
        get { return mouseWheelMode; }
        set { mouseWheelMode = value; }
    }

    [Json("savePreviousVersionOfFiles")]
    public bool SavePreviousVersions
    {
        get { return Json.SavePreviousVersions; }
        // Sets a shared flag on Json, so the choice applies to every file written through it, not
        // just this host's.
        set { Json.SavePreviousVersions = value; }
    }

    /// <summary>
    /// Both behaviour maps expose shared registries. KeepInstance makes loading fill those
    /// registries, which the constructor emptied, instead of replacing them.
    /// </summary>
    [Json("defaultStateBehaviours", KeepInstance = true)]
    public IDictionary<string, long> DefaultStateBehaviours
    {
        get { return LongValueRegistry.LongValuesPrimary; }
    }

    [Json("defaultNonLinkedStateBehaviours", KeepInstance = true)]
    public IDictionary<string, long> DefaultNonLinkedStateBehaviours
    {
        get { return LongValueRegistry.LongValuesSecondary; }
    }

    public IEnumerable<ValueBinding> GetSongStates()
    {
        return songStates;
    }

    public void SetSongStates(IEnumerable<ValueBinding> states)
    {
        songStates = states;
    }

    public ShortcutCommands GetPluginEntryProvider()
    {
        // Created on first request and then reused, so the bindable list and other callers share
        // one instance.
        if (pluginEntryProvider == null)
            pluginEntryProvider = new ShortcutCommands(this);
        return pluginEntryProvider;
    }

    IEnumerable<IAliasable> IBindableObjectProvider.BindableObjects()
    {
        // The feature flags and the song states are read only when the list is first built. Later
        // changes to them do not alter the cached list, and with Bindings disabled an empty list
        // is cached.
        if (bindableObjects == null)
        {
            bindableObjects = new List<IAliasable>();
            if (AppEnvironment.IsFormatEnabled(FeatureFlag.Bindings))
            {
                bindableObjects.Add(new SoundControlBindings(this));
                bindableObjects.Add(new ScriptCommands());
                bindableObjects.Add(new AudioGainBindings(this));
                bindableObjects.Add(new MetronomeBindings(this));
                bindableObjects.Add(new TransportBindings(this));
                bindableObjects.Add(new ResourceTreeProvider(this));
                // Countdown, recording and set-list bindings are added only when their own feature
                // flags are enabled as well.
                if (AppEnvironment.IsFormatEnabled(FeatureFlag.CountdownTimer))
                    bindableObjects.Add(new CountdownBindings(this));
                bindableObjects.Add(GetPluginEntryProvider());
                bindableObjects.Add(new TransposeViewModel(this));
                bindableObjects.Add(new SourceChangeWatcher(this));
                bindableObjects.Add(new SettingsPage(this));
                bindableObjects.Add(new SlotSelection());
                bindableObjects.Add(new RackChannelNode());
                bindableObjects.Add(new ReactiveParameterPanel());
                bindableObjects.Add(new RackIndexModule());
                bindableObjects.Add(new ViewBindings());
                bindableObjects.Add(new ControllerBindings());
                if (AppEnvironment.IsFormatEnabled(FeatureFlag.Recording))
                    bindableObjects.Add(new RecordingBindings(this));
                if (AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists))
                    bindableObjects.Add(new SongBindings(this));
                if (GetSongStates() != null)
                    bindableObjects.AddRange(GetSongStates());
            }
        }
        return bindableObjects;
    }

    public void RefreshRackState()
    {
        // Raises the same event as LoadPersistedState, without reloading anything.
        if (persistedStateLoaded != null)
            persistedStateLoaded.Invoke();
    }

    public void CloseSong()
    {
        SetCurrentSong(null, true);
    }

    public bool IsBusy()
    {
        return isBusy;
    }

    public bool LoadSongFile(string path)
    {
        // Returns false, loading nothing, when song import is disabled. Load errors are not caught
        // here and reach the caller.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SongImport))
            return false;
        using (BusyIndicator.BeginBusy())
        {
            CreateNewSong(null);
            GetCurrentSong().LoadFile(path, null);
            // Clearing the undo stack keeps the load itself from being undoable.
            GetCurrentSong().GetUndoStack().Clear();
        }
        return true;
    }

    public void NotifySongLoaded(Song song)
    {
        // Loads of songs that are no longer current are ignored.
        if (GetCurrentSong() == song)
            songLoadedEvent.Invoke();
    }

    /// <summary>
    /// Writes the current song to path, which falls back to the song's own path when null;
    /// currentSong must be non-null. With copy set, the song keeps its old path. Without copy, it
    /// takes the new path, raises songLoadedEvent if the path changed, clears its modified flag and
    /// selects the matching rack track. Errors are logged, reported and return false.
    /// </summary>
    public bool OpenSong(string path, bool copy, bool running)
    {
        songStateEvent.Invoke();
        // Example: current path "A", path "B", copy false, and a rack with preloading on. The song
        // is first saved to "B" as a copy, then "B" goes to the two-argument OpenSong overload.
        if (!copy && path != null && !NameMatcher.NameEquals(path, currentSong.GetFilePath()) && currentRack != null && currentRack.IsPreloadEnabled())
        {
            if (!OpenSong(path, true, running))
                return false;
            return OpenSong(path, null);
        }
        try
        {
            using (BusyIndicator.BeginBusy())
            {
                AppLogger.Log(StringDecoder.GetString(1410039933), new object[] { currentSong.GetFilePath(), path, copy });
                if (path == null)
                    path = currentSong.GetFilePath();
                // Ordinal comparison, so a change of letter case alone counts as a new path here.
                bool pathChangedFlag = path != currentSong.GetFilePath();
                currentSong.SaveFile(path, !copy);
                currentSong.SetChildrenRunning(running);
                if (!copy)
                {
                    currentSong.SetFilePath(path);
                    currentSong.RaiseNameChanged();
                    if (pathChangedFlag && songLoadedEvent != null)
                        songLoadedEvent.Invoke();
                    GetCurrentSong().ClearModified();
                    if (currentRack != null && currentSong != null)
                        currentRack.SetCurrentTrackByName(currentSong.GetFilePath());
                }
                return true;
            }
        }
        catch (Exception ex)
        {
            AppLogger.LogError(StringDecoder.GetString(1410039988) + path + StringDecoder.GetString(1410061592), ex);
            ErrorReported(string.Format(Localizer.Translate(StringDecoder.GetString(1410040016), null), path, ex.Message));
            return false;
        }
    }

    private void SyncChangeNotifier()
    {
        // With no current song the shared value is set to 0; otherwise it mirrors the transpose of
        // the song's main input.
        ChangeNotifier.Instance.SetValue(GetCurrentSong() == null ? 0 : GetCurrentSong().GetMainInput().GetTranspose());
    }

    public BoundedList GetMasterRack()
    {
        return songRecordingEntry;
    }

    private void SetSongRecordingEntry(BoundedList entry)
    {
        songRecordingEntry = entry;
        recordingSongChanged.Invoke();
    }

    public MetronomePlugin GetRackRecordingEntry()
    {
        return rackRecordingEntry;
    }

    private void SetRackRecordingEntry(MetronomePlugin entry)
    {
        rackRecordingEntry = entry;
        rackRecordingEntryChanged.Invoke();
    }

    public Song GetCurrentSong()
    {
        return currentSong;
    }

    /// <summary>
    /// Objects a binding names are looked up in the current song first, then in the master rack.
    /// </summary>
    public IBindableObjectProvider GetActiveBindableProvider()
    {
        return currentSong;
    }

    public IBindableObjectProvider GetFallbackBindableProvider()
    {
        return GetMasterRack();
    }

    private void SetCurrentSong(Song song, bool force)
    {
        // Assigning the current song again does nothing, so no events fire.
        if (currentSong == song)
            return;
        // The old song is handled before the swap: it is resumed, the queue flushed, the engine
        // waited on, and its handlers removed. The new song is hooked up and suspended after the
        // swap. Events fire next, and the old song is released only after them, so handlers can
        // still read it. ResumeDeferred comes last, after the embedded racks were deferred.
        Song oldSong = currentSong;
        using (AppLogger.Scope(StringDecoder.GetString(1410040059) + (song == null ? StringDecoder.GetString(1410071402) : song.GetDocumentName()) + StringDecoder.GetString(1410061592)))
        {
            songUnloadedHandler?.Raise(oldSong);
            GetTransport().Reset();
            using (BusyIndicator.BeginBusy())
            using (oldSong?.BeginLoadScope())
            using (song?.BeginLoadScope())
            {
                // The old song can prompt to save its state before it is unloaded.
                oldSong?.PromptSaveCurrentState();
                if (song != null)
                {
                    // Only embedded racks that are not minimised get a deferred suspend;
                    // ResumeDeferred at the end completes them.
                    EnumerableExtensions2.ForEachItem(song.embeddedRacks.Where(x => !x.IsMinimised()), x => itemManager.DeferSuspend(x.GetRack()));
                }
                // At this point currentSong is still the old song, so this block tears down the
                // song being left.
                if (currentSong != null)
                {
                    itemManager.ResumeItem(oldSong);
                    CommandQueue.Instance.WaitForFlush();
                    WaitForEngineIdle();
                    // Fresh delegates remove the earlier handlers because delegate equality
                    // compares the target and the method.
                    currentSong.stateInsertedAt.RemoveHandler(new Action<int, RackState>(OnStateInserted));
                    currentSong.stateRemovedAt.RemoveHandler(new Action<int, RackState>(OnStateRemoved));
                    currentSong.stateHistory.RemoveHandler(new Action<RackState>(OnStateHistoryChanged));
                    currentSong.GetMainInput().transposeChanged.RemoveAction(SyncChangeNotifier);
                    currentSong.EndWiringBatch();
                }
                currentSong = song;
                if (currentSong != null)
                {
                    currentSong.BeginWiringBatch();
                    currentSong.stateHistory.AddHandler(new Action<RackState>(OnStateHistoryChanged), 0);
                    currentSong.stateRemovedAt.AddHandler(new Action<int, RackState>(OnStateRemoved), 0);
                    currentSong.stateInsertedAt.AddHandler(new Action<int, RackState>(OnStateInserted), 0);
                    currentSong.GetMainInput().transposeChanged.AddAction(SyncChangeNotifier, 0);
                    itemManager.SuspendItem(currentSong);
                }
                // Handlers get the previous song; the new one is already current.
                songChangedHandler.Raise(oldSong);
                songLoadedEvent.Invoke();
                currentRack?.SetCurrentTrackByName(currentSong?.GetFilePath());
                SyncChangeNotifier();
                OnChangeNotifierChanged();
                ScheduleDeferredUpdate();
                OnCurrentSongChanged();
                if (oldSong != null)
                    itemManager.ReleaseItem(oldSong, null);
                itemManager.ResumeDeferred();
                AppLogger.Log(StringDecoder.GetString(1410040595));
            }
        }
    }

    /// <summary>
    /// History changes and removals refresh the rack's items, while insertions only update the
    /// song-state list.
    /// </summary>
    private void OnStateHistoryChanged(RackState state)
    {
        OnSongStatesChanged();
        if (currentRack != null)
            currentRack.RaiseItemsRefreshed();
    }

    private void OnStateInserted(int index, RackState state)
    {
        OnSongStatesChanged();
    }

    private void OnStateRemoved(int index, RackState state)
    {
        OnSongStatesChanged();
        if (currentRack != null)
            currentRack.RaiseItemsRefreshed();
    }

    public void ClearRack()
    {
        SetCurrentRack(null);
    }

    public void LoadRackFromName(string path)
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists))
            return;
        // A null path leaves an empty playlist, which LoadRackFromName(null) uses as the fallback
        // after a failed open.
        Playlist rack = new Playlist();
        if (path != null)
            rack.LoadFromFile(path);
        SetCurrentRack(rack);
    }

    public bool OpenRack(string path)
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists))
            return false;
        using (AppLogger.Scope(StringDecoder.GetString(1410040613) + path))
        {
            // An empty path is treated as null before the playlist reads it.
            if (string.IsNullOrEmpty(path))
                path = null;
            Playlist rack = new Playlist();
            // Reading happens before the try, so an error here reaches the caller rather than
            // ErrorReported.
            rack.LoadFromFile(path);
            rack.SetSourcePath(path);
            if (canLoadRack != null && !canLoadRack(rack))
            {
                AppLogger.Log(StringDecoder.GetString(1410040632));
                return false;
            }
            try
            {
                using (BusyIndicator.BeginBusy())
                {
                    SetCurrentRack(rack);
                }
            }
            catch (Exception ex)
            {
                // A failure while switching is logged and reported, and an empty rack replaces the
                // one that failed.
                AppLogger.LogError(StringDecoder.GetString(1410040656) + path + StringDecoder.GetString(1410061592), ex);
                ErrorReported(string.Format(Localizer.Translate(StringDecoder.GetString(1410040688), null), path, ex.Message));
                LoadRackFromName(null);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Saves the current rack, which must exist, using the same path and copy rules as song saving.
    /// Without copy, the rack takes the path, raises rackStateEvent if the path changed, and is
    /// marked clean. Errors are logged, reported and return false.
    /// </summary>
    public bool SaveRack(string path, bool copy)
    {
        using (BusyIndicator.BeginBusy())
        {
            AppLogger.Log(StringDecoder.GetString(1410040735), new object[] { path, copy });
            try
            {
                if (path == null)
                    path = currentRack.GetSourcePath();
                bool pathChangedFlag = path != currentRack.GetSourcePath();
                currentRack.SaveToFile(path, !copy);
                if (!copy)
                {
                    currentRack.SetSourcePath(path);
                    if (pathChangedFlag && rackStateEvent != null)
                        rackStateEvent.Invoke();
                    GetCurrentRack().SetDirty(false);
                }
                return true;
            }
            catch (Exception ex)
            {
                AppLogger.LogError(StringDecoder.GetString(1410040768) + path + StringDecoder.GetString(1410061592), ex);
                ErrorReported(string.Format(Localizer.Translate(StringDecoder.GetString(1410040800), null), path, ex.Message));
                return false;
            }
        }
    }

    public Playlist GetCurrentRack()
    {
        return currentRack;
    }

    private void SetCurrentRack(Playlist rack)
    {
        if (currentRack == rack)
            return;
        using (AppLogger.Scope(StringDecoder.GetString(1410040328) + (rack == null ? StringDecoder.GetString(1410040357) : rack.GetDisplayName())))
        {
            // Detaches from the old rack before the swap so its reorders stop reaching this host.
            if (currentRack != null)
                currentRack.ReorderedItems.RemoveHandler(new Action<int, ColoredItem>(OnRackItemsReordered));
            Playlist oldRack = currentRack;
            currentRack = rack;
            if (currentRackChanged != null)
                currentRackChanged.Raise(oldRack);
            if (rackStateEvent != null)
                rackStateEvent.Invoke();
            if (currentRack != null)
                currentRack.ReorderedItems.AddHandler(new Action<int, ColoredItem>(OnRackItemsReordered), 0);
            // Inside one item-manager scope, the old rack unloads everything and the new rack
            // preloads everything when preloading is enabled.
            using (itemManager.BeginScope())
            {
                if (oldRack != null)
                    oldRack.UnloadAll();
                if (currentRack != null && currentRack.IsPreloadEnabled())
                    currentRack.PreloadAll();
            }
            if (currentRack != null)
            {
                // IndexOf gives -1 when the rack has no current track or the track is not in its
                // song list.
                int index = currentRack.GetSongs().IndexOf(currentRack.GetCurrentTrack());
                OnRackItemsReordered(index, currentRack.GetCurrentTrack());
            }
            else
            {
                OnRackItemsReordered(-1, null);
            }
            // Runs again after OnRackItemsReordered has already done it, and gives the same
            // outcome.
            ClearMetronomeIfNoTrack();
        }
    }

    private void ClearMetronomeIfNoTrack()
    {
        // With no rack or no current track, the current song's metronome tempo source and
        // main-input transpose source are cleared.
        if (currentRack == null || currentRack.GetCurrentTrack() == null)
        {
            if (currentSong != null)
            {
                currentSong.Metronome.SetTempoSource(null);
                currentSong.GetMainInput().SetTransposeSource(null);
            }
        }
    }

    private void OnRackItemsReordered(int index, ColoredItem item)
    {
        ClearMetronomeIfNoTrack();
        OnRackSelectionChanged();
    }

    public PluginCatalog GetPluginCache()
    {
        return pluginCatalog;
    }

    [Json("licenseId")]
    public long LicenseIdSerialization
    {
        get { return licenseId; }
        set { }
    }

    public long GetLicenseId()
    {
        return licenseId;
    }

    public void SetLicenseId(long id)
    {
        licenseId = id;
    }

    [Json("werRegistrationPrompted", ExcludeIfEquals = false)]
    private bool WerRegistrationPromptedSerialization
    {
        get { return IsWerRegistrationPrompted(); }
        set { }
    }

    public bool IsWerRegistrationPrompted()
    {
        return werRegistrationPrompted;
    }

    public void SetWerRegistrationPrompted(bool value)
    {
        werRegistrationPrompted = value;
    }

    [Json("lastRunVersion")]
    public string RunningVersion
    {
        get { return AppEnvironment.GetFullVersion(); }
        set { lastRunVersion = value; }
    }

    public string GetLastRunVersion()
    {
        return lastRunVersion;
    }

    /// <summary>
    /// Takes the digits after the last dot; for example "3.0.0.4021" gives 4021. A null version, no
    /// dot, or a non-numeric tail all give 0.
    /// </summary>
    public int GetLastRunBuild()
    {
        if (lastRunVersion == null)
            return 0;
        int dot = lastRunVersion.LastIndexOf('.');
        if (dot < 0)
            return 0;
        int build;
        if (int.TryParse(lastRunVersion.Substring(dot + 1), out build))
            return build;
        return 0;
    }

    public void CompleteDelayedLoad()
    {
        // Clears the slot before invoking the callback, so the callback can start another delayed
        // load.
        Action<bool> callback = delayedLoadCallback;
        delayedLoadCallback = null;
        if (callback == null)
            return;
        callback(true);
    }

    public void LoadWithMode(LoadMode mode, StateLoadTarget target, string message, Action<bool> callback)
    {
        // Any load still waiting is told false, meaning it was superseded.
        delayedLoadCallback?.Invoke(false);
        delayedLoadCallback = null;
        switch (mode)
        {
            // Any mode not listed returns without calling the new callback.
            default:
                return;
            // Delayed: the callback waits for CompleteDelayedLoad while loadRequested shows the
            // message. InstantWithPopup shows the message and calls back true at once. Instant
            // only calls back true.
            case LoadMode.Delayed:
                delayedLoadCallback = callback;
                loadRequested(message);
                return;
            case LoadMode.InstantWithPopup:
                loadRequested(message);
                callback(true);
                return;
            case LoadMode.Instant:
                callback(true);
                return;
        }
    }

    public RecordingSettings GetRecordingSettings()
    {
        return recordingSettings;
    }

    private void SetControlCurveHost(RecordingSettings settings)
    {
        recordingSettings = settings;
    }

    public IItemCollection GetMidiHost()
    {
        return midiHost;
    }

    public void SetMidiHost(IItemCollection host)
    {
        midiHost = host;
    }

    public void OpenPluginEditor(PluginHost track, bool selected, bool? showUi, bool focus)
    {
        // Without an explicit choice, the track's stored flag decides whether the editor shows, so
        // track must be non-null in that case.
        if (!showUi.HasValue)
            showUi = track.GetStoredUiFlag();
        trackSelectionHandler?.Invoke(track, selected, showUi.Value, focus);
    }

    [Json("wrapAtEndOfSetList")]
    public bool WrapAtEndOfSetList
    {
        get { return wrapAtEndOfSetList; }
        set { wrapAtEndOfSetList = value; }
    }

    [Json("wrapAtEndOfSongStates")]
    public bool WrapAtEndOfSongStates
    {
        get { return wrapAtEndOfSongStates; }
        set { wrapAtEndOfSongStates = value; }
    }

    [Json("wrapAtEndOfRackStates")]
    public bool WrapAtEndOfRackStates
    {
        get { return wrapAtEndOfRackStates; }
        set { wrapAtEndOfRackStates = value; }
    }

    public UiScaleConfig FindCurveByName(string name)
    {
        // Falls back in order: an exact name match, then a fixed default curve name, then the
        // first loaded curve, then the shared UiScaleConfig instance.
        UiScaleConfig curve = GetControlCurves().FirstOrDefault(x => x.Name == name);
        if (curve == null)
            curve = GetControlCurves().FirstOrDefault(x => x.Name == StringDecoder.GetString(1410044620));
        if (curve == null)
            curve = GetControlCurves().FirstOrDefault();
        if (curve == null)
            curve = UiScaleConfig.GetInstance();
        return curve;
    }

    [Json("primaryGainControlCurve")]
    public string PrimaryGainControlCurveName
    {
        get { return primaryGainCurveName; }
        set
        {
            // Stores the name, resolves it to a curve and raises primaryGainCurveChanged. The
            // constructor's handler then passes the curve to GainSlider.
            primaryGainCurveName = value;
            primaryGainCurve = FindCurveByName(value);
            if (primaryGainCurveChanged != null)
                primaryGainCurveChanged.Invoke();
        }
    }

    [Json("midiGainControlCurve")]
    public string MidiGainControlCurveName
    {
        get { return midiGainCurveName; }
        set
        {
            // The resolved curve goes to a shared field on BindingPointBase; no event is raised
            // for this curve.
            midiGainCurveName = value;
            midiGainCurve = FindCurveByName(value);
            BindingPointBase.Engine = midiGainCurve;
        }
    }

    [Json("levelMeterControlCurve")]
    public string LevelMeterControlCurveName
    {
        get { return levelMeterCurveName; }
        set
        {
            // Resolving the name raises levelMeterCurveEvent, which the constructor's handler
            // forwards to MeterView.
            levelMeterCurveName = value;
            levelMeterCurve = FindCurveByName(value);
            if (levelMeterCurveEvent != null)
                levelMeterCurveEvent.Invoke();
        }
    }

    public UiScaleConfig GetPrimaryGainCurve()
    {
        return primaryGainCurve;
    }

    public UiScaleConfig GetLevelMeterCurve()
    {
        return levelMeterCurve;
    }

    public UiScaleConfig GetMidiGainCurve()
    {
        return midiGainCurve;
    }

    public List<UiScaleConfig> GetControlCurves()
    {
        return controlCurves;
    }

    private void LoadControlCurves()
    {
        // Keys are file names without extension, and a file in a later folder replaces one with
        // the same key in an earlier folder.
        Dictionary<string, string> files = FindFilesByName(StringDecoder.GetString(1410040370));
        UiScaleConfig curve;
        Dictionary<string, UiScaleConfig> curves = new Dictionary<string, UiScaleConfig>();
        foreach (KeyValuePair<string, string> file in files)
        {
            try
            {
                curve = Json.ParseFile<UiScaleConfig>(file.Value, JsonOptions.None);
                // A curve with a blank name takes its file name as its name. The dictionary is
                // keyed by curve name, so a later file with the same name replaces an earlier one.
                if (string.IsNullOrWhiteSpace(curve.Name))
                    curve.Name = file.Key;
                curve.SetUnitLabel(file.Value);
                curves[curve.Name] = curve;
            }
            catch (Exception ex)
            {
                // A file that fails to parse is logged and reported, then skipped; the other
                // curves still load.
                AppLogger.LogError(StringDecoder.GetString(1410040396) + file.Value + StringDecoder.GetString(1410061592), ex);
                ErrorReported(string.Format(Localizer.Translate(StringDecoder.GetString(1410040439), null), file.Value, ex.Message));
            }
        }
        controlCurves = curves.Values.ToList();
        // Reassigning the stored names runs their setters again, resolving each curve from the new
        // list and raising the curve events.
        PrimaryGainControlCurveName = primaryGainCurveName;
        MidiGainControlCurveName = midiGainCurveName;
        LevelMeterControlCurveName = levelMeterCurveName;
    }

    public static string GetDefaultSearchRoot()
    {
        return Path.Combine(AppEnvironment.GetDocumentsFolder(), StringDecoder.GetString(1410040494));
    }

    public static List<string> GetSearchPaths(Dictionary<string, object> settings)
    {
        // Reads the path setting, expands it, or uses the default search root, then splits it on
        // Path.PathSeparator and drops blank entries. On Windows, "A;;B" gives ["A", "B"].
        return (DataDirectory.ExpandPathString(IDictionaryExtensions.GetPath<string>(settings, StringDecoder.GetString(1410040510), null)) ?? GetDefaultSearchRoot())
            .Split(Path.PathSeparator, StringSplitOptions.None)
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .ToList();
    }

    public string GetResourceFolder()
    {
        return DataDirectory.ExpandPathString(resourceFolder);
    }

    public void SetResourceFolder(string folder)
    {
        resourceFolder = DataDirectory.ToRelativePathString(folder);
    }

    /// <summary>
    /// Also gives the path to ResourceIndex, so both searches use the same roots.
    /// </summary>
    public void SetSearchPath(string path)
    {
        searchPath = path;
        ResourceIndex.SetSearchRoot(path);
    }

    public string GetSearchPathValue()
    {
        return searchPath;
    }

    /// <summary>
    /// Looks through the search path first, then the entry assembly's folder. Any exception during
    /// the search gives null, the same result as a file not being found.
    /// </summary>
    public string FindResourceFile(string name)
    {
        try
        {
            string file = SafeIo.FindOnPath(searchPath, name);
            if (file != null)
                return file;
            file = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), name);
            if (File.Exists(file))
                return file;
            return null;
        }
        catch
        {
            return null;
        }
    }

    public string FindResourceFolder(string name)
    {
        try
        {
            string folder;
            if (!string.IsNullOrEmpty(searchPath))
            {
                // The first root holding the folder wins. FindFilesByName works the other way:
                // there the last match wins.
                foreach (string root in searchPath.Split(Path.PathSeparator, StringSplitOptions.None))
                {
                    folder = Path.Combine(root, name);
                    if (SafeIo.DirectoryExists(folder))
                        return folder;
                }
            }
            folder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), name);
            if (Directory.Exists(folder))
                return folder;
            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Maps each file name without extension to its full path. Later search roots override earlier
    /// ones, and the entry assembly's folder is read last, so its files override every root. With
    /// searchPath empty, only that folder is searched.
    /// </summary>
    public Dictionary<string, string> FindFilesByName(string pattern)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(searchPath))
        {
            foreach (string root in searchPath.Split(Path.PathSeparator, StringSplitOptions.None))
            {
                foreach (string file in SafeIo.SafeEnumerateFiles(root, pattern))
                    result[Path.GetFileNameWithoutExtension(file)] = file;
            }
        }
        foreach (string file in SafeIo.SafeEnumerateFiles(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), pattern))
            result[Path.GetFileNameWithoutExtension(file)] = file;
        return result;
    }

    public Dictionary<string, string> FindFoldersByName(string pattern)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(searchPath))
        {
            foreach (string root in searchPath.Split(Path.PathSeparator, StringSplitOptions.None))
            {
                foreach (string folder in SafeIo.SafeEnumerateDirectories(root, pattern))
                    result[Path.GetFileNameWithoutExtension(folder)] = folder;
            }
        }
        foreach (string folder in SafeIo.SafeEnumerateDirectories(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), pattern))
            result[Path.GetFileNameWithoutExtension(folder)] = folder;
        return result;
    }

    public Dictionary<string, string> FindAllByName(string pattern)
    {
        Dictionary<string, string> result = FindFilesByName(pattern);
        // A folder with the same key as a file replaces it in the result.
        foreach (KeyValuePair<string, string> folder in FindFoldersByName(pattern))
            result[folder.Key] = folder.Value;
        return result;
    }

    private IEnumerable<RouteConfig> GetEnabledPluginsIn(RackDocument rack)
    {
        if (rack == null)
            return Enumerable.Empty<RouteConfig>();
        // Keeps the rack's wires that are RouteConfig instances, enabled and with a visible key
        // range; a null rack gives an empty sequence.
        return rack.EnumerateAllWires().OfType<RouteConfig>().Where(x => x.IsEnabled() && x.IsKeyRangeVisible());
    }

    public List<RouteConfig> GetEnabledPlugins()
    {
        List<RouteConfig> plugins;
        // The list is empty when there is no song or the routing view is disabled. Otherwise it
        // holds the song's own plugins followed by those of its RackHost2 objects that are in
        // Running mode.
        if (GetCurrentSong() == null || !AppEnvironment.IsFormatEnabled(FeatureFlag.RoutingView))
        {
            plugins = new List<RouteConfig>();
        }
        else
        {
            plugins = GetEnabledPluginsIn(GetCurrentSong())
                .Concat(GetCurrentSong().GetObjects().OfType<RackHost2>().Where(x => x.GetRunMode() == RunMode.Running).SelectMany(GetRackPlugins))
                .ToList();
        }
        return plugins;
    }

    public void ScheduleDeferredUpdate()
    {
        if (deferredUpdatePending)
            return;
        deferredUpdatePending = true;
        // The flag is cleared at the start of RunDeferredUpdate, so a request made during that
        // raise schedules one more run.
        deferredInvoker(RunDeferredUpdate);
    }

    public void NotifyPathChanged(string path)
    {
        if (pathChanged != null)
            pathChanged.Raise(path);
    }

    public void AddUserWarning(IResettable warning)
    {
        userWarnings.Add(warning);
    }

    public void RemoveUserWarning(IResettable warning)
    {
        userWarnings.Remove(warning);
    }

    public void ShowUserWarnings()
    {
        // Resets every warning still alive, then raises userWarningEvent once.
        foreach (IResettable warning in userWarnings.Enumerate())
            warning.Reset();
        userWarningEvent?.Invoke();
    }

    internal void ResetUserWarnings()
    {
        ShowUserWarnings();
        // After resetting the warnings it also calls TerminateAll on the item manager, if there is
        // one.
        itemManager?.TerminateAll();
    }

    [Json("shownUserWarnings")]
    public UserWarnings ShownUserWarnings
    {
        get { return shownUserWarnings; }
        set { shownUserWarnings = value; }
    }

    public bool IsAutoRecordSongs()
    {
        return usePerSongRecordingSets;
    }

    public void SetAutoRecordSongs(bool value)
    {
        // Turning the option on picks the set for the current song right away. Turning it off
        // detaches the active set; setting the same value does nothing.
        if (usePerSongRecordingSets != value)
        {
            usePerSongRecordingSets = value;
            if (usePerSongRecordingSets)
            {
                UpdatePerSongRecordingSet();
                return;
            }
            SetActiveRecordingSet(null);
        }
    }

    [Json("defaultRecordingSet")]
    public RecordingSet DefaultRecordingSet
    {
        get
        {
            // Created on first read, so the template is never null for callers or for saving.
            if (defaultRecordingSet == null)
                defaultRecordingSet = new RecordingSet();
            return defaultRecordingSet;
        }
        set { defaultRecordingSet = value; }
    }

    public RecordingSet GetActiveRecordingSet()
    {
        return activeRecordingSet;
    }

    public void SetActiveRecordingSet(RecordingSet recordingSet)
    {
        // Assigning the active set again is a no-op, so no events fire.
        if (activeRecordingSet == recordingSet)
            return;
        RecordingSet previous = activeRecordingSet;
        if (activeRecordingSet != null)
            activeRecordingSet.DetachSettings();
        activeRecordingSet = recordingSet;
        if (activeRecordingSet != null)
        {
            activeRecordingSet.AttachSettings(GetRecordingSettings());
        }
        else
        {
            // With no set, the recording settings are cleared: no record ports, no auto-record
            // ports, and auto-record disarmed.
            GetRecordingSettings().SetRecordPorts(new string[0]);
            GetRecordingSettings().SetAutoRecordPorts(new string[0]);
            GetRecordingSettings().SetAutoRecordArmed(false);
        }
        // Listeners get the previous set; the new one is available from GetActiveRecordingSet.
        recordingSetChanged?.Raise(previous);
        NotifyRecordingSetChanged();
    }

    public bool CreateRecordingSet(string path, bool enabled)
    {
        try
        {
            // If Load throws, the error is reported and false returned, and the active set stays
            // as it was.
            RecordingSet recordingSet = new RecordingSet();
            recordingSet.SetEnabled(enabled);
            recordingSet.Load(path);
            SetActiveRecordingSet(recordingSet);
            return true;
        }
        catch (Exception ex)
        {
            ErrorReported(string.Format(Localizer.Translate(StringDecoder.GetString(1410040541), null), path, ex.Message));
            return false;
        }
    }

    public void ClearRecordingSet()
    {
        if (activeRecordingSet != null)
            SetActiveRecordingSet(null);
    }

    internal void NotifyRecordingSetChanged()
    {
        recordingSetEvent?.Invoke();
    }

    private void UpdatePerSongRecordingSet()
    {
        if (!IsAutoRecordSongs())
            return;
        // A song with no file path cannot own a recording-set file, so no set is active.
        if (GetCurrentSong() == null || string.IsNullOrEmpty(GetCurrentSong().GetFilePath()))
        {
            SetActiveRecordingSet(null);
            return;
        }
        // The set file sits beside the song, named after its path with the extension replaced, for
        // example "C:\Songs\Intro.song" becomes "C:\Songs\Intro" plus the set extension.
        string path = Path.ChangeExtension(GetCurrentSong().GetFilePath(), StringDecoder.GetString(1410041103));
        if (SafeIo.FileExists(path))
        {
            CreateRecordingSet(path, true);
            return;
        }
        // With no file yet, a set built from the default template's JSON is enabled and given the
        // song's set path. It becomes active without being saved here.
        RecordingSet recordingSet = Json.Clone<RecordingSet>(DefaultRecordingSet);
        recordingSet.SetEnabled(true);
        recordingSet.SetFilePath(path);
        SetActiveRecordingSet(recordingSet);
    }

    public bool SetPatchListEntry(string key, string path)
    {
        // A null key is refused with false; otherwise the path is stored root-relative, replacing
        // any earlier entry for that key.
        if (key == null)
            return false;
        patchListMap[key] = DataDirectory.ToRootRelativePath(path);
        return true;
    }

    public string GetPatchListEntry(string key)
    {
        if (key == null)
            return null;
        string path;
        // Expands the stored value back to a full path; an unknown or null key gives null.
        if (patchListMap.TryGetValue(key, out path))
            return DataDirectory.ExpandRootToken(path);
        return null;
    }

    [Json("autoOpenPlugins")]
    public bool AutoOpenPlugins
    {
        get { return autoOpenPlugins; }
        set { autoOpenPlugins = value; }
    }

    [Json("reopenPlugins")]
    public bool ReopenPlugins
    {
        get { return reopenPlugins; }
        set { reopenPlugins = value; }
    }

    [Json("countdownTimer", KeepInstance = true)]
    public CountdownTimerService CountdownTimer
    {
        get { return countdownTimer; }
        private set { countdownTimer = value; }
    }

    public void NotifyRackChanged(int index)
    {
        // A nested raise for an index already being raised is dropped, while other indices still
        // raise. The finally block frees the index even if a handler throws.
        if (rackChangeReentry.Contains(index))
            return;
        try
        {
            rackChangeReentry.Add(index);
            rackChanged.Raise(index);
        }
        finally
        {
            rackChangeReentry.Remove(index);
        }
    }

    private void PopulateStatus(ItemTree tree)
    {
        // Name gets the song's file path and Title the current state's name, if state titles are
        // enabled. Height gets the item manager's suspended count and Width its total count.
        tree.Name = currentSong?.GetFilePath();
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.StateTitles))
            tree.Title = currentSong?.GetCurrentState()?.GetName();
        tree.Height = itemManager.GetSuspendedCount();
        tree.Width = itemManager.Count();
    }

    private void OnEngineCallback(IntPtr handle)
    {
        ProcessEngineCallback();
    }

    private void OnAfterFlush()
    {
        // firstRunEvent fires only the first time; startupEvent fires on every call. The handler
        // then unregisters itself, so it runs once per registration.
        if (isFirstStartup)
        {
            isFirstStartup = false;
            firstRunEvent.Invoke();
        }
        startupEvent.Invoke();
        CommandQueue.Instance.SetAfterFlush(null);
    }

    private void OnBeforeFlush()
    {
        // beforeFlushEvent always fires. sessionStartedEvent fires only when StartSession set the
        // pending flag, and the flag is cleared after. The handler unregisters itself like
        // OnAfterFlush.
        beforeFlushEvent.Invoke();
        if (pendingSessionStart)
        {
            sessionStartedEvent.Invoke();
            pendingSessionStart = false;
        }
        CommandQueue.Instance.SetBeforeFlush(null);
    }

    private void OnUpdateTimer(IntPtr handle)
    {
        // Callbacks from a superseded timer are ignored.
        if (updateTimerHandle != handle)
            return;
        // While busy, a new timer is registered and its handle replaces this one, so the update is
        // only postponed.
        if (BusyIndicator.IsBusy())
        {
            StartUpdateTimer();
            return;
        }
        // The handle is cleared before updating, so a new timer can start during RunUpdate.
        updateTimerHandle = IntPtr.Zero;
        if (IsEngineRunning())
        {
            AppLogger.Log(StringDecoder.GetString(1410041121));
            RunUpdate();
        }
    }

    private IEnumerable<RouteConfig> GetRackPlugins(RackHost2 rack)
    {
        return GetEnabledPluginsIn(rack.GetRack());
    }

    private void RunDeferredUpdate()
    {
        // Cleared first, so ScheduleDeferredUpdate calls made while listeners run queue a new
        // update.
        deferredUpdatePending = false;
        setListSongsChanged?.Raise(GetEnabledPlugins());
    }

    /// <summary>
    /// Gives the JSON shape of an object with a single settingsFolder entry.
    /// </summary>
    public sealed class SettingsFolderHolder
    {
        [Json("settingsFolder")]
        public string settingsFolder;

        public SettingsFolderHolder()
        {
        }
    }
}
