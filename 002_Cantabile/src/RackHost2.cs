using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cantabile;
using Cantabile.Racks;
using Topten.JsonKit;

/// <summary>
/// The object in a song or rack that hosts a rack: embedded (the rack is saved inside the
/// document) or linked (the document names the rack's file and the rack is loaded from it). For
/// each state of the document it keeps a RackRef: the rack state to load, and the host's run mode,
/// solo and gain.
/// </summary>
public sealed class RackHost2 : RoutableObject, IToggleable, ISourceBundle, IObjectState<RackHost2.RackRef>, IJsonLoaded, IBlockProvider
{
    const long StateRackState = 1;
    const long StateRunMode = 2;
    const long StateSolo = 4;
    const long StateSoloControl = 8;
    const long StateGain = 16;
    const long AllStates = 31;

    [Json("rackFile")]
    string _rackFile;

    [Json("embeddedRack")]
    AudioMidiRack _embeddedRack;

    AudioMidiRack _linkedRack;

    [Json("runMode")]
    RunMode _runMode = RunMode.Running;

    [Json("solo")]
    bool _solo;

    [Json("soloControl")]
    bool _soloControl;

    [Json("gain")]
    float _gain = 1f;

    [Json("userNotes")]
    string _notes;

    [Json("caption")]
    string _caption;

    [Json("songController")]
    bool _songController;

    [Json("resetRackState")]
    bool _resetRackState;

    [Json("stateManager", KeepInstance = true)]
    ObjectStateCache<RackRef> _stateManager;

    bool _rackActive;
    bool _poppedOut;
    int _songIndex = -1;
    string _loadError;
    LocalizedMessages _block;

    public PrioritizedEvent TargetAttached = new PrioritizedEvent();
    public PrioritizedEvent TargetDetached = new PrioritizedEvent();

    public RackHost2()
    {
        _stateManager = new ObjectStateCache<RackRef>(this, StateRackState | StateRunMode, AllStates);
    }

    public override RoutableObjectKind GetObjectKind() => RoutableObjectKind.RackHost;

    IAliasable IBlockProvider.GetBlock()
    {
        // Made on first request; the same block is returned from then on.
        if (_block == null)
            _block = new LocalizedMessages(this);
        return _block;
    }

    void IJsonLoaded.OnJsonLoaded(IJsonReader r)
    {
        Attach(_embeddedRack);
    }

    /// <summary>
    /// The rack saved inside the document; null for a linked rack.
    /// </summary>
    public AudioMidiRack EmbeddedRack
    {
        get => _embeddedRack;
        set
        {
            Detach(_embeddedRack);
            _embeddedRack = value;
            Attach(value);
            Notify();
        }
    }

    public bool HasEmbeddedRack() => _embeddedRack != null;

    /// <summary>
    /// The hosted rack: the embedded one, or the linked one once loaded.
    /// </summary>
    public AudioMidiRack GetRack() => _embeddedRack ?? _linkedRack;
    public AudioMidiRack GetHostedRack() => GetRack();
    public AudioMidiRack GetEditableRack() => GetRack();

    void Attach(AudioMidiRack rack)
    {
        if (rack == null)
            return;
        // Only the embedded rack is owned (saved with the document); a linked rack keeps its file
        if (rack == _embeddedRack)
            rack.SetOwner(this);
        rack.SetParentRack(this);
        if (_rackActive)
            Use(rack, true);
        TargetAttached.Invoke();
    }

    void Detach(AudioMidiRack rack)
    {
        if (rack == null)
            return;
        if (_rackActive)
            Use(rack, false);
        // The session's shared rack: this host's hold on it ends (the session saves and stops it
        // once no document uses it)
        if (rack == _linkedRack)
            AppHost.GetInstance().GetSession().ReleaseItem(rack, null);
        rack.SetParentRack(null);
        if (rack == _embeddedRack)
            rack.SetOwner(null);
        TargetDetached.Invoke();
    }

    /// <summary>
    /// The rack runs and is active in the session while its host is active: a linked rack is
    /// already the session's, an embedded one is registered with it for that time.
    /// </summary>
    void Use(AudioMidiRack rack, bool active)
    {
        var session = AppHost.GetInstance().GetSession();
        if (active)
        {
            if (rack == _embeddedRack)
                session.RegisterDocument(rack, null);
            session.SuspendItem(rack);
        }
        else
        {
            session.ResumeItem(rack);
            if (rack == _embeddedRack)
                session.ReleaseItem(rack, null);
        }
    }

    public string GetRackFile() => _rackFile;

    /// <summary>
    /// Links the host to a rack file (null for none); the rack is loaded when the host is active.
    /// </summary>
    public void SetRackFile(string path)
    {
        if (_rackFile == path)
            return;
        Detach(_linkedRack);
        _linkedRack = null;
        _rackFile = path;
        if (path != null && _rackActive)
            LoadRack(path);
        Notify();
    }

    /// <summary>
    /// Loads the linked rack from its file through the session, which shares one rack among all
    /// the documents linking that file; a failure is kept as the host's load error.
    /// </summary>
    public void LoadRack(string path)
    {
        Detach(_linkedRack);
        _linkedRack = null;
        _rackFile = path;
        _loadError = null;
        try
        {
            var rack = AppHost.GetInstance().GetSession().GetOrCreate<AudioMidiRack>(path, null, null);
            _linkedRack = rack;
            Attach(rack);
        }
        catch (Exception x)
        {
            _loadError = x.Message;
        }
        Notify();
    }

    /// <summary>
    /// Swaps the hosted rack: the old one is made inactive, the change runs, and the new one takes
    /// the old one's activity.
    /// </summary>
    public void ReplaceRack(bool significant, Action change)
    {
        bool active = _rackActive;
        ActivateRack(false);
        change();
        ActivateRack(active);
        MarkModified(significant, ModifySource.RackParentNotify);
    }

    /// <summary>
    /// A rack can show its contents only when one is loaded; a minimised rack shows its row alone.
    /// </summary>
    public bool CanExpand() => GetRack() != null;
    public bool IsMinimised() => !GetIsExpanded();

    public bool HasLoadError() => _loadError != null;
    public string GetLoadError() => _loadError;

    public bool IsRackLoaded() => GetRack() != null;
    public bool IsRackActive() => _rackActive && GetRack() != null;

    // A linked rack keeps its own file, so its edits are unsaved until that file is saved
    public bool HasUnsavedChanges() => _linkedRack != null && _linkedRack.IsModified();

    // The hosted rack's output: its audio for meters and level bindings, and its peak level
    public IAudioBuffer GetAudioBuffer() => GetRack()?.GetMainOutput().GetRoutingGraph();
    public IndicatorState GetOutputState() => GetRack()?.GetMainOutput().GetMaxOutputLevel() ?? default(IndicatorState);
    // The hosted rack's input side: the state of its MIDI input ports
    public IndicatorState GetInputState() => GetRack()?.GetMaxInputChannels() ?? IndicatorState.None;

    // Only a host with a rack (embedded, or a rack file to load) has anything to run
    public bool CanGoLive() => _embeddedRack != null || _rackFile != null;

    // Whether the host's panel is shown popped out of the song panel (nothing pops it out yet)
    public bool IsPoppedOut() => _poppedOut;

    /// <summary>
    /// A linked rack is loaded when its host first becomes active; the rack is active (in the
    /// session) while any host using it is.
    /// </summary>
    public void ActivateRack(bool active)
    {
        if (active && GetRack() == null && _rackFile != null)
            LoadRack(_rackFile);
        if (_rackActive == active)
            return;
        _rackActive = active;
        if (GetRack() != null)
            Use(GetRack(), active);
    }

    // The hosted rack is active while its document is, and a linked one is let go with it
    public override void OnRestoreUiState() => ActivateRack(true);

    public override void OnPreparingState()
    {
        ActivateRack(false);
        Flush();
    }

    /// <summary>
    /// Whether loading a state of the document also resets the rack, reloading its state even when
    /// it is already the current one (the state commands set or clear it on all racks).
    /// </summary>
    public void SetRackActive(bool reset) => _resetRackState = reset;

    /// <summary>
    /// Lets go of a linked rack that is loaded but not active.
    /// </summary>
    public void Flush()
    {
        if (_rackActive || _linkedRack == null)
            return;
        Detach(_linkedRack);
        _linkedRack = null;
    }

    public bool ContainsRack(RackHost2 host) => host == this || (GetRack() != null && GetRack().ContainsRack(host));
    public bool ContainsRack(AudioMidiRack rack) => GetRack() == rack || (GetRack() != null && GetRack().ContainsRack(rack));

    // A song numbers its rack hosts by their place among its objects
    public void SetSongIndex(int index) => _songIndex = index;

    public void InitializeDefaults()
    {
        _runMode = RunMode.Running;
        _soloControl = AppHost.GetInstance().DefaultSoloControlOn;
    }

    // Solo: the host's solo and solo control are its selection and enabled state (IToggleable)
    public bool IsSelected() => _solo;
    public void SetSelected(bool value) => SetSolo(value);
    public bool IsEnabled() => _soloControl;
    public void SetEnabled(bool value) => SetSoloControl(value);

    public override RunMode GetRunMode() => _runMode;
    public RunMode GetCurrentRunMode() => _runMode;

    public void SetRunMode(RunMode mode)
    {
        if (_runMode == mode)
            return;
        _runMode = mode;
        MarkModified(_stateManager.IsHidden(StateRunMode), ModifySource.RackParentNotify);
        Notify();
    }

    public bool GetSolo() => _solo;

    public void SetSolo(bool solo)
    {
        if (_solo == solo)
            return;
        _solo = solo;
        GetDocument()?.UpdateObjectModes();
        MarkModified(_stateManager.IsHidden(StateSolo), ModifySource.RackParentNotify);
        Notify();
    }

    public bool GetSoloControl() => _soloControl;

    public void SetSoloControl(bool value)
    {
        if (_soloControl == value)
            return;
        _soloControl = value;
        GetDocument()?.UpdateObjectModes();
        MarkModified(_stateManager.IsHidden(StateSoloControl), ModifySource.RackParentNotify);
        Notify();
    }

    /// <summary>
    /// The rack's gain: the hosted rack reads it from here (AudioMidiRack.GetGain).
    /// </summary>
    public float Gain
    {
        get => _gain;
        set
        {
            if (_gain == value)
                return;
            _gain = value;
            GetRack()?.SetGainValue(value);
            MarkModified(_stateManager.IsHidden(StateGain), ModifySource.RackParentNotify);
            Notify();
        }
    }

    /// <summary>
    /// The user's caption for the host, shown on its song panel.
    /// </summary>
    public string GetCaption() => _caption;

    public void SetCaption(string value)
    {
        if (_caption == value)
            return;
        _caption = value;
        MarkModified(true, ModifySource.RackParentNotify);
        Notify();
    }

    /// <summary>
    /// Whether this host is the song's controller (its song panel marks a song-controlled rack).
    /// </summary>
    public bool IsSongController() => _songController;

    public void SetSongController(bool value)
    {
        if (_songController == value)
            return;
        _songController = value;
        MarkModified(true, ModifySource.RackParentNotify);
        Notify();
    }

    public string GetNotes() => _notes;

    public PrioritizedEvent GetChangedEvent() => Changed;

    /// <summary>
    /// An embedded rack is saved with the document, so its changes modify the document.
    /// </summary>
    public bool HandlesChildModifications() => _embeddedRack != null;

    public override bool CanRoute() => true;
    public override bool AcceptsInput() => true;

    // The hosted rack's ports, named as inside the rack: its outputs are the sources of the
    // host's routes and its inputs the targets of routes into the host
    IEnumerable<string> PortNames(bool midi, bool input)
    {
        var rack = GetRack();
        if (rack == null)
            return Enumerable.Empty<string>();
        if (midi)
            return rack.GetMidiPorts().Where(x => x.IsInput == input).Select(x => x.GetDisplayName());
        return rack.GetAudioPorts().Where(x => x.IsInput == input).Select(x => x.GetDisplayName());
    }

    public override IEnumerable<string> GetMidiPortNames(bool includePending) => PortNames(true, false);
    public override IEnumerable<string> GetMidiFolderNames(bool includePending) => PortNames(true, true);
    public override IEnumerable<string> GetAudioPortNames(bool includePending) => PortNames(false, false);
    public override IEnumerable<string> GetAudioFolderNames(bool includePending) => PortNames(false, true);
    public override string FindMidiPortName(string name) => PortNames(true, false).FirstOrDefault(x => x == name);
    public override string FindAudioPortName(string name) => PortNames(false, false).FirstOrDefault(x => x == name);
    public override string ResolveMidiFolderName(string name) => PortNames(true, true).FirstOrDefault(x => x == name);
    public override string ResolveAudioPortName(string name) => PortNames(false, true).FirstOrDefault(x => x == name);

    // Running, the host is its hosted rack's ports (the rack runs as a document of its own):
    // routes into the host feed its input ports, routes out of it take its output ports
    internal override ModuleBase CreateWiringPath() => new HostedPorts(this);

    sealed class HostedPorts : ModuleBase
    {
        readonly RackHost2 _owner;
        public HostedPorts(RackHost2 owner) => _owner = owner;
        public override RoutableObject CreateContext() => _owner;
        public override void Reset() { }
        public override Task InitializeAsync() => Task.CompletedTask;
        public override void Release() { }

        public override object ResolveValue(NodeKind kind, string name)
        {
            bool input = kind == NodeKind.MidiInput || kind == NodeKind.AudioInput;
            if (kind.IsAudio())
                return _owner.GetRack()?.GetAudioPorts().FirstOrDefault(x => x.IsInput == input && x.GetDisplayName() == name)?.GetRouter().GetMainBus();
            var port = _owner.GetRack()?.GetMidiPorts().FirstOrDefault(x => x.IsInput == input && x.GetDisplayName() == name)?.GetState();
            return input ? port?.GetInputChain() : port?.GetProcessor();
        }
    }

    // States
    public string GetId() => _rackFile ?? string.Format("rackHost{0}", UniqueId);

    ISequence ISourceBundle.GetSequence() => _stateManager;

    string ISourceBundle.GetName4() => GetName();

    RackDocument ISourceBundle.GetStream() => GetDocument();

    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        yield return new IdNamePair(StateRackState, Localizer.Translate("Rack State", null));
        yield return new IdNamePair(StateRunMode, Localizer.Translate("Run Mode", null));
        yield return new IdNamePair(StateSolo, Localizer.Translate("Solo", null));
        yield return new IdNamePair(StateSoloControl, Localizer.Translate("Solo Control", null));
        yield return new IdNamePair(StateGain, Localizer.Translate("Gain", null));
    }

    /// <summary>
    /// The rack state the song's current state names for this host (shown while no rack is
    /// loaded to take it).
    /// </summary>
    public string RackState;

    string IObjectState<RackRef>.ObjectKindName => "RackHost";

    RackRef IObjectState<RackRef>.SaveState(StateFlags flags)
    {
        return new RackRef
        {
            StateName = GetRack()?.GetCurrentState()?.GetName(),
            runMode = _runMode,
            solo = _solo,
            soloControl = _soloControl,
            gain = _gain,
        };
    }

    void IObjectState<RackRef>.LoadState(RackRef state, StateFlags flags)
    {
        if (flags.Contains(StateRunMode))
            _runMode = state.runMode;
        if (flags.Contains(StateSolo))
            _solo = state.solo;
        if (flags.Contains(StateSoloControl))
            _soloControl = state.soloControl;
        if (flags.Contains(StateGain))
            Gain = state.gain;
        if (flags.Contains(StateRackState))
            RackState = state.StateName;
        if (flags.Contains(StateRackState) && !string.IsNullOrEmpty(state.StateName) && GetRack() != null)
        {
            var rackState = GetRack().FindState(state.StateName);
            if (rackState != null && _resetRackState)
                GetRack().ChangeState(rackState, StateChangeFlags.Reload);
            else if (rackState != null)
                GetRack().LoadState(rackState, LoadMode.Instant, null);
        }
        Notify();
    }

    void IObjectState<RackRef>.MergeStates(RackRef dest, RackRef src, StateFlags flags)
    {
        if (flags.Contains(StateRackState))
            dest.StateName = src.StateName;
        if (flags.Contains(StateRunMode))
            dest.runMode = src.runMode;
        if (flags.Contains(StateSolo))
            dest.solo = src.solo;
        if (flags.Contains(StateSoloControl))
            dest.soloControl = src.soloControl;
        if (flags.Contains(StateGain))
            dest.gain = src.gain;
    }

    void IObjectState<RackRef>.SetModified(bool flag)
    {
        GetDocument()?.MarkModified(flag, ModifySource.RackParentNotify);
    }

    /// <summary>
    /// What a host restores when a state of its document loads.
    /// </summary>
    public sealed class RackRef : BehaviourSettings
    {
        [Json("stateName")]
        public string StateName;
        [Json("runMode")]
        public RunMode runMode;
        [Json("solo")]
        public bool solo;
        [Json("soloControl")]
        public bool soloControl;
        [Json("gain")]
        public float gain;
    }

    /// <summary>
    /// How the hosted rack's output ports take their routing from this host. Only Detect is named by
    /// a caller (OutputPorts.IsRoutingBound) and no code sets a mode, so a host stays Normal.
    /// </summary>
    public enum RoutingMode { Normal, Detect }

    RoutingMode _routingMode;

    public RoutingMode GetRoutingMode() => _routingMode;
}
