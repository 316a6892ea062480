/*
 * Keeps the settings and live engine objects of an audio and MIDI performance engine, and makes
 * the most recently constructed session reachable through the static Instance. Settings reach it
 * through SettingsJsonProxy, whose JSON properties forward to the session's getters and setters
 * and whose load hook rewrites driver keys after a file is read. Start turns the stored settings
 * into a running engine in a fixed order: audio device, channel numbering, engine proxy, clock,
 * master level chain, ports, MIDI sync and metronome, then the power plan and the start of proxy,
 * native host and clock. Stop undoes this and also runs when Start fails, so each of its steps
 * tolerates a half-built state. ScheduleCallback defers work through the native host and records
 * each request so that Stop can cancel whatever has not fired yet.
 */
using Cantabile;
using Cantabile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Topten.JsonKit;


/// <summary>
/// Simple singleton class for managing most of the state of the running engine
/// </summary>
public partial class PerformanceSession : IDisposable
{
    /// <summary>
    /// Singleton accessor
    /// </summary>
    /// <returns></returns>
    public static PerformanceSession Instance()
    {
        // Null until a session is constructed and again once the current one is disposed;
        // constructing a second session replaces the first one here without disposing it.
        return _instance;
    }

    static void SetInstance(PerformanceSession instance)
    {
        _instance = instance;
    }

    /// <summary>
    /// Written through SetInstance by the constructor and by Dispose.
    /// </summary>
    private static PerformanceSession _instance;

    /// <summary>
    /// Makes the native host for the options' device handle and the engine objects that live as
    /// long as the session (counters, transport, metronome, midi clock and timecode); the audio
    /// device, clock and ports are made by Start. The session becomes the Instance.
    /// </summary>
    public PerformanceSession(SessionOptions options)
    {
        // Every event is created here, so subscribers can attach before Start and none of the
        // Invoke and Raise calls in Start and Stop meets a null event.
        PortsActivated = new PrioritizedEvent();
        PortsDeactivated = new PrioritizedEvent();
        RunningChanged = new PrioritizedEvent();
        DuplicatePortsDisabled = new PrioritizedEvent();
        AudioDeviceCreated = new PriorityEvent<AudioDevice>();
        MasterOutputGainChanged = new PrioritizedEvent();
        MasterInputGainChanged = new PrioritizedEvent();
        MasterOutputBalanceChanged = new PrioritizedEvent();
        MasterInputGainFallbackChanged = new PrioritizedEvent();

        // The handle is kept for the whole session. Start passes its window handle to
        // CreateAudioDevice and hands the handle itself to each new Clock, and the native host
        // below is built on it.
        _deviceHandle = options.DeviceHandle;
        _extensionObjects = new Dictionary<string, object>();
        _pendingCallbacks = new List<PendingRoute>();
        _audioInputDevices = new List<ObservedNode>();
        _audioOutputDevices = new List<SlotBinding>();
        _audioInputPorts = new List<PlaybackTrackBuilder>();
        audioOutputPorts = new List<AudioOutputPort>();
        _midiInputPorts = new List<MidiRoute>();
        midiOutputPorts = new List<ChannelRouter>();
        midiInputClockDevices = new List<string>();
        midiOutputClockDevices = new List<string>();
        midiOutputMtcDevices = new List<string>();
        midiNoPanicDevices = new List<string>();
        // The gains and the input fallback start at 1, and the first Start passes these values to
        // SetFaderLevel and SetGain unchanged; the balance fields are never set here and so start
        // at 0.
        _masterOutputGain = 1f;
        _masterInputGain = 1f;
        _masterInputGainFallback = 1f;
        _metronomeSoundsGain = 1f;

        // The device, proxy, clock, master levels and limiter are made by each Start and disposed
        // by each Stop. The objects created here are made once and reused across runs, and Start
        // only reconfigures them.
        _nativeHost = new NativeHost(_deviceHandle);
        _counterHost = new CounterHost();
        _profiler = new ProfilerReader(_counterHost);
        SetTransport(new TransportController());
        _metronome = new PluginSettings();
        _midiClockSender = new RoutedConnector();
        _midiClockReceiver = new MidiRouter();
        _midiClockSources = new ChildPanel();
        _mtcSender = new ParameterItem();
        _masterIndicatorInputPortIds = new LevelMeterGroup();
        _masterIndicatorOutputPortIds = new LevelMeterGroup();

        SetInstance(this);
    }

    public PrioritizedEvent PortsActivated;
    public PrioritizedEvent PortsDeactivated;
    public PrioritizedEvent RunningChanged;
    public PrioritizedEvent DuplicatePortsDisabled;
    public PriorityEvent<AudioDevice> AudioDeviceCreated;
    public PrioritizedEvent MasterOutputGainChanged;
    public PrioritizedEvent MasterInputGainChanged;
    public PrioritizedEvent MasterOutputBalanceChanged;
    public PrioritizedEvent MasterInputGainFallbackChanged;

    public NativeHost GetNativeHost()
    {
        return _nativeHost;
    }

    public void ActivateNativeHost()
    {
        // The null-conditional is needed because Dispose sets the host to null, so after Dispose
        // this call does nothing.
        _nativeHost?.Activate();
    }

    public void ProcessClock()
    {
        // Does nothing while stopped, because the clock exists only between a successful Start and
        // the next Stop.
        _clock?.Process();
    }

    public Clock GetClock()
    {
        return _clock;
    }

    public ProfilerReader GetProfiler()
    {
        return _profiler;
    }

    public void Dispose()
    {
        // Only the extensions that implement IDisposable are disposed, and this happens before the
        // profiler, counter host and native host are disposed.
        foreach (var obj in _extensionObjects.Values.OfType<IDisposable>())
        {
            obj.Dispose();
        }

        // Dispose does not call Stop, so the clock, audio device and engine proxy that Start made
        // are not released here.
        _profiler?.Dispose();
        _profiler = null;
        _counterHost?.Dispose();
        _counterHost = null;
        _nativeHost?.Dispose();
        _nativeHost = null;

        // Instance is cleared only when it still points at this session, so disposing an older
        // session leaves a newer one registered.
        if (Instance() == this)
            SetInstance(null);
    }

    public void RegisterExtension<T>(object obj, string key)
    {
        // With no key, the type name from typeof(T).ToString() is used, so GetExtension<T>(null)
        // finds what RegisterExtension<T>(obj, null) stored. Dictionary.Add throws
        // ArgumentException when the key is already taken, so each key can be registered only
        // once.
        if (key == null)
            key = typeof(T).ToString();
        _extensionObjects.Add(key, obj);
    }

    public T GetExtension<T>(string key)
    {
        if (key == null)
            key = typeof(T).ToString();

        object obj;
        // A missing key returns default(T), which is null for reference types. If the stored
        // object is of another type, the cast throws InvalidCastException.
        if (_extensionObjects.TryGetValue(key, out obj))
            return (T)obj;
        return default(T);
    }

    // Busy while delayed callbacks are still waiting on the native host.
    public bool IsBusy() => _pendingCallbacks.Count != 0;
    public bool IsIdle() => !IsBusy();

    public bool IsRunning()
    {
        return _isRunning;
    }

    public virtual void Start()
    {
        // A non-null clock means an earlier Start succeeded and Stop has not run since, so a
        // second Start returns here instead of building a second engine.
        if (_clock != null)
            return;

        using (AppLogger.Scope(StringDecoder.GetString2(1410031592)))
        {
            // This is cleared before the build so that, if anything below throws, the Stop in the
            // catch does not raise PortsDeactivated for ports that never received PortsActivated.
            _portsActivated = false;
            try
            {
                // Duplicate names are disabled before any port is activated or built, so the
                // Enabled filters below see at most one enabled port per name in each of the four
                // lists.
                DisableDuplicatePorts(GetAudioInputPorts());
                DisableDuplicatePorts(GetAudioOutputPorts());
                DisableDuplicatePorts(GetMidiInputPorts());
                DisableDuplicatePorts(GetMidiOutputPorts());

                // A missing driver spec aborts the start. The throw is caught below, Stop runs on
                // the nearly empty state, and the exception reaches the caller.
                if (GetAudioDriver() == null)
                    throw new ProgramException(StringDecoder.GetString2(1410005912));

                // Create the audio device
                _currentAudioOutputs = CreateAudioDevice(_deviceHandle.GetWindowHandle(), GetAudioDriver());
                // Handlers receive the device before any of its channels is activated or numbered.
                AudioDeviceCreated.Raise(_currentAudioOutputs);

                // Deactivate all channels
                for (int i = 0; i < _currentAudioOutputs.GetOutputChannels().Length; i++)
                {
                    // Each channel starts inactive with index -1. Only channels that a port claims
                    // during this run become active, and channels left unclaimed keep the index
                    // -1.
                    _currentAudioOutputs.GetOutputChannels()[i].SetActive(false);
                    _currentAudioOutputs.GetOutputChannels()[i].SetIndex(-1);
                }
                for (int i = 0; i < _currentAudioOutputs.GetInputChannels().Length; i++)
                {
                    _currentAudioOutputs.GetInputChannels()[i].SetActive(false);
                    _currentAudioOutputs.GetInputChannels()[i].SetIndex(-1);
                }

                // Let the ports activate the channels they use
                GetAudioInputPorts().ForEach(ActivateInputPortChannels);
                GetAudioOutputPorts().ForEach(ActivateOutputPortChannels);

                // Number the active channels
                int outputChannelCount = 0;
                for (int i = 0; i < _currentAudioOutputs.GetOutputChannels().Length; i++)
                {
                    if (_currentAudioOutputs.GetOutputChannels()[i].IsActive())
                        _currentAudioOutputs.GetOutputChannels()[i].SetIndex(outputChannelCount++);
                }
                int inputChannelCount = 0;
                for (int i = 0; i < _currentAudioOutputs.GetInputChannels().Length; i++)
                {
                    if (_currentAudioOutputs.GetInputChannels()[i].IsActive())
                        _currentAudioOutputs.GetInputChannels()[i].SetIndex(inputChannelCount++);
                }

                // Setup the engine proxy
                int threadSlot = Math.Max(0, GetThreadPoolSize() == 0 ? BitOperations.PopCount(NativeProxy.GetAvailableMask()) - 1 : GetThreadPoolSize() - 1);
                ulong affinityMask = NativeProxy.GetAvailableMask();
                // Clearing the lowest set bit removes the first available processor from the mask:
                // 0xFF becomes 0xFE, and 0b1010 becomes 0b1000. A zero mask stays zero, because 0
                // - 1 wraps to all ones and the AND then gives 0.
                affinityMask &= affinityMask - 1ul;

                var proxy = new NativeProxy();
                // The proxy is configured while idle and is started only near the end of Start,
                // after the ports are built and the PortsActivated handlers have run.
                proxy.SetState(NativeProxy.ExecutionState.Idle);
                proxy.SetMode(NativeProxy.ExecutionMode.Realtime);
                proxy.SetAffinityMode(GetThreadAffinityMode());
                proxy.SetAffinityMask(affinityMask);
                proxy.SetThreadSlot(threadSlot);
                _engineProxy = proxy;

                AppLogger.Log(StringDecoder.GetString2(1410005945) + threadSlot + StringDecoder.GetString2(1410005965) + GetThreadAffinityMode() + StringDecoder.GetString2(1410006010) + affinityMask.ToString(StringDecoder.GetString2(1410052408)));

                // Create the clock
                var clock = new Clock(_deviceHandle);
                clock.SetAudioDevice(_currentAudioOutputs);
                clock.SetProxy(_engineProxy);
                clock.SetDoublePrecision(GetDoublePrecisionAudio());
                clock.SetSrcQuality(GetSrcQuality());
                _clock = clock;
                // The new clock becomes the default registry for RegisteredListItem. Stop throws
                // instead of disposing a clock that still holds items.
                RegisteredListItem.DefaultRegistry = clock;

                // Profiling
                _counterHost.SetIndex(GetProfilerLevel());
                _counterHost.SetSource(_clock);
                _profilerCallsite = new ProfilerReader.CallsiteInfo(Localizer.Localize(StringDecoder.GetString2(1410005514), null), -99);
                // The callsite is registered under the clock's handle, and Stop passes the same
                // handle to UnregisterSession.
                ProfilerReader.RegisterSession(_clock.GetHandle3(), _profilerCallsite);

                // Master levels
                var masterLevels = new VolumeGroup();
                masterLevels.SetName(StringDecoder.GetString2(1410005528));
                masterLevels.SetFaderLevel(_masterOutputGain);
                masterLevels.SetMasterLevel(_masterOutputBalance);
                _masterLevels = masterLevels;
                // One item is added per numbered output channel, named from the master levels name
                // plus a suffix and the channel index. For example, two active outputs add items
                // for indexes 0 and 1.
                for (int i = 0; i < outputChannelCount; i++)
                {
                    var item = new ItemListOwner();
                    item.SetName(_masterLevels.GetName() + StringDecoder.GetString2(1410005552) + i);
                    _masterLevels.GetItems().Add(item);
                }

                // Every output port receives the master gain and balance, whether or not it is
                // enabled.
                foreach (var port in GetAudioOutputPorts())
                {
                    port.SetGain(_masterOutputGain, _masterOutputBalance);
                }

                _masterMeter = new NativeSizedView();

                // Audio limiter
                if (GetEnableAudioLimiter())
                {
                    var limiter = new VolumeNode();
                    limiter.SetVolume(1f);
                    limiter.SetBalance(GetAudioLimiterThreshold());
                    limiter.SetSource(_masterLevels);
                    _limiter = limiter;
                    _clock.SetOutputNode(_limiter);
                }
                else
                {
                    _clock.SetOutputNode(_masterLevels);
                }

                // Build the ports
                EnumerableExtensions2.ForEachItem(GetAudioInputPorts().Where(p => p.Enabled), p => p.Build(this));
                EnumerableExtensions2.ForEachItem(GetAudioOutputPorts().Where(p => p.Enabled), BuildOutputPort);
                EnumerableExtensions2.ForEachItem(GetMidiInputPorts().Where(p => p.Enabled), AttachMidiInputPort);
                EnumerableExtensions2.ForEachItem(GetMidiOutputPorts().Where(p => p.Enabled), AttachMidiOutputPort);

                // Midi clock and timecode
                if (AppEnvironment.IsFormatEnabled(FeatureFlag.MidiSync))
                {
                    // Input clock device names are resolved through FindMidiInputDevice. A name
                    // that matches no device gives null and is dropped, so the start does not fail
                    // because of it.
                    _midiClockSources.Children().AddRange(GetMidiInputClockDevices().Select(ResolveMidiClockSource).Where(o => o != null));
                    _midiClockReceiver.SetSource(_midiClockSources);
                    _midiClockReceiver.SetSensitivity(GetMidiClockSensitivity());
                    _midiClockReceiver.SetIgnoreStartIfAlreadyPlaying(GetMidiClockIgnoreStartIfAlreadyPlaying());

                    // The clock sender is enabled according to the while-stopped setting and is
                    // linked to the transport. Both it and the MTC sender below are added as
                    // children of each named output device that can be found; names without a
                    // device are skipped.
                    _midiClockSender.SetEnabled(GetMidiClockWhileStopped());
                    _midiClockSender.SetSourceLink(GetTransport());
                    foreach (var name in GetMidiOutputClockDevices())
                    {
                        var device = FindMidiOutputDevice(name);
                        if (device != null)
                            device.GetChildren().Add(_midiClockSender);
                    }

                    _mtcSender.SetSource(GetTransport());
                    // The MTC frame rate format setting is passed to SetRepeatCount as stored.
                    _mtcSender.SetRepeatCount(GetMidiMtcFrameRateFormat());
                    foreach (var name in GetMidiOutputMtcDevices())
                    {
                        var device = FindMidiOutputDevice(name);
                        if (device != null)
                            device.GetChildren().Add(_mtcSender);
                    }
                }

                // Metronome
                ApplyMetronomeSounds();
                _metronome.SetDevice(GetTransport());

                // Master indicators
                EnumerableExtensions2.ForEachItem(GetAudioInputPorts().Where(p => p.Enabled && p.IncludeInMasterIndicator), AddMasterIndicatorInput);
                EnumerableExtensions2.ForEachItem(GetAudioOutputPorts().Where(p => p.Enabled && p.IncludeInMasterIndicator), AddMasterIndicatorOutput);

                // PortsActivated is raised after every port is built, and _portsActivated is set
                // only after the handlers return. If a handler throws, the Stop in the catch
                // therefore does not raise PortsDeactivated.
                PortsActivated.Invoke();
                _portsActivated = true;

                // The power plan is applied before audio starts. ApplyPowerPlan logs failures
                // instead of throwing, so a plan that cannot be applied does not stop the engine
                // from starting.
                ApplyPowerPlan();

                // The proxy, native host and clock start in this order. Stop works in the reverse
                // order, stopping the clock first and then the proxy and host.
                _engineProxy.Start();
                _nativeHost.Open();
                _clock.Start();

                // _isRunning flips only after everything has started, so RunningChanged fires once
                // for each Start that succeeds.
                _isRunning = true;
                RunningChanged.Invoke();
            }
            catch (Exception)
            {
                // Any failure tears down whatever was built, using the same path as a normal stop,
                // and then rethrows the original exception unchanged.
                Stop();
                throw;
            }
        }
    }

    public virtual void Stop()
    {
        using (AppLogger.Scope(StringDecoder.GetString2(1410031613)))
        {
            // Each step is null-tolerant or guarded, because Stop also runs after a Start that
            // failed part-way and when Start was never called.
            _clock?.Stop();

            // The profiler is detached only while the counter host samples this clock, so a source
            // set elsewhere is left in place.
            if (_clock != null && _counterHost.GetSource() == _clock)
            {
                _counterHost.SetSource(null);
                ProfilerReader.UnregisterSession(_clock.GetHandle3());
                _profilerCallsite = null;
            }

            _engineProxy?.Stop();
            _nativeHost?.Close();

            // PortsDeactivated fires only if PortsActivated fired during this run, which keeps the
            // two events paired.
            if (_portsActivated)
                PortsDeactivated.Invoke();
            _portsActivated = false;

            // The lists filled during the run are emptied. Each output device is unregistered
            // before its list is cleared.
            _midiClockSources.Children().Clear();
            _audioOutputDevices.ForEach(d => d.Unregister());
            _audioInputDevices.Clear();
            _audioOutputDevices.Clear();

            // MIDI ports are detached and audio ports released whether or not they were enabled or
            // built during this run.
            GetMidiInputPorts().ForEach(p => p.Detach());
            GetMidiOutputPorts().ForEach(p => p.Detach());
            GetAudioInputPorts().ForEach(p => p.Release());
            GetAudioOutputPorts().ForEach(p => p.Release());

            _masterLevels?.Dispose();
            _masterLevels = null;
            _limiter?.Dispose();
            _limiter = null;

            _masterIndicatorOutputPortIds.GetChildren().Clear();
            _masterIndicatorInputPortIds.GetChildren().Clear();

            // Pending callbacks are cancelled while the clock still exists. Entries that held the
            // clock unsuspend it, and each Cancelled action runs.
            CancelPendingCallbacks();

            // If the clock still holds items, the method throws here. This happens before the
            // clock, device and proxy are disposed and before the power plan is restored, and it
            // leaves _clock set, so a later Start returns at once.
            if (_clock != null && _clock.GetItems().Count > 0)
                throw new InvalidOperationException(StringDecoder.GetString2(1410005564));

            _clock?.Dispose();
            _clock = null;
            _currentAudioOutputs?.Dispose();
            _currentAudioOutputs = null;
            _engineProxy?.Dispose();
            _engineProxy = null;

            // The plan is restored only if ApplyPowerPlan switched it.
            RestorePowerPlan();

            // RunningChanged fires on stop only when a Start had completed, so a Stop after a
            // failed start, or while already stopped, raises nothing.
            if (_isRunning)
            {
                _isRunning = false;
                RunningChanged.Invoke();
            }
        }
    }

    void ApplyPowerPlan()
    {
        // A null or empty plan name leaves the system power scheme alone.
        if (string.IsNullOrEmpty(GetPowerPlan()))
            return;

        try
        {
            // When that plan is already active, nothing is stored in _powerScheme, so
            // RestorePowerPlan will leave the scheme as it is.
            if (PowerSchemeNative.GetActiveSchemeName() == GetPowerPlan())
            {
                AppLogger.Log(StringDecoder.GetString2(1410005624), new object[] { GetPowerPlan() });
                return;
            }

            AppLogger.Log(StringDecoder.GetString2(1410005664), new object[] { GetPowerPlan() });
            // RestorePowerPlan disposes the object returned here. A null result is only logged as
            // a warning, and nothing is restored later.
            _powerScheme = PowerSchemeNative.UseTemporaryScheme(GetPowerPlan());
            if (_powerScheme == null)
            {
                AppLogger.LogWarning(StringDecoder.GetString2(1410005700), new object[] { GetPowerPlan() });
            }
        }
        catch (Exception x)
        {
            // Failures are logged with the plan name and the message and are then swallowed.
            AppLogger.LogWarning(StringDecoder.GetString2(1410006282), new object[] { GetPowerPlan(), x.Message });
        }
    }

    void RestorePowerPlan()
    {
        // There is nothing to undo when no temporary scheme was taken.
        if (_powerScheme == null)
            return;

        try
        {
            AppLogger.Log(StringDecoder.GetString2(1410006330));
            _powerScheme.Dispose();
        }
        catch (Exception x)
        {
            AppLogger.LogWarning(StringDecoder.GetString2(1410006359), new object[] { x.Message });
        }
        // The field is cleared even when Dispose threw, so the object is disposed at most once per
        // ApplyPowerPlan.
        _powerScheme = null;
    }

    /// <summary>
    /// Runs callback through a native host timer once the tick given by time is reached. If the
    /// engine is stopped now, or if Stop comes before the timer, cancelled runs instead. At most
    /// one of the two runs for each call.
    /// </summary>
    public void ScheduleCallback(bool holdClock, uint time, Action callback, Action cancelled)
    {
        // The clock is captured once, so the pending entry keeps the clock it suspended even after
        // Stop clears the field.
        var clock = _clock;
        if (clock == null)
        {
            if (cancelled != null)
                cancelled();
            return;
        }

        // When time is already past, the uint difference wraps and the int cast turns it negative,
        // which the clamp then raises to 1. For example, time 1500 at tick 1200 gives a delay of
        // 300. Time 1000 at tick 1200 gives 4294967096 as a uint, -200 as an int, and finally 1.
        int delay = (int)(time - Clock.GetTickCount());
        if (delay < 1)
            delay = 1;

        var pending = new PendingRoute()
        {
            Clock = clock,
            HoldClock = holdClock,
            Cancelled = cancelled,
        };

        // With holdClock set, the clock stays suspended from this point until the callback runs or
        // the request is cancelled.
        if (holdClock)
            clock.SetSuspended(true);

        // The entry is added before registration so that it is already in the list when the native
        // host invokes the handler.
        _pendingCallbacks.Add(pending);
        pending.Handle = _nativeHost.RegisterCallback(delay, false, handle =>
        {
            // Remove fails when CancelPendingCallbacks has already taken the entry. The handler
            // then returns, so a cancelled request never also runs its callback or unsuspends the
            // clock a second time.
            if (!_pendingCallbacks.Remove(pending))
                return;
            if (pending.HoldClock)
                pending.Clock.SetSuspended(false);
            callback();
        });
    }

    void CancelPendingCallbacks()
    {
        if (_pendingCallbacks.Count == 0)
            return;

        // The list is copied and cleared before the loop. Cancelled handlers can then change
        // _pendingCallbacks without breaking the enumeration, and timer handlers that arrive late
        // find nothing to remove.
        var pendingCallbacks = _pendingCallbacks.ToList();
        _pendingCallbacks.Clear();
        foreach (var pending in pendingCallbacks)
        {
            // For each entry, the native handle is released, the clock is unsuspended if the entry
            // held it, and then the Cancelled action runs if one was given.
            _nativeHost.ReleaseHandle(pending.Handle);
            if (pending.HoldClock)
                pending.Clock.SetSuspended(false);
            pending.Cancelled?.Invoke();
        }
    }


    internal VolumeGroup GetMasterLevels()
    {
        return _masterLevels;
    }


    internal IIndexedHandle GetMasterMeter()
    {
        return _masterMeter;
    }


    /// <summary>
    /// Get accesss to the engine's current audio outputs object
    /// </summary>
    /// <returns></returns>
    public AudioDevice GetCurrentAudioDevice()
    {
        return _currentAudioOutputs;
    }

    /// <summary>
    /// Get access to an enumerable of all the audio inputs (devices)
    /// </summary>
    /// <returns></returns>
    public IEnumerable<ObservedNode> GetAudioInputDevices()
    {
        return _audioInputDevices;
    }

    public MidiRouter GetMidiClockReceiver()
    {
        return _midiClockReceiver;
    }

    /// <summary>
    /// Find an audio input device by name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public ObservedNode FindAudioInputDeviceByName(string name)
    {
        // Returns the first device whose label equals the name exactly, or null when there is
        // none. It also returns null while stopped, because Stop clears the list.
        return _audioInputDevices.FirstOrDefault(o => o.GetLabel() == name);
    }

    /// <summary>
    /// Find an audio output device by name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public SlotBinding FindAudioOutputDeviceByName(string name)
    {
        // Matching is an exact comparison against GetName6, and the result is null when nothing
        // matches.
        return _audioOutputDevices.FirstOrDefault(o => o.GetName6() == name);
    }

    // The MIDI devices by name: an input device is a source for the ports and the clock; an
    // output device takes its port's routes and the clock and MTC senders through its routing node
    internal IHandleSource FindMidiInputDevice(string name)
    {
        return FindAudioInputDeviceByName(name);
    }

    internal MidiOutputNode FindMidiOutputDevice(string name)
    {
        // Returns null when no output device has the name, because the ?. operator then skips
        // GetRouting.
        return FindAudioOutputDeviceByName(name)?.GetRouting();
    }

    /// <summary>
    /// Reset all audio outputs
    /// </summary>
    public void ResetAudioOutputs()
    {
        // This works only while started. Devices whose name appears in the no-panic list are
        // skipped, and every other device has its state reset.
        if (_clock!=null)
        {
            EnumerableExtensions2.ForEachItem(_audioOutputDevices.Where(ShouldResetDevice), dev => dev.GetState().Reset());
        }
    }

    public object CreateDriverSettingsView(DeviceInfo driverSpec)
    {
        return null;
    }


    /// <summary>
    /// Create correct engine outputs object for the specified driver spec
    /// </summary>
    /// <param name="hwnd"></param>
    /// <param name="driverSpec"></param>
    /// <returns></returns>
    public AudioDevice CreateAudioDevice(IntPtr hwnd, DeviceInfo driverSpec)
    {
        // Create audio outputs
        AudioDevice device;
        // The offline-render and test backends are built without the window handle, and the test
        // backend throws when its driver is not available. Every other backend gets an AudioDevice
        // built from hwnd and the spec.
        if (driverSpec.GetDeviceType()==AudioBackendKind.OfflineRender)
        {
            device = new OfflineRenderer();
        }
        else if (driverSpec.GetDeviceType()==AudioBackendKind.Test)
        {
            if (!AudioDevice.IsTestDriverAvailable())
                throw new ProgramException("Driver not available");

            device = new NativeProcessor(4, 4);
        }
        else
        {
            device = new AudioDevice(hwnd, driverSpec);
        }

        // Get saved settings for this driver
        var asettings = GetAudioDriverSettings(driverSpec);
        if (asettings!=null)
        {
            if (asettings.SampleRate!=0)
                device.SetSampleRate(asettings.SampleRate);
            if (asettings.BufferSize!=0)
                device.SetBufferSize(asettings.BufferSize);
            device.SetSharedMode(asettings.SharedMode);
        }

        // Done
        return device;
    }

    public IEnumerable<AudioPort> GetAudioPorts()
    {
        // Input ports come before output ports. Cast and Concat capture the list objects that are
        // current at the time of the call, so an enumerable taken before a port-list setter still
        // walks the old lists, while ports added to those same lists do show up.
        return _audioInputPorts.Cast<AudioPort>().Concat(audioOutputPorts);
    }

    public IEnumerable<MidiDeviceBase> GetMidiPorts()
    {
        return _midiInputPorts.Cast<MidiDeviceBase>().Concat(midiOutputPorts);
    }

    public IEnumerable<IndicatorDefinition> GetInputPorts()
    {
        return _midiInputPorts.Cast<IndicatorDefinition>().Concat(_audioInputPorts);
    }

    public IEnumerable<IndicatorDefinition> GetOutputPorts()
    {
        return midiOutputPorts.Cast<IndicatorDefinition>().Concat(audioOutputPorts);
    }

    public IEnumerable<IndicatorDefinition> GetAllPorts()
    {
        return GetInputPorts().Concat(GetOutputPorts());
    }

    public AudioSettings GetAudioDriverSettings(DeviceInfo spec)
    {
        AudioSettings settings;
        // Settings are keyed by DeviceInfo.Key(), and the result is null for a driver that has no
        // stored settings.
        if (_audioDriverSettings.TryGetValue(spec.Key(), out settings))
            return settings;
        return null;
    }

    public void SetAudioDriverSettings(DeviceInfo spec, AudioSettings value)
    {
        // Replaces any entry already stored under the same key.
        _audioDriverSettings[spec.Key()] = value;
    }

    public IAudioBuffer GetMasterIndicatorInputs()
    {
        return _masterIndicatorInputPortIds;
    }

    public IAudioBuffer GetMasterIndicatorOutputs()
    {
        return _masterIndicatorOutputPortIds;
    }

    public IndicatorState GetMasterMidiOutputStatus()
    {
        // Reports the worst state among the enabled output ports that are marked for the master
        // indicator, where a larger enum value counts as worse. The loop ends early once Bad is
        // reached, and with no such ports the result is Normal.
        IndicatorState status = IndicatorState.Normal;
        for (int i=0; i<midiOutputPorts.Count && status!=IndicatorState.Bad; i++)
        {
            var portDef = midiOutputPorts[i];
            if (!portDef.Enabled || !portDef.IncludeInMasterIndicator)
                continue;

            var statusLight = portDef.CreateEngine();
            if (statusLight > status)
                status = statusLight;
        }

        return status;
    }

    public IndicatorState GetMasterMidiInputStatus()
    {
        // The scan runs only when TryGetRevision returns true; it also updates
        // _nextMidiInputStatusLightUpdate through ref. Every other call returns the value cached
        // by the last scan.
        if (NativeHost.Current.TryGetRevision(ref _nextMidiInputStatusLightUpdate))
        {
            // Find worst status light value from all included ports
            _masterMidiInputStatusLight = IndicatorState.Normal;
            for (int i = 0; i < _midiInputPorts.Count && _masterMidiInputStatusLight != IndicatorState.Bad; i++)
            {
                var portDef = _midiInputPorts[i];
                if (!portDef.Enabled || !portDef.IncludeInMasterIndicator)
                    continue;

                var statusLight = portDef.CreateEngine();
                if (statusLight > _masterMidiInputStatusLight)
                    _masterMidiInputStatusLight = statusLight;
            }
        }

        return _masterMidiInputStatusLight;
    }


    public float GetMasterOutputGain()
    {
        return _masterOutputGain;
    }

    public void SetMasterOutputGain(float value)
    {
        // The value is stored first so that a later Start picks it up, and while running it also
        // goes to the master levels. The event then fires, and every output port receives the new
        // gain together with the current balance.
        _masterOutputGain = value;
        if (_masterLevels != null)
        {
            _masterLevels.SetFaderLevel(value);
        }
        MasterOutputGainChanged.Invoke();

        foreach (var i in audioOutputPorts)
        {
            i.SetGain(_masterOutputGain, _masterOutputBalance);
        }
    }

    public float GetMasterOutputBalance()
    {
        return _masterOutputBalance;
    }

    public void SetMasterOutputBalance(float value)
    {
        // Applied in the same way as the output gain: stored, pushed to the master levels while
        // running, the event raised, and every output port updated with the gain and the new
        // balance.
        _masterOutputBalance = value;
        if (_masterLevels != null)
        {
            _masterLevels.SetMasterLevel(value);
        }
        MasterOutputBalanceChanged.Invoke();
        foreach (var i in audioOutputPorts)
        {
            i.SetGain(_masterOutputGain, _masterOutputBalance);
        }
    }

    private void InternalApplyMasterInputGain()
    {
        // Every input port receives both the master input gain and the fallback whenever either
        // value changes.
        for (int i = 0; i < _audioInputPorts.Count; i++)
            _audioInputPorts[i].SetTrackGains(_masterInputGain, _masterInputGainFallback);
    }


    public float GetMasterInputGain()
    {
        return _masterInputGain;
    }

    public void SetMasterInputGain(float value)
    {
        _masterInputGain = value;

        InternalApplyMasterInputGain();

        MasterInputGainChanged.Invoke();
    }

    public float GetMasterInputGainFallback()
    {
        return _masterInputGainFallback;
    }

    public void SetMasterInputGainFallback(float value)
    {
        _masterInputGainFallback = value;
        MasterInputGainFallbackChanged.Invoke();

        InternalApplyMasterInputGain();
    }

    public void CreateDefaultPorts()
    {
        // This applies only when no driver is chosen: the first available driver of Asio or
        // WASAPIOut type is taken. If none is available, the driver stays null and Start will
        // throw.
        if (_audioDriver==null)
        {
            // Grab any old driver
            DeviceInfo spec = AudioDevice.GetAvailableDrivers().FirstOrDefault(a => a.GetDeviceType()==AudioBackendKind.Asio || a.GetDeviceType()==AudioBackendKind.WASAPIOut);
            if (spec!=null)
                SetAudioDriver(spec);
        }

        // Add a default audio/midi input/output
        if (audioOutputPorts.Count==0)
        {
            var newOutput = new AudioOutputPort();
            newOutput.SetName(Localizer.Localize("Name.AudioOutputPort.Main", null));
            newOutput.Enabled = true;
            newOutput.Default = true;
            // Two channel pairs are created with the localized left and right names and no channel
            // assignments; AssignAudioChannel adds assignments to them later.
            newOutput.GetChannels().Add(new AssignmentGroup() { Name = Localizer.Localize("StereoPairs.Left", null) });
            newOutput.GetChannels().Add(new AssignmentGroup() { Name = Localizer.Localize("StereoPairs.Right", null) });
            audioOutputPorts.Add(newOutput);
        }
        if (_audioInputPorts.Count==0)
        {
            var newInput = new PlaybackTrackBuilder();
            newInput.SetName(Localizer.Localize("Name.AudioInputPort.Main", null));
            newInput.Enabled = true;
            newInput.GetChannels().Add(new AssignmentGroup() { Name = Localizer.Localize("StereoPairs.Left", null) });
            newInput.GetChannels().Add(new AssignmentGroup() { Name = Localizer.Localize("StereoPairs.Right", null) });
            _audioInputPorts.Add(newInput);
        }

        // MIDI inputs get a main port and a second port whose device list holds one entry, the key
        // string itself rather than its localized text. MIDI outputs likewise get an all port and
        // a second port with that same device entry.
        if (_midiInputPorts.Count == 0)
        {
            var mainInput = new MidiRoute();
            mainInput.SetName(Localizer.Localize("Name.MidiInputPort.Main", null));
            mainInput.Enabled = true;
            mainInput.Default = true;
            _midiInputPorts.Add(mainInput);

            var feedbackInput = new MidiRoute();
            feedbackInput.SetName(Localizer.Localize("Name.MidiInputPort.Feedback", null));
            feedbackInput.Enabled = true;
            feedbackInput.SetMidiDevices(new List<string> { "Name.MidiInputPort.Feedback" });
            _midiInputPorts.Add(feedbackInput);
        }
        if (midiOutputPorts.Count==0)
        {
            var allOutput = new ChannelRouter();
            allOutput.SetName(Localizer.Localize("Name.MidiOutputPort.All", null));
            allOutput.Enabled = true;
            midiOutputPorts.Add(allOutput);

            var feedbackOutput = new ChannelRouter();
            feedbackOutput.SetName(Localizer.Localize("Name.MidiInputPort.Feedback", null));
            feedbackOutput.Enabled = true;
            feedbackOutput.SetMidiDevices(new List<string> { "Name.MidiInputPort.Feedback" });
            midiOutputPorts.Add(feedbackOutput);
        }
    }

    public void AssignAudioChannel(bool isOutput, string portName, string pairName, int channel)
    {
        // IsInput() != isOutput selects output ports when isOutput is true and input ports when it
        // is false, and names must match exactly. For example, AssignAudioChannel(true, "Main",
        // "Left", 3) adds channel 3 to the pair named Left on the output port named Main.
        var port = GetAudioPorts().FirstOrDefault(p => p.IsInput() != isOutput && p.GetName() == portName);
        if (port == null)
            throw new InvalidOperationException("Unknown port id: " + portName + StringDecoder.GetString2(1410061592));
        var pair = port.GetChannels().FirstOrDefault(p => p.Name == pairName);
        if (pair == null)
            throw new InvalidOperationException("Unknown pair name: " + pairName + StringDecoder.GetString2(1410061592));

        // The assignment is stored under the current driver's key, the same key Start passes to
        // ActivateChannels.
        pair.AddAssignment(GetAudioDriver().Key(), channel);
    }

    public void AssignMidiDevice(bool isOutput, string portName, string deviceName, UInt16 value)
    {
        var port = GetMidiPorts().FirstOrDefault(p => p.IsInput() != isOutput && p.GetName() == portName);
        if (port == null)
            throw new InvalidOperationException("Unknown port id: " + portName + StringDecoder.GetString2(1410061592));

        // Replaces the port's whole device list with the single device and overwrites its channel
        // mask with value.
        port.SetMidiDevices(new List<string> { deviceName });
        port.ChannelMask = value;
    }

    /// <summary>
    /// Access the engine metronome object
    /// </summary>
    /// <returns></returns>
    public PluginSettings GetMetronome()
    {
        return _metronome;
    }

    /// <summary>
    /// Access the engine transport object
    /// </summary>
    /// <returns></returns>
    public TransportController GetTransport()
    {
        return _transport;
    }

    void SetTransport(TransportController value)
    {
        _transport = value;
    }

    void ApplyMetronomeSounds()
    {
        // Classic and Modern use built-in sound names. Custom takes the measure sound as the label
        // and the beat sound as the second name. Any other kind leaves the metronome's previous
        // sounds in place.
        switch (GetMetronomeSoundsKind())
        {
            case MetronomeSoundsKind.Classic:
                _metronome.SetLabel(StringDecoder.GetString2(1410029214));
                _metronome.SetName2(StringDecoder.GetString2(1410029201));
                break;

            case MetronomeSoundsKind.Modern:
                _metronome.SetLabel(StringDecoder.GetString2(1410006207));
                _metronome.SetName2(StringDecoder.GetString2(1410006218));
                break;

            case MetronomeSoundsKind.Custom:
                _metronome.SetLabel(GetMetronomeMeasureSound());
                _metronome.SetName2(GetMetronomeBeatSound());
                break;
        }

    }


    void DisableDuplicatePorts(IEnumerable<IndicatorDefinition> ports)
    {
        bool anyDisabled = false;

        // Find and disable any duplicated ports
        var portsToCheck = ports.Where(o => o.Enabled).ToList();
        for (int i = 0; i < portsToCheck.Count - 1; i++)
        {
            for (int j = i + 1; j < portsToCheck.Count; j++)
            {
                // Disabled entries stay in portsToCheck and are still used as the left side of
                // later comparisons; only the right side is checked for Enabled.
                if (portsToCheck[j].Enabled && string.Compare(portsToCheck[i].GetName(), portsToCheck[j].GetName(), true) == 0)
                {
                    AppLogger.Log("Disabled duplicated port: {0}", new object[] { portsToCheck[j].GetName() });

                    portsToCheck[j].Enabled = false;
                    anyDisabled = true;
                    // The break stops the inner loop after one port is disabled for each i. Any
                    // remaining duplicates are caught when the outer loop reaches the port that
                    // was just disabled.
                    break;
                }
            }
        }

        // One DuplicatePortsDisabled is raised per call, however many ports were disabled.
        if (anyDisabled)
            DuplicatePortsDisabled.Invoke();
    }

    public MetronomeSoundsKind GetMetronomeSoundsKind()
    {
        return _metronomeSoundsKind;
    }

    /// <summary>
    /// The kind is read by ApplyMetronomeSounds during Start, so setting it does not change a
    /// running metronome.
    /// </summary>
    public void SetMetronomeSoundsKind(MetronomeSoundsKind value)
    {
        _metronomeSoundsKind = value;
    }

    public string GetMetronomeBeatSound()
    {
        return _metronomeBeatSound;
    }

    public void SetMetronomeBeatSound(string value)
    {
        _metronomeBeatSound = value;
    }

    public string GetMetronomeMeasureSound()
    {
        return _metronomeMeasureSound;
    }

    /// <summary>
    /// The measure and beat sounds are used only when the kind is Custom, and they are read on the
    /// next Start.
    /// </summary>
    public void SetMetronomeMeasureSound(string value)
    {
        _metronomeMeasureSound = value;
    }

    public float GetMetronomeSoundsGain()
    {
        return _metronomeSoundsGain;
    }

    public void SetMetronomeSoundsGain(float value)
    {
        _metronomeSoundsGain = value;
    }

    public float GetMetronomeSoundsBalance()
    {
        return _metronomeSoundsBalance;
    }

    public void SetMetronomeSoundsBalance(float value)
    {
        _metronomeSoundsBalance = value;
    }

    public bool GetMetronomeSoundsEnabled()
    {
        return _metronomeSoundsEnabled;
    }

    public void SetMetronomeSoundsEnabled(bool value)
    {
        _metronomeSoundsEnabled = value;
    }

    public bool GetMetronomeMeasureSoundsEnabled()
    {
        return _metronomeMeasureSoundsEnabled;
    }

    public void SetMetronomeMeasureSoundsEnabled(bool value)
    {
        _metronomeMeasureSoundsEnabled = value;
    }

    public bool GetMetronomePerSongSounds()
    {
        return _metronomePerSongSounds;
    }

    public void SetMetronomePerSongSounds(bool value)
    {
        _metronomePerSongSounds = value;
    }

    public int GetProfilerLevel()
    {
        return _profilerLevel;
    }

    public void SetProfilerLevel(int value)
    {
        // Pushed to the counter host at once, and Start applies it again.
        _profilerLevel = value;
        if (_counterHost != null)
            _counterHost.SetIndex(value);
    }

    public int GetProfilerHistoryLength()
    {
        return _profilerHistoryLength;
    }

    public void SetProfilerHistoryLength(int value)
    {
        // Pushed to the profiler at once while it exists.
        _profilerHistoryLength = value;
        if (_profiler != null)
            _profiler.SetHistoryLimit(value);
    }

    /// <summary>
    /// Get / set midi clock sensitivity setting
    /// </summary>
    /// <returns></returns>
    public MidiClockSensitivity GetMidiClockSensitivity()
    {
        return _midiClockSensitivity;
    }

    /// <summary>
    /// Get/set the midi clock sensitivity setting
    /// </summary>
    /// <param name="value"></param>
    public void SetMidiClockSensitivity(MidiClockSensitivity value)
    {
        // Read by Start when it configures the clock receiver; a change takes effect on the next
        // Start.
        _midiClockSensitivity = value;
    }

    /// <summary>
    /// Get/set the ignore start if already playing setting
    /// </summary>
    /// <returns></returns>
    public bool GetMidiClockIgnoreStartIfAlreadyPlaying()
    {
        return _midiClockIgnoreStartIfAlreadyPlaying;
    }

    /// <summary>
    /// Get/set the ignore start if already playing setting
    /// </summary>
    /// <param name="value"></param>
    public void SetMidiClockIgnoreStartIfAlreadyPlaying(bool value)
    {
        _midiClockIgnoreStartIfAlreadyPlaying = value;
    }

    /// <summary>
    /// Get/set the sync while stopped setting
    /// </summary>
    /// <returns></returns>
    public bool GetMidiClockWhileStopped()
    {
        return _midiClockWhileStopped;
    }

    /// <summary>
    /// Get/set the sync while stopped setting
    /// </summary>
    /// <param name="value"></param>
    public void SetMidiClockWhileStopped(bool value)
    {
        _midiClockWhileStopped = value;
    }

    /// <summary>
    /// Returns the live list, so callers that add or remove ports change what the next Start
    /// builds. The setter replaces the list object, as a JSON load does.
    /// </summary>
    public List<PlaybackTrackBuilder> GetAudioInputPorts()
    {
        return _audioInputPorts;
    }

    public void SetAudioInputPorts(List<PlaybackTrackBuilder> value)
    {
        _audioInputPorts = value;
    }

    public List<AudioOutputPort> GetAudioOutputPorts()
    {
        return audioOutputPorts;
    }

    public void SetAudioOutputPorts(List<AudioOutputPort> value)
    {
        audioOutputPorts = value;
    }

    public List<MidiRoute> GetMidiInputPorts()
    {
        return _midiInputPorts;
    }

    public void SetMidiInputPorts(List<MidiRoute> value)
    {
        _midiInputPorts = value;
    }

    public List<ChannelRouter> GetMidiOutputPorts()
    {
        return midiOutputPorts;
    }

    public void SetMidiOutputPorts(List<ChannelRouter> value)
    {
        midiOutputPorts = value;
    }

    /// <summary>
    /// The names in these lists are resolved against devices when Start sets up MIDI sync; the
    /// no-panic names are checked by ResetAudioOutputs.
    /// </summary>
    public List<string> GetMidiInputClockDevices()
    {
        return midiInputClockDevices;
    }

    public void SetMidiInputClockDevices(List<string> value)
    {
        midiInputClockDevices = value;
    }

    public List<string> GetMidiOutputClockDevices()
    {
        return midiOutputClockDevices;
    }

    public void SetMidiOutputClockDevices(List<string> value)
    {
        midiOutputClockDevices = value;
    }

    public List<string> GetMidiOutputMtcDevices()
    {
        return midiOutputMtcDevices;
    }

    public void SetMidiOutputMtcDevices(List<string> value)
    {
        midiOutputMtcDevices = value;
    }

    public List<string> GetMidiNoPanicDevices()
    {
        return midiNoPanicDevices;
    }

    public void SetMidiNoPanicDevices(List<string> value)
    {
        midiNoPanicDevices = value;
    }

    public int GetMidiMtcFrameRateFormat()
    {
        return _midiMtcFrameRateFormat;
    }

    /// <summary>
    /// Read by Start and passed to the MTC sender.
    /// </summary>
    public void SetMidiMtcFrameRateFormat(int value)
    {
        _midiMtcFrameRateFormat = value;
    }

    public string GetVstPluginPath()
    {
        return _instrumentPluginPath;
    }

    public void SetVstPluginPath(string value)
    {
        _instrumentPluginPath = value;
    }

    /// <summary>
    /// Read only by Start. A value of 0 sizes the proxy thread slot from the available processor
    /// mask.
    /// </summary>
    public int GetThreadPoolSize()
    {
        return _threadPoolSize;
    }

    public void SetThreadPoolSize(int value)
    {
        _threadPoolSize = value;
    }

    /// <summary>
    /// Read by Start for the engine proxy and for its log line.
    /// </summary>
    public ThreadAffinityMode GetThreadAffinityMode()
    {
        return _threadAffinityMode;
    }

    public void SetThreadAffinityMode(ThreadAffinityMode value)
    {
        _threadAffinityMode = value;
    }

    public SrcQuality GetSrcQuality()
    {
        return _srcQuality;
    }

    public void SetSrcQuality(SrcQuality value)
    {
        _srcQuality = value;
    }

    /// <summary>
    /// Read only by Start, so turning the limiter on or off, or changing its threshold, takes
    /// effect on the next Start.
    /// </summary>
    public bool GetEnableAudioLimiter()
    {
        return _enableAudioLimiter;
    }

    public void SetEnableAudioLimiter(bool value)
    {
        _enableAudioLimiter = value;
    }

    public float GetAudioLimiterThreshold()
    {
        return _audioLimiterThreshold;
    }

    public void SetAudioLimiterThreshold(float value)
    {
        _audioLimiterThreshold = value;
    }

    /// <summary>
    /// A null or empty value means Start leaves the power scheme alone.
    /// </summary>
    public string GetPowerPlan()
    {
        return _powerPlan;
    }

    public void SetPowerPlan(string value)
    {
        _powerPlan = value;
    }

    public bool GetDoublePrecisionAudio()
    {
        return _doublePrecisionAudio;
    }

    public void SetDoublePrecisionAudio(bool value)
    {
        _doublePrecisionAudio = value;
    }

    public DeviceInfo GetAudioDriver()
    {
        return _audioDriver;
    }

    /// <summary>
    /// Set by the JSON load and by CreateDefaultPorts. Start throws when the value is null, and the
    /// channel-assignment keys come from it.
    /// </summary>
    public void SetAudioDriver(DeviceInfo value)
    {
        _audioDriver = value;
    }

    /// <summary>
    /// Run after the settings load: a file with no driver in it leaves the spec unset, so it
    /// reads as Empty (the Null backend) for the load's fix-ups and for Start.
    /// </summary>
    internal void ParseAudioDriver()
    {
        if (_audioDriver == null)
            _audioDriver = DeviceInfo.Empty;
    }

    /// <summary>
    /// The property wraps the field so that the proxy's JSON property and OnJsonLoaded can read and
    /// replace the whole dictionary.
    /// </summary>
    Dictionary<string, AudioSettings> _audioDriverSettings
    {
        get { return _audioDriverSpecSettings; }
        set { _audioDriverSpecSettings = value; }
    }

    /// <summary>
    /// Gets the json object hook to allow us to post process the _audioDriverSettings
    /// </summary>
    public SettingsJsonProxy GetSettingsJsonProxy()
    {
        // The proxy is created on the first request and then reused, so every load and save goes
        // through the same proxy bound to this session.
        if (_settingsJsonProxy==null)
            _settingsJsonProxy = new SettingsJsonProxy(this);
        return _settingsJsonProxy;
    }

    /// <summary>
    /// Point the midi clock output at the transport's current item
    /// </summary>
    void UpdateMidiClockTarget()
    {
        // Only a current item that is a MidiRouter becomes the target; any other item, or none,
        // clears the target.
        var current = GetTransport().GetCurrentItem() as MidiRouter;
        if (current != null)
        {
            _midiClockSender.SetTargetLink(current);
        }
        else
        {
            _midiClockSender.SetTargetLink(null);
        }
    }

    void ActivateInputPortChannels(PlaybackTrackBuilder port)
    {
        port.ActivateChannels(_currentAudioOutputs, GetAudioDriver().Key());
    }

    void ActivateOutputPortChannels(AudioOutputPort port)
    {
        port.ActivateChannels(_currentAudioOutputs, GetAudioDriver().Key());
    }

    void BuildOutputPort(AudioOutputPort port)
    {
        port.Build(this);
    }

    void AttachMidiInputPort(MidiRoute port)
    {
        port.Attach(this);
    }

    void AttachMidiOutputPort(ChannelRouter port)
    {
        port.Attach(this);
    }

    /// <summary>
    /// Used by Start to turn clock device names into sources; returns null for names that match no
    /// device.
    /// </summary>
    IHandleSource ResolveMidiClockSource(string name)
    {
        return FindMidiInputDevice(name);
    }

    void AddMasterIndicatorInput(PlaybackTrackBuilder port)
    {
        _masterIndicatorInputPortIds.GetChildren().Add(port.GetMixer());
    }

    void AddMasterIndicatorOutput(AudioOutputPort port)
    {
        _masterIndicatorOutputPortIds.GetChildren().Add(port.GetMixer());
    }

    /// <summary>
    /// Check if a device is not excluded from being reset
    /// </summary>
    /// <param name="o"></param>
    /// <returns></returns>
    bool ShouldResetDevice(SlotBinding o)
    {
        // Returns true when the device's GetName6 is not in the no-panic list; the comparison is
        // exact.
        return !midiNoPanicDevices.Contains(o.GetName6());
    }

    /// <summary>
    /// A json object load hook that we use to perform some post processing on the loaded object
    /// </summary>
    public sealed class SettingsJsonProxy : IJsonLoaded
    {
        /// <summary>
        /// The session that every property reads and writes; the proxy holds no settings of its
        /// own.
        /// </summary>
        private PerformanceSession _engine;

        public SettingsJsonProxy(PerformanceSession engine)
        {
            _engine = engine;
        }

        void IJsonLoaded.OnJsonLoaded(IJsonReader r)
        {
            // Normalise WASAPI output driver specs
            _engine.ParseAudioDriver();
            // A WASAPI output spec with a non-empty id is rebuilt with an empty second field and
            // keeps its type, name and id. Specs of other types, or with an empty id, are left
            // alone.
            if (AudioDriverSpec.GetDeviceType()==AudioBackendKind.WASAPIOut && AudioDriverSpec.GetId()!=string.Empty)
            {
                AudioDriverSpec = new DeviceInfo(AudioDriverSpec.GetDeviceType(), string.Empty, AudioDriverSpec.GetName(), AudioDriverSpec.GetId());
            }

            // Fix up legacy audio driver setting keys
            var migratedSettings = new Dictionary<string, AudioSettings>();
            foreach (var i in _audioDriverSettings)
            {
                // Each key is split on "||". Only keys with exactly three parts whose first part
                // is "desiredResourcesFolder" get their middle part emptied; other keys are copied
                // unchanged. For example, "desiredResourcesFolder||x||y" becomes
                // "desiredResourcesFolder||||y". If two keys end up equal, the one enumerated
                // later wins.
                var components = i.Key.Split(new string[] { "||" }, StringSplitOptions.None).ToList();
                if (components.Count==3 && components[0]=="desiredResourcesFolder")
                {
                    components[1] = string.Empty;
                }
                migratedSettings[string.Join("||", components)] = i.Value;
            }
            // The rebuilt dictionary replaces the old one, because keys cannot be renamed while
            // the dictionary is being enumerated.
            _audioDriverSettings = migratedSettings;


            // Fix up the driver keys of the output port channel assignments
            foreach (var port in AudioOutputPorts)
            {
                foreach (var mapping in port.GetChannels())
                {
                    // ToArray copies the keys because RemoveGroup and SetChildren change the
                    // mapping inside the loop. Each matching key is stored again with its middle
                    // part emptied and the same assignment data.
                    foreach (var key in mapping.GetNames().ToArray())
                    {
                        var components = key.Split(new string[] { "||" }, StringSplitOptions.None);
                        if (components[0]!="desiredResourcesFolder")
                            continue;
                        var oldData = mapping.GetOrCreateAssignments(key);
                        mapping.RemoveGroup(key);
                        components[1] = string.Empty;
                        mapping.SetChildren(string.Join("||", components), oldData);
                    }
                }
            }
        }


        /// <summary>
        /// Each property forwards to the session, so setting one during load has the same effect as
        /// calling the session's setter, including the events and port updates done by the gain
        /// setters.
        /// </summary>
        [JsonAttribute("masterOutputGain")]
        public float MasterOutputGain
        {
            get { return _engine.GetMasterOutputGain(); }
            set { _engine.SetMasterOutputGain(value); }
        }

        [JsonAttribute("masterInputGain")]
        public float MasterInputGain
        {
            get { return _engine.GetMasterInputGain(); }
            set { _engine.SetMasterInputGain(value); }
        }

        [JsonAttribute("metronomeSoundsKind")]
        public MetronomeSoundsKind MetronomeSoundsKind
        {
            get { return _engine.GetMetronomeSoundsKind(); }
            set { _engine.SetMetronomeSoundsKind(value); }
        }

        [JsonAttribute("metronomeBeatSound")]
        public string MetronomeBeatSound
        {
            get { return _engine.GetMetronomeBeatSound(); }
            set { _engine.SetMetronomeBeatSound(value); }
        }

        [JsonAttribute("metronomeMeasureSound")]
        public string MetronomeMeasureSound
        {
            get { return _engine.GetMetronomeMeasureSound(); }
            set { _engine.SetMetronomeMeasureSound(value); }
        }

        [JsonAttribute("metronomeSoundsGain")]
        public float SharedMetronomeSoundsGain
        {
            get { return _engine.GetMetronomeSoundsGain(); }
            set { _engine.SetMetronomeSoundsGain(value); }
        }

        [JsonAttribute("metronomeSoundsMeasureBeatBalance")]
        public float SharedMetronomeSoundsMeasureBeatBalance
        {
            get { return _engine.GetMetronomeSoundsBalance(); }
            set { _engine.SetMetronomeSoundsBalance(value); }
        }

        [JsonAttribute("metronomeSoundsEnabled")]
        public bool SharedMetronomeSoundsEnabled
        {
            get { return _engine.GetMetronomeSoundsEnabled(); }
            set { _engine.SetMetronomeSoundsEnabled(value); }
        }

        [JsonAttribute("metronomeMeasureSoundsEnabled")]
        public bool SharedEnableMetronomeMeasureSounds
        {
            get { return _engine.GetMetronomeMeasureSoundsEnabled(); }
            set { _engine.SetMetronomeMeasureSoundsEnabled(value); }
        }

        [JsonAttribute("metronomePerSongSounds")]
        public bool MetronomePerSongSounds
        {
            get { return _engine.GetMetronomePerSongSounds(); }
            set { _engine.SetMetronomePerSongSounds(value); }
        }

        [JsonAttribute("fastForwardMetrics")]
        FastForwardMetrics FastForwardMetrics
        {
            get { return TransportController.GetFastForwardMetrics(); }
            set
            {
                // JsonKit won't have overwritten the value if empty, so set explicitly back to default if zero'd
                TransportController.SetFastForwardMetrics(value.IsAllZero() ? FastForwardMetrics.Default : value);
            }
        }

        [JsonAttribute("profilerLevel")]
        public int ProfilerLevel
        {
            get { return _engine.GetProfilerLevel(); }
            set { _engine.SetProfilerLevel(value); }
        }

        [JsonAttribute("profilerHistoryLength")]
        public int ProfilerHistoryLength
        {
            get { return _engine.GetProfilerHistoryLength(); }
            set { _engine.SetProfilerHistoryLength(value); }
        }

        [JsonAttribute("midiClockSensitivity")]
        public MidiClockSensitivity MidiClockSensitivity
        {
            get { return _engine.GetMidiClockSensitivity(); }
            set { _engine.SetMidiClockSensitivity(value); }
        }

        [JsonAttribute("midiClockIgnoreStartIfAlreadyPlaying")]
        public bool MidiClockIgnoreStartIfAlreadyPlaying
        {
            get { return _engine.GetMidiClockIgnoreStartIfAlreadyPlaying(); }
            set { _engine.SetMidiClockIgnoreStartIfAlreadyPlaying(value); }
        }

        [JsonAttribute("midiClockWhileStopped")]
        public bool MidiClockWhileStopped
        {
            get { return _engine.GetMidiClockWhileStopped(); }
            set { _engine.SetMidiClockWhileStopped(value); }
        }

        [JsonAttribute("audioInputPorts")]
        public List<PlaybackTrackBuilder> AudioInputPorts
        {
            get { return _engine.GetAudioInputPorts(); }
            set { _engine.SetAudioInputPorts(value); }
        }

        [JsonAttribute("audioOutputPorts")]
        public List<AudioOutputPort> AudioOutputPorts
        {
            get { return _engine.GetAudioOutputPorts(); }
            set { _engine.SetAudioOutputPorts(value); }
        }

        [JsonAttribute("midiInputPorts")]
        public List<MidiRoute> MidiInputPorts
        {
            get { return _engine.GetMidiInputPorts(); }
            set { _engine.SetMidiInputPorts(value); }
        }


        [JsonAttribute("midiOutputPorts")]
        public List<ChannelRouter> MidiOutputPorts
        {
            get { return _engine.GetMidiOutputPorts(); }
            set { _engine.SetMidiOutputPorts(value); }
        }


        [JsonAttribute("midiInputClockDevices")]
        public List<string> MidiInputClockDevices
        {
            get { return _engine.GetMidiInputClockDevices(); }
            set { _engine.SetMidiInputClockDevices(value); }
        }

        [JsonAttribute("midiOutputClockDevices")]
        public List<string> MidiOutputClockDevices
        {
            get { return _engine.GetMidiOutputClockDevices(); }
            set { _engine.SetMidiOutputClockDevices(value); }
        }

        [JsonAttribute("midiOutputMtcDevices")]
        public List<string> MidiOutputMtcDevices
        {
            get { return _engine.GetMidiOutputMtcDevices(); }
            set { _engine.SetMidiOutputMtcDevices(value); }
        }

        [JsonAttribute("midiNoPanicDevices")]
        public List<string> MidiNoPanicDevices
        {
            get { return _engine.GetMidiNoPanicDevices(); }
            set { _engine.SetMidiNoPanicDevices(value); }
        }

        [JsonAttribute("midiMtcFrameRateFormat")]
        public int MidiMtcFrameRateFormat
        {
            get { return _engine.GetMidiMtcFrameRateFormat(); }
            set { _engine.SetMidiMtcFrameRateFormat(value); }
        }

        [JsonAttribute("vstPluginPath")]
        public string VstPluginPath
        {
            // The path is saved relative through DataDirectory and expanded back on load, so the
            // session always holds the expanded form.
            get { return DataDirectory.ToRelativePathString(_engine.GetVstPluginPath()); }
            set { _engine.SetVstPluginPath(DataDirectory.ExpandPathString(value)); }
        }

        [JsonAttribute("threadPoolSize")]
        public int ThreadPoolSize
        {
            get { return _engine.GetThreadPoolSize(); }
            set { _engine.SetThreadPoolSize(value); }
        }

        [JsonAttribute("threadAffinityMode")]
        public ThreadAffinityMode ThreadAffinityMode
        {
            get { return _engine.GetThreadAffinityMode(); }
            set { _engine.SetThreadAffinityMode(value); }
        }

        [JsonAttribute("sampleRateConversionQuality")]
        public SrcQuality SampleRateConversionQuality
        {
            get { return _engine.GetSrcQuality(); }
            set { _engine.SetSrcQuality(value); }
        }

        [JsonAttribute("enableAudioLimiter")]
        public bool EnableAudioLimiter
        {
            get { return _engine.GetEnableAudioLimiter(); }
            set { _engine.SetEnableAudioLimiter(value); }
        }

        [JsonAttribute("audioLimiterThreshold")]
        public float AudioLimiterThreshold
        {
            get { return _engine.GetAudioLimiterThreshold(); }
            set { _engine.SetAudioLimiterThreshold(value); }
        }

        [JsonAttribute("powerPlan")]
        public string PowerPlan
        {
            get { return _engine.GetPowerPlan(); }
            set { _engine.SetPowerPlan(value); }
        }

        [JsonAttribute("doublePrecisionAudio")]
        public bool DoublePrecisionAudio
        {
            get { return _engine.GetDoublePrecisionAudio(); }
            set { _engine.SetDoublePrecisionAudio(value); }
        }

        [JsonAttribute("audioDriver")]
        public DeviceInfo AudioDriverSpec
        {
            get { return _engine.GetAudioDriver(); }
            set { _engine.SetAudioDriver(value); }
        }

        /// <summary>
        /// Exposes the session's per-driver settings dictionary under this JSON key; OnJsonLoaded
        /// then rewrites its keys.
        /// </summary>
        [JsonAttribute("audioDriverSettings")]
        Dictionary<string, AudioSettings> _audioDriverSettings
        {
            get { return _engine._audioDriverSettings; }
            set { _engine._audioDriverSettings = value; }
        }
    }

    /// <summary>
    /// Holds one ScheduleCallback request: the clock captured at scheduling, whether that clock was
    /// suspended, the native timer handle to release on cancel, and the action to run on cancel.
    /// </summary>
    private sealed class PendingRoute
    {
        public Clock Clock;
        public bool HoldClock;
        public nint Handle;
        public Action Cancelled;
    }

    /// <summary>
    /// Its window handle goes to CreateAudioDevice, and the same object is passed to the NativeHost
    /// constructor and to every Clock that Start creates.
    /// </summary>
    public interface IAudioDeviceHandle : NativeHost.INativeListener, Clock.IEngineListener
    {
        nint GetWindowHandle();
    }


    NativeHost _nativeHost;
    IAudioDeviceHandle _deviceHandle;
    /// <summary>
    /// True from the end of PortsActivated until Stop raises PortsDeactivated.
    /// </summary>
    bool _portsActivated;
    AudioDevice _currentAudioOutputs;
    NativeProxy _engineProxy;
    IDisposable _powerScheme;
    Clock _clock;
    /// <summary>
    /// Set as the last step of a successful Start, and cleared by Stop only when it was set.
    /// </summary>
    bool _isRunning;
    CounterHost _counterHost;
    ProfilerReader _profiler;
    ProfilerReader.ICallsiteSource _profilerCallsite;
    NativeSizedView _masterMeter;
    VolumeNode _limiter;
    VolumeGroup _masterLevels;
    LevelMeterGroup _masterIndicatorInputPortIds;
    LevelMeterGroup _masterIndicatorOutputPortIds;
    RoutedConnector _midiClockSender;
    MidiRouter _midiClockReceiver;
    ChildPanel _midiClockSources;
    ParameterItem _mtcSender;
    PluginSettings _metronome;
    /// <summary>
    /// Passed by ref to TryGetRevision, which decides when the MIDI input status is scanned again.
    /// </summary>
    uint _nextMidiInputStatusLightUpdate;
    IndicatorState _masterMidiInputStatusLight;
    TransportController _transport;
    SettingsJsonProxy _settingsJsonProxy;
    /// <summary>
    /// Requests that were scheduled and have neither fired nor been cancelled; IsBusy reports
    /// whether any remain.
    /// </summary>
    List<PendingRoute> _pendingCallbacks;
    Dictionary<string, object> _extensionObjects;
    List<ObservedNode> _audioInputDevices;
    List<SlotBinding> _audioOutputDevices;
    float _masterOutputGain;
    float _masterOutputBalance;
    float _masterInputGain;
    float _masterInputGainFallback;
    MetronomeSoundsKind _metronomeSoundsKind;
    string _metronomeBeatSound;
    string _metronomeMeasureSound;
    float _metronomeSoundsGain;
    float _metronomeSoundsBalance;
    bool _metronomeSoundsEnabled;
    bool _metronomeMeasureSoundsEnabled;
    bool _metronomePerSongSounds;
    MidiClockSensitivity _midiClockSensitivity;
    bool _midiClockIgnoreStartIfAlreadyPlaying;
    bool _midiClockWhileStopped;
    List<PlaybackTrackBuilder> _audioInputPorts;
    List<AudioOutputPort> audioOutputPorts;
    List<MidiRoute> _midiInputPorts;
    List<ChannelRouter> midiOutputPorts;
    List<string> midiInputClockDevices;
    List<string> midiOutputClockDevices;
    List<string> midiOutputMtcDevices;
    List<string> midiNoPanicDevices;
    int _midiMtcFrameRateFormat;
    string _instrumentPluginPath;
    int _threadPoolSize = 0;
    ThreadAffinityMode _threadAffinityMode;
    SrcQuality _srcQuality;
    bool _enableAudioLimiter = false;
    float _audioLimiterThreshold = 0.05f;    // the options page takes 1 to 99 percent; its comment gives 0.05
    string _powerPlan = null;
    int _profilerLevel;
    int _profilerHistoryLength;
    bool _doublePrecisionAudio;
    DeviceInfo _audioDriver;
    /// <summary>
    /// Saved audio settings for each driver key. The dictionary is created here so that lookups
    /// work before any settings are loaded.
    /// </summary>
    Dictionary<string, AudioSettings> _audioDriverSpecSettings = new Dictionary<string, AudioSettings>();
}

/// <summary>
/// What a PerformanceSession is made with: the handle that gives the audio device its window and
/// hears the native host and the clock.
/// </summary>
public sealed class SessionOptions
{
    public PerformanceSession.IAudioDeviceHandle DeviceHandle;
}
