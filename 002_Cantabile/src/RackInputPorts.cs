/*
 * Exposes a rack's incoming MIDI and audio as a routable node, and resolves port names first
 * against the rack's own input ports and then against the master rack's output ports and the
 * host's global input ports. Gain, transpose, user notes, slot colour and send balance are kept on
 * the node and saved and restored through an ObjectStateCache keyed by flag bits 1, 2, 8, 4 and
 * 16. CreateWiringPath builds an InputPortInstance that holds volume groups for global inputs and
 * master rack outputs. Gain changes are pushed to those groups through RefreshGains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cantabile;
using Cantabile.Racks;
using Topten.JsonKit;

/// <summary>
/// Node that stands for every input port visible to the containing document. It is a source bundle
/// for the state cache and lists those ports as its children.
/// </summary>
public sealed class RackInputPorts : WiredNodeBase, ISourceBundle, IObjectState<RackInputPorts.InputPortState>, IChildProvider
{
    // An input port that sends MIDI and audio to it's output connections

    public RackInputPorts() : base(StringDecoder.GetString(1409935484))
    {
        // The cache is created here and reused when deserialising because its JSON attribute sets
        // KeepInstance, so it must exist before any load.
        this.stateCache = new ObjectStateCache<InputPortState>(this, 2, 31);
    }

    protected override void OnColorChanged()
    {
        // Passes the cache's hidden state for bit 8, the slot colour bit in LoadState, so the
        // modification is tagged with that field's visibility.
        this.MarkModified(this.stateCache.IsHidden(8), ModifySource.SlotColor);
    }

    public override string GetPrefix() => string.Empty;
    public override RoutableObjectKind GetObjectKind()
    {
        return RoutableObjectKind.InputPortProvider;
    }

    /// <summary>
    /// Returns a rack input port whose display name matches exactly (case-sensitive), or else one
    /// with a case-insensitive alias match. If neither is found, it falls back to the master rack's
    /// output ports using the same two-step match, or returns null.
    /// </summary>
    ChannelStrip FindMidiPort(string a)
    {
        ChannelStrip o;
        // Search rack ports
        if (this.GetDocument() is AudioMidiRack rack)
        {
            o = rack.GetMidiPorts().FirstOrDefault(x => x.IsInput && x.GetDisplayName() == a);
            // Alias matching runs only after no port matched by display name, so an exact
            // display-name match wins even if another port has that alias.
            if (o == null)
                o = rack.GetMidiPorts().FirstOrDefault(x => x.IsInput && x.GetAliasLabels().Contains(a, StringComparer.InvariantCultureIgnoreCase));
            if (o != null)
                return o;
        }

        // Search master rack ports
        if (this.GetDocument() is BoundedList)
            return null;

        // The master rack's ports are skipped when this document is itself a BoundedList, the type
        // GetMasterRack returns. There its outputs are not offered as inputs. On the master rack,
        // ports are taken where IsInput is false, because the master's outputs feed this rack.
        BoundedList master = AppHost.GetInstance().GetMasterRack();
        if (master != null)
        {
            // For example, if the name "Main" matches no rack input, a master output displayed as
            // "Main" is returned here.
            ChannelStrip x = master.GetMidiPorts().FirstOrDefault(p => !p.IsInput && p.GetDisplayName() == a);
            if (x == null)
                x = master.GetMidiPorts().FirstOrDefault(p => !p.IsInput && p.GetAliasLabels().Contains(a, StringComparer.InvariantCultureIgnoreCase));
            if (x != null)
                return x;
        }

        return null;
    }

    /// <summary>
    /// Audio counterpart of FindMidiPort, with the same search order: rack inputs by display name,
    /// then by alias, then master outputs by display name, then by alias.
    /// </summary>
    ChannelRouting2 FindAudioPort(string a)
    {
        ChannelRouting2 o;
        // Search rack ports
        if (this.GetDocument() is AudioMidiRack rack)
        {
            o = rack.GetAudioPorts().FirstOrDefault(x => x.IsInput && x.GetDisplayName() == a);
            if (o == null)
                o = rack.GetAudioPorts().FirstOrDefault(x => x.IsInput && x.GetAliasLabels().Contains(a, StringComparer.InvariantCultureIgnoreCase));
            if (o != null)
                return o;
        }

        // Search master rack ports
        if (this.GetDocument() is BoundedList)
            return null;

        BoundedList master = AppHost.GetInstance().GetMasterRack();
        if (master != null)
        {
            ChannelRouting2 x = master.GetAudioPorts().FirstOrDefault(p => !p.IsInput && p.GetDisplayName() == a);
            if (x == null)
                x = master.GetAudioPorts().FirstOrDefault(p => !p.IsInput && p.GetAliasLabels().Contains(a, StringComparer.InvariantCultureIgnoreCase));
            if (x != null)
                return x;
        }

        return null;
    }

    /// <summary>
    /// True only when FindMidiPort resolves the name. Global MIDI inputs, which FindMidiPortName
    /// also checks, are not consulted here.
    /// </summary>
    public override bool HasInputPort(string a)
    {
        return this.FindMidiPort(a) != null;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override bool CanRoute()
    {
        return true;
    }

    internal override ModuleBase CreateWiringPath()
    {
        return new InputPortInstance(this);
    }

    /// <summary>
    /// Normalises a user-supplied name to the canonical display name. A name matched by alias
    /// returns the port's display name, and a name matching neither rack nor master falls back to
    /// the host's global MIDI inputs.
    /// </summary>
    public override string FindMidiPortName(string a)
    {
        ChannelStrip port = FindMidiPort(a);
        if (port != null)
            return port.GetDisplayName();
        // The cast assumes FindByName over the host's MIDI input list yields MidiRoute items, or
        // null when nothing matches.
        MidiRoute route = (MidiRoute)IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiInputPorts(), a);
        if (route != null)
            return route.GetName();
        return null;
    }

    public override string FindAudioPortName(string a)
    {
        ChannelRouting2 b = this.FindAudioPort(a);
        if (b != null)
            return b.GetDisplayName();
        PlaybackTrackBuilder track = (PlaybackTrackBuilder)IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioInputPorts(), a);
        if (track != null)
            return track.GetName();
        return null;
    }

    /// <summary>
    /// Builds the list in order: enabled global inputs, then master rack outputs, then this rack's
    /// inputs. The flag a restricts the list to rack inputs alone, unless the document reports it
    /// can undo changes.
    /// </summary>
    public override IEnumerable<string> GetMidiPortNames(bool a)
    {
        var result = new List<string>();

        // When a is false the global and master names are always included. When a is true they are
        // included only if CanUndoChanges returns true.
        if (this.GetDocument().CanUndoChanges() || !a)
        {
            // Global input ports
            result.AddRange(AppHost.GetInstance().GetMidiInputPorts().Where(x => x.Enabled).Select(x => x.GetName()));

            // Master rack ports
            if (!(this.GetDocument() is BoundedList))
            {
                if (AppHost.GetInstance().GetMasterRack() != null)
                    result.AddRange(AppHost.GetInstance().GetMasterRack().GetMidiPorts().Where(x => !x.IsInput).Select(x => x.GetDisplayName()));
            }
        }

        // Rack input ports
        var rack = this.GetDocument() as AudioMidiRack;
        // Rack inputs are appended in every case, so a rack document always lists its own ports
        // even when the other sources are excluded.
        if (rack != null)
            result.AddRange(rack.GetMidiPorts().Where(x => x.IsInput).Select(x => x.GetDisplayName()));

        return result;
    }

    /// <summary>
    /// Same rules as GetMidiPortNames, applied to the global audio input ports and to the audio
    /// ports of the master rack and this rack.
    /// </summary>
    public override IEnumerable<string> GetAudioPortNames(bool a)
    {
        var result = new List<string>();

        if (this.GetDocument().CanUndoChanges() || !a)
        {
            // Global group ports
            result.AddRange(AppHost.GetInstance().GetAudioInputPorts().Where(x => x.Enabled).Select(x => x.GetName()));

            // Master rack ports
            if (!(this.GetDocument() is BoundedList))
            {
                if (AppHost.GetInstance().GetMasterRack() != null)
                    result.AddRange(AppHost.GetInstance().GetMasterRack().GetAudioPorts().Where(x => !x.IsInput).Select(x => x.GetDisplayName()));
            }
        }

        // Rack input ports
        var rack = this.GetDocument() as AudioMidiRack;
        if (rack != null)
            result.AddRange(rack.GetAudioPorts().Where(x => x.IsInput).Select(x => x.GetDisplayName()));

        return result;
    }

    // Input port gain
    public float GetGain() => this.gain;
    /// <summary>
    /// The stored gain is updated first so that RefreshGains, dependency notification and
    /// gainChanged subscribers all read the new value. There is no range check.
    /// </summary>
    public void SetGain(float gain)
    {
        this.gain = gain;
        (this.GetWiringPath() as InputPortInstance)?.RefreshGains();

        // Notify dependencies
        this.Notify();

        // Gain changed
        this.MarkModified(this.stateCache.IsHidden(1), ModifySource.InputPortsGain);

        // Let event subscribers know
        this.gainChanged.Invoke();
    }

    /// <summary>
    /// Value used when no transpose source is attached. It is persisted through defaultTranspose.
    /// </summary>
    int staticTranspose = 0;   // Static transpose
    public PrioritizedEvent transposeChanged = new PrioritizedEvent();    // Fires when the transpose changes


    /// <summary>
    /// Serialised transpose. The setter stores the value without the ±127 clamp that SetTranspose
    /// applies.
    /// </summary>
    [Topten.JsonKit.JsonAttribute("transpose")]
    public int defaultTranspose
    {
        get => this.staticTranspose;
        set
        {
            // Writing the same value does nothing, so loading an unchanged state does not mark the
            // document modified.
            if (this.staticTranspose != value)
            {
                this.staticTranspose = value;

                // While an external source is attached, GetTranspose ignores the static value, so
                // no change event is needed.
                if (this.transposeSource == null)
                    this.CheckTransposeChanged();

                this.MarkModified(this.stateCache.IsHidden(2), ModifySource.InputPortsTranspose);
            }
        }
    }

    // Transpose
    IIntegerHolder transposeSource;

    public IIntegerHolder GetTransposeSource() => this.transposeSource;
    /// <summary>
    /// Attaching or detaching a source can change the effective transpose, so the change check runs
    /// immediately.
    /// </summary>
    public void SetTransposeSource(IIntegerHolder transpose)
    {
        this.transposeSource = transpose;
        this.CheckTransposeChanged();
    }


    /// <summary>
    /// Effective transpose: the attached source's value if one is set, otherwise the static value.
    /// </summary>
    public int GetTranspose()
    {
        if (this.transposeSource != null)
            return transposeSource.GetValue();
        return this.staticTranspose;
    }

    /// <summary>
    /// Clamps to −127..127 and writes to whichever store is active. For example, 200 becomes 127,
    /// and −300 becomes −127.
    /// </summary>
    public void SetTranspose(int value)
    {
        if (value < -127) value = -127;
        if (value > 127) value = 127;
        if (this.transposeSource == null)
            this.staticTranspose = value;
        else
            this.transposeSource.SetValue(value);
        this.CheckTransposeChanged();
    }

    /// <summary>
    /// Compares against the last effective value that was reported. Repeated calls therefore fire
    /// transposeChanged and Notify only once per actual change, including changes made by the
    /// external source that are observed here.
    /// </summary>
    private void CheckTransposeChanged()
    {
        // Has transpose changed
        if (this.lastTranspose != this.GetTranspose())
        {
            this.lastTranspose = this.GetTranspose();

            // Let event subscribers know
            this.transposeChanged.Invoke();

            // Notify dependencies
            this.Notify();
        }
    }

    /// <summary>
    /// Last effective transpose that was reported. It starts at 0, so an initial value of 0 raises
    /// no event.
    /// </summary>
    int lastTranspose = 0;

    // Gain
    [Topten.JsonKit.JsonAttribute("gain")]
    float gain = 1;

    // Fires when the gain changes
    public PrioritizedEvent gainChanged = new PrioritizedEvent();

    protected override bool HasUnsavedState()
    {
        return this.stateCache.HasFlag(16);
    }

    /// <summary>
    /// Legacy JSON keys. The two properties below have setters only, so old files can be read into
    /// the state cache but are never written back.
    /// </summary>
    [Topten.JsonKit.JsonAttribute("inputGain", Deprecated = true)]
    public float InputGain = float.NaN;

    [Topten.JsonKit.JsonAttribute("states", Deprecated = true)]
    Dictionary<long, InputPortState> UpdatedSavedStates
    {
        set => this.stateCache.SetStates(value);
    }

    [Topten.JsonKit.JsonAttribute("stateBehaviour", Deprecated = true)]
    int UpdatedStateBehaviour
    {
        set => this.stateCache.SetBehaviour(value);
    }

    [Topten.JsonKit.JsonAttribute("stateManager", KeepInstance = true)]
    ObjectStateCache<InputPortState> stateCache;

    string IObjectState<InputPortState>.ObjectKindName => StringDecoder.GetString(1409935500);

    /// <summary>
    /// Captures all five values into a new state. The fields argument is not read here, while
    /// LoadState and MergeStates filter by it.
    /// </summary>
    InputPortState IObjectState<InputPortState>.SaveState(StateFlags fields)
    {
        return new InputPortState()
        {
            InputGain = this.GetGain(),
            Transpose = this.defaultTranspose,
            UserNotes = this.GetUserNotes(),
            SlotColor = this.Color,
            SendBalance = this.GetSendBalance()
        };
    }

    /// <summary>
    /// Each bit restores one field through its normal setter: 1 gain, 16 send balance, 2 transpose,
    /// 4 notes, 8 colour. The setters therefore also raise their usual notifications and
    /// modification marks.
    /// </summary>
    void IObjectState<InputPortState>.LoadState(InputPortState buffer, StateFlags fields)
    {
        if (fields.Has(1))
            this.SetGain(buffer.InputGain);
        if (fields.Has(16))
            this.SetSendBalance(buffer.SendBalance);

        if (fields.Has(2))
            this.defaultTranspose = buffer.Transpose;

        if (fields.Has(4))
            this.SetUserNotes(buffer.UserNotes);

        if (fields.Has(8))
            this.Color = buffer.SlotColor;
    }

    /// <summary>
    /// Copies only the selected fields from updating into existing, leaving the others as they were
    /// in the existing snapshot.
    /// </summary>
    void IObjectState<InputPortState>.MergeStates(InputPortState existing, InputPortState updating, StateFlags fields)
    {
        if (fields.Has(1))
        {
            existing.InputGain = updating.InputGain;
        }

        if (fields.Has(16))
            existing.SendBalance = updating.SendBalance;

        if (fields.Has(2))
        {
            existing.Transpose = updating.Transpose;
        }

        if (fields.Has(4))
        {
            existing.UserNotes = updating.UserNotes;
        }

        if (fields.Has(8))
        {
            existing.SlotColor = updating.SlotColor;
        }
    }

    /// <summary>
    /// Forwards the cache's modified flag to the owning document.
    /// </summary>
    void IObjectState<InputPortState>.SetModified(bool value)
    {
        this.GetDocument().MarkModified(value, ModifySource.InputPortsStateManager);
    }

    public string GetId()
    {
        return string.Format(StringDecoder.GetString(1409935531), this.UniqueId);
    }

    /// <summary>
    /// Labels for the state fields, using the same bit values as LoadState so that each entry
    /// selects one field.
    /// </summary>
    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        return new IdNamePair[]
        {
            new IdNamePair(1,  Localizer.Translate(StringDecoder.GetString(1409999241), null)),
            new IdNamePair(16, Localizer.Translate(StringDecoder.GetString(1409935550), null)),
            new IdNamePair(2,  Localizer.Translate(StringDecoder.GetString(1410043068), null)),
            new IdNamePair(4,  Localizer.Translate(StringDecoder.GetString(1410057224), null)),
            new IdNamePair(8,  Localizer.Translate(StringDecoder.GetString(1410071096), null)),
        };
    }

    ISequence ISourceBundle.GetSequence() => this.stateCache;

    string ISourceBundle.GetName4() => Localizer.Translate(StringDecoder.GetString(1409999622), null);

    RackDocument ISourceBundle.GetStream() => this.GetDocument();

    /// <summary>
    /// Lazy sequence. In a rack document it yields the rack's audio inputs then MIDI inputs;
    /// otherwise it yields the host's global audio inputs then MIDI inputs.
    /// </summary>
    IEnumerable<object> IChildProvider.GetChildren()
    {
        if (this.GetDocument().IsRackDocument())
        {
            // Rack audio inputs
            foreach (var i in ((AudioMidiRack)this.GetDocument()).GetAudioPorts().Where(x => x.IsInput))
                yield return i;

            // Rack MIDI inputs
            foreach (var i in ((AudioMidiRack)this.GetDocument()).GetMidiPorts().Where(x => x.IsInput))
                yield return i;
        }
        else
        {
            // Global outputs
            foreach (var i in AppHost.GetInstance().GetAudioInputPorts())
                yield return i;

            // Global inputs
            foreach (var i in AppHost.GetInstance().GetMidiInputPorts())
                yield return i;
        }
    }

    /// <summary>
    /// Returns null whenever master is true. Otherwise input selects a MIDI lookup and false
    /// selects an audio lookup, each trying rack and master ports before the global list.
    /// </summary>
    public override IAudioDevice FindPort(bool master, bool input, string name)
    {
        if (master)
            return null;

        if (input)
        {
            // Find a rack input
            var result = this.FindMidiPort(name);
            if (result != null)
                return result;

            // Find a global input
            var resulta = (MidiRoute)IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiInputPorts(), name);
            if (resulta != null)
                return resulta;
        }
        else
        {
            // Find a rack output
            var result = this.FindAudioPort(name);
            if (result != null)
                return result;

            // Find a global output
            var resulta = (PlaybackTrackBuilder)IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioInputPorts(), name);
            if (resulta != null)
                return resulta;
        }

        return null;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetTitle() => Localizer.Translate(StringDecoder.GetString(1409999622), null);

    /// <summary>
    /// Runtime wiring object for this node. It owns one volume group per enabled global audio input
    /// and per master rack output, and these are built in Reset and torn down in Release.
    /// </summary>
    private sealed class InputPortInstance : ModuleBase
    {
        RackInputPorts owner;
        /// <summary>
        /// Keyed by port object so that ResolveValue can find the group created for a resolved
        /// port.
        /// </summary>
        Dictionary<PlaybackTrackBuilder, PluginPortGroup> pluginGroups = new Dictionary<PlaybackTrackBuilder, PluginPortGroup>();
        Dictionary<ChannelRouting2, ChannelPortGroup> channelGroups = new Dictionary<ChannelRouting2, ChannelPortGroup>();

        public InputPortInstance(RackInputPorts owner)
        {
            this.owner = owner;
        }

        public override RoutableObject CreateContext() => owner;

        /// <summary>
        /// Only ports that are enabled or present at this point get a group. Ports added later are
        /// not tracked until Reset runs again.
        /// </summary>
        public override void Reset()
        {
            // Create global ouput monitors
            foreach (var i in AppHost.GetInstance().GetAudioInputPorts().Where(x => x.Enabled))
            {
                PluginPortGroup group = new PluginPortGroup(AppHost.GetInstance(), i);
                this.pluginGroups[i] = group;
            }

            // Create master rack output monitors
            {
                var master = AppHost.GetInstance().GetMasterRack();
                if (master != null)
                {
                    foreach (var i in master.GetAudioPorts().Where(x => !x.IsInput))
                    {
                        ChannelPortGroup group = new ChannelPortGroup(i);
                        this.channelGroups[i] = group;
                    }
                }

                // Applies the current gain to the newly created groups and to the rack's own input
                // ports.
                RefreshGains();
            }
        }

        public override Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Releases every group, which detaches its faders before disposing the group.
        /// </summary>
        public override void Release()
        {
            this.pluginGroups.Values.ForEachItem(a => a.Release());
            this.channelGroups.Values.ForEachItem(a => a.Release());
        }

        /// <summary>
        /// Sets every monitor group's volume and every rack audio input to the owner's gain. For
        /// example, a gain of 0.5 is applied to all of them.
        /// </summary>
        public void RefreshGains()
        {
            this.pluginGroups.Values.ForEachItem(a => a.GetPortGroup().SetVolume(this.owner.gain));
            this.channelGroups.Values.ForEachItem(a => a.GetPortGroup().SetVolume(this.owner.gain));

            // Rack inputs
            if (this.owner.GetDocument() is AudioMidiRack rack)
            {
                rack.GetAudioPorts().Where(a => a.IsInput).ForEachItem(a => a.SetVolume(this.owner.gain));
            }

        }

        /// <summary>
        /// Resolves a node reference to the processing object it routes through. MIDI names map to
        /// a port processor or a global route chain, and audio names map to a volume group or a
        /// rack bus. Other kinds return null.
        /// </summary>
        public override object ResolveValue(NodeKind type, string name)
        {
            if (type == NodeKind.MidiOutput)
            {
                var port = this.owner.FindMidiPort(name);
                if (port != null)
                    return port.GetState().GetProcessor();
                var route = (MidiRoute)IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiInputPorts(), name);
                if (route != null)
                    return route.GetOutputChain();
                return null;
            }
            if (type == NodeKind.MidiRoot)
            {
                var port = this.owner.FindMidiPort(name);
                if (port != null)
                    return port.GetState().GetProcessorNode();
                var route = (MidiRoute)IndicatorDefinition.FindByName(AppHost.GetInstance().GetMidiInputPorts(), name);
                if (route != null)
                    return route.GetRootChain();
                return null;
            }
            if (type == NodeKind.AudioOutput)
            {
                var channel = this.owner.FindAudioPort(name);
                if (channel != null)
                {
                    // A port owned by the master rack is routed through its monitor group, so it
                    // follows this node's gain. A rack port is routed straight to its router's
                    // main bus.
                    if (channel.GetOwner() is BoundedList)
                        return this.channelGroups[channel].GetPortGroup();
                    return channel.GetRouter().GetMainBus();
                }
                var track = (PlaybackTrackBuilder)IndicatorDefinition.FindByName(AppHost.GetInstance().GetAudioInputPorts(), name);
                // Only outputs that were enabled when Reset ran get a group, so an output without
                // one resolves to null.
                if (track != null && this.pluginGroups.TryGetValue(track, out PluginPortGroup pluginGroup))
                    return pluginGroup.GetPortGroup();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Volume group that mirrors a global audio input. It has one named sub-item per channel,
        /// and each holds a fader reading that channel's slot from the port's track at trim 1.
        /// </summary>
        internal sealed class PluginPortGroup
        {
            VolumeGroup group;
            List<ChannelFader> faders = new List<ChannelFader>();

            public PluginPortGroup(PerformanceSession session, PlaybackTrackBuilder port)
            {
                group = new VolumeGroup();
                group.SetName(StringDecoder.GetString(1409935424) + port.GetName());
                // Sub-items are added in channel order, so the item at index i is the one just
                // created for channel i.
                for (int i = 0; i < port.GetChannels().Count; i++)
                {
                    AssignmentGroup c = port.GetChannels()[i];
                    ItemListOwner ch = new ItemListOwner();
                    ch.SetName(c.Name);
                    group.GetItems().Add(ch);

                    ChannelFader m = new ChannelFader();
                    m.SetSource(port.GetTrack());
                    m.SetSlot(i);
                    m.SetTrim(1);
                    faders.Add(m);

                    // The fader is added to that channel's sub-item. Release removes each fader
                    // from its own destination for this reason.
                    group.GetItems()[i].GetItems().Add(m);
                }
            }

            /// <summary>
            /// Faders are removed before the group is disposed, so none remain attached to it.
            /// </summary>
            public void Release()
            {
                this.faders.ForEach(x => x.GetDestination().GetItems().Remove(x));     // Removes it
                group.Dispose();
            }

            public VolumeGroup GetPortGroup() => group;
        }

        internal sealed class ChannelPortGroup
        {
            VolumeGroup group;
            List<ChannelFader> faders = new List<ChannelFader>();

            /// <summary>
            /// Same layout as PluginPortGroup, but for a master rack output. Each fader reads from
            /// the port router's main bus.
            /// </summary>
            public ChannelPortGroup(ChannelRouting2 port)
            {
                group = new VolumeGroup();
                group.SetName(StringDecoder.GetString(1409935452) + port.Name);
                for (int i = 0; i < port.Channels.Count; i++)
                {
                    NamedItem3 c = port.Channels[i];
                    ItemListOwner ch = new ItemListOwner();
                    ch.SetName(c.Name);
                    group.GetItems().Add(ch);

                    ChannelFader m = new ChannelFader();
                    m.SetSource(port.GetRouter().GetMainBus());
                    m.SetSlot(i);
                    m.SetTrim(1);
                    faders.Add(m);

                    group.GetItems()[i].GetItems().Add(m);
                }
            }

            public void Release()
            {
                this.faders.ForEach(x => x.GetDestination().GetItems().Remove(x));     // Removes it
                group.Dispose();
            }

            public VolumeGroup GetPortGroup() => group;
        }
    }

    /// <summary>
    /// Snapshot stored by the state cache. Its JSON keys are kept stable so that saved states load
    /// back into LoadState.
    /// </summary>
    private sealed class InputPortState : BehaviourSettings
    {
        [Topten.JsonKit.JsonAttribute("inputGain")]
        public float InputGain;

        [Topten.JsonKit.JsonAttribute("transpose")]
        public int Transpose;

        [Topten.JsonKit.JsonAttribute("userNotes")]
        public string UserNotes;

        [Topten.JsonKit.JsonAttribute("slotColor")]
        public BasicColor SlotColor;

        [Topten.JsonKit.JsonAttribute("sendBalance")]
        public float SendBalance;
    }
}
