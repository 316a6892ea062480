/*
 * Holds one route's settings (channel mask, program filter, key range, transpose, velocity curve,
 * CC condition, target channel, notes-only) and mirrors each change into a live TriggerSettings
 * whenever a wiring path exists. RuntimeSession is that wiring path: Start resolves source and
 * target nodes, builds the TriggerSettings through CreateRoutingState, chains filter to watchdog
 * to route state, and inserts the filter into the resolved node's children; Disconnect takes it
 * out. Most setters end in NotifyChanged, which fires ChangeTracker and requests a route refresh.
 * Saved states live in an ObjectStateCache: SaveState snapshots everything, while LoadState and
 * MergeStates apply only the groups picked by a StateParams mask.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Topten.JsonKit;
using Cantabile;
using Cantabile.Core;
using Cantabile.Racks;

public sealed class RouteConfig : RoutableObject2,
    IRootedCommandSource,
    INamedItem,
    ISearchable,
    ISourceBundle,
    IColored,
    IObjectState<RouteConfig.SavedState>,
    IJsonLoaded
{
    /// <summary>
    /// When false, GetSourceProgram reports 0x00FFFFFF instead of _sourceProgramNumber.
    /// </summary>
    [JsonAttribute("enableSourceProgramNumber")] private bool enableSourceProgramNumber = false;
    private int _targetChannel = -1;
    [JsonAttribute("sourceProgramNumber")] private int _sourceProgramNumber = 0x808000;
    private int transpose = 0;
    /// <summary>
    /// JSON values of -1 for either key range bound are mapped back to 0 and 127 in OnJsonLoaded.
    /// </summary>
    private int _keyRangeMin = 0;
    private int _keyRangeMax = 127;
    [JsonAttribute("ignoreSharedTranspose")] private bool _ignoreSharedTranspose = false;
    [JsonAttribute("showKeyRange")] private bool showKeyRange = false;
    [JsonAttribute("keyRangeColor")] private BasicColor _keyRangeColor = BasicColor.Auto;
    [JsonAttribute("keyRangeText")] private string _keyRangeText = string.Empty;
    private CurveMapping velocityCurve = new CurveMapping();
    /// <summary>
    /// Its current value is added to transpose unless _ignoreSharedTranspose is set;
    /// SetTransposeSource keeps OnTransposeChanged subscribed to it.
    /// </summary>
    private ChangeNotifier _transposeSource;
    [JsonAttribute("enableConditionCC")] private bool _enableConditionCC = false;
    [JsonAttribute("conditionCC")] private int _conditionCC = 0;
    private ComparisonOperator _conditionOperator = ComparisonOperator.GreaterThanOrEqual;
    private int _conditionValue = 64;
    /// <summary>
    /// 65535 sets the low 16 bits, the same value ResetToDefaults writes as 0xFFFF.
    /// </summary>
    private uint _channelMask = 65535;
    private bool _notesOnly;
    /// <summary>
    /// Built over _filter, with GetSubscriptionSource as its value provider, so subscriptions for
    /// id 2 resolve to the running session's source handle.
    /// </summary>
    private FallbackLookup _lookup;

    public static Action<RouteConfig> InstanceAdded;
    public static Action<RouteConfig> InstanceRemoved;
    /// <summary>
    /// Invoked by NotifyChanged before the route refresh request.
    /// </summary>
    public PrioritizedEvent ChangeTracker = new PrioritizedEvent();
    private readonly RouteMonitor _monitor = new RouteMonitor();

    public RouteMonitor GetMonitor()
    {
        return _monitor;
    }

    private readonly RouteMonitor _endpoint = new RouteMonitor();

    /// <summary>
    /// The route's endpoint state, of the same kind as its monitor: the link views follow its changes
    /// and mark the route while it is active.
    /// </summary>
    public RouteMonitor GetEndpoint()
    {
        return _endpoint;
    }

    public sealed class RouteMonitor
    {
        bool _active;
        public readonly PrioritizedEvent Changed = new PrioritizedEvent();

        public bool IsActive()
        {
            return _active;
        }
    }

    /// <summary>
    /// _filter already exists from its field initializer, so its change callback and the lookup can
    /// be wired here; _lookup must be created after _filter is set.
    /// </summary>
    public RouteConfig()
    {
        _filter.AnythingChanged = RequestRouteRefresh;
        _filter.SetFlag(true);
        _stateManager = new ObjectStateCache<SavedState>(this, 917L, 8191L);
        velocityCurve = new CurveMapping();
        _lookup = new FallbackLookup(_filter);
        _lookup.SetValueProvider(GetSubscriptionSource);
    }

    /// <summary>
    /// Channel mask and target channel are always applied; the other settings are written only when
    /// the MiscProcessors feature is enabled, otherwise TriggerSettings keeps its own defaults.
    /// Each property setter below pushes its value through the same TriggerSettings setter used
    /// here, so a mapping changed in one place must change in the other.
    /// </summary>
    internal TriggerSettings CreateRoutingState()
    {
        TriggerSettings rp = new TriggerSettings();
        rp.SetMinValue(SourceChannelMask);
        rp.SetLowerThreshold(TargetChannel);

        if (AppEnvironment.IsFormatEnabled(FeatureFlag.MiscProcessors))
        {
            rp.SetMaxValue(GetSourceProgram());
            rp.SetChannelFilter(KeyRangeMin);
            rp.SetNoteFilter(KeyRangeMax);
            rp.SetVelocityFilter(GetActualTranspose());
            rp.SetAction(VelocityCurve);
            rp.SetUpperThreshold(_enableConditionCC ? _conditionCC : -1);
            rp.SetComparison(ConditionOperator);
            rp.SetSensitivity(ConditionValue);
            rp.SetIsInverted(NotesOnly);
        }

        return rp;
    }

    /// <summary>
    /// Besides the base retarget, rewrites the target name inside every saved state that points at
    /// the old name with the same kind; true if the base or any state changed.
    /// </summary>
    public override bool TryRetarget(RoutableObjectKind kind, string oldName, string newName)
    {
        bool result = base.TryRetarget(kind, oldName, newName);
        foreach (SavedState state in _stateManager.GetStateValues())
        {
            if (state.targetKind == kind && state.targetName == oldName)
            {
                state.targetName = newName;
                result = true;
            }
        }
        return result;
    }

    internal override bool IsActive()
    {
        return GetStatus() == ActivationState.Active;
    }

    internal override DocumentChild CreateWiringPath()
    {
        return new RuntimeSession(this);
    }

    /// <summary>
    /// The runtime session is reset first, when there is one, then the base routing.
    /// </summary>
    public override void ResetRouting()
    {
        ((RuntimeSession)GetWiringPath())?.ResetRouting();
        base.ResetRouting();
    }

    void NotifyChanged()
    {
        ChangeTracker.Invoke();
        RequestRouteRefresh();
    }

    public void Invalidate()
    {
        NotifyChanged();
    }

    /// <summary>
    /// Null whenever no wiring path exists, so every setter below only stores and notifies until a
    /// session starts.
    /// </summary>
    TriggerSettings GetRuntime()
    {
        return ((RuntimeSession)GetWiringPath())?.GetRouteState();
    }

    /// <summary>
    /// Pushed to the runtime regardless of the feature flag, matching CreateRoutingState.
    /// </summary>
    [JsonAttribute("sourceChannelMask")]
    public uint SourceChannelMask {
        get { return _channelMask; }
        set {
            _channelMask = value;
            if (GetRuntime() != null)
                GetRuntime().SetMinValue(value);
            NotifyChanged();
        }
    }

    /// <summary>
    /// E.g. enabled with number 0x808000 returns 0x808000; disabled returns 0x00FFFFFF whatever the
    /// number holds.
    /// </summary>
    uint GetSourceProgram()
    {
        if (!enableSourceProgramNumber)
            return 0x00FFFFFF;
        return (uint)_sourceProgramNumber;
    }

    /// <summary>
    /// Shared by both program setters and by OnJsonLoaded, so the runtime always gets the combined
    /// enable/number result rather than either value alone.
    /// </summary>
    void UpdateSourceProgram()
    {
        if (GetRuntime() != null && AppEnvironment.IsFormatEnabled(FeatureFlag.MiscProcessors))
            GetRuntime().SetMaxValue(GetSourceProgram());
        NotifyChanged();
    }

    public bool IsSourceProgramNumberEnabled()
    {
        return enableSourceProgramNumber;
    }

    public void SetSourceProgramNumberEnabled(bool value)
    {
        enableSourceProgramNumber = value;
        UpdateSourceProgram();
    }

    public int GetSourceProgramNumber()
    {
        return _sourceProgramNumber;
    }

    public void SetSourceProgramNumber(int value)
    {
        _sourceProgramNumber = value;
        UpdateSourceProgram();
    }

    /// <summary>
    /// Requests an audio update on the owning route's document; does nothing while the route or its
    /// document is missing.
    /// </summary>
    void InvalidatePanels()
    {
        if (GetRoute() != null && GetRoute().GetDocument() != null)
            GetRoute().GetDocument().RequestAudioUpdate();
    }

    protected override void OnTargetChanged()
    {
        base.OnTargetChanged();
        InvalidatePanels();
    }

    protected override void OnEnabledChanged()
    {
        InvalidatePanels();
    }

    /// <summary>
    /// Reaches the runtime through SetChannelFilter and only under the MiscProcessors feature, as
    /// in CreateRoutingState; also asks the document to update.
    /// </summary>
    [JsonAttribute("keyRangeMin")]
    public int KeyRangeMin {
        get { return _keyRangeMin; }
        set {
            _keyRangeMin = value;
            if (GetRuntime() != null && AppEnvironment.IsFormatEnabled(FeatureFlag.MiscProcessors))
                GetRuntime().SetChannelFilter(value);
            NotifyChanged();
            InvalidatePanels();
        }
    }
    [JsonAttribute("keyRangeMax")]
    public int KeyRangeMax
    {
        get { return _keyRangeMax; }
        set {
            _keyRangeMax = value;
            if (GetRuntime() != null && AppEnvironment.IsFormatEnabled(FeatureFlag.MiscProcessors))
                GetRuntime().SetNoteFilter(value);
            NotifyChanged();
            InvalidatePanels();
        }
    }
    
    /// <summary>
    /// The runtime receives the effective transpose from OnTransposeChanged, not this raw value.
    /// </summary>
    [JsonAttribute("transpose")]
    public int Transpose
    {
        get { return transpose; }
        set {
            transpose = value;
            OnTransposeChanged();
            NotifyChanged();
            InvalidatePanels();
        }
    }

    /// <summary>
    /// E.g. transpose 2 with a shared source at -12 gives -10; with the source ignored or absent,
    /// 2; with the feature off, always 0.
    /// </summary>
    int GetActualTranspose()
    {
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.MiscProcessors))
        {
            if (_transposeSource == null || _ignoreSharedTranspose)
                return transpose;

            return transpose + _transposeSource.GetCurrentValue();
        }
        return 0;
    }

    /// <summary>
    /// Stored by reference; SaveState, LoadState and MergeStates clone it so saved states never
    /// share an instance with the live route.
    /// </summary>
    [JsonAttribute("velocityCurve")]
    public CurveMapping VelocityCurve
    {
        get { return velocityCurve; }
        set {
            velocityCurve = value;
            if (GetRuntime() != null && AppEnvironment.IsFormatEnabled(FeatureFlag.MiscProcessors))
                GetRuntime().SetAction(value);
            NotifyChanged();
        }
    }

    /// <summary>
    /// Also the change handler on the shared transpose source, so a source change reaches the
    /// runtime without raising NotifyChanged.
    /// </summary>
    void OnTransposeChanged()
    {
        if (GetRuntime() != null)
            GetRuntime().SetVelocityFilter(GetActualTranspose());
    }

    public bool IsSharedTransposeIgnored()
    {
        return _ignoreSharedTranspose;
    }

    /// <summary>
    /// Uses the inherited OnChanged and then recomputes the effective transpose, since toggling the
    /// flag changes GetActualTranspose.
    /// </summary>
    public void SetSharedTransposeIgnored(bool value)
    {
        _ignoreSharedTranspose = value;
        OnChanged();
        OnTransposeChanged();
    }


    public bool IsKeyRangeVisible()
    {
        return showKeyRange;
    }

    /// <summary>
    /// The key range display settings never reach the runtime; they only mark a change and ask the
    /// document to update.
    /// </summary>
    public void SetKeyRangeVisible(bool value)
    {
        showKeyRange = value;
        OnChanged();
        InvalidatePanels();
    }

    public BasicColor GetKeyRangeColor()
    {
        return _keyRangeColor;
    }

    public void SetKeyRangeColor(BasicColor value)
    {
        _keyRangeColor = value;
        OnChanged();
        InvalidatePanels();
    }

    public string GetKeyRangeText()
    {
        return _keyRangeText;
    }

    public void SetKeyRangeText(string value)
    {
        _keyRangeText = value;
        OnChanged();
        InvalidatePanels();
    }

    public string GetObjectKindName()
    {
        return "Key Split / Transform";
    }

    public ChangeNotifier GetTransposeSource()
    {
        return _transposeSource;
    }

    /// <summary>
    /// Same instance is a no-op; the handler is removed from the old source before being added to
    /// the new one, so it stays on at most one source, then the effective transpose is recomputed.
    /// </summary>
    public void SetTransposeSource(ChangeNotifier value)
    {
        if (ReferenceEquals(_transposeSource, value))
            return;

        if (_transposeSource != null)
        {
            _transposeSource.RemoveChangedHandler(OnTransposeChanged);
        }

        _transposeSource = value;

        if (_transposeSource != null)
        {
            _transposeSource.AddChangedHandler(OnTransposeChanged);
        }

        OnTransposeChanged();
    }

    /// <summary>
    /// Pushed to the runtime regardless of the feature flag, matching CreateRoutingState.
    /// </summary>
    [JsonAttribute("targetChannel")]
    public int TargetChannel
    {
        get { return _targetChannel; }
        set {
            _targetChannel = value;
            if (GetRuntime() != null)
                GetRuntime().SetLowerThreshold(value);
            NotifyChanged();
        }
    }

    /// <summary>
    /// The runtime sees the CC number only while the condition is enabled: e.g. enabled with CC 7
    /// gives 7, disabled gives -1.
    /// </summary>
    void UpdateConditionCC()
    {
        if (GetRuntime() != null && AppEnvironment.IsFormatEnabled(FeatureFlag.MiscProcessors))
            GetRuntime().SetUpperThreshold(_enableConditionCC ? _conditionCC : -1);
        NotifyChanged();
    }

    public bool IsConditionCcEnabled()
    {
        return _enableConditionCC;
    }

    public void SetConditionCcEnabled(bool value)
    {
        _enableConditionCC = value;
        UpdateConditionCC();
    }

    public int GetConditionCc()
    {
        return _conditionCC;
    }

    public void SetConditionCc(int value)
    {
        _conditionCC = value;
        UpdateConditionCC();
    }

    /// <summary>
    /// This and the next two setters push to the runtime without checking the feature flag, while
    /// CreateRoutingState writes their values only under it.
    /// </summary>
    [JsonAttribute("conditionOperator")]
    public ComparisonOperator ConditionOperator
    {
        get => _conditionOperator;
        set {
            _conditionOperator = value;
            if (GetRuntime() != null)
                GetRuntime().SetComparison(value);
            NotifyChanged();
        }
    }

    [JsonAttribute("conditionValue")]
    public int ConditionValue
    {
        get => _conditionValue;
        set {
            _conditionValue = value;
            if (GetRuntime() != null)
                GetRuntime().SetSensitivity(value);
            NotifyChanged();
        }
    }

    [JsonAttribute("notesOnly")]
    public bool NotesOnly
    {
        get => _notesOnly;
        set {
            _notesOnly = value;
            if (GetRuntime() != null)
                GetRuntime().SetIsInverted(value);
            NotifyChanged();
        }
    }

    #region Filter
    /// <summary>
    /// KeepInstance makes JsonKit load into the existing filter and state cache, so the wiring made
    /// in the constructor survives loading.
    /// </summary>
    [JsonAttribute("midiFilter", KeepInstance = true)]
    MidiFilter _filter = new MidiFilter();
    [JsonAttribute("stateManager", KeepInstance = true)]
    ObjectStateCache<SavedState> _stateManager;

    public MidiFilter MidiFilter => _filter;

    MidiFilter IRootedCommandSource.GetMidiFilter() => _filter;

    /// <summary>
    /// Returns the runtime route state's cached value, or the default IndicatorState when there is
    /// no wiring path.
    /// </summary>
    public IndicatorState GetRouteTarget()
    {
        if (GetWiringPath() != null)
            return ((RuntimeSession)GetWiringPath()).GetRouteState().GetCachedValue();
        return default(IndicatorState);
    }

    public IndicatorState GetFilterOutput()
    {
        return _filter.GetIndicatorState();
    }

    #endregion

    #region ISearchable

    /// <summary>
    /// The ISearchable members forward to _lookup.
    /// </summary>
    IEnumerable<string> ISearchable.GetNames()
    {
        return _lookup.GetStatusLines();
    }

    int ISearchable.GetCount()
    {
        return _lookup.GetPriority();
    }

    object ISearchable.BeginQuery(int id, Action<MidiMessage> callback)
    {
        return _lookup.Subscribe(id, callback);
    }

    void ISearchable.EndQuery(object token)
    {
        _lookup.Unsubscribe(token);
    }

    #endregion

    #region IJsonLoaded

    /// <summary>
    /// Program and CC settings are loaded straight into fields, bypassing their setters, so these
    /// calls push them to the runtime and notify; the -1 key range fix writes fields directly and
    /// notifies nothing.
    /// </summary>
    void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
    {
        UpdateSourceProgram();
        UpdateConditionCC();

        if (_keyRangeMin == -1)
            _keyRangeMin = 0;
        if (_keyRangeMax == -1)
            _keyRangeMax = 127;
    }
    #endregion

    #region Legacy

    /// <summary>
    /// Deprecated JSON keys are accepted on load only and forwarded into the state cache.
    /// </summary>
    [JsonAttribute("states", Deprecated = true)]
    Dictionary<long, SavedState> UpdatedSavedStates
    {
        set {
            _stateManager.SetStates(value);
        }
    }

    [JsonAttribute("stateBehaviour", Deprecated = true)]
    int UpdatedStateBehaviour
    {
        set {
            _stateManager.SetBehaviour(value);
        }
    }

    #endregion

    #region IObjectState<SavedState>

    string IObjectState<SavedState>.ObjectKindName => "Key Split / Transform (preset)";

    /// <summary>
    /// Captures every group whatever the mask, so one snapshot can later be applied in part by
    /// LoadState.
    /// </summary>
    SavedState IObjectState<SavedState>.SaveState(StateFlags mask)
    {
        return new SavedState()
        {
            sourcePort = GetSourcePort(),
            targetKind = GetTargetKind(),
            targetName = GetTargetName(),
            targetPort = GetTargetPort(),
            enabled = IsEnabled(),

            sourceChannelMask = SourceChannelMask,
            enableSourceProgramNumber = IsSourceProgramNumberEnabled(),
            sourceProgramNumber = GetSourceProgramNumber(),
            keyRangeMin = KeyRangeMin,
            keyRangeMax = KeyRangeMax,
            showKeyRange = IsKeyRangeVisible(),
            keyRangeColor = GetKeyRangeColor(),
            keyRangeText = GetKeyRangeText(),
            transpose = Transpose,
            targetChannel = TargetChannel,
            enableConditionCC = IsConditionCcEnabled(),
            conditionCC = GetConditionCc(),
            conditionOperator = ConditionOperator,
            conditionValue = ConditionValue,
            userNotes = UserNotes,
            velocityCurve = VelocityCurve.Clone(),
            notesOnly = NotesOnly,
        };
    }

    /// <summary>
    /// Groups apply in a fixed order: enabled, source port and target first, noting whether any of
    /// them changed. If one did, the wiring path is cleared while the remaining groups are set, so
    /// GetRuntime returns null and the setters skip the old runtime; the original path is put back
    /// at the end either way.
    /// </summary>
    void IObjectState<SavedState>.LoadState(SavedState state, StateFlags mask)
    {
        bool needRebuildConnections = false;
        if (mask.Contains(StateParams.Enabled))
        {
            needRebuildConnections |= IsEnabled() != state.enabled;
            SetEnabled(state.enabled);
        }
        if (mask.Contains(StateParams.SourcePort))
        {
            needRebuildConnections |= GetSourcePort() != state.sourcePort;
            SetSourcePort(state.sourcePort);
        }
        if (mask.Contains(StateParams.Target))
        {
            needRebuildConnections |=
                GetTargetKind() != state.targetKind ||
                GetTargetName() != state.targetName ||
                GetTargetPort() != state.targetPort;

            SetTarget(state.targetKind, state.targetName, state.targetPort);
        }

        var oldWiringPath = GetWiringPath();
        if (needRebuildConnections)
            SetWiringPath(null);

        if (mask.Contains(StateParams.ChannelMask))
        {
            SourceChannelMask = state.sourceChannelMask;
        }
        if (mask.Contains(StateParams.ProgramParam))
        {
            SetSourceProgramNumberEnabled(state.enableSourceProgramNumber);
            SetSourceProgramNumber(state.sourceProgramNumber);
        }
        if (mask.Contains(StateParams.KeyRange))
        {
            KeyRangeMin = state.keyRangeMin;
            KeyRangeMax = state.keyRangeMax;
            NotesOnly = state.notesOnly;
        }
        if (mask.Contains(StateParams.KeyRangeDisplay))
        {
            SetKeyRangeVisible(state.showKeyRange);
            SetKeyRangeColor(state.keyRangeColor);
            SetKeyRangeText(state.keyRangeText);
        }
        if (mask.Contains(StateParams.Transpose))
        {
            Transpose = state.transpose;
        }
        if (mask.Contains(StateParams.VelocityCurve))
        {
            VelocityCurve = state.velocityCurve.Clone();
        }
        if (mask.Contains(StateParams.TargetChannel))
        {
            TargetChannel = state.targetChannel;
        }
        if (mask.Contains(StateParams.ConditionCC))
        {
            SetConditionCcEnabled(state.enableConditionCC);
            SetConditionCc(state.conditionCC);
            ConditionOperator = state.conditionOperator;
            ConditionValue = state.conditionValue;
        }
        if (mask.Contains(StateParams.UserNotes))
        {
            UserNotes = state.userNotes;
        }

        SetWiringPath(oldWiringPath);
    }

    /// <summary>
    /// Copies only the masked groups from newValue into curValue in place, using the same group
    /// boundaries as LoadState.
    /// </summary>
    void IObjectState<SavedState>.MergeStates(SavedState curValue, SavedState newValue, StateFlags overwriteMask)
    {
        if (overwriteMask.Contains(StateParams.Enabled))
        {
            curValue.enabled = newValue.enabled;
        }
        if (overwriteMask.Contains(StateParams.SourcePort))
        {
            curValue.sourcePort = newValue.sourcePort;
        }
        if (overwriteMask.Contains(StateParams.Target))
        {
            curValue.targetKind = newValue.targetKind;
            curValue.targetName = newValue.targetName;
            curValue.targetPort = newValue.targetPort;
        }
        if (overwriteMask.Contains(StateParams.ChannelMask))
        {
            curValue.sourceChannelMask = newValue.sourceChannelMask;
        }
        if (overwriteMask.Contains(StateParams.ProgramParam))
        {
            curValue.enableSourceProgramNumber = newValue.enableSourceProgramNumber;
            curValue.sourceProgramNumber = newValue.sourceProgramNumber;
        }
        if (overwriteMask.Contains(StateParams.KeyRange))
        {
            curValue.keyRangeMin = newValue.keyRangeMin;
            curValue.keyRangeMax = newValue.keyRangeMax;
            curValue.notesOnly = newValue.notesOnly;
        }
        if (overwriteMask.Contains(StateParams.KeyRangeDisplay))
        {
            curValue.showKeyRange = newValue.showKeyRange;
            curValue.keyRangeColor = newValue.keyRangeColor;
            curValue.keyRangeText = newValue.keyRangeText;
        }
        if (overwriteMask.Contains(StateParams.Transpose))
        {
            curValue.transpose = newValue.transpose;
        }
        if (overwriteMask.Contains(StateParams.VelocityCurve))
        {
            curValue.velocityCurve = newValue.velocityCurve.Clone();
        }
        if (overwriteMask.Contains(StateParams.TargetChannel))
        {
            curValue.targetChannel = newValue.targetChannel;
        }
        if (overwriteMask.Contains(StateParams.ConditionCC))
        {
            curValue.enableConditionCC = newValue.enableConditionCC;
            curValue.conditionCC = newValue.conditionCC;
            curValue.conditionOperator = newValue.conditionOperator;
            curValue.conditionValue = newValue.conditionValue;
        }
        if (overwriteMask.Contains(StateParams.UserNotes))
        {
            curValue.userNotes = newValue.userNotes;
        }
    }

    /// <summary>
    /// Only the document marks itself modified, and only while the route is set.
    /// </summary>
    void IObjectState<SavedState>.SetModified(bool modified)
    {
        if (GetRoute() != null)
            GetRoute().GetDocument().MarkModified(modified, ModifySource.MidiRouteStateManager);
    }

    /// <summary>
    /// Joins the owning route's bundle id with this object's UniqueID through a decoded format
    /// string.
    /// </summary>
    public string GetId()
    {
        return string.Format(StringDecoder.GetString(1409936635), ((ISourceBundle)GetRoute()).GetId(), UniqueID);
    }

    #endregion

    #region StateParams

    /// <summary>
    /// Groups offered for selection, each a StateParams bit paired with its translated label.
    /// </summary>
    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        return new IdNamePair[] {
            new IdNamePair(StateParams.Enabled, Localizer.Translate("Enabled/Disabled", null)),
            new IdNamePair(StateParams.Target, Localizer.Translate("Target Route", null)),
            new IdNamePair(StateParams.TargetChannel, Localizer.Translate("Target MIDI Channel", null)),
            new IdNamePair(StateParams.KeyRange, Localizer.Translate("Key Range", null)),
            new IdNamePair(StateParams.KeyRangeDisplay, Localizer.Translate("Key Range Display", null)),
            new IdNamePair(StateParams.Transpose, Localizer.Translate("Transpose", null)),
            new IdNamePair(StateParams.VelocityCurve, Localizer.Translate("Velocity Curve", null)),
            new IdNamePair(StateParams.ConditionCC, Localizer.Translate("CC Based Condition", null)),
            new IdNamePair(StateParams.SourcePort, Localizer.Translate("Source Port", null)),
            new IdNamePair(StateParams.ChannelMask, Localizer.Translate("Source MIDI Channel", null)),
            new IdNamePair(StateParams.ProgramParam, Localizer.Translate("Program & Bank", null)),
            new IdNamePair(StateParams.UserNotes, Localizer.Translate("User notes", null)),
        };
    }

    ISequence ISourceBundle.GetSequence()
    {
        return _stateManager;
    }

    string ISourceBundle.GetName4()
    {
        return Localizer.Translate(StringDecoder.GetString(1410003702), null);
    }

    RackDocument ISourceBundle.GetStream()
    {
        return GetRoute().GetDocument();
    }

    /// <summary>
    /// Each group is a single bit, so groups combine into one mask; no two share a bit.
    /// </summary>
    static class StateParams
    {
        public const long Enabled = 1L;
        public const long SourcePort = 2L;
        public const long Target = 4L;
        public const long ChannelMask = 8L;
        public const long TargetChannel = 16L;
        public const long ProgramParam = 32L;
        public const long KeyRange = 128L;
        public const long Transpose = 256L;
        public const long ConditionCC = 512L;
        public const long UserNotes = 1024L;
        public const long VelocityCurve = 2048L;
        public const long KeyRangeDisplay = 4096L;
    }

    #endregion


    /// <summary>
    /// The colour seen through IColored is the key range colour, and setting it takes the same path
    /// as SetKeyRangeColor.
    /// </summary>
    BasicColor IColored.Color
    {
        get => _keyRangeColor;
        set => SetKeyRangeColor(value);
    }

    /// <summary>
    /// Goes through the setters so a running session is updated and change notifications fire.
    /// </summary>
    public void ResetToDefaults()
    {
        // General
        SourceChannelMask = 0xFFFF;         // All channels
        TargetChannel = -1;                 // Pass through

        // Advanced
        SetSourceProgramNumber(0x808000);   // Ignore prog/bank value
        SetSourceProgramNumberEnabled(false);// Ignore prog/bank value
        KeyRangeMin = 0;                    // Whole key range
        KeyRangeMax = 127;
        Transpose = 0;                      // No transpose
        SetConditionCcEnabled(false);       // Condition CC
        SetConditionCc(-1);                 // Condition CC
        ConditionOperator = ComparisonOperator.GreaterThanOrEqual;         // Condition Operator
        ConditionValue = 64;                // Condition Value
        VelocityCurve = new CurveMapping();
        NotesOnly = false;
    }

    /// <summary>
    /// True only when the state manager feature is on, the cache tracks targets, and some saved
    /// state that stores the target points elsewhere; e.g. a state naming route B while this one
    /// targets A returns true.
    /// </summary>
    public override bool HasPendingTargetChange()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MidiRouteStateManager))
            return false;
        if (!_stateManager.HasFlag(StateParams.Target))
            return false;
        foreach (var v in _stateManager.GetStateValues())
        {
            if ((v.SavedBehaviour & StateParams.Target) != 0)
            {
                if (v.targetKind != GetTargetKind() ||
                    v.targetName != GetTargetName() ||
                    v.targetPort != GetTargetPort()
                    )
                    return true;
            }
        }
        return false;
    }

    private protected override RoutableObjectViewModel CreatePresenter()
    {
        return new TransposeBinding(this);
    }

    /// <summary>
    /// Subscribes the callback under id 2; SaveStateEntries removes it again by callback.
    /// </summary>
    public void LoadStateEntries(Action<MidiMessage> callback)
    {
        _lookup.Subscribe(2, callback);
    }

    public void SaveStateEntries(Action<MidiMessage> callback)
    {
        _lookup.UnsubscribeCallback(callback);
    }

    /// <summary>
    /// Only id 2 has a source: the running session's source handle, or null without a session.
    /// </summary>
    private IHandleSource GetSubscriptionSource(int id)
    {
        if (id == 2)
            return ((RuntimeSession)GetWiringPath())?.GetHandler();
        return null;
    }

    /// <summary>
    /// The live side of a route: holds the resolved modules and nodes and the filter, watchdog and
    /// route state chained between them.
    /// </summary>
    private sealed class RuntimeSession : DocumentChild
    {
        private RouteConfig _owner;
        private ResolvedState _resolved;
        private ModuleBase _sourceModule;
        private ModuleBase _targetModule;
        private IHandleSource _sourceHandle;
        private MidiOutputNode _outputNode;
        private TriggerSettings _routeState;
        private RetryWatchdog _watchdog;
        private MidiFilter _filter;

        /// <summary>
        /// The owner's resolution is captured here so IsEnabled can later compare it with the
        /// owner's current one.
        /// </summary>
        public RuntimeSession(RouteConfig owner)
        {
            _owner = owner;
            _resolved = owner.resolution;
            _sourceModule = _resolved.Source.GetWiringPath();
            _targetModule = _resolved.Target.GetWiringPath();
        }

        public override void ResetRouting()
        {
            _routeState.Reset();
            _watchdog.Resume();
        }

        /// <summary>
        /// True once the owner's resolution no longer matches the one captured at construction.
        /// </summary>
        public override bool IsEnabled()
        {
            return !_owner.resolution.SameAs(_resolved);
        }

        public IHandleSource GetHandler()
        {
            return _sourceHandle;
        }

        /// <summary>
        /// Order matters: the route state needs the source handle, the watchdog needs the route
        /// state, and the filter needs the watchdog as output before it joins the node's children.
        /// The lookup refreshes id 2 last, after _sourceHandle is set, since GetSubscriptionSource
        /// returns it.
        /// </summary>
        public override void Start()
        {
            _sourceHandle = (IHandleSource)_sourceModule.ResolveValue(NodeKind.MidiOutput, _resolved.SourceName);
            _outputNode = (MidiOutputNode)_targetModule.ResolveValue(NodeKind.MidiInput, _resolved.TargetName);
            _routeState = _owner.CreateRoutingState();
            _routeState.SetTarget(_sourceHandle);
            var watchdog = new RetryWatchdog();
            watchdog.SetHost(_routeState);
            _watchdog = watchdog;
            _filter = _owner.MidiFilter;
            _filter.SetOutput(_watchdog);
            _outputNode.GetChildren().Add(_filter);
            _routeState.SetName(StringDecoder.GetString(1409936503) + GetState().GetName() + StringDecoder.GetString(1410061592));
            _watchdog.SetName(StringDecoder.GetString(1409936525) + GetState().GetName() + StringDecoder.GetString(1410061592));
            _filter.SetName(StringDecoder.GetString(1409936552) + GetState().GetName() + StringDecoder.GetString(1410061592));
            _owner._lookup.Refresh(2);
        }

        public override void Stop()
        {
            Disconnect();
        }

        /// <summary>
        /// Immediate saves finish at once; otherwise the task completes when the watchdog signals.
        /// </summary>
        public override Task SaveAsync(bool immediate)
        {
            if (immediate)
                return Task.CompletedTask;
            return _watchdog.WaitForSignal();
        }

        /// <summary>
        /// Detaching only disconnects; attaching rebinds the filter to the output node, renames it,
        /// attaches to the document and hooks RemoveFromOwner to the watchdog.
        /// </summary>
        public override void Attach(RackDocument document, bool attach)
        {
            if (!attach)
            {
                Disconnect();
                return;
            }
            _filter = _filter.Rebind(_outputNode);
            _filter.SetName(StringDecoder.GetString(1409936583));
            AttachTo(document);
            _watchdog.AddHandler(RemoveFromOwner);
        }

        public override RoutableObject2 GetState()
        {
            return _owner;
        }

        public override ModuleBase GetPrimaryView()
        {
            return _sourceModule;
        }

        public override ModuleBase GetSecondaryView()
        {
            return _targetModule;
        }

        protected override Task DetachAsyncCore()
        {
            return _watchdog.WaitForSignal();
        }

        protected override void OnClose()
        {
            Disconnect();
        }

        /// <summary>
        /// Does nothing before Start has resolved the output node; otherwise takes the filter out
        /// of the node's children and clears its output.
        /// </summary>
        private void Disconnect()
        {
            if (_outputNode == null)
                return;
            _outputNode.GetChildren().Remove(_filter);
            _filter.SetOutput(null);
        }

        public TriggerSettings GetRouteState()
        {
            return _routeState;
        }
    }

    public sealed class Placeholder
    {
    }

    /// <summary>
    /// A saved snapshot of every setting group; unlike the live route, a new one starts with the
    /// key range shown, and loaded -1 key bounds are mapped to 0 and 127 as in RouteConfig.
    /// </summary>
    public sealed class SavedState : BehaviourSettings, IJsonLoaded
    {
        [JsonAttribute("sourcePort")]
        public string sourcePort;
        [JsonAttribute("targetKind")]
        public RoutableObjectKind targetKind;
        [JsonAttribute("targetName")]
        public string targetName;
        [JsonAttribute("targetPort")]
        public string targetPort;
        [JsonAttribute("enabled")]
        public bool enabled;
        [JsonAttribute("sourceChannelMask")]
        public uint sourceChannelMask;
        [JsonAttribute("enableSourceProgramNumber")]
        public bool enableSourceProgramNumber;
        [JsonAttribute("sourceProgramNumber")]
        public int sourceProgramNumber;
        [JsonAttribute("keyRangeMin")]
        public int keyRangeMin;
        [JsonAttribute("keyRangeMax")]
        public int keyRangeMax;
        [JsonAttribute("transpose")]
        public int transpose;
        [JsonAttribute("targetChannel")]
        public int targetChannel;
        [JsonAttribute("enableConditionCC")]
        public bool enableConditionCC;
        [JsonAttribute("conditionCC")]
        public int conditionCC;
        [JsonAttribute("conditionOperator")]
        public ComparisonOperator conditionOperator;
        [JsonAttribute("conditionValue")]
        public int conditionValue;
        [JsonAttribute("userNotes")]
        public string userNotes;
        [JsonAttribute("velocityCurve")]
        public CurveMapping velocityCurve;
        [JsonAttribute("showKeyRange")]
        public bool showKeyRange;
        [JsonAttribute("keyRangeColor")]
        public BasicColor keyRangeColor;
        [JsonAttribute("keyRangeText")]
        public string keyRangeText;
        [JsonAttribute("notesOnly")]
        public bool notesOnly;

        public SavedState()
        {
            showKeyRange = true;
            keyRangeColor = BasicColor.Auto;
            keyRangeText = string.Empty;
        }

        void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
        {
            if (keyRangeMin == -1)
                keyRangeMin = 0;
            if (keyRangeMax == -1)
                keyRangeMax = 127;
        }
    }
}
