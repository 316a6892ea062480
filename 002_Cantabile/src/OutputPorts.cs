/*
 * Publishes the output end of a rack or song as a routing node. It lists destination names,
 * resolves a name back to a port object, and builds a RoutingSession that attaches one binding per
 * port. The destinations are host hardware outputs, loopback-enabled host inputs (under
 * LoopbackPrefix), the recording entry's input ports and the rack's own output ports. A master
 * gain times a gain trim is pushed to every audio route and rack output port. Gain, user notes and
 * colour are saved and restored through an ObjectStateCache, using behaviour bits 1, 2 and 4. A
 * session is created by CreateWiringPath, filled by Reset and torn down by Release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Topten.JsonKit;

#pragma warning disable 1591

/// <summary>
/// Routing node at the output side of a document; its gain and state are shared with the nested
/// RoutingSession, which reads gain, gainTrim and routingGraph directly.
/// </summary>
public sealed class OutputPorts : WiredNodeBase, ISourceBundle, IObjectState<OutputPorts.OutputPortsState>, IChildProvider
{
    public OutputPorts() : base(StringDecoder.GetString(1409936382))
    {
        // The 7L equals 1|2|4, the three behaviour bits that SaveState, LoadState, MergeStates and
        // GetEntries use for gain, notes and colour.
        stateManager = new ObjectStateCache<OutputPortsState>(this, 0L, 7L);
    }

    /// <summary>
    /// KeepInstance makes JsonKit fill the cache built in the constructor instead of replacing it,
    /// so its link back to this object survives a load.
    /// </summary>
    [Json("stateManager", KeepInstance = true)]
    ObjectStateCache<OutputPortsState> stateManager;

    /// <summary>
    /// Stable handle given out by GetRoutingGraph; Reset points it at the session's meter group and
    /// Release points it at null, so callers never need a new reference when the session is
    /// rebuilt.
    /// </summary>
    RefCountedProxy routingGraph = new RefCountedProxy();

    /// <summary>
    /// Obsolete version of the Gain property... saved but never read.
    /// </summary>
    [Json("outputGain", Deprecated = true)]
    public float outputGain = float.NaN;

    /// <summary>
    /// Gets or sets the master output level of the rack.
    /// </summary>
    [Json("gain")]
    float gain = 1;

    /// <summary>
    /// Second gain factor that UpdateGains multiplies with gain; unlike gain it has no Json
    /// attribute, is not in OutputPortsState, and changing it neither notifies nor marks the
    /// document modified.
    /// </summary>
    float gainTrim = 1;

    /// <summary>
    /// Fired at the end of SetGain, after the new level has reached the live session.
    /// </summary>
    public PrioritizedEvent levelMeter = new PrioritizedEvent();

    /// <summary>
    /// Prepended to loopback-capable input port names in the name lists; the lookups below strip
    /// the first nine characters of such a name before comparing it with a port's own name.
    /// </summary>
    static string LoopbackPrefix => StringDecoder.GetString(1410069721);

    protected override void OnColorChanged()
    {
        // Bit 4 is the colour bit, so whether colour is hidden in the state cache decides how the
        // change is reported.
        MarkModified(stateManager.IsHidden(4L), Cantabile.Racks.ModifySource.SlotColor);
    }

    public override Cantabile.Racks.RoutableObjectKind GetObjectKind()
    {
        return Cantabile.Racks.RoutableObjectKind.OutputPortProvider;
    }

    /// <summary>
    /// Exposes the proxy rather than the meter group, so the reference stays valid across Reset and
    /// Release.
    /// </summary>
    public IAudioBuffer GetRoutingGraph() => routingGraph;

    /// <summary>
    /// Searches in a fixed order and returns the first match. The order is the rack's output MIDI
    /// ports, first by exact display name and then by case-insensitive alias. Then come the
    /// recording entry's input MIDI ports, in the same two passes. Null means no match.
    /// </summary>
    private ChannelStrip FindSourceChannel(string portName)
    {
        // Prefixed names belong to FindLoopbackSourceChannel, so they never match here even if a
        // port's display name carries the prefix.
        if (portName != null && portName.StartsWith(LoopbackPrefix))
            return null;

        if (GetDocument() is AudioMidiRack rack)
        {
            // The display-name comparison is exact and case-sensitive; only the alias pass ignores
            // case.
            ChannelStrip found = rack.GetMidiPorts()
                .FirstOrDefault(x => !x.IsInput && x.GetDisplayName() == portName);
            if (found == null)
            {
                found = rack.GetMidiPorts()
                    .FirstOrDefault(x => !x.IsInput && x.GetAliasLabels().Contains(portName, StringComparer.InvariantCultureIgnoreCase));
            }
            if (found != null) return found;
        }

        // A MetronomePlugin document stops here and skips the recording-entry search below.
        if (GetDocument() is MetronomePlugin)
            return null;

        // Here the input ports are searched, the opposite direction to the rack pass above.
        MetronomePlugin host = AppHost.GetInstance().GetRackRecordingEntry();
        if (host != null)
        {
            ChannelStrip found = host.GetMidiPorts()
                .FirstOrDefault(x => x.IsInput && x.GetDisplayName() == portName);
            if (found == null)
            {
                found = host.GetMidiPorts()
                    .FirstOrDefault(x => x.IsInput && x.GetAliasLabels().Contains(portName, StringComparer.InvariantCultureIgnoreCase));
            }
            if (found != null) return found;
        }

        return null;
    }

    /// <summary>
    /// Only handles prefixed names, and only the rack's own input ports with loopback enabled; host
    /// loopback devices are looked up by the callers through IndicatorDefinition.FindByName.
    /// </summary>
    private ChannelStrip FindLoopbackSourceChannel(string portName)
    {
        if (portName == null || !portName.StartsWith(LoopbackPrefix))
            return null;

        if (GetDocument() is AudioMidiRack rack)
        {
            return rack.GetMidiPorts()
                .FirstOrDefault(x => x.IsInput && x.EnableLoopback && x.GetDisplayName() == portName.Substring(9));
        }

        return null;
    }

    /// <summary>
    /// Audio counterpart of FindSourceChannel with the same search order; channelName must be
    /// non-null, since StartsWith is called on it before any check.
    /// </summary>
    private ChannelRouting2 FindDestinationChannel(string channelName)
    {
        if (channelName.StartsWith(LoopbackPrefix))
            return null;

        if (GetDocument() is AudioMidiRack rack)
        {
            ChannelRouting2 found = rack.GetAudioPorts()
                .FirstOrDefault(x => !x.IsInput && x.GetDisplayName() == channelName);
            if (found == null)
            {
                found = rack.GetAudioPorts()
                    .FirstOrDefault(x => !x.IsInput && x.GetAliasLabels().Contains(channelName, StringComparer.InvariantCultureIgnoreCase));
            }
            if (found != null) return found;
        }

        if (GetDocument() is MetronomePlugin)
            return null;

        MetronomePlugin host = AppHost.GetInstance().GetRackRecordingEntry();
        if (host != null)
        {
            ChannelRouting2 found = host.GetAudioPorts()
                .FirstOrDefault(x => x.IsInput && x.GetDisplayName() == channelName);
            if (found == null)
            {
                found = host.GetAudioPorts()
                    .FirstOrDefault(x => x.IsInput && x.GetAliasLabels().Contains(channelName, StringComparer.InvariantCultureIgnoreCase));
            }
            if (found != null) return found;
        }

        return null;
    }

    /// <summary>
    /// Audio counterpart of FindLoopbackSourceChannel; it also calls StartsWith before any null
    /// check.
    /// </summary>
    private ChannelRouting2 FindLoopbackDestinationChannel(string channelName)
    {
        if (!channelName.StartsWith(LoopbackPrefix))
            return null;

        if (GetDocument() is AudioMidiRack rack)
        {
            return rack.GetAudioPorts()
                .FirstOrDefault(x => x.IsInput && x.EnableLoopback && x.GetDisplayName() == channelName.Substring(9));
        }

        return null;
    }

    /// <summary>
    /// Returns the default IndicatorState while no wiring path exists; otherwise the peak over the
    /// session's MIDI connection meters only, since audio routes are not scanned.
    /// </summary>
    public IndicatorState GetMaxOutputLevel()
    {
        if (GetWiringPath() == null)
            return default;

        return ((RoutingSession)GetWiringPath()).GetMaxLevel();
    }

    public override bool CanRoute() => true;

    /// <summary>
    /// Each call makes a new session bound to this object; it holds no bindings until Reset runs.
    /// </summary>
    internal override ModuleBase CreateWiringPath()
    {
        return new RoutingSession(this);
    }

    /// <summary>
    /// Builds the selectable MIDI destinations in this order: enabled host outputs, then prefixed
    /// loopback host inputs (only when the application shows loopback ports), then recording-entry
    /// inputs. The rack's outputs and prefixed loopback rack inputs follow. The first three groups
    /// are skipped when the document cannot undo changes and omit_source_hostslot_bidi is true.
    /// Duplicates are kept.
    /// </summary>
    public override IEnumerable<string> GetMidiFolderNames(bool omit_source_hostslot_bidi)
    {
        List<string> names = new List<string>();

        if (GetDocument().CanUndoChanges() || !omit_source_hostslot_bidi)
        {
            names.AddRange(
                AppHost.GetInstance().GetMidiOutputPorts().Where(x => x.Enabled).Select(x => x.GetName())
            );

            if (AppHost.GetInstance().GetShowLoopbackPorts())
            {
                names.AddRange(
                    AppHost.GetInstance().GetMidiInputPorts().Where(x => x.Enabled && x.EnableLoopback).Select(x => LoopbackPrefix + x.GetName())
                );
            }

            // A MetronomePlugin document never lists the recording entry's ports.
            if (!(GetDocument() is MetronomePlugin) && AppHost.GetInstance().GetRackRecordingEntry() != null)
            {
                names.AddRange(
                    AppHost.GetInstance().GetRackRecordingEntry().GetMidiPorts().Where(x => x.IsInput).Select(cc => cc.GetDisplayName())
                );
            }
        }

        // Rack ports are listed whenever the document is an AudioMidiRack, regardless of the flag
        // above.
        if (GetDocument() is AudioMidiRack rack)
        {
            names.AddRange(
                rack.GetMidiPorts().Where(x => !x.IsInput).Select(ch => ch.GetDisplayName())
            );

            if (AppHost.GetInstance().GetShowLoopbackPorts())
            {
                names.AddRange(
                    rack.GetMidiPorts().Where(x => x.IsInput && x.EnableLoopback).Select(x => LoopbackPrefix + x.GetDisplayName())
                );
            }
        }

        return names;
    }

    /// <summary>
    /// Audio counterpart of GetMidiFolderNames, with the same groups, order and conditions.
    /// </summary>
    public override IEnumerable<string> GetAudioFolderNames(bool omit_source_hostslot_bidi)
    {
        List<string> names = new List<string>();

        if (GetDocument().CanUndoChanges() || !omit_source_hostslot_bidi)
        {
            names.AddRange(
                AppHost.GetInstance().GetAudioOutputPorts().Where(x => x.Enabled).Select(x => x.GetName())
            );

            if (AppHost.GetInstance().GetShowLoopbackPorts())
            {
                names.AddRange(
                    AppHost.GetInstance().GetAudioInputPorts().Where(x => x.Enabled && x.EnableLoopback).Select(x => LoopbackPrefix + x.GetName())
                );
            }

            if (!(GetDocument() is MetronomePlugin) && AppHost.GetInstance().GetRackRecordingEntry() != null)
            {
                names.AddRange(
                    AppHost.GetInstance().GetRackRecordingEntry().GetAudioPorts().Where(x => x.IsInput).Select(x => x.GetDisplayName())
                );
            }
        }

        if (GetDocument() is AudioMidiRack rack)
        {
            names.AddRange(
                rack.GetAudioPorts().Where(x => !x.IsInput).Select(x => x.GetDisplayName())
            );

            if (AppHost.GetInstance().GetShowLoopbackPorts())
            {
                names.AddRange(
                    rack.GetAudioPorts().Where(x => x.IsInput && x.EnableLoopback).Select(x => LoopbackPrefix + x.GetDisplayName())
                );
            }
        }

        return names;
    }

    /// <summary>
    /// Turns a stored name into the name to show. A rack or recording-entry channel gives its
    /// display name. A loopback rack channel gives the input unchanged. A host loopback device
    /// gives the prefix plus the device's own name. A host output gives its own name. Anything else
    /// gives null.
    /// </summary>
    public override string ResolveMidiFolderName(string source_port_name)
    {
        ChannelStrip channel = FindSourceChannel(source_port_name);
        if (channel != null)
        {
            return channel.GetDisplayName();
        }

        if (FindLoopbackSourceChannel(source_port_name) != null) return source_port_name;

        // Is it a loopback device?
        if (source_port_name != null && source_port_name.StartsWith(LoopbackPrefix))
        {
            // The first nine characters are dropped before the lookup; a device found without
            // loopback enabled falls through to null.
            MidiRoute devMon = (MidiRoute)IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiInputPorts(), source_port_name.Substring(9));
            if (devMon != null && devMon.EnableLoopback)
            {
                return LoopbackPrefix + devMon.GetName();
            }
        }
        else
        {
            ChannelRouter devWav = (ChannelRouter)IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiOutputPorts(), source_port_name);
            if (devWav != null)
            {
                return devWav.GetName();
            }
        }

        // Nope
        return null;
    }

    /// <summary>
    /// Audio counterpart of ResolveMidiFolderName; unlike it, it calls StartsWith on dest_port_name
    /// without a null check.
    /// </summary>
    public override string ResolveAudioPortName(string dest_port_name)
    {
        ChannelRouting2 ep = FindDestinationChannel(dest_port_name);
        if (ep != null)
        {
            return ep.GetDisplayName();
        }

        if (FindLoopbackDestinationChannel(dest_port_name) != null) return dest_port_name;

        // Is it a loopback device?
        if (dest_port_name.StartsWith(LoopbackPrefix))
        {
            PlaybackTrackBuilder devMon = (PlaybackTrackBuilder)IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioInputPorts(), dest_port_name.Substring(9));
            if (devMon != null && devMon.EnableLoopback)
            {
                return LoopbackPrefix + devMon.GetName();
            }
        }
        else
        {
            AudioOutputPort devWav = (AudioOutputPort)IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioOutputPorts(), dest_port_name);
            if (devWav != null)
            {
                return devWav.GetName();
            }
        }

        // Nope
        return null;
    }

    public float GetGain()
    {
        return gain;
    }

    /// <summary>
    /// Order matters: the live session picks up the new level before listeners are notified, and
    /// the modify call passes whether bit 1 (gain) is hidden in the state cache.
    /// </summary>
    public void SetGain(float value)
    {
        gain = value;
        ((RoutingSession)GetWiringPath())?.UpdateGains();
        Notify();
        MarkModified(stateManager.IsHidden(1L), Cantabile.Racks.ModifySource.OutputPortsGain);
        levelMeter.Invoke();
    }

    /// <summary>
    /// Only reapplies the level to a live session; nothing is notified or marked modified.
    /// </summary>
    public void SetGainTrim(float value)
    {
        gainTrim = value;
        ((RoutingSession)GetWiringPath())?.UpdateGains();
    }

    protected override bool HasUnsavedState()
    {
        return false;
    }

    /// <summary>
    /// Has only a setter, so older files carrying this key are loaded into stateManager, but the
    /// key is never written back.
    /// </summary>
    [Topten.JsonKit.Json("states", Deprecated = true)]
    Dictionary<long, OutputPortsState> UpdatedSavedStates
    {
        set
        {
            stateManager.SetStates(value);
        }
    }

    /// <summary>
    /// Setter-only as above; a behaviour value found in an older file is handed to stateManager.
    /// </summary>
    [Topten.JsonKit.Json("stateBehaviour", Deprecated = true)]
    int UpdatedStateBehaviour
    {
        set
        {
            stateManager.SetBehaviour(value);
        }
    }

    string IObjectState<OutputPortsState>.ObjectKindName
    {
        get => StringDecoder.GetString(1409935885);
    }

    /// <summary>
    /// Captures all three fields whatever the flags; the flags are applied when loading or merging.
    /// </summary>
    OutputPortsState IObjectState<OutputPortsState>.SaveState(StateFlags flags)
    {
        return new OutputPortsState
        {
            outputGain = GetGain(),
            userNotes = GetUserNotes(),
            slotColor = Color,
        };
    }

    /// <summary>
    /// Applies each field only if its bit is set. For example, flags with bits 1 and 4 restore gain
    /// and colour and leave the notes untouched. Restoring gain goes through SetGain, so it also
    /// updates the session, notifies and marks modified.
    /// </summary>
    void IObjectState<OutputPortsState>.LoadState(OutputPortsState state, StateFlags flags)
    {
        if (flags.HasBehaviour(1L))
        {
            SetGain(state.outputGain);
        }

        if (flags.HasBehaviour(2L))
        {
            SetUserNotes(state.userNotes);
        }

        if (flags.HasBehaviour(4L))
        {
            Color = state.slotColor;
        }
    }

    /// <summary>
    /// Copies the selected fields from from into into, leaving the others as they were. For
    /// example, with bit 2 only, into takes from's notes and keeps its own gain and colour.
    /// </summary>
    void IObjectState<OutputPortsState>.MergeStates(OutputPortsState into, OutputPortsState from, StateFlags flags)
    {
        if (flags.HasBehaviour(1L))
        {
            into.outputGain = from.outputGain;
        }

        if (flags.HasBehaviour(2L))
        {
            into.userNotes = from.userNotes;
        }

        if (flags.HasBehaviour(4L))
        {
            into.slotColor = from.slotColor;
        }
    }

    /// <summary>
    /// The cache reports its modified flag to the whole document under the state-manager source.
    /// </summary>
    void IObjectState<OutputPortsState>.SetModified(bool modified)
    {
        GetDocument().MarkModified(modified, Cantabile.Racks.ModifySource.OutputPortsStateManager);
    }

    public string GetId() => string.Format(StringDecoder.GetString(1409935908), UniqueId);

    /// <summary>
    /// The ids match the bits used by LoadState and MergeStates: 1 gain, 2 notes, 4 colour.
    /// </summary>
    IEnumerable<IdNamePair> ISourceBundle.GetEntries() => new[]
    {
        new IdNamePair(1L, Localizer.Translate(StringDecoder.GetString(1409955631), null)),
        new IdNamePair(2L, Localizer.Translate(StringDecoder.GetString(1410057224), null)),
        new IdNamePair(4L, Localizer.Translate(StringDecoder.GetString(1410071096), null)),
    };
    ISequence ISourceBundle.GetSequence() => stateManager;
    string ISourceBundle.GetName4() => Localizer.Translate(StringDecoder.GetString(1409955350), null);
    RackDocument ISourceBundle.GetStream() => GetDocument();

    /// <summary>
    /// True only when the document is an AudioMidiRack whose parent rack exists and uses the Detect
    /// routing mode; any other document gives false.
    /// </summary>
    public override bool IsRoutingBound()
    {
        AudioMidiRack rack = GetDocument() as AudioMidiRack;
        return rack != null && rack.GetParentRack() != null && rack.GetParentRack().GetRoutingMode() == RackHost2.RoutingMode.Detect;
    }

    /// <summary>
    /// Audio outputs while the owner (the rack, or the application's ports for a song) has any
    /// audio output port; MIDI outputs otherwise.
    /// </summary>
    public NodeKind GetKind()
    {
        // For example, a rack with only MIDI output ports gives MidiOutput; a song with no host
        // audio outputs does the same.
        bool audio = GetDocument().IsRackDocument()
            ? ((AudioMidiRack)GetDocument()).GetAudioPorts().Any(x => !x.IsInput)
            : AppHost.GetInstance().GetAudioOutputPorts().Count != 0;
        return audio ? NodeKind.AudioOutput : NodeKind.MidiOutput;
    }

    /// <summary>
    /// Audio outputs come before MIDI outputs. In a rack only its output ports are yielded.
    /// Otherwise every host output port is yielded, with no Enabled filter, unlike the name lists.
    /// </summary>
    IEnumerable<object> IChildProvider.GetChildren()
    {
        if (GetDocument().IsRackDocument())
        {
            foreach (var x in ((AudioMidiRack)GetDocument()).GetAudioPorts().Where(x => !x.IsInput))
            {
                yield return x;
            }
            foreach (var x in ((AudioMidiRack)GetDocument()).GetMidiPorts().Where(x => !x.IsInput))
            {
                yield return x;
            }
        }
        else
        {
            foreach (var x in AppHost.GetInstance().GetAudioOutputPorts()) yield return x;
            foreach (var x in AppHost.GetInstance().GetMidiOutputPorts()) yield return x;
        }
    }

    /// <summary>
    /// Returns null for the output side. When wave_device is true it follows the chain of
    /// ResolveMidiFolderName, and otherwise that of ResolveAudioPortName. It returns the port
    /// object instead of a name and does not check EnableLoopback on host loopback devices.
    /// </summary>
    public override IAudioDevice FindPort(bool input_side, bool wave_device, string name)
    {
        if (!input_side)
            return null;

        if (wave_device)
        {
            ChannelStrip wavein = FindSourceChannel(name);
            if (wavein != null) return wavein;

            ChannelStrip loopback = FindLoopbackSourceChannel(name);
            if (loopback != null) return loopback;

            if (name.StartsWith(LoopbackPrefix))
            {
                MidiRoute dev = (MidiRoute)IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiInputPorts(), name.Substring(9));
                if (dev != null)
                {
                    return dev;
                }
            }
            else
            {
                ChannelRouter dev = (ChannelRouter)IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiOutputPorts(), name);
                if (dev != null)
                {
                    return dev;
                }
            }
        }
        else
        {
            ChannelRouting2 waveout = FindDestinationChannel(name);
            if (waveout != null) return waveout;

            ChannelRouting2 loopback = FindLoopbackDestinationChannel(name);
            if (loopback != null) return loopback;

            if (name.StartsWith(LoopbackPrefix))
            {
                PlaybackTrackBuilder dev = (PlaybackTrackBuilder)IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioInputPorts(), name.Substring(9));
                if (dev != null)
                {
                    return dev;
                }
            }
            else
            {
                AudioOutputPort dev = (AudioOutputPort)IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioOutputPorts(), name);
                if (dev != null)
                {
                    return dev;
                }
            }
        }

        return null;
    }

    public override string GetTitle() => Localizer.Translate(StringDecoder.GetString(1409955350), null);

    /// <summary>
    /// Live wiring for one OutputPorts: a MIDI connection or audio route per destination port,
    /// keyed by the port object so ResolveValue can find it by name through the owner's lookups.
    /// </summary>
    private sealed class RoutingSession : ModuleBase
    {
        public RoutingSession(OutputPorts owner)
        {
            _owner = owner;
        }

        OutputPorts _owner;
        /// <summary>
        /// MIDI bindings, keyed by host port, loopback input, recording-entry channel or rack
        /// channel object.
        /// </summary>
        Dictionary<object, ConnectionBase> connections = new Dictionary<object, ConnectionBase>();
        Dictionary<object, RouteBase> routes = new Dictionary<object, RouteBase>();
        /// <summary>
        /// Holds every route's Source while the session is live; it is published through the
        /// owner's routingGraph.
        /// </summary>
        LevelMeterGroup meters = new LevelMeterGroup();

        public override RoutableObject CreateContext()
        {
            return _owner;
        }

        /// <summary>
        /// Adds one binding per port, from host outputs, loopback-enabled host inputs,
        /// recording-entry inputs and rack outputs. Disabled host ports get none. Each key is a
        /// port object, so a port maps to at most one binding.
        /// </summary>
        public override void Reset()
        {
            AppHost host = AppHost.GetInstance();

            foreach (var ch in host.GetMidiOutputPorts().Where(x => x.Enabled))
            {
                connections[ch] = new RoutablePortBinding(_owner.GetDocument(), ch);
            }

            foreach (var ch in host.GetMidiInputPorts().Where(x => x.Enabled && x.EnableLoopback))
            {
                connections[ch] = new LoopbackBinding(_owner.GetDocument(), ch);
            }

            foreach (var ch in host.GetAudioOutputPorts().Where(x => x.Enabled))
            {
                routes[ch] = new HardwareInputBinding(ch);
            }

            foreach (var ch in host.GetAudioInputPorts().Where(x => x.Enabled && x.EnableLoopback))
            {
                routes[ch] = new LoopbackRoute(ch);
            }

            MetronomePlugin provider = AppHost.GetInstance().GetRackRecordingEntry();
            if (provider != null)
            {
                foreach (var ch in provider.GetMidiPorts().Where(x => x.IsInput))
                {
                    connections[ch] = new ProviderPortBinding(_owner.GetDocument(), ch);
                }

                foreach (var ch in provider.GetAudioPorts().Where(x => x.IsInput))
                {
                    routes[ch] = new BusChannelBinding(ch);
                }
            }

            if (_owner.GetDocument() is AudioMidiRack rack)
            {
                foreach (var ch in rack.GetMidiPorts().Where(x => !x.IsInput))
                {
                    connections[ch] = new OutputPortBinding(_owner.GetDocument(), ch);
                }

                foreach (var ch in rack.GetAudioPorts().Where(x => !x.IsInput))
                {
                    routes[ch] = new BusRoute(ch);
                }
            }

            // Every audio route's sink joins the meter group; MIDI connections are not added.
            foreach (var route in routes.Values)
            {
                meters.GetChildren().Add(route.Source);
            }

            // Gains are applied before the group is published, so routes start at the current
            // level rather than the trims set at construction.
            UpdateGains();
            _owner.routingGraph.SetInner(meters);
        }

        public override Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unpublishes the meter group first, then releases every binding so each detaches what it
        /// added to the ports.
        /// </summary>
        public override void Release()
        {
            _owner.routingGraph.SetInner(null);
            EnumerableExtensions2.ForEachItem(connections.Values, x => x.Release());
            EnumerableExtensions2.ForEachItem(routes.Values, x => x.Release());
            connections.Clear();
            routes.Clear();
            // The meter group and the dictionaries are emptied, so a later Reset builds every
            // entry afresh.
            meters.GetChildren().Clear();
        }

        /// <summary>
        /// Starts from the default state and keeps the largest meter reading; with no connections
        /// the default is returned.
        /// </summary>
        public IndicatorState GetMaxLevel()
        {
            IndicatorState max = default;
            foreach (var connection in connections.Values)
            {
                IndicatorState level = connection.Meter.GetPort();
                if (level > max)
                {
                    max = level;
                }
            }
            return max;
        }

        /// <summary>
        /// The level is the product of the two gains, for example 0.5 × 0.8 = 0.4. It goes to every
        /// route's Volume and also directly to each rack output audio port.
        /// </summary>
        public void UpdateGains()
        {
            float level = _owner.gain * _owner.gainTrim;

            EnumerableExtensions2.ForEachItem(routes.Values, x => x.Volume.SetVolume(level));
            if (_owner.GetDocument() is AudioMidiRack rack)
            {
                EnumerableExtensions2.ForEachItem(rack.GetAudioPorts().Where(x => !x.IsInput), x => x.SetVolume(level));
            }
        }

        /// <summary>
        /// For a MIDI input slot it returns the matching connection's meter node, and for an audio
        /// input slot the matching route's volume group. Other slot kinds, or no application
        /// instance, give null.
        /// </summary>
        public override object ResolveValue(NodeKind slot_kind, string name)
        {
            if (AppHost.GetInstance() == null)
            {
                return null;
            }

            if (slot_kind == NodeKind.MidiInput)
            {
                object wavein = _owner.FindSourceChannel(name);
                if (wavein == null)
                {
                    ChannelStrip loopback = _owner.FindLoopbackSourceChannel(name);
                    if (loopback != null)
                    {
                        // A loopback rack channel answers with its own loopback chain and needs no
                        // entry in connections.
                        return loopback.GetState().GetLoopbackChain();
                    }
                }

                if (wavein == null)
                {
                    if (name.StartsWith(LoopbackPrefix))
                    {
                        wavein = IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiInputPorts(), name.Substring(9));
                    }
                    else
                    {
                        wavein = IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiOutputPorts(), name);
                    }
                }

                // A port that exists but has no binding, such as a disabled host port that Reset
                // skipped, gives null.
                if (wavein == null || !connections.TryGetValue(wavein, out ConnectionBase connection))
                {
                    return null;
                }
                return connection.Meter;
            }

            if (slot_kind == NodeKind.AudioInput)
            {
                object waveout = _owner.FindDestinationChannel(name);
                if (waveout == null)
                {
                    ChannelRouting2 loopback = _owner.FindLoopbackDestinationChannel(name);
                    if (loopback != null)
                    {
                        return loopback.GetRouter().GetLoopbackBus();
                    }
                }

                if (waveout == null)
                {
                    if (name.StartsWith(LoopbackPrefix))
                    {
                        waveout = IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioInputPorts(), name.Substring(9));
                    }
                    else
                    {
                        waveout = IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioOutputPorts(), name);
                    }
                }

                // Same rule for audio: the found port must be a key in routes, or null is
                // returned.
                if (waveout == null || !routes.TryGetValue(waveout, out RouteBase route))
                {
                    return null;
                }

                return route.Volume;
            }

            return null;
        }

        /// <summary>
        /// Common teardown contract; Release must undo whatever the constructor attached to shared
        /// port objects.
        /// </summary>
        internal abstract class RouteDisposable
        {
            public abstract void Release();
        }

        /// <summary>
        /// Volume is the target of UpdateGains and ResolveValue; Source is what Reset adds to the
        /// meter group.
        /// </summary>
        internal abstract class RouteBase : RouteDisposable
        {
            public abstract VolumeGroup Volume { get; }
            public abstract IAudioBuffer Source { get; }
        }

        /// <summary>
        /// Meter is read by GetMaxLevel and returned by ResolveValue for MIDI slots.
        /// </summary>
        internal abstract class ConnectionBase : RouteDisposable
        {
            public abstract MidiOutputNode Meter { get; }
        }

        /// <summary>
        /// Builds a volume group with one item per port channel and a sink feeding it. One fader
        /// per channel, at trim 1, is added to the matching item of the port's routing graph. That
        /// graph must have at least as many items as the port has channels.
        /// </summary>
        internal sealed class HardwareInputBinding : RouteBase
        {
            public HardwareInputBinding(AudioOutputPort port)
            {
                _volume = new VolumeGroup();
                _volume.SetName(StringDecoder.GetString(1409936151) + port.GetName());
                foreach (AssignmentGroup group in port.GetChannels())
                {
                    ItemListOwner item = new ItemListOwner();
                    item.SetName(group.Name);
                    _volume.GetItems().Add(item);
                }

                _sink = new MainSink();
                _sink.SetName(StringDecoder.GetString(1409936178) + port.GetName());
                _sink.SetTarget(_volume);

                for (int i = 0; i < port.GetChannels().Count; i++)
                {
                    ChannelFader fader = new ChannelFader();
                    fader.SetSource(_sink);
                    fader.SetSlot(i);
                    fader.SetTrim(1f);
                    _faders.Add(fader);
                    port.GetRoutingGraph().GetItems()[i].GetItems().Add(fader);
                }
            }

            /// <summary>
            /// Each fader is removed from the destination it was added to before the owned group
            /// and sink are disposed.
            /// </summary>
            public override void Release()
            {
                _faders.ForEach(x => x.GetDestination().GetItems().Remove(x));
                _volume.Dispose();
                _sink.Dispose();
            }

            public override VolumeGroup Volume => _volume;
            public override IAudioBuffer Source => _sink;

            VolumeGroup _volume;
            MainSink _sink;
            List<ChannelFader> _faders = new List<ChannelFader>();
        }

        /// <summary>
        /// Same arrangement as HardwareInputBinding, but the faders go into the recording-entry
        /// channel's main bus.
        /// </summary>
        internal sealed class BusChannelBinding : RouteBase
        {
            public BusChannelBinding(ChannelRouting2 channel)
            {
                _volume = new VolumeGroup();
                _volume.SetName(StringDecoder.GetString(1409936265) + channel.Name);
                foreach (NamedItem3 ch in channel.Channels)
                {
                    ItemListOwner item = new ItemListOwner();
                    item.SetName(ch.Name);
                    _volume.GetItems().Add(item);
                }

                _sink = new MainSink();
                _sink.SetName(StringDecoder.GetString(1409936296) + channel.Name);
                _sink.SetTarget(_volume);

                for (int i = 0; i < channel.Channels.Count; i++)
                {
                    ChannelFader fader = new ChannelFader();
                    fader.SetSource(_sink);
                    fader.SetSlot(i);
                    fader.SetTrim(1f);
                    _faders.Add(fader);
                    channel.GetRouter().GetMainBus().GetItems()[i].GetItems().Add(fader);
                }
            }

            public override void Release()
            {
                _faders.ForEach(x => x.GetDestination().GetItems().Remove(x));
                _volume.Dispose();
                _sink.Dispose();
            }

            public override VolumeGroup Volume => _volume;
            public override IAudioBuffer Source => _sink;

            VolumeGroup _volume;
            MainSink _sink;
            List<ChannelFader> _faders = new List<ChannelFader>();
        }

        /// <summary>
        /// Attaches a meter node to the host input's loopback bus; Release removes the same node.
        /// </summary>
        internal sealed class LoopbackBinding : ConnectionBase
        {
            public LoopbackBinding(RackDocument rack, MidiRoute route)
            {
                _route = route;
                _meter = new MidiOutputNode();
                _meter.SetName(StringDecoder.GetString(1409936205) + route.GetName() + StringDecoder.GetString(1409936234) + rack.GetDocumentName());
                route.GetLoopbackBus().GetChildren().Add(_meter);
            }

            public override void Release()
            {
                _route.GetLoopbackBus().GetChildren().Remove(_meter);
            }

            public override MidiOutputNode Meter => _meter;

            MidiRoute _route;
            MidiOutputNode _meter;
        }

        /// <summary>
        /// Attaches a meter node to the recording-entry channel's input chain.
        /// </summary>
        internal sealed class ProviderPortBinding : ConnectionBase
        {
            public ProviderPortBinding(RackDocument rack, ChannelStrip channel)
            {
                _channel = channel;
                _meter = new MidiOutputNode();
                _meter.SetName(StringDecoder.GetString(1409936335) + channel.Name + StringDecoder.GetString(1409936234) + rack.GetDocumentName());
                _channel.GetState().GetInputChain().GetChildren().Add(_meter);
            }

            public override void Release()
            {
                _channel.GetState().GetInputChain().GetChildren().Remove(_meter);
            }

            public override MidiOutputNode Meter => _meter;

            ChannelStrip _channel;
            MidiOutputNode _meter;
        }

        /// <summary>
        /// Attaches a meter node to the host output's router children.
        /// </summary>
        internal sealed class RoutablePortBinding : ConnectionBase
        {
            public RoutablePortBinding(RackDocument rack, ChannelRouter router)
            {
                _router = router;
                _meter = new MidiOutputNode();
                _meter.SetName(StringDecoder.GetString(1409936247) + router.GetName() + StringDecoder.GetString(1409936234) + rack.GetDocumentName());
                router.GetRouter().GetChildren().Add(_meter);
            }

            public override void Release()
            {
                _router.GetRouter().GetChildren().Remove(_meter);
            }

            public override MidiOutputNode Meter => _meter;

            ChannelRouter _router;
            MidiOutputNode _meter;
        }

        /// <summary>
        /// Attaches a meter node to the rack output channel's input chain.
        /// </summary>
        internal sealed class OutputPortBinding : ConnectionBase
        {
            public OutputPortBinding(RackDocument rack, ChannelStrip channel)
            {
                _channel = channel;
                _meter = new MidiOutputNode();
                _meter.SetName(StringDecoder.GetString(1409936357) + channel.Name + StringDecoder.GetString(1409936234) + rack.GetDocumentName());
                _channel.GetState().GetInputChain().GetChildren().Add(_meter);
            }

            public override void Release()
            {
                _channel.GetState().GetInputChain().GetChildren().Remove(_meter);
            }

            public override MidiOutputNode Meter => _meter;

            ChannelStrip _channel;
            MidiOutputNode _meter;
        }

        /// <summary>
        /// Creates nothing; it exposes the rack channel's own main bus and sink, so there is
        /// nothing to release.
        /// </summary>
        internal sealed class BusRoute : RouteBase
        {
            public BusRoute(ChannelRouting2 channel)
            {
                _channel = channel;
            }

            public override void Release()
            {
            }

            public override VolumeGroup Volume => _channel.GetRouter().GetMainBus();
            public override IAudioBuffer Source => _channel.GetRouter().GetMainSink();

            ChannelRouting2 _channel;
        }

        /// <summary>
        /// Same arrangement as HardwareInputBinding for a loopback-enabled host audio input, with
        /// the faders added to its loopback track.
        /// </summary>
        internal sealed class LoopbackRoute : RouteBase
        {
            public LoopbackRoute(PlaybackTrackBuilder track)
            {
                _volume = new VolumeGroup();
                _volume.SetName(StringDecoder.GetString(1409935571) + track.GetName());
                foreach (AssignmentGroup group in track.GetChannels())
                {
                    ItemListOwner item = new ItemListOwner();
                    item.SetName(group.Name);
                    _volume.GetItems().Add(item);
                }

                _sink = new MainSink();
                _sink.SetName(StringDecoder.GetString(1409935601) + track.GetName());
                _sink.SetTarget(_volume);

                for (int i = 0; i < track.GetChannels().Count; i++)
                {
                    ChannelFader fader = new ChannelFader();
                    fader.SetSource(_sink);
                    fader.SetSlot(i);
                    fader.SetTrim(1f);
                    _faders.Add(fader);
                    track.GetLoopbackTrack().GetItems()[i].GetItems().Add(fader);
                }
            }

            public override void Release()
            {
                _faders.ForEach(x => x.GetDestination().GetItems().Remove(x));
                _volume.Dispose();
                _sink.Dispose();
            }

            public override VolumeGroup Volume => _volume;
            public override IAudioBuffer Source => _sink;

            VolumeGroup _volume;
            MainSink _sink;
            List<ChannelFader> _faders = new List<ChannelFader>();
        }
    }

    /// <summary>
    /// Snapshot held by the state cache; its three fields correspond to behaviour bits 1, 2 and 4.
    /// </summary>
    private sealed class OutputPortsState : BehaviourSettings
    {
        [Json("outputGain")]
        public float outputGain;

        [Json("userNotes")]
        public string userNotes;

        [Json("slotColor")]
        public Cantabile.BasicColor slotColor;
    }
}

#pragma warning restore 1591
