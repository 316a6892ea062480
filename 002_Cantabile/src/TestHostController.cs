/*
 * Exposes test-harness operations as HTTP endpoints, each declared by a Name route and one of two
 * attributes. Most endpoints only forward their arguments to the host, cast to a
 * DocumentController. The fault-injection endpoints first call Probe, which requires an active
 * Logger instance, and then raise errors on the UI synchronization context, on a new background
 * thread or through logging. Errors meant for the HTTP caller are thrown as HttpException with a
 * status code.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable CS8618
#pragma warning disable CS8625
#pragma warning disable CS8603

internal sealed class TestHostController : HttpRouter
{
    DocumentController Driver()
    {
        // The cast throws if the host is not a DocumentController, so every forwarding endpoint
        // relies on that host type.
        return (DocumentController)GetHost();
    }

    // ---- Cycle / ready / settle / engine-state -------------------------------------------
    [PlaylistLabel]
    [Name("/ready")]
    object TestReady() => Driver().BuildStatus();

    [PlaylistLabel]
    [Name("/settle")]
    object TestSettle(int cycles = 2, bool ui = false)
    {
        // A negative cycle count is rejected with 400 before it reaches the driver. Zero passes
        // through.
        if (cycles < 0)
            throw new HttpException(400, $"'cycles' must be >= 0 (got {cycles}).");
        return Driver().QueryItems(cycles, ui);
    }

    [PlaylistLabel]
    [Name("/engine")]
    object TestEngine() => Driver().BuildInfo();

    [SwitchToCommandDescriptor]
    [Name("/gc")]
    object TestForceGC() => new CompletedHolder<bool>(Task.Run(() =>
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }).Wait(TimeSpan.FromSeconds(10)));

    [SwitchToCommandDescriptor]
    [Name("/openSong")]
    object TestOpenSong(string path, string state = null!)
    {
        return Driver().ResolveEntry(path, state);
    }

    [PlaylistLabel]
    [Name("/rtg")]
    object TestRtg() => Driver().GetAllNodes();

    [PlaylistLabel]
    [Name("/song")]
    object TestSong() => Driver().GetRootNode();

    // ---- MIDI inject / capture / clear / stats -------------------------------------------
    [SwitchToCommandDescriptor]
    [Name("/midi/inject")]
    object TestInject(string port, object? bytes = null, object? atSample = null, object? nextCycle = null)
    {
        return Driver().Execute(port, bytes, atSample, nextCycle);
    }

    [PlaylistLabel]
    [Name("/midi/capture")]
    object TestCapture(string port)
    {
        return Driver().CaptureMidi(port);
    }

    [SwitchToCommandDescriptor]
    [Name("/midi/clear")]
    void TestClear(string port = null!)
    {
        Driver().Refresh(port);
    }

    [PlaylistLabel]
    [Name("/midi/stats")]
    object TestMidiStats() => Driver().GetNameInfos();

    // ---- Audio ---------------------------------------------------------------------------
    [SwitchToCommandDescriptor]
    [Name("/audio/inject")]
    object TestAudioInject(object? channels = null, object? atSample = null, object? nextCycle = null, object? signal = null)
    {
        return Driver().LoadAudioTrack(channels, atSample, nextCycle, signal);
    }

    [SwitchToCommandDescriptor]
    [Name("/audio/capture")]
    object TestAudioCapture(object? channels = null, object? atSample = null, object? samples = null)
    {
        // This POST handler shares the "/audio/capture" route with the read handler below, and the
        // two differ only by their attribute.
        return Driver().LoadMediaTrack(channels, atSample, samples);
    }

    [PlaylistLabel]
    [Name("/audio/capture")]
    object TestGetAudioCapture() => Driver().GetSegmentInfo();

    [PlaylistLabel]
    [Name("/audio/levels")]
    object TestAudioLevels() => Driver().GetInputLayout();

    [SwitchToCommandDescriptor]
    [Name("/audio/clear")]
    void TestAudioClear() => Driver().Pause();

    [SwitchToCommandDescriptor]
    [Name("/audio/reset")]
    void TestAudioReset() => Driver().Resume();

    // ---- Mock plugins --------------------------------------------------------------------
    [PlaylistLabel]
    [Name("/mockPlugins($)")]
    object? TestMockPluginList() => Driver().GetItems();

    [SwitchToCommandDescriptor]
    [Name("/mockPlugins/defaults")]
    object TestMockPluginDefaults(object? kind = null, object? flags = null, object? inputs = null, object? outputs = null)
    {
        return Driver().QueryData(kind, flags, inputs, outputs);
    }

    [SwitchToCommandDescriptor]
    [Name("/mockPlugins/trigger")]
    object TestMockPluginTrigger(object? plugin = null, object? action = null, object? flags = null, object? inputs = null, object? outputs = null, object? times = null, object? param = null, object? value = null, object? bytes = null)
    {
        return Driver().InsertItem(plugin, action, flags, inputs, outputs, times, param, value, bytes);
    }

    [PlaylistLabel]
    [Name("/mockPlugins/log")]
    object TestMockPluginLog(string plugin = null!) => Driver().LoadTagEntry(plugin);

    // ---- Host-UI driver ------------------------------------------------------------------
    [PlaylistLabel]
    [Name("/ui/windows")]
    object? TestUiWindows() => Driver().GetCollections();

    [SwitchToCommandDescriptor]
    [Name("/ui/find")]
    object TestUiFind(object? selector = null, object? all = null)
    {
        return Driver().InvokeSource(selector, all);
    }

    [SwitchToCommandDescriptor]
    [Name("/ui/tree")]
    object TestUiTree(object? selector = null, object? depth = null)
    {
        return Driver().ReadSource(selector, depth);
    }

    [SwitchToCommandDescriptor]
    [Name("/ui/click")]
    object TestUiClick(object? selector = null, object? how = null)
    {
        return Driver().GetRecordSet(selector, how);
    }

    [SwitchToCommandDescriptor]
    [Name("/ui/setText")]
    object TestUiSetText(object? selector = null, object? text = null)
    {
        return Driver().GetCountSet(selector, text);
    }

    [SwitchToCommandDescriptor]
    [Name("/ui/command")]
    object TestUiCommand(object? id = null)
    {
        return Driver().RunCommand(id);
    }

    [SwitchToCommandDescriptor]
    [Name("/ui/close")]
    object TestUiClose(object? window = null)
    {
        return Driver().GetRecordItem(window);
    }

    // ---- Host fault injection ------------------------------------------------------------

    private static Logger Probe()
    {
        // When no Logger instance exists, the call fails with 500 before the fault endpoint that
        // called it does anything else.
        return Logger.GetInstance() ?? throw new HttpException(500, "Test harness driver is not active.");
    }

    [PlaylistLabel]
    [Name("/faults")]
    object TestFaults() => Probe().CreateReport();

    [SwitchToCommandDescriptor]
    [Name("/faults/clear")]
    void TestFaultsClear() => Probe().ClearEntries();

    /// <summary>Throw on the current synchronization context.</summary>
    [SwitchToCommandDescriptor]
    [Name("/fault/throw")]
    void TestFaultThrow()
    {
        Probe();
        // Posting makes the exception surface on the synchronization context, not in this request,
        // which returns normally.
        PostToSyncContext(() => throw new ConfigurationException("cantabile-harness-uibound"));
    }

    /// <summary>Throw on a background thread.</summary>
    [SwitchToCommandDescriptor]
    [Name("/fault/throwBackground")]
    void TestFaultThrowBackground()
    {
        Probe();
        // The exception is raised on a new background thread, which this request does not wait
        // for.
        new Thread(() => throw new ConfigurationException("cantabile-harness-bg")) { Name = "CantabileHarnessFault", IsBackground = true }.Start();
    }

    [SwitchToCommandDescriptor]
    [Name("/fault/debugAssert")]
    void TestFaultDebugAssert()
    {
        Probe();
        // After the harness check, this endpoint always answers 501.
        throw new HttpException(501, "Debug.Assert returned - requires a Debug build of Cantabile.Native.");
    }

    /// <summary>Log an error message.</summary>
    [SwitchToCommandDescriptor]
    [Name("/fault/logError")]
    void TestFaultLogError()
    {
        Probe();
        AppLogger.LogErrorMessage("cantabile-harness-log");
    }

    [SwitchToCommandDescriptor]
    [Name("/fault/nativeAssert")]
    void TestFaultNativeAssert()
    {
        // Here the Logger's IsEnabled flag decides whether the native hook is available. When it
        // is, ValidationHelper.Reset is posted to the synchronization context.
        if (!Probe().IsEnabled())
            throw new HttpException(501, "Native assert hook requires a Debug build of Cantabile.Native.");
        PostToSyncContext(ValidationHelper.Reset);
    }

    /// <summary>Run <paramref name="a"/> on the current synchronization context.</summary>
    internal static void PostToSyncContext(Action a)
    {
        (SynchronizationContext.Current ?? throw new HttpException(500, "No UI synchronization context."))
            .Post(static s => ((Action)s!)(), a);
    }
}
