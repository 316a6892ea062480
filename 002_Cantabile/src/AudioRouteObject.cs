/*
 * Represents one audio send between routable objects. It holds a user gain and a balance-kind
 * selector, and keeps a cache of saved RouteState snapshots. The effective gain is the user gain
 * times a balance multiplier taken from the route's send balance. UpdateGainLevel pushes it to the
 * live RouteRuntime whenever either input changes. The IObjectState members save, load and merge
 * snapshots field by field, gated by the bits 1, 2, 4, 8, 16 and 32 that GetEntries lists.
 * RouteRuntime is the live wiring. It resolves the source and target, builds a sink plus
 * per-channel faders, and removes them again in Teardown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cantabile.Racks;
using Topten.JsonKit;

internal sealed class AudioRouteObject : RoutableObject2, ISourceBundle, IObjectState<AudioRouteObject.RouteState>
{
    /// <summary>
    /// KeepInstance makes JsonKit load into the cache created in the constructor, so the
    /// back-reference passed there is kept.
    /// </summary>
    [Json("stateManager", KeepInstance = true)] ObjectStateCache<RouteState> _stateManager;
    [Json("gainLevel")] float _gainLevel = 1;
    /// <summary>
    /// At -1, GetVolumeLevelMultiplier takes its default branch, so the balance does not scale the
    /// gain.
    /// </summary>
    [Json("sendBalanceKind")] int _sendBalanceKind = -1;

    public AudioRouteObject()
    {
        _stateManager = new ObjectStateCache<RouteState>(this, 13, 63);
    }

    /// <summary>
    /// Besides the base retarget, rewrites the target name in every saved state whose kind and name
    /// match the old target. This keeps stored snapshots pointing at the renamed object. The method
    /// returns true if either the base or any state changed.
    /// </summary>
    public override bool TryRetarget(RoutableObjectKind objectKind, string oldName, string newName)
    {
        bool changed = base.TryRetarget(objectKind, oldName, newName);
        foreach (var state in _stateManager.GetStateValues())
        {
            if (state.targetKind == objectKind && state.targetName == oldName)
            {
                state.targetName = newName;
                changed = true;
            }
        }
        return changed;
    }

    /// <summary>
    /// Returns null when no wiring path exists. The cast relies on CreateWiringPath always
    /// producing a RouteRuntime.
    /// </summary>
    public IAudioBuffer GetActiveMixer() => ((RouteRuntime)GetWiringPath())?.GetMixer();

    internal override bool IsActive() => GetStatus() == ActivationState.Active;

    internal override DocumentChild CreateWiringPath() => new RouteRuntime(this);

    /// <summary>
    /// Returns the user gain alone, without the balance multiplier.
    /// </summary>
    public float GetGainLevel()
    {
        return _gainLevel;
    }

    /// <summary>
    /// Always pushes the gain and raises OnChanged, even when the value is unchanged.
    /// SetSendBalanceKind, by contrast, compares first.
    /// </summary>
    public void SetGainLevel(float gainLevel)
    {
        _gainLevel = gainLevel;
        UpdateGainLevel();
        OnChanged();
    }

    /// <summary>
    /// Effective gain is the balance multiplier times the user gain. Nothing happens while there is
    /// no runtime.
    /// </summary>
    void UpdateGainLevel()
    {
        ((RouteRuntime)GetWiringPath())?.ApplyGain(GetVolumeLevelMultiplier() * _gainLevel);
    }

    /// <summary>
    /// Kind 0 uses one minus the route's send balance and kind 1 uses the balance itself. For
    /// example, a balance of 0.25 gives 0.75 for kind 0 and 0.25 for kind 1. With a gain of 0.8,
    /// the effective gains become 0.6 and 0.2.
    /// </summary>
    float GetVolumeLevelMultiplier()
    {
        switch (_sendBalanceKind)
        {
            case 0:
                return 1.0f - GetRoute().GetSendBalance();
            case 1:
                return GetRoute().GetSendBalance();
            default:
                return 1;
        }
    }

    /// <summary>
    /// Returns the stored balance-kind selector, which defaults to -1.
    /// </summary>
    public int GetSendBalanceKind()
    {
        return _sendBalanceKind;
    }

    /// <summary>
    /// Returns early on an equal value, so repeated sets do not raise OnChanged.
    /// </summary>
    public void SetSendBalanceKind(int kind)
    {
        if (_sendBalanceKind != kind)
        {
            _sendBalanceKind = kind;
            UpdateGainLevel();
            OnChanged();
        }
    }

    /// <summary>
    /// Re-reads the route's current send balance through UpdateGainLevel, so callers only need to
    /// signal that it changed.
    /// </summary>
    internal void OnGainChanged(float balance)
    {
        UpdateGainLevel();
    }

    // Compatibility
    [Json("states", Deprecated = true)] Dictionary<long, RouteState> UpdatedSavedStates { set => _stateManager.SetStates(value); }
    /// <summary>
    /// These write-only properties take the old "states" and "stateBehaviour" keys during load and
    /// forward them into the state manager. Nothing is written back under these keys.
    /// </summary>
    [Json("stateBehaviour", Deprecated = true)] int UpdatedStateBehaviour { set => _stateManager.SetBehaviour(value); }

    // IObjectState
    string IObjectState<RouteState>.ObjectKindName => "Audio Send";

    /// <summary>
    /// Captures every field regardless of the filter. Field selection happens later, in LoadState
    /// and MergeStates.
    /// </summary>
    RouteState IObjectState<RouteState>.SaveState(StateFlags filter)
    {
        var state = new RouteState();
        state.sourcePort = GetSourcePort();
        state.targetKind = GetTargetKind();
        state.targetName = GetTargetName();
        state.TargetPort = GetTargetPort();
        state.enabled = IsEnabled();
        state.GainLevel = GetGainLevel();
        state.userNotes = UserNotes;
        state.sendBalanceKind = GetSendBalanceKind();
        return state;
    }

    /// <summary>
    /// Bit 1 sets enabled, 2 the source port, 4 the whole target, 8 the gain, 32 the balance kind
    /// and 16 the user notes. Enabled, source and target go through their setters, so each takes
    /// effect on its own.
    /// </summary>
    void IObjectState<RouteState>.LoadState(RouteState state, StateFlags filter)
    {
        if (filter.Contains(1))
        {
            SetEnabled(state.enabled);
        }
        if (filter.Contains(2))
        {
            SetSourcePort(state.sourcePort);
        }
        if (filter.Contains(4))
        {
            SetTarget(state.targetKind, state.targetName, state.TargetPort);
        }

        // Gain and balance kind are written straight to the fields. They are then applied
        // together, so a filter holding both 8 and 32 triggers only one UpdateGainLevel and one
        // OnChanged.
        bool updated = false;
        if (filter.Contains(8))
        {
            _gainLevel = state.GainLevel;
            updated = true;
        }
        if (filter.Contains(32))
        {
            _sendBalanceKind = state.sendBalanceKind;
            updated = true;
        }
        if (updated)
        {
            UpdateGainLevel();
            OnChanged();
        }

        if (filter.Contains(16))
        {
            UserNotes = state.userNotes;
        }
    }

    /// <summary>
    /// Copies the selected fields from mergingState into baseState in place, using the same bit
    /// meanings as LoadState. Fields that are not selected keep their base values.
    /// </summary>
    void IObjectState<RouteState>.MergeStates(RouteState baseState, RouteState mergingState, StateFlags mergeFilter)
    {
        if (mergeFilter.Contains(1))
        {
            baseState.enabled = mergingState.enabled;
        }
        if (mergeFilter.Contains(2))
        {
            baseState.sourcePort = mergingState.sourcePort;
        }
        if (mergeFilter.Contains(4))
        {
            baseState.targetKind = mergingState.targetKind;
            baseState.targetName = mergingState.targetName;
            baseState.TargetPort = mergingState.TargetPort;
        }
        if (mergeFilter.Contains(8))
        {
            baseState.GainLevel = mergingState.GainLevel;
        }
        if (mergeFilter.Contains(32))
        {
            baseState.sendBalanceKind = mergingState.sendBalanceKind;
        }
        if (mergeFilter.Contains(16))
        {
            baseState.userNotes = mergingState.userNotes;
        }
    }

    /// <summary>
    /// Marks the route's document as modified, tagged as coming from the audio route state manager.
    /// </summary>
    void IObjectState<RouteState>.SetModified(bool value)
    {
        GetRoute().GetDocument().MarkModified(value, ModifySource.AudioRouteStateManager);
    }

    /// <summary>
    /// The id is the route's bundle id followed by a space and this object's UniqueID.
    /// </summary>
    public string GetId() => $"{((ISourceBundle)GetRoute()).GetId()} {UniqueID}";

    /// <summary>
    /// Each id is the filter bit that LoadState and MergeStates test. The list order here is the
    /// display order, with balance behaviour (32) placed before gain level (8).
    /// </summary>
    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        return
        [
            new IdNamePair(1, Localizer.Translate("Enabled", null)),
            new IdNamePair(2, Localizer.Translate("Source port", null)),
            new IdNamePair(4, Localizer.Translate("Target", null)),
            new IdNamePair(32, Localizer.Translate("Balance behaviour", null)),
            new IdNamePair(8, Localizer.Translate("Gain level", null)),
            new IdNamePair(16, Localizer.Translate("User notes", null))
        ];
    }

    private protected override RoutableObjectViewModel CreatePresenter() => new GainParameter(this);

    ISequence ISourceBundle.GetSequence() => _stateManager;

    string ISourceBundle.GetName4() => Localizer.Translate(StringDecoder.GetString(1410003680), null);

    RackDocument ISourceBundle.GetStream() => GetRoute().GetDocument();

    /// <summary>
    /// Returns false when the TargetStates feature is off, or when the cache does not have flag 4.
    /// Otherwise it returns true as soon as any saved state whose behaviour includes bit 4 names a
    /// target kind, name or port that differs from the current target.
    /// </summary>
    public override bool HasPendingTargetChange()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.TargetStates))
        {
            return false;
        }

        if (!_stateManager.HasFlag(4))
        {
            return false;
        }

        foreach (var state in _stateManager.GetStateValues())
        {
            if ((state.SavedBehaviour & 4) != 0)
            {
                if (state.targetKind != GetTargetKind() ||
                    state.targetName != GetTargetName() ||
                    state.TargetPort != GetTargetPort())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Live form of the route. It is built from a snapshot of the owner's resolution. Start
    /// connects a sink and faders between the resolved source handle and target group. Teardown
    /// disconnects them and drops the references.
    /// </summary>
    sealed class RouteRuntime : DocumentChild
    {
        AudioRouteObject _owner;
        RoutableObject2.ResolvedState _resolved;
        ModuleBase _sourceModule;
        ModuleBase _targetModule;
        MainSink _sink;
        IIndexedHandle _sourceHandle;
        VolumeGroup _targetGroup;
        Task _pendingTask;
        List<ChannelFader> _faders = new List<ChannelFader>();

        public RouteRuntime(AudioRouteObject owner)
        {
            _owner = owner;
            // This snapshot is kept so IsEnabled can compare it with the owner's current
            // resolution.
            _resolved = owner.resolution;
            _sourceModule = _resolved.Source.GetWiringPath();
            _targetModule = _resolved.Target.GetWiringPath();
        }

        /// <summary>
        /// Returns true only once the owner's resolution no longer matches the snapshot taken at
        /// construction.
        /// </summary>
        public override bool IsEnabled() => !_owner.resolution.SameAs(_resolved);

        public override void Start()
        {
            // The casts require the source output to resolve to an IIndexedHandle and the target
            // input to a VolumeGroup. Any other type throws InvalidCastException.
            _sourceHandle = (IIndexedHandle)_sourceModule.ResolveValue(NodeKind.AudioOutput, _resolved.SourceName);
            _targetGroup = (VolumeGroup)_targetModule.ResolveValue(NodeKind.AudioInput, _resolved.TargetName);
            // Multiplier is read once, so the sink and every fader built in this pass get the
            // same balance scaling, as ApplyGain gives them later.
            float multiplier = _owner.GetVolumeLevelMultiplier();

            // The sink is fed from the source handle and scaled by the same effective gain that
            // ApplyGain later sets.
            var sink = new MainSink();
            sink.SetTarget(_sourceHandle);
            sink.SetScale(_owner._gainLevel * multiplier);
            sink.SetName(StringDecoder.GetString(1410003680));
            _sink = sink;

            // Each weighted cell adds one fader for source channel Row, with its Weight, to the
            // items of target entry Column.
            foreach (var cell in WeightedPairUtil.WeightedPairs(_sourceHandle.GetIndex(), _targetGroup.GetItems().Count))
            {
                _targetGroup.GetItems()[cell.Column].GetItems().Add(AddFader(cell.Row, cell.Weight));
            }

            // Raised once all faders are in place, so listeners see the finished wiring.
            _owner.NotifyChanged();

            // A local function so that every fader shares the multiplier read above. Faders start
            // muted.
            ChannelFader AddFader(int channel, float weight)
            {
                var fader = new ChannelFader(_sink, channel, weight);
                fader.SetGain(_owner._gainLevel * multiplier);
                fader.SetMuted(true);
                _faders.Add(fader);
                return fader;
            }
        }

        /// <summary>
        /// Stopping the runtime performs the same Teardown used by detach and close.
        /// </summary>
        public override void Stop()
        {
            Teardown();
        }

        /// <summary>
        /// An immediate save finishes at once. Otherwise every fader's trim is set to 0, and the
        /// returned task is the target group's brief wait.
        /// </summary>
        public override Task SaveAsync(bool immediate)
        {
            if (immediate)
            {
                return Task.CompletedTask;
            }

            foreach (var fader in _faders)
            {
                fader.SetTrim(0);
            }
            return _targetGroup.WaitBrieflyAsync();
        }

        /// <summary>
        /// Detaching tears down at once. Attaching gathers every fader's ramp wait into
        /// _pendingTask and starts WaitAndRemove. Attach returns without waiting for it.
        /// </summary>
        public override void Attach(RackDocument document, bool attach)
        {
            if (!attach)
            {
                Teardown();
                return;
            }

            AttachTo(document);
            _pendingTask = Task.WhenAll(_faders.Select(fader => fader.WaitForRampAsync(null)));
            WaitAndRemove();
        }

        /// <summary>
        /// After all fader ramps complete, the runtime removes itself from its owner.
        /// </summary>
        async Task WaitAndRemove()
        {
            await _pendingTask;
            RemoveFromOwner();
        }

        /// <summary>
        /// Uses the ramp task from Attach. If Attach(true) has not run, it returns a completed
        /// task.
        /// </summary>
        protected override Task DetachAsyncCore()
        {
            return _pendingTask ?? Task.CompletedTask;
        }

        protected override void OnClose()
        {
            Teardown();
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool CanClose() => false;

        /// <summary>
        /// Runs from Stop, OnClose and Attach(false). It pulls each fader out of its destination's
        /// items and detaches the sink from its source. It then clears the resolved references.
        /// </summary>
        void Teardown()
        {
            foreach (var fader in _faders)
            {
                fader.GetDestination().GetItems().Remove(fader);
            }
            if (_sink != null)
            {
                _sink.SetTarget(null);
            }
            _owner.NotifyChanged();
            _resolved = null;
            _sourceModule = null;
            _targetModule = null;
            _sourceHandle = null;
            _targetGroup = null;
        }

        public override RoutableObject2 GetState() => _owner;

        public override ModuleBase GetPrimaryView() => _sourceModule;

        public override ModuleBase GetSecondaryView() => _targetModule;

        /// <summary>
        /// The override does nothing.
        /// </summary>
        public override void ResetRouting()
        {
        }

        /// <summary>
        /// Returns null before Start has run.
        /// </summary>
        public MainSink GetMixer()
        {
            return _sink;
        }

        /// <summary>
        /// Sets one gain on the sink and on every fader. _sink is used without a null check, so
        /// Start must have run first.
        /// </summary>
        public void ApplyGain(float gain)
        {
            _sink.SetScale(gain);
            foreach (var fader in _faders)
            {
                fader.SetGain(gain);
            }
        }
    }

    public sealed class EmptyState
    {
    }

    // State
    public sealed class RouteState : BehaviourSettings
    {
        /// <summary>
        /// A snapshot of one send. Its fields mirror the owner's getters and are grouped into the
        /// filter bits used by LoadState and MergeStates.
        /// </summary>
        [Json("sourcePort")] public string sourcePort;
        [Json("targetKind")] public RoutableObjectKind targetKind;
        [Json("targetName")] public string targetName;
        [Json("targetPort")] public string TargetPort;
        [Json("enabled")] public bool enabled;
        [Json("gainLevel")] public float GainLevel;
        [Json("userNotes")] public string userNotes;
        /// <summary>
        /// Same meaning as _sendBalanceKind: 0 and 1 choose a balance side, and any other value
        /// gives no scaling.
        /// </summary>
        [Json("sendBalanceKind")] public int sendBalanceKind;
    }
}
