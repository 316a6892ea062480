/*
 * Runs an HTTP page server that lets outside requests read and drive the host app. Routes can read
 * status, open songs and states, list racks, write and read MIDI test ports, push audio into and
 * capture audio from the test audio driver, query plugin connections, and act on UI windows. Load
 * must run before requests are served: it starts listening under the page name and subscribes the
 * idle counter, and Unload reverses both. Handlers map ArgumentException to 404 and
 * InvalidOperationException to 409 through RunGuarded. UI actions are posted to the sync context,
 * so replies return before those actions run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Topten.GuiKit;

sealed partial class DocumentController : HttpPageHost
{
    public DocumentController(AppHost host, int pageNumber)
    {
        // RegisterRoutes runs before the extra TestHostController route is added, so that route is
        // registered last.
        this.host = host;
        this.pageNumber = pageNumber;
        RegisterRoutes();
        AddRoute<TestHostController>(StringDecoder.GetString(1409898092), false);
    }

    /// <summary>
    /// Process-wide slot filled only through SetCurrent; GetCurrent returns null until then.
    /// </summary>
    static DocumentController current;
    readonly int pageNumber;
    /// <summary>
    /// Set to true only by Start, and nothing in this class sets it back to false; BuildStatus
    /// reports it as IsReady.
    /// </summary>
    bool started;
    WindowCore windowCore;
    readonly AppHost host;
    /// <summary>
    /// Subscribed in Load after listening succeeds and unsubscribed in Unload; its count becomes
    /// ProcessingState.Length.
    /// </summary>
    readonly IdleCounter idleCounter = new IdleCounter();
    readonly RecordingGate recordingGate = new RecordingGate();

    public static DocumentController GetCurrent()
    {
        return current;
    }

    public static void SetCurrent(DocumentController controller)
    {
        current = controller;
    }

    public static string FormatPageName(int pageNumber)
    {
        // The invariant culture keeps the page number free of culture-specific digits or
        // separators, so the same number always gives the same name, which Load uses as its only
        // listen prefix.
        return string.Create(CultureInfo.InvariantCulture, $"{StringDecoder.GetString(1409898108)}{pageNumber}{StringDecoder.GetString(1410052225)}");
    }

    public int GetPageNumber()
    {
        return pageNumber;
    }

    public string GetPageName()
    {
        return FormatPageName(GetPageNumber());
    }

    public void Load()
    {
        // Calling Load again while a server exists returns here, so the store is not subscribed a
        // second time.
        if (GetServer() != null)
            return;

        var container = new MenuContainer();
        // The not-found and error handlers are added after the session factory mount.
        container.Mount(StringDecoder.GetString(1409968423), CreateSessionFactory());
        container.Add(MenuContainer.NotFound);
        container.Add(MenuContainer.HandleError);

        try
        {
            StartListening(new string[] { GetPageName() }, container);
        }
        catch (Exception ex)
        {
            // Stopping before rethrowing tears down a partly started listener; the store stays
            // unsubscribed and the original exception is kept as the inner exception.
            Stop();
            throw new InvalidOperationException(StringDecoder.GetString(1409898132) + GetPageName() + StringDecoder.GetString(1410055928) + ex.Message, ex);
        }

        GetStore().Subscribe();
        AppLogger.Log(StringDecoder.GetString(1409898186) + GetPageName());
    }

    public void Unload()
    {
        // Unload leaves the started flag as it is.
        GetStore().Unsubscribe();
        Stop();
    }

    public IdleCounter GetStore()
    {
        return idleCounter;
    }

    public bool IsStarted()
    {
        return started;
    }

    void SetStarted(bool value)
    {
        started = value;
    }

    public void Start()
    {
        SetStarted(true);
    }

    public ServerStatus BuildStatus()
    {
        return new ServerStatus
        {
            IsReady = IsStarted(),
            ProcessId = Environment.ProcessId,
            Root = DataDirectory.GetDataRoot(),
            SettingsFolder = host.GetAppDataFolder(),
            Config = host.GetSettingsPath(),
            Edition = AppEnvironment.GetEditionName(),
            Features = EnumFlags.GetFlagNames<FeatureFlag>(AppEnvironment.GetCurrentFormat()),
        };
    }

    public EngineStatus QueryItems(int value, bool enable)
    {
        // A fresh context is built on each call and passed by readonly reference, so Evaluate sees
        // the state as it was at call time.
        var state = BuildContext();
        return recordingGate.Evaluate(in state, value, enable);
    }

    public ProcessingState BuildContext()
    {
        // The clock is read only while the engine runs; otherwise HasClock and IsSoloed are false
        // and Position keeps its default.
        var clock = host.IsEngineRunning() ? host.GetClock() : null;
        var state = default(ProcessingState);
        state.IsPlaying = BusyIndicator.IsBusy();
        state.IsRecording = CommandQueue.Instance.CanRunImmediately();
        state.HasClock = clock != null;
        state.IsSoloed = clock?.IsActive() ?? false;
        state.Position = clock?.GetPosition() ?? default(SongPosition);
        state.IsLooping = WindowListing.AnyLayoutPending();
        state.Length = GetStore().GetCount();
        return state;
    }

    public AudioEngineStatus BuildInfo()
    {
        // With no running engine the position is default, so every numeric field below becomes
        // zero and AudioEngineStarted is false.
        var clock = host.IsEngineRunning() ? host.GetClock() : null;
        var position = clock?.GetPosition() ?? default(SongPosition);
        return new AudioEngineStatus
        {
            AudioEngineStarted = clock != null,
            AudioDriverName = host.GetAudioDriver()?.GetName(),
            AudioEngineError = host.GetEngineStartupException()?.Message,
            SampleRate = position.Bar,
            BufferSize = position.Beat,
            SampleIndex = position.SamplePosition,
            PlanGenerationRequested = position.Tick,
            PlanGenerationActive = position.Subdivision,
        };
    }

    public SongState ResolveEntry(string path, string stateName)
    {
        Song song;
        string fullPath = TextUtilities.NormalizeText(path);

        string reportedError = null;
        // The host's error handler is swapped for one that records reported messages while
        // OpenSong runs, then restored in the finally block even if OpenSong throws; the previous
        // handler does not receive messages raised during the open.
        var prevErrorReported = host.ErrorReported;
        host.ErrorReported = (msg) =>
        {
            // Only the first reported message is kept, and later ones are ignored.
            if (reportedError == null)
            {
                reportedError = msg;
            }
        };
        bool r;
        try
        {
            r = host.OpenSong(fullPath, stateName);
        }
        finally
        {
            host.ErrorReported = prevErrorReported;
        }
        if (!r)
        {
            // A failed open becomes 422; a fallback text replaces the reason when no error was
            // reported.
            throw new HttpException(422, StringDecoder.GetString(1409898226) + fullPath + StringDecoder.GetString(1409897724) + (reportedError == null ? StringDecoder.GetString(1409894670) : CleanMessage(reportedError)));
        }

        song = host.GetCurrentSong();
        // A null state name skips the check; otherwise a state missing after a successful open
        // becomes 404, and the message also names the song's current state.
        if (stateName != null)
        {
            if (song?.FindState(stateName) == null)
            {
                throw new HttpException(404, $"{StringDecoder.GetString(1409894697)}{fullPath}{StringDecoder.GetString(1409894708)}{stateName}{StringDecoder.GetString(1409894733)}{song?.GetCurrentState()?.GetName()}{StringDecoder.GetString(1409894756)}");
            }
        }

        var result = new SongState();
        // The reply names the song and state actually current after the open.
        result.Song = song?.GetFilePath();
        result.State = song?.GetCurrentState()?.GetName();
        return result;
    }

    public SavedFileState GetRootNode()
    {
        return SavedFileState.FromSource(host.GetCurrentSong());
    }

    public RackBundle GetAllNodes()
    {
        // The current song comes first, followed by the session's items; with no session only the
        // song is passed on, even when it is null.
        return RackBundle.CollectRacks(new RackDocument[] { host.GetCurrentSong() }.Concat(host.GetSession()?.GetItems() ?? Enumerable.Empty<RackDocument>()));
    }

    public PortStatus Execute(string port, object a, object b, object c)
    {
        var hub = GetEventHub();
        var token = BinaryToken.Create(port, a, b, c);
        // Engine status is read before the write, so the reply's sample fields describe the moment
        // before the event was queued.
        var info = BuildInfo();
        RunGuarded(() =>
        {
            // Each write goes through RunGuarded, so argument or state errors from the hub become
            // 404 or 409.
            hub.Write(token.GetText(), token.GetPayload(), token.GetStamp());
        });
        return new PortStatus
        {
            Port = token.GetText(),
            AtSample = token.GetStamp(),
            Messages = token.GetChunkCount(),
            SampleIndex = info.SampleIndex,
            BufferSize = info.BufferSize,
            SampleRate = info.SampleRate,
        };
    }

    public PortEventSettings CaptureMidi(string port)
    {
        var hub = GetEventHub();
        return RunGuarded(() => new PortEventSettings
        {
            Port = port,
            Events = hub.ReadItems(port).Select(e => new FrameRecord
            {
                Sample = e.GetTime(),
                Frame = (int)e.GetMessage().Timestamp,
                Bytes = e.GetMessage().GetBytes().Select(x => (int)x).ToArray(),
            }).ToList(),
            Overflow = hub.CountItems(port),
        });
    }

    public void Refresh(string name)
    {
        var hub = GetEventHub();
        RunGuarded(() =>
        {
            // A null name marks every variable read and clears every event list.
            if (name == null)
            {
                foreach (var variable in hub.VariableNames())
                {
                    hub.MarkRead(variable);
                }
                foreach (var eventName in hub.EventNames())
                {
                    hub.ClearItems(eventName);
                }
            }
            else
            {
                // A name that is a variable is only marked read; any other name is treated as an
                // event and its items are cleared.
                if (hub.VariableNames().Contains(name))
                {
                    hub.MarkRead(name);
                    return;
                }
                hub.ClearItems(name);
            }
        });
    }

    public ParameterSpec GetNameInfos()
    {
        var hub = GetEventHub();
        return new ParameterSpec
        {
            inputs = hub.VariableNames().Select(name => new PortSettings
            {
                Port = name,
                InUse = hub.IsAvailable(name),
                Late = hub.GetPendingCount(name),
            }).ToList(),
            outputs = hub.EventNames().Select(name => new PortStatus2
            {
                Port = name,
                InUse = hub.IsAvailable(name),
                Captured = hub.ReadItems(name).Count,
                Overflow = hub.CountItems(name),
            }).ToList(),
        };
    }

    public PlaybackState LoadAudioTrack(object a, object b, object c, object d)
    {
        CheckAudioAvailable();
        var snapshot = Snapshot.Create(a, b, c, d);
        var processor = GetProcessor();
        // Requested channels are turned into indices checked against the processor's input channel
        // count.
        var channels = IndexParser2.ToZeroBasedIndices(snapshot.GetValues(), processor.GetInputChannels().Length, StringDecoder.GetString(1410064721));
        var info = BuildInfo();

        // A WAV source is loaded and scaled to the channel count and sample rate, which can give
        // several arrays. Any other kind renders a single array at the current sample rate.
        float[][] data = snapshot.GetOwner().GetKind() == WaveKind.Wav
            ? SignalSpec.ScaleChannels(SignalSpec.LoadAudioData(snapshot.GetOwner().GetSourcePath()), snapshot.GetOwner().GetAmplitude(), channels.Length, info.SampleRate)
            : new float[][] { snapshot.GetOwner().Render(info.SampleRate) };

        if (data.Length > 1)
        {
            // Data with several channels needs an explicit start sample, so it cannot be queued
            // without a position.
            if (!snapshot.GetLimit().HasValue)
                throw ParameterChecks.CreateError(StringDecoder.GetString(1409897165), StringDecoder.GetString(1409894808));
        }

        RunGuarded(() =>
        {
            for (int i = 0; i < data.Length; i++)
            {
                // One array goes to every requested channel. With several arrays, array i goes
                // only to channels[i]; for two arrays and channels [0, 1], array 0 goes to index 0
                // and array 1 to index 1.
                var target = data.Length == 1 ? channels : new int[] { channels[i] };
                var limit = snapshot.GetLimit();
                if (limit.HasValue)
                {
                    processor.ProcessBlockAt(target, data[i], limit.GetValueOrDefault());
                }
                else
                {
                    processor.ProcessBlock(target, data[i]);
                }
            }
        });

        // The sample count reported is the length of the first array.
        return CreatePlaybackState(snapshot.GetValues(), snapshot.GetLimit(), data[0].Length, info);
    }

    public PlaybackState LoadMediaTrack(object a, object b, object c)
    {
        CheckAudioAvailable();
        var request = CaptureRequest.Create(a, b, c);
        var processor = GetProcessor();
        // Unlike LoadAudioTrack, channels here are checked against the output channel count.
        var channels = IndexParser2.ToZeroBasedIndices(request.GetValues(), processor.GetOutputChannels().Length, StringDecoder.GetString(1410047813));
        var info = BuildInfo();
        RunGuarded(() =>
        {
            processor.ProcessSpan(channels, request.GetTimestamp(), request.GetCount());
        });
        return CreatePlaybackState(request.GetValues(), request.GetTimestamp(), request.GetCount(), info);
    }

    public CaptureInfo GetSegmentInfo()
    {
        CheckAudioAvailable();
        var processor = GetProcessor();
        var snapshot = processor.GetSnapshot();
        // Without a capture handle the request is refused with 409 before any field is read.
        if (!snapshot.GetHandleFlagA())
        {
            throw new HttpException(409, StringDecoder.GetString(1409894890));
        }

        return new CaptureInfo
        {
            IsComplete = snapshot.GetHandleFlagB(),
            RequestedStart = snapshot.GetHandleLongA(),
            StartSample = snapshot.GetHandleLongB(),
            Length = snapshot.GetHandleCount(),
            FramesCaptured = snapshot.GetHandle().GetSecondIndex(),
            SampleRate = BuildInfo().SampleRate,
            Channels = snapshot.GetIndices().Select((channel, index) => new ChannelMessage
            {
                Channel = channel + 1,
                Data = FloatArrayCodec.EncodeFloats(snapshot.GetMatrix()[index]),
            }).ToList(),
        };
    }

    public ProcessingReport GetInputLayout()
    {
        CheckAudioAvailable();
        var processor = GetProcessor();
        var levels = processor.GetLevels();
        var timing = processor.GetTransportInfo();
        var report = new ProcessingReport();
        // Input levels come from the first half of the level pair and output levels from the
        // second.
        report.Inputs = BuildSamples(levels.GetFirst(), processor.GetInputChannels());
        report.Outputs = BuildSamples(levels.GetSecond(), processor.GetOutputChannels());
        report.LateCount = timing.Position;
        report.Overflow = timing.Length;
        return report;
    }

    public void Pause()
    {
        CheckAudioAvailable();
        GetProcessor().Start();
    }

    public void Resume()
    {
        CheckAudioAvailable();
        GetProcessor().Stop();
    }

    public List<PluginStatus> GetItems()
    {
        return GetRegistry().GetDescriptors();
    }

    public VstPairSettings QueryData(object a, object b, object c, object d)
    {
        // Parses the four request values into a trigger spec and applies it to the connection
        // registry.
        return GetRegistry().ApplyState(TriggerSpec.Create(a, b, c, d));
    }

    public PluginStatus InsertItem(object a, object b, object c, object d, object e, object f, object g, object h, object i)
    {
        // GetRegistry throws 501 before any argument is parsed when no registry is installed.
        var registry = GetRegistry();
        var spec = ValueSpec.Parse(a, b, c, d, e, f, g, h, i);
        // The true flag is passed when resolving for an insert, while LoadTagEntry passes false
        // when only reading names.
        var entry = registry.ResolveConnection(spec.GetLabel(), GetRoutableObjects(), true);
        registry.ApplyAction(entry, spec);
        return ConnectionRegistry.Describe(entry);
    }

    public PluginManifest LoadTagEntry(string plugin)
    {
        var registry = GetRegistry();
        // An empty or missing plugin name is rejected before the registry is queried.
        string name = ValueHelpers2.RequireNonEmptyString(StringDecoder.GetString(1409894439), plugin);
        var manifest = new PluginManifest();
        manifest.Plugin = name;
        manifest.Lines = registry.ResolveConnection(name, GetRoutableObjects(), false).GetNames();
        return manifest;
    }

    public WindowCore GetWindowCore()
    {
        return windowCore;
    }

    public void SetWindowCore(WindowCore value)
    {
        windowCore = value;
    }

    IReadOnlyList<IPluginDescriptor> GetWindows()
    {
        // The window list is rebuilt from the current window core on each call, so it reflects
        // windows open at request time.
        return WindowListing.BuildWindowEntries(GetWindowCore());
    }

    public List<WindowInfo> GetCollections()
    {
        return QueryFunctions.ConvertToItems(GetWindows());
    }

    public object InvokeSource(object a, object b)
    {
        return QueryFunctions.SelectValues(GetWindows(), a, b);
    }

    public TreeState ReadSource(object a, object b)
    {
        return QueryFunctions.SelectEntries(GetWindows(), a, b);
    }

    public ControlInfo GetRecordSet(object a, object b)
    {
        // The connection is found on the request thread; clicking it is posted to the UI sync
        // context, so the reply returns before the click runs and does not reflect its outcome.
        var connection = BindingParsers.FindConnection(GetWindows(), a, b);
        TestHostController.PostToSyncContext(() => WindowActions.InvokeConnection(connection));
        return ControlInfo.FromControl(connection.GetSource());
    }

    public ControlInfo GetCountSet(object a, object b)
    {
        // The text change is posted like a click, and the reply describes the control found rather
        // than its state after the edit.
        var item = BindingParsers.CreateActionBinding(GetWindows(), a, b);
        TestHostController.PostToSyncContext(() => WindowActions.InvokeItem(item));
        return ControlInfo.FromControl(item.GetLinkedItem());
    }

    /// <summary>
    /// Same rule: the command runs later on the UI sync context; the reply names it.
    /// </summary>
    public NamedEntry RunCommand(object id)
    {
        var names = CommandNames.GetInstance();
        // When there is no main window a null list of command ids is passed for the lookup.
        var entry = BindingParsers.ResolveOption(id, MainWindow2.Instance == null ? null : names.GetCommandIds().ToList(), names.GetDisplayName);
        TestHostController.PostToSyncContext(() => MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(entry.Id, null));
        return entry;
    }

    /// <summary>
    /// The window is closed asynchronously; the reply describes it as it was found.
    /// </summary>
    public WindowInfo GetRecordItem(object a)
    {
        var window = BindingParsers.FindParameterByName(GetWindows(), a);
        TestHostController.PostToSyncContext(() => WindowActions.CloseWindow(window));
        return WindowInfo.FromWindow(window);
    }

    static ConnectionRegistry GetRegistry()
    {
        // Fails with 501 when the plugin host's observer is not a ConnectionRegistry.
        return PluginHost.HostObserver as ConnectionRegistry ?? throw new HttpException(501, StringDecoder.GetString(1409894457));
    }

    /// <summary>
    /// The MIDI test ports the monitor registers on the engine session (null when monitoring is off).
    /// </summary>
    VariableEventHub GetEventHub()
    {
        return host.GetExtension<VariableEventHub>(null);
    }

    IEnumerable<RoutableObject> GetRoutableObjects()
    {
        // With no current song an empty sequence is returned, so callers need no null check.
        IEnumerable<RoutableObject> objects = host.GetCurrentSong()?.GetObjects();
        return objects ?? Array.Empty<RoutableObject>();
    }

    static void CheckAudioAvailable()
    {
        // Every audio route checks this first and fails with 501 when the test driver is
        // unavailable.
        if (!AudioDevice.IsTestDriverAvailable())
        {
            throw new HttpException(501, StringDecoder.GetString(1409894498));
        }
    }

    NativeProcessor GetProcessor()
    {
        if (host.IsEngineRunning())
        {
            // A running engine whose device is not a NativeProcessor falls through to the error
            // below.
            var processor = host.GetCurrentAudioDevice() as NativeProcessor;
            if (processor != null)
                return processor;
        }

        // The reason tells a stopped engine apart from a different driver, and names that driver
        // or a fallback text when it has no name.
        string reason = !host.IsEngineRunning()
            ? StringDecoder.GetString(1409894579)
            : StringDecoder.GetString(1409894542) + (host.GetAudioDriver()?.GetName() ?? StringDecoder.GetString(1409894561));
        throw new HttpException(409, StringDecoder.GetString(1409894607) + reason + StringDecoder.GetString(1410061852));
    }

    static PlaybackState CreatePlaybackState(int[] channels, long? atSample, int samples, AudioEngineStatus info)
    {
        return new PlaybackState
        {
            Channels = channels,
            AtSample = atSample,
            Samples = samples,
            SampleIndex = info.SampleIndex,
            BufferSize = info.BufferSize,
            SampleRate = info.SampleRate,
        };
    }

    static T RunGuarded<T>(Func<T> callback)
    {
        // Only these two exception types are translated; derived types such as
        // ArgumentNullException become 404 and ObjectDisposedException becomes 409, and any other
        // exception propagates unchanged.
        try
        {
            return callback();
        }
        catch (ArgumentException ex)
        {
            throw new HttpException(404, CleanMessage(ex.Message));
        }
        catch (InvalidOperationException ex)
        {
            throw new HttpException(409, CleanMessage(ex.Message));
        }
    }

    static void RunGuarded(Action callback)
    {
        // Wraps the action so both overloads share one set of exception mappings.
        RunGuarded<object>(() =>
        {
            callback();
            return null;
        });
    }

    static string CleanMessage(string message)
    {
        return ParameterChecks.NormalizeLines(message);
    }

    internal static List<ChannelMeterState> BuildSamples(float[] levels, AudioDevice.Channel[] channels)
    {
        // One entry is made per level, numbered from 1, with the enabled flag read from the
        // channel at the same index; the channels array must have at least as many entries as
        // levels.
        return levels.Select((level, index) => new ChannelMeterState
        {
            Channel = index + 1,
            Enabled = channels[index].IsActive(),
            Peak = level,
        }).ToList();
    }
}

/// <summary>
/// What the UI routes of the test host do to the windows and controls they found: click a control
/// through its automation patterns, set the text of a text editor and close a window. Each runs on
/// the UI sync context.
/// </summary>
static class WindowActions
{
    /// <summary>
    /// The link's symbol must be a ViewWrapper, or the cast throws.
    /// </summary>
    static View GetView(PathLink link)
    {
        return ((ViewWrapper)link.GetSymbol()).GetView();
    }

    /// <summary>
    /// Default invokes the control, Toggle toggles it and Momentary opens or closes its drop-down.
    /// </summary>
    public static void InvokeConnection(ConnectionInfo connection)
    {
        // Each case casts the pattern it requests, so a control lacking that pattern makes the
        // cast fail.
        var peer = GetView(connection.GetSource()).AutomationPeer;
        switch (connection.GetTarget())
        {
            case OptionKind.Toggle:
                ((IAutomationPatternToggle)peer.GetPattern(typeof(IAutomationPatternToggle))).Toggle();
                break;

            case OptionKind.Momentary:
                var expander = (IAutomationPatternExpandCollapse)peer.GetPattern(typeof(IAutomationPatternExpandCollapse));
                if (expander.GetIsExpanded())
                    expander.Collapse();
                else
                    expander.Expand();
                break;

            default:
                ((IAutomationPatternInvoke)peer.GetPattern(typeof(IAutomationPatternInvoke))).Invoke();
                break;
        }
    }

    public static void InvokeItem(ItemHolder item)
    {
        ((TextEditor)GetView(item.GetLinkedItem())).Text = item.GetLabel();
    }

    public static void CloseWindow(IPluginDescriptor window)
    {
        ((WindowListing.WindowEntry)window).GetWindow().Close();
    }
}
