using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cantabile;
using Topten.JsonKit;

// The rest of AppHost: members its own code and its callers use that no file defined.
public sealed partial class AppHost
{
    public PrioritizedEvent allSoundsOffEvent = new PrioritizedEvent();
    public PrioritizedEvent resetAllEvent = new PrioritizedEvent();
    public PrioritizedEvent shutdownEvent = new PrioritizedEvent();
    public PriorityEvent<int> userTriggerEvent = new PriorityEvent<int>();

    /// <summary>
    /// The engine is stopped and started again, so changed device settings are taken up.
    /// </summary>
    public void RestartEngine()
    {
        StopEngine();
        StartEngine();
    }

    /// <summary>
    /// The output devices are reset (those not in the no-panic list), then the listeners hear of it.
    /// </summary>
    public void AllSoundsOff()
    {
        ResetAudioOutputs();
        allSoundsOffEvent.Invoke();
    }

    public void ResetAll()
    {
        ResetAudioOutputs();
        resetAllEvent.Invoke();
    }

    /// <summary>
    /// A user trigger (by number) goes to everything listening for user triggers.
    /// </summary>
    public void FireUserTrigger(int number)
    {
        userTriggerEvent.Raise(number);
    }

    public PerformanceSession GetEngine()
    {
        return this;
    }

    readonly LogController logController = new LogController();

    /// <summary>
    /// The log file and console flags (the diagnostics options page).
    /// </summary>
    internal LogController GetLogController()
    {
        return logController;
    }

    /// <summary>
    /// The engine's start error message after each start (null when it started), and null after a
    /// stop.
    /// </summary>
    public PriorityEvent<string> AudioEngineErrorChanged = new PriorityEvent<string>();

    [Json("switchAfterCompletedEdit")]
    private bool switchAfterCompletedEdit;

    [Json("gigModeOnStartUp")]
    private bool gigModeOnStartUp;

    public bool GetSwitchAfterCompletedEdit()
    {
        return switchAfterCompletedEdit;
    }

    public void SetSwitchAfterCompletedEdit(bool value)
    {
        switchAfterCompletedEdit = value;
    }

    public bool GetGigModeOnStartUp()
    {
        return gigModeOnStartUp;
    }

    public void SetGigModeOnStartUp(bool value)
    {
        gigModeOnStartUp = value;
    }

    /// <summary>
    /// The path options (options window's paths page) are AppHost's own settings, saved with its
    /// JSON like the others.
    /// </summary>
    public static AppHost GetOptions()
    {
        return current;
    }

    [Json("defaultResourcePath")]
    private string defaultResourcePath;

    [Json("winFormsResourcePath")]
    private string winFormsResourcePath;

    [Json("wpfResourcePath")]
    private string wpfResourcePath;

    [Json("vst2IndexPath")]
    private string vst2IndexPath;

    [Json("vst3IndexPath")]
    private string vst3IndexPath;

    [Json("libraryPath")]
    private string libraryPath;

    public string GetDefaultResourcePath()
    {
        return defaultResourcePath;
    }

    public void SetDefaultResourcePath(string value)
    {
        defaultResourcePath = value;
    }

    public string GetWinFormsResourcePath()
    {
        return winFormsResourcePath;
    }

    public void SetWinFormsResourcePath(string value)
    {
        winFormsResourcePath = value;
    }

    public string GetWpfResourcePath()
    {
        return wpfResourcePath;
    }

    public void SetWpfResourcePath(string value)
    {
        wpfResourcePath = value;
    }

    readonly PluginIndex vst2Index = new PluginIndex();

    readonly PluginIndex vst3Index = new PluginIndex();

    public PluginIndex GetVst2Index()
    {
        return vst2Index;
    }

    public PluginIndex GetVst3Index()
    {
        return vst3Index;
    }

    public string GetVst2IndexPath()
    {
        return vst2IndexPath;
    }

    public void SetVst2IndexPath(string value)
    {
        vst2IndexPath = value;
    }

    public string GetVst3IndexPath()
    {
        return vst3IndexPath;
    }

    public void SetVst3IndexPath(string value)
    {
        vst3IndexPath = value;
    }

    public string GetLibraryPath()
    {
        return libraryPath;
    }

    public void SetLibraryPath(string value)
    {
        libraryPath = value;
    }

    public SystemVariableStore GetVariableStore()
    {
        return variableStore;
    }

    /// <summary>
    /// Suspensions nest; the engine counts as suspended until each one is resumed.
    /// </summary>
    public void SuspendEngine()
    {
        activeCount++;
    }

    public void ResumeEngine()
    {
        activeCount--;
    }

    /// <summary>
    /// Shown through the host's Registry2 extension, whose entries event carries the message and
    /// its level.
    /// </summary>
    public void ShowStatus(string message, LogLevel level)
    {
        GetExtension<Registry2>(null).Register(message, level);
    }

    /// <summary>
    /// A new song, from a template file when one is given, becomes the current song; it has no
    /// file path of its own.
    /// </summary>
    public void CreateNewSong(string templatePath)
    {
        SetCurrentSong(itemManager.GetOrCreate<Song>(null, templatePath, null), true);
    }

    /// <summary>
    /// Opens the song at path (from the item manager when a set list has already loaded it) and
    /// makes it current, then loads the state named by the set list entry, if any. Returns false
    /// after reporting if the load throws.
    /// </summary>
    public bool OpenSong(string path, string setListEntry)
    {
        try
        {
            using (BusyIndicator.BeginBusy())
            {
                SetCurrentSong(itemManager.GetOrCreate<Song>(path, null, null), false);
                RackState state = currentSong.GetStateList().FirstOrDefault(x => x.GetName() == setListEntry);
                if (state != null)
                    currentSong.LoadState(state, LoadMode.Instant, null);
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

    /// <summary>
    /// The current song is dropped (so the item manager lets it go) and opened again from its file,
    /// in the state it was in.
    /// </summary>
    public void RevertSong()
    {
        string path = currentSong.GetFilePath();
        string state = currentSong.GetCurrentState()?.GetName();
        SetCurrentSong(null, true);
        OpenSong(path, state);
    }

    /// <summary>
    /// A pending delayed load is cancelled: its callback gets false.
    /// </summary>
    public void CancelFileOpen()
    {
        Action<bool> callback = delayedLoadCallback;
        delayedLoadCallback = null;
        callback?.Invoke(false);
    }

    /// <summary>
    /// The global racks (the pre-song rack, whose outputs feed every rack's inputs, and the
    /// post-song rack, fed by every rack's outputs) are made on first use from their files; a
    /// missing file gives an empty rack that saves to that file. Each is suspended into the
    /// session as it is made, the pairing ReleaseSongRecordingEntry and ReleaseRackRecordingEntry
    /// undo.
    /// </summary>
    public BoundedList GetGlobalPreRack()
    {
        if (songRecordingEntry == null)
            SetSongRecordingEntry(LoadGlobalRack<BoundedList>(GetGlobalPreRackFile()));
        return songRecordingEntry;
    }

    public MetronomePlugin GetGlobalPostRack()
    {
        if (rackRecordingEntry == null)
            SetRackRecordingEntry(LoadGlobalRack<MetronomePlugin>(GetGlobalPostRackFile()));
        return rackRecordingEntry;
    }

    private T LoadGlobalRack<T>(string file) where T : RackDocument, new()
    {
        T rack = itemManager.GetOrCreate<T>(SafeIo.FileExists(file) ? file : null, null, null);
        rack.SetFilePath(file);
        itemManager.SuspendItem(rack);
        return rack;
    }

    /// <summary>
    /// Coalesced: the update timer, once started, runs one update for every request made before
    /// it fires.
    /// </summary>
    public void UpdateAudioGraph()
    {
        if (updateTimerHandle == IntPtr.Zero)
            StartUpdateTimer();
    }

    /// <summary>
    /// Objects were renamed or moved: the next audio graph update routes to them by their new
    /// names and places.
    /// </summary>
    public void ValidateRoutingTargets()
    {
        UpdateAudioGraph();
    }

    /// <summary>
    /// The objects a document refers to changed (a media player's file or devices): the lists
    /// built from them are refreshed.
    /// </summary>
    public void ObjectReferencesChanged()
    {
        ScheduleDeferredUpdate();
    }

    /// <summary>
    /// The plugin catalog's scan cache file, kept with the application's data.
    /// </summary>
    public string GetCommonPluginFolder()
    {
        return Path.Combine(GetAppDataFolder(), "plugins.json");
    }

    /// <summary>
    /// The network server, when it is enabled, serves while the services run.
    /// </summary>
    public void StartServices()
    {
        if (networkServer != null && networkServer.Enabled)
            networkServer.Start();
    }

    public void StopServices()
    {
        networkServer?.Stop3();
    }

    public bool IsServerRunning()
    {
        return networkServer != null && networkServer.IsRunning();
    }

    /// <summary>
    /// Hooks the one-shot flush handlers, so the next command queue flush raises the session and
    /// startup events.
    /// </summary>
    private void PrepareState()
    {
        CommandQueue.Instance.SetBeforeFlush(OnBeforeFlush);
        CommandQueue.Instance.SetAfterFlush(OnAfterFlush);
    }

    private void ApplyUpdate()
    {
        CommandQueue.Instance.WaitForFlush();
    }

    /// <summary>
    /// Raised after each update run, once the update flag is clear: actions held back while the
    /// update ran subscribe here.
    /// </summary>
    public PrioritizedEvent DeferredActions = new PrioritizedEvent();

    private void ProcessEngineCallback()
    {
        ProcessClock();
    }

    private void RefreshSettingsState()
    {
        persistedStateChanged.Raise(persistedValues);
    }

    /// <summary>
    /// Records the current set list entry and song state, by index (-1 for none).
    /// </summary>
    private void RefreshState()
    {
        previousSongIndex = currentRack == null ? -1 : currentRack.GetSongs().IndexOf(currentRack.GetCurrentTrack());
        previousStateIndex = currentSong?.GetCurrentState() == null ? -1 : currentSong.GetStateList().IndexOf(currentSong.GetCurrentState());
    }

    private void UpdateSetIndex()
    {
        NotifyRackChanged(currentSetIndex);
    }

    /// <summary>
    /// The global transpose is written back to the current song's main input; SyncChangeNotifier
    /// carries it the other way. The input raises its event only on a real change, so the two stop.
    /// </summary>
    private void OnChangeNotifierChanged()
    {
        GetCurrentSong()?.GetMainInput().SetTranspose(ChangeNotifier.Instance.GetValue());
    }

    /// <summary>
    /// After each pass of the command queue the documents' routes may have changed.
    /// </summary>
    public void OnQueueFlushed()
    {
        ScheduleDeferredUpdate();
    }

    private void OnSongStatesChanged()
    {
        RefreshSongState();
    }

    private void OnSongLoaded()
    {
        ScheduleDeferredUpdate();
    }

    private void OnCurrentSongChanged()
    {
        songChanged.Invoke();
        RefreshSongState();
    }

    private void OnRackStateChanged()
    {
        SetCurrentSetName(currentRack?.GetDisplayName());
    }

    /// <summary>
    /// The selection CurrentSelectionProvider hands out changed: the variables read from it are
    /// refreshed.
    /// </summary>
    public void NotifySelectionChanged()
    {
        variableStore.Refresh();
    }

    private void OnRackSelectionChanged()
    {
        currentSetIndex = currentRack == null ? -1 : currentRack.GetSongs().IndexOf(currentRack.GetCurrentTrack());
        UpdateSetIndex();
    }

    /// <summary>
    /// Calls posted to run on the GUI thread after a delay; a call cancelled before its time does
    /// not run.
    /// </summary>
    public readonly DelayedCalls GuiSyncContext = new DelayedCalls();

    /// <summary>
    /// Raised when the main window comes to the foreground and when it leaves it.
    /// </summary>
    public readonly PrioritizedEvent Activated = new PrioritizedEvent();
    public readonly PrioritizedEvent Deactivated = new PrioritizedEvent();

    /// <summary>
    /// Operations that run, by priority, each time the application comes to the foreground.
    /// </summary>
    public readonly ForegroundOperations ForegroundTracker = new ForegroundOperations();

    public void OnAppActivated()
    {
        Activated.Invoke();
        ForegroundTracker.Run();
    }

    public void OnAppDeactivated()
    {
        Deactivated.Invoke();
    }

    [Json("maxPluginRetries")]
    private int maxPluginRetries;

    [Json("pluginRetryDelay")]
    private int pluginRetryDelay;

    public int GetMaxPluginRetries()
    {
        return maxPluginRetries;
    }

    /// <summary>
    /// In seconds.
    /// </summary>
    public int GetPluginRetryDelay()
    {
        return pluginRetryDelay;
    }

    private MetronomeSettings timeSignatureTarget;

    /// <summary>
    /// The engine object a song's time signature item (TimeSignatureSync) copies the metronome's
    /// signature to, the way the metronome item has its own settings object; made on first use.
    /// </summary>
    internal MetronomeSettings GetTimeSignatureTarget()
    {
        if (timeSignatureTarget == null)
            timeSignatureTarget = new MetronomeSettings();
        return timeSignatureTarget;
    }

    private NativeItem midiEventDispatcher;

    /// <summary>
    /// The engine's dispatcher of MIDI events to their current target (its owner): a song refreshes
    /// it after a state change and clears its target when it stops processing; made on first use.
    /// </summary>
    internal NativeItem GetMidiEventDispatcher()
    {
        if (midiEventDispatcher == null)
            midiEventDispatcher = new NativeItem();
        return midiEventDispatcher;
    }

    private readonly ScriptConsole scriptConsole = new ScriptConsole();

    public ScriptConsole GetScriptConsole()
    {
        return scriptConsole;
    }

    private readonly ControlCurveHost controlCurveHost = new ControlCurveHost();

    public ControlCurveHost GetControlCurveHost()
    {
        return controlCurveHost;
    }

    public sealed class ControlCurveHost
    {
        bool enabled;
        bool selected;
        public readonly PrioritizedEvent EnabledChanged = new PrioritizedEvent();
        public readonly PrioritizedEvent SelectedChanged = new PrioritizedEvent();

        public bool IsEnabled()
        {
            return enabled;
        }

        public bool IsSelected()
        {
            return selected;
        }
    }

    private readonly AppSettings settings = new AppSettings();

    public AppSettings GetSettings()
    {
        return settings;
    }

    public sealed class AppSettings
    {
        readonly List<string> musicFolders = new List<string>();

        public IEnumerable<string> GetMusicFolders()
        {
            return musicFolders;
        }
    }

    public enum PackageTypes
    {
        Theme,
    }

    private readonly Dictionary<PackageTypes, Dictionary<string, string>> knownPackages = new Dictionary<PackageTypes, Dictionary<string, string>>();

    public Dictionary<string, string> KnownPackages(PackageTypes type)
    {
        if (!knownPackages.TryGetValue(type, out var packages))
            knownPackages[type] = packages = new Dictionary<string, string>();
        return packages;
    }

    public sealed class ScriptConsole
    {
        bool shown;

        public bool Enabled { get; set; }

        public void Show()
        {
            shown = true;
        }

        public void Hide()
        {
            shown = false;
        }
    }

    public sealed class DelayedCalls
    {
        // Only touched on the GUI thread: posts come from it and the timed call goes back to it.
        readonly List<Action> pending = new List<Action>();

        public void PostDelayed(Action callback, int milliseconds)
        {
            pending.Add(callback);
            SynchronizationContext context = SynchronizationContext.Current;
            Task.Delay(milliseconds).ContinueWith(t => context.Post(state => Run(callback), null));
        }

        public void CancelDelayed(Action callback)
        {
            pending.Remove(callback);
        }

        void Run(Action callback)
        {
            if (pending.Remove(callback))
                callback();
        }
    }

    public sealed class ForegroundOperations
    {
        readonly PrioritizedEvent operations = new PrioritizedEvent();

        public void PushForegroundOperation(Action operation, int priority)
        {
            operations.AddAction(operation, priority);
        }

        public void PopForegroundOperation(Action operation)
        {
            operations.RemoveAction(operation);
        }

        internal void Run()
        {
            operations.Invoke();
        }
    }

    /// <summary>
    /// A rack file opens as a new song holding that rack, linked to its file.
    /// </summary>
    public bool OpenScriptFile(string path)
    {
        using (BusyIndicator.BeginBusy())
        {
            CreateNewSong(null);
            GetCurrentSong().CreateEmbeddedRack(path, null);
        }
        return true;
    }
}
