/*
 * Acts as a MIDI route device that merges input devices and an optional loopback into one merge
 * bus, and exposes an output chain that feeds it. Attach wires this graph from the current
 * settings against a PerformanceSession and registers it. Detach unregisters and clears it, so
 * settings changed afterwards take effect only at the next Attach. The channel mask and the clock
 * and SysEx flags are persisted through Json attributes.
 */
using Topten.JsonKit;

public sealed class MidiRoute : MidiDeviceBase
{
    private bool _routeMidiClock;
    private MidiOutputNode _loopbackNode;
    private LoopbackPort _loopbackPort;
    private LinkedSourceNode _linkedSource;
    /// <summary>
    /// 65535 sets all 16 bits, one per channel, so every channel passes.
    /// </summary>
    private ushort _channelMask = 65535;
    private bool _routeSysEx = true;
    private ObservableItemHost _outputChain = new ObservableItemHost(true);
    private MidiOutputNode _mergeBus = new MidiOutputNode();
    private RouteSettings _routeSettings = new RouteSettings();

    public MidiRoute()
    {
    }

    public IHandleSource GetOutputChain()
    {
        return _outputChain;
    }

    public ObservableItemHost GetRootChain()
    {
        return _outputChain;
    }

    public MidiOutputNode GetLoopbackBus()
    {
        // Null when loopback is disabled, and also before Attach has created the node.
        if (!EnableLoopback)
        {
            return null;
        }
        return _loopbackNode;
    }

    public MidiOutputNode GetMergeBus()
    {
        return _mergeBus;
    }

    public MidiEventSender GetMergeStream()
    {
        return _mergeBus.GetOrCreateChild();
    }

    [Json("channelMask")]
    public override ushort ChannelMask
    {
        get
        {
            return _channelMask;
        }
        set
        {
            _channelMask = value;
        }
    }

    public ushort GetEffectiveChannelMask()
    {
        if (!MidiDeviceBase.IsFeatureAvailable())
        {
            // Without the feature the stored mask is ignored and all channels pass.
            return 65535;
        }
        return ChannelMask;
    }

    [Json("routeMidiClock")]
    public bool RouteMidiClock
    {
        get
        {
            return _routeMidiClock;
        }
        set
        {
            _routeMidiClock = value;
        }
    }

    [Json("routeSysEx")]
    public bool RouteSysEx
    {
        get
        {
            return _routeSysEx;
        }
        set
        {
            _routeSysEx = value;
        }
    }

    public override IndicatorState CreateEngine()
    {
        return _mergeBus.GetPort();
    }

    internal void Attach(PerformanceSession session)
    {
        _outputChain.SetName(GetName());
        _mergeBus.SetName(GetName());
        _routeSettings.SetName(GetName());

        foreach (string deviceName in GetMidiDevices())
        {
            // Devices the session cannot find are skipped.
            IHandleSource target = session.FindMidiInputDevice(deviceName);
            if (target != null)
            {
                _mergeBus.GetChildren().Add(target);
            }
        }
        _mergeBus.GetOrCreateChild();

        if (EnableLoopback)
        {
            // The node, port and linked source share one name suffix. The port wraps the node, the
            // linked source reads from the port, and the linked source joins the merge bus as one
            // more input.
            var loopbackNode = new MidiOutputNode();
            loopbackNode.SetName(GetName() + StringDecoder.GetString(1410006952));
            _loopbackNode = loopbackNode;
            _loopbackNode.GetOrCreateChild();

            var loopbackPort = new LoopbackPort();
            loopbackPort.SetName(GetName() + StringDecoder.GetString(1410006952));
            loopbackPort.SetHandle(_loopbackNode);
            _loopbackPort = loopbackPort;

            var linkedSource = new LinkedSourceNode();
            linkedSource.SetName(GetName() + StringDecoder.GetString(1410006952));
            linkedSource.SetLinkedSource(_loopbackPort);
            _linkedSource = linkedSource;

            _mergeBus.GetChildren().Add(_linkedSource);
        }

        ushort mask = GetEffectiveChannelMask();
        // Route settings are inserted only when something must be filtered, for example with mask
        // 0x0001 or with clock or SysEx routing off. With all channels and both flags on, the
        // chain feeds the merge bus directly.
        if (mask != 65535 || !RouteMidiClock || !RouteSysEx)
        {
            _routeSettings.SetMask(mask);
            _routeSettings.SetActive(RouteMidiClock);
            _routeSettings.SetLocked(RouteSysEx);
            _routeSettings.SetTarget(_mergeBus);
            _outputChain.SetParentItem(_routeSettings);
        }
        else
        {
            _outputChain.SetParentItem(_mergeBus);
        }
        _outputChain.Register();
        // The loopback port is registered only when Attach built one.
        _loopbackPort?.Register();
    }

    internal void Detach()
    {
        // Teardown reverses Attach, unregistering before the links are cut.
        _loopbackPort?.Unregister();
        _outputChain.Unregister();
        _outputChain.SetParentItem(null);
        _routeSettings.SetTarget(null);
        _mergeBus.GetChildren().Clear();
        _loopbackPort = null;
        _loopbackNode = null;
        _linkedSource = null;
    }

    protected override IHandleSource CreateRouteForChannel(int channel)
    {
        // Channel 0 skips any filtering and goes straight to the merge bus. Other channels go
        // through the chain's parent, and fall back to the merge bus when no parent is set, such
        // as before Attach or after Detach.
        if (channel == 0)
        {
            return _mergeBus;
        }
        return _outputChain.GetParentItem() ?? _mergeBus;
    }

    public override IHandleSource CreateRoute()
    {
        return _outputChain;
    }
}
