/*
 * Connects one source binding point to one target binding point through a mapper object, moving
 * through three run modes: Unloaded, Suspended (source, target and mapper resolved by Activate)
 * and Running (values wired by Bind). Load is the only place that changes the run mode, and it
 * runs Activate, Bind, Unbind and Deactivate in the order each transition needs. Setters that
 * alter the wiring call ReattachTypes, which unloads and reloads at the same mode. The *Data
 * properties snapshot the live objects while they are loaded and fall back to cached dictionaries
 * while they are not, so settings survive an unload. SlotState snapshots are kept in _stateManager
 * and are merged or loaded per flag group (1, 2, 4, 8, 16).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Bindings;
using Cantabile.Racks;
using Topten.JsonKit;

public sealed partial class BindingSlot : ISourceBundle, IObjectState<BindingSlot.SlotState>, IColored, IPluginEditor, IJsonLoaded
{
    // State
    [Json("bidi")] bool _cfgBidiBinding;
    /// <summary>
    /// Current lifecycle stage. Only Load assigns it, and only after the transition steps have run.
    /// </summary>
    RunMode _runMode;
    /// <summary>
    /// Null after a successful or skipped Bind. Holds the message of the ValidationException from a
    /// failed Bind. GetStatus reports Error only while Running with this set.
    /// </summary>
    string _healthMessage;
    /// <summary>
    /// True only after Bind completes one of its two wiring paths, and Unbind sets it back to
    /// false. IsConnected reads it, and LoadState compares it with IsRunnable to decide whether to
    /// rebind.
    /// </summary>
    bool _healthy;
    /// <summary>
    /// Nesting counter raised around each Load*State call. While it is nonzero,
    /// IPluginEditor.SetValue returns at once, so callbacks fired while stored data is pushed into
    /// freshly resolved objects cannot re-enter Load.
    /// </summary>
    int _loadingSourceBindable;
    /// <summary>
    /// Outermost sink handed to the source in Bind's direct wiring path.
    /// </summary>
    IVolumeControl _activeSink;
    /// <summary>
    /// Delay wrapper that Bind creates for the selected scheduler kind, cancelled and cleared by
    /// Unbind. GetCloseAction only returns an action while this is null.
    /// </summary>
    ThrottledDispatcher _scheduler;
    /// <summary>
    /// Port opened by Bind's port path. While it is set, PushValue, SendValue and Unbind route
    /// through it rather than through the mapper.
    /// </summary>
    ParameterNode _port;
    /// <summary>
    /// Created by Bind only when bidirectional binding is on, and released by Unbind.
    /// </summary>
    BusBindingController _busController;
    /// <summary>
    /// Packed group position, with the high half in the upper 16 bits and the low half in the lower
    /// 16, passed to the source and port when binding.
    /// </summary>
    int _times;
    /// <summary>
    /// Set only during ReattachTypes. While it is set, stored binding-point data is reapplied only
    /// if the newly resolved point has the same runtime type, so data saved for one class is not
    /// pushed into another.
    /// </summary>
    Type mBindableSourceType;
    Type mBindingPointTargetType;
    /// <summary>
    /// Written by the GroupID setter. The GroupID getter reads the owner's id instead.
    /// </summary>
    internal int groupIdValue;
    ConfigurableNode _owner;

    // Source
    [Json("sourceBindableId")] string _sourceBindableId;
    /// <summary>
    /// Rewritten by the source bindable's Translate on each load, so the stored id can change after
    /// Activate.
    /// </summary>
    [Json("sourceBindingPointId")] string _sourceBindingPointId;
    /// <summary>
    /// Used only while no source bindable is loaded. While one is loaded, SourceBindableData reads
    /// and writes the live object, and this cache is refreshed or cleared.
    /// </summary>
    Dictionary<string, object> _sourceBindableData;
    Dictionary<string, object> _sourceBindingPointData;
    /// <summary>
    /// Resolved source bindable, null while Unloaded or when the id does not resolve.
    /// </summary>
    IAliasable _bindableSource;
    /// <summary>
    /// Source binding point found through FindAlias on the bindable, null while Unloaded or
    /// unresolved.
    /// </summary>
    IBindingSource mBindableSource;

    // Mapper
    Type mMapperType;
    /// <summary>
    /// Explicit mapper choice, where null means automatic. ResolveMapperType resets it to null when
    /// it is not among the compatible types.
    /// </summary>
    Type _userMapperType;
    /// <summary>
    /// Modifier bits, used to wrap the sink in FeatureGatedSink and as the port node id.
    /// DescribeSource lists only bits 0 to 3, as $1 to $4.
    /// </summary>
    [Json("modifierFlags")] uint _modifierFlags;
    Dictionary<string, object> _mapperData;
    /// <summary>
    /// Fresh instance created by LoadMapperState from the resolved mapper type, and dropped by
    /// UnloadMapperState.
    /// </summary>
    IPluginSlot mMapper;

    // Target
    [Json("targetBindable")] string _targetBindableId;
    [Json("targetBindingPointId")] string _targetBindingPointId;
    Dictionary<string, object> _bindableTargetData;
    Dictionary<string, object> _bindingPointTargetData;
    IAliasable _bindableTarget;
    /// <summary>
    /// Target binding point, resolved with ResolveHandler rather than FindAlias.
    /// </summary>
    IBindingTarget _bindingPointTarget;

    /// <summary>
    /// Selects the delay wrapper built in Bind. It is left out of the JSON when None.
    /// </summary>
    [Json("scheduler", ExcludeIfEquals = BindingSchedulerKind.None)] BindingSchedulerKind _schedulerKind;
    [Json("preDelay")] int _preDelay;
    [Json("postDelay")] int _postDelay;
    [Json("slotColor")] BasicColor _slotColor;
    [Json("userNotes")] string _userNotes;
    /// <summary>
    /// Throttle period. When nonzero it adds a ThrottledSink in Bind's direct path and sets the
    /// node priority in the port path.
    /// </summary>
    [Json("triggerPeriod")] int _triggerPeriod;

    [Json("stateManager", KeepInstance = true)] ObjectStateCache<SlotState> _stateManager;

    /// <summary>
    /// Used in the port name and formatted into GetId.
    /// </summary>
    [Json("uniqueID")] public int uniqueId;

    /// <summary>
    /// Raised by SetStatus with an error flag and a message, after the message has been logged.
    /// </summary>
    public PrioritizedEvent2<bool, string> messages = new PrioritizedEvent2<bool, string>();
    public PrioritizedEvent changeNotifier = new PrioritizedEvent();
    /// <summary>
    /// Invoked by SetOwner when the owner is cleared.
    /// </summary>
    readonly PrioritizedEvent _ownerNotifier = new PrioritizedEvent();

    /// <summary>
    /// The slot's own enable flag. IsRunnable also requires the owner to be enabled.
    /// </summary>
    [Json("enabled")] bool _cfgEnabled = true;
    [Json("blockingDelay")] bool _blockingDelay = true;

    event Action Updated;
    event Action Changed;

    /// <summary>
    /// One allocator shared by every slot instance. Each slot using the Global scheduler kind
    /// passes this same object to its ThrottledDispatcher.
    /// </summary>
    static TickAllocator s_globalScheduler = new TickAllocator();

    public BindingSlot()
    {
        // Created here so the cache exists, bound to this slot, before any state is saved or
        // loaded.
        _stateManager = new ObjectStateCache<SlotState>(this, 0L, 63L);
    }

    internal ObjectStateCache<SlotState> GetStateManager()
    {
        return _stateManager;
    }

    public ObjectStatus GetStatus()
    {
        // Disabled takes precedence over everything else. Outside Running, any stored message is
        // not reported, so only a running slot can show Error.
        if (!IsRunnable())
            return ObjectStatus.Disabled;

        if (_runMode != RunMode.Running)
            return ObjectStatus.Ok;

        if (_healthMessage != null)
            return ObjectStatus.Error;

        return ObjectStatus.Ok;
    }

    public string GetLastError()
    {
        return _healthMessage;
    }

    public RunMode GetRunMode()
    {
        return _runMode;
    }

    /// <summary>
    /// Runs the transition and then raises Changed. Changed is raised even when the mode is
    /// unchanged, in which case Load only reassigns it.
    /// </summary>
    public void SetRunMode(RunMode mode)
    {
        Load(mode);
        RaiseChanged();
    }

    public bool GetBidirectional()
    {
        return _cfgBidiBinding;
    }

    public void SetBidirectional(bool value)
    {
        // Only an actual change reloads, because the bus controller is created in Bind alone.
        if (_cfgBidiBinding != value)
        {
            _cfgBidiBinding = value;
            ReloadAndNotify(false);
        }
    }

    public void SetStatus(bool isError, string message)
    {
        // Every message is logged, whether or not it is an error, before listeners receive it.
        AppLogger.Log(message);
        messages.Raise(isError, message);
    }

    /// <summary>
    /// Transitions: Unloaded to Suspended activates; Unloaded to Running activates then binds;
    /// Suspended to Running binds; Running to Suspended unbinds; Running to Unloaded unbinds then
    /// deactivates; Suspended to Unloaded deactivates. A request for the current mode runs no step.
    /// Bind needs the objects Activate resolves, and Unbind must detach the source before
    /// Deactivate drops the references.
    /// </summary>
    void Load(RunMode mode)
    {
        switch (_runMode)
        {
            case RunMode.Unloaded:
                switch (mode)
                {
                    case RunMode.Suspended:
                        Activate();
                        break;
                    case RunMode.Running:
                        Activate();
                        Bind();
                        break;
                }
                break;

            case RunMode.Suspended:
                switch (mode)
                {
                    case RunMode.Unloaded:
                        Deactivate();
                        break;
                    case RunMode.Running:
                        Bind();
                        break;
                }
                break;

            case RunMode.Running:
                switch (mode)
                {
                    case RunMode.Unloaded:
                        Unbind();
                        Deactivate();
                        break;

                    case RunMode.Suspended:
                        Unbind();
                        break;
                }
                break;
        }
        // Assigned after the steps so that code running during them still sees the previous mode.
        _runMode = mode;
    }

    public IBindableObjectProvider GetSession()
    {
        return GetRackSession();
    }

    /// <summary>
    /// The source and target must be resolved before the mapper, because the mapper type comes from
    /// GetCompatibleTypes, which returns nothing until both points exist.
    /// </summary>
    public void Activate()
    {
        // Load bindable
        LoadSourceBindableState();

        // Dest bindable
        LoadTargetBindableState();

        // Mapper
        LoadMapperState();
    }

    /// <summary>
    /// Reverse order of Activate. Each unload copies the live object's data into its cache before
    /// dropping the reference, so the next Activate restores it.
    /// </summary>
    public void Deactivate()
    {
        UnloadMapperState();
        UnloadTargetBindableState();
        UnloadSourceBindableState();
    }

    /// <summary>
    /// Builds the value path from source to target. Any ValidationException leaves the slot
    /// unbound, with the message kept as its health message.
    /// </summary>
    public void Bind()
    {
        IVolumeControl sink;
        // Cleared first so that a successful rebind drops an old error. If the slot is not
        // runnable, Bind returns with no error and does not change _healthy.
        _healthMessage = null;

        if (!IsRunnable())
            return;

        try
        {
            // Each missing piece throws, and the catch at the end turns the throw into the health
            // message.
            if (mBindableSource == null)
                throw new ValidationException(Localizer.Translate("No source binding point selected", null));
            if (_bindingPointTarget == null)
                throw new ValidationException(Localizer.Translate("No target binding point selected", null));
            if (mMapper == null)
                throw new ValidationException(string.Format(Localizer.Translate(StringDecoder.GetString(1410071182), null), mBindableSource.GetKind(), _bindingPointTarget.GetKind()));

            if (_cfgBidiBinding)
            {
                try
                {
                    // A failure while building the controller is rewrapped as a
                    // ValidationException so the outer catch records it like the checks above.
                    _busController = new BusBindingController(this);
                }
                catch (Exception x)
                {
                    throw new ValidationException(string.Format(Localizer.Translate(StringDecoder.GetString(1410071259), null), x.Message));
                }
            }

            // Both points are refreshed and the mapper activated before the mapper becomes the
            // innermost sink and receives the target through SetPreset.
            mBindableSource.Refresh();
            _bindingPointTarget.Refresh();
            mMapper.Activate();
            sink = mMapper;
            mMapper.SetPreset(_bindingPointTarget);

            // Example: kind Global with pre-delay 50 wraps the mapper in a ThrottledDispatcher on
            // the shared allocator. Kind None with pre-delay 0 leaves the mapper as the sink and
            // creates no scheduler.
            switch (GetScheduler())
            {
                case BindingSchedulerKind.None:
                    // With kind None, a wrapper is added only for a nonzero pre-delay; a
                    // post-delay on its own adds none.
                    if (_preDelay != 0)
                        sink = _scheduler = new ScheduledDispatchBase(_preDelay, _postDelay, _blockingDelay, sink);
                    break;
                case BindingSchedulerKind.Global:
                    sink = _scheduler = new ThrottledDispatcher(s_globalScheduler, _preDelay, _postDelay, _blockingDelay, sink);
                    break;
                case BindingSchedulerKind.Rack:
                    sink = _scheduler = new ThrottledDispatcher(GetRack().GetExtraData(), _preDelay, _postDelay, _blockingDelay, sink);
                    break;
                case BindingSchedulerKind.Event:
                    sink = _scheduler = new GenerationScheduler(_preDelay, _postDelay, _blockingDelay, sink);
                    break;
            }

            // The port path is tried whenever the kind is None, or no scheduler object exists. It
            // needs both points writable and mapper settings present; otherwise control falls
            // through to the direct path.
            if (_scheduler == null || GetScheduler() == BindingSchedulerKind.None)
            {
                if (mBindableSource.CanWrite() && _bindingPointTarget.CanWrite() && mMapper.GetSettings() != null)
                {
                    // NaN means no initial value for the port. A value is read only when there are
                    // no delays and neither side is a command.
                    double rate = double.NaN;

                    if (_preDelay == 0 && _postDelay == 0)
                    {
                        try
                        {
                            if (mBindableSource.GetKind() != Cantabile.Bindings.BindingPointKind.Command && _bindingPointTarget.GetKind() != Cantabile.Bindings.BindingPointKind.Command)
                                rate = mBindableSource.GetVolume();
                        }
                        catch (ConfigurationException2)
                        {
                        }
                    }

                    // The port is named from uniqueId. The configure callback copies the modifier
                    // flags, mapper settings, throttle period, pre-delay, blocking flag and
                    // initial value into the node. Node value changes come back through SetRange,
                    // which logs them.
                    _port = PortLifetime.OpenPort($"BindingInstance_{uniqueId}", mBindableSource, _bindingPointTarget, _times, node =>
                    {
                        node.SetId(_modifierFlags);
                        node.SetParent(mMapper.GetSettings());
                        node.SetCallback(new ValueChangedCallback(((IPluginEditor)this).SetRange));
                        node.SetPriority(_triggerPeriod);
                        node.SetDepth(_preDelay);
                        node.SetEnabled(_blockingDelay);
                        node.SetDuration(rate);
                    });

                    _healthMessage = null;
                    _healthy = true;
                    // Returning here skips the wrapper chain below, and the mapper stays activated
                    // in this path.
                    return;
                }
            }

            // Wrappers are added from the inside out. Example: flags 3 and period 100 give
            // ThrottledSink, then FeatureGatedSink, then any scheduler wrapper, then the mapper.
            if (_modifierFlags != 0)
                sink = new FeatureGatedSink(_modifierFlags, sink);

            if (_triggerPeriod != 0)
                sink = new ThrottledSink(_triggerPeriod, sink);

            // Unlike the port path, the direct path deactivates the mapper before sending it the
            // initial value.
            mMapper.Deactivate();

            object initialValue = null;
            // Object-kind sources give their default value and others their volume. The value
            // stays null when delays are set or the read throws ConfigurationException2, and the
            // null is still sent.
            if (_preDelay == 0 && _postDelay == 0)
            {
                try
                {
                    if (mBindableSource.GetKind() == Cantabile.Bindings.BindingPointKind.Object)
                        initialValue = mBindableSource.GetDefaultValue();
                    else
                        initialValue = mBindableSource.GetVolume();
                }
                catch (ConfigurationException2)
                {
                }
            }
            mMapper.Send(initialValue);

            _activeSink = sink;
            // The source receives the outermost sink together with the packed group position.
            mBindableSource.Bind(sink, _times);

            _healthMessage = null;
            _healthy = true;
        }
        catch (ValidationException x)
        {
            Unbind();
            // Set after Unbind because Unbind clears the health message.
            _healthMessage = x.Message;
        }
    }

    /// <summary>
    /// Each step checks for null, so Unbind also works after a Bind that failed partway or one that
    /// was never called.
    /// </summary>
    public void Unbind()
    {
        if (_busController != null)
        {
            _busController.Release();
            _busController = null;
        }

        // The source is detached first so that no new values arrive while the port and scheduler
        // are being torn down.
        if (mBindableSource != null)
            mBindableSource.Bind(null, 0);

        if (_port != null)
        {
            // The field is cleared before ClosePort so that nothing routes through the port while
            // it closes.
            var port = _port;
            _port = null;
            PortLifetime.ClosePort(port, mBindableSource, _bindingPointTarget);
        }
        else
        {
            // The mapper's Open is called only when no port was in use.
            mMapper?.Open();
        }

        if (_scheduler != null)
        {
            _scheduler.Cancel();
            _scheduler = null;
        }

        if (mMapper != null)
            mMapper.SetPreset(null);

        _healthMessage = null;
        _healthy = false;
    }

    /// <summary>
    /// Re-sends the source's current value without waiting for a change. It does nothing when not
    /// Running, when a piece is missing, for command sources, for unreadable sources, or when a
    /// read throws ConfigurationException2. The first argument is false here, where SendValue
    /// passes true.
    /// </summary>
    public void PushValue()
    {
        try
        {
            if (_runMode != RunMode.Running)
                return;

            if (mBindableSource == null || _bindingPointTarget == null || mMapper == null)
                return;

            // Read it
            var sourceKind = mBindableSource.GetKind();
            if (sourceKind == Cantabile.Bindings.BindingPointKind.Command)
                return;

            if (!mBindableSource.CanRead())
                return;

            if (_port != null)
                _port.NotifyChanged(false, mBindableSource.GetVolume());
            else if (sourceKind == Cantabile.Bindings.BindingPointKind.Object)
                mMapper.SetValue(false, mBindableSource.GetDefaultValue());
            else
                mMapper.SetVolume(false, mBindableSource.GetVolume());
        }
        catch (ConfigurationException2)
        {
        }
    }

    /// <summary>
    /// Uses the same guards as PushValue except the CanRead check, and returns null in each guarded
    /// case and on ConfigurationException2.
    /// </summary>
    public object ReadSourceValue()
    {
        try
        {
            if (_runMode != RunMode.Running)
                return null;

            if (mBindableSource == null || _bindingPointTarget == null || mMapper == null)
                return null;

            // Read it
            var sourceKind = mBindableSource.GetKind();
            if (sourceKind == Cantabile.Bindings.BindingPointKind.Command)
                return null;

            if (sourceKind == Cantabile.Bindings.BindingPointKind.Object)
                return mBindableSource.GetDefaultValue();
            else
                return mBindableSource.GetVolume();
        }
        catch (ConfigurationException2)
        {
        }
        return null;
    }

    internal void SetGroupPosition(int high, int low)
    {
        int oldTimes = _times;
        // Example: high 2 and low 5 give (2 << 16) | 5 = 131077; a high value of 0x12345 is masked
        // to 0x2345. Only an actual change rebinds a running slot and raises changeNotifier.
        _times = ((high & 0xffff) << 16) | (low & 0xffff);
        if (_times != oldTimes)
        {
            if (_runMode == RunMode.Running)
                ReattachTypes();

            changeNotifier.Invoke();
        }
    }

    public int GetPackedPosition()
    {
        return _times;
    }

    internal bool IsConnected()
    {
        // An unhealthy slot is never connected. A healthy one counts as connected if either
        // endpoint is calculated or the bus controller is active.
        if (!_healthy)
            return false;

        if (mBindableSource?.IsCalculated() == true)
            return true;

        if (_bindingPointTarget?.IsCalculated() == true)
            return true;

        if (_busController?.IsActive() == true)
            return true;

        return false;
    }

    /// <summary>
    /// Unloads fully and returns to the same mode. When the mode was Unloaded, both Load calls only
    /// reassign it. The captured types make the Load*State methods skip stored point data if the
    /// resolved point's class has changed, so the new point keeps its defaults and the old data is
    /// replaced at the next unload.
    /// </summary>
    public void ReattachTypes()
    {
        // Capture existing types
        mBindableSourceType = mBindableSource?.GetType();
        mBindingPointTargetType = _bindingPointTarget?.GetType();

        var mode = _runMode;
        Load(RunMode.Unloaded);
        Load(mode);

        // Clear cached types
        mBindableSourceType = null;
        mBindingPointTargetType = null;
    }

    void LoadSourceBindableState()
    {
        _loadingSourceBindable++;
        try
        {
            _bindableSource = GetSession().GetBindableObject(_sourceBindableId);
            if (_bindableSource != null)
            {
                // Load it
                _bindableSource = _bindableSource.WithOptions(this, true);
                // Assigning through the property pushes the cached data into the live object and
                // then clears the cache.
                SourceBindableData = _sourceBindableData;

                // Load binding point
                _sourceBindingPointId = _bindableSource.Translate(_sourceBindingPointId);
                mBindableSource = _bindableSource.FindAlias(_sourceBindingPointId);
                if (mBindableSource != null)
                {
                    if (mBindableSourceType == null || mBindableSourceType == mBindableSource.GetType())
                        SourceBindingPointData = _sourceBindingPointData;

                    // A point that hosts an editor gets this slot, so its edits come back through
                    // IPluginEditor.SetValue.
                    if (mBindableSource is IEditorHost host)
                        host.SetEditor(this);
                }
            }
        }
        finally
        {
            _loadingSourceBindable--;
        }
    }

    /// <summary>
    /// Checks a candidate source without changing any state. Empty ids count as bindable, and an
    /// unknown bindable does not. readOnly looks the id up with FindAlias, the source-side lookup;
    /// otherwise ResolveHandler, the target-side lookup, is used.
    /// </summary>
    public bool CanBind(string sourceBindableId, string sourceBindingPointId, bool readOnly)
    {
        if (string.IsNullOrEmpty(sourceBindableId) || string.IsNullOrEmpty(sourceBindingPointId))
            return true;

        var bindable = GetSession().GetBindableObject(sourceBindableId);
        if (bindable == null)
            return false;

        bindable = bindable.WithOptions(this, true);

        sourceBindingPointId = bindable.Translate(sourceBindingPointId);

        if (readOnly)
            return bindable.FindAlias(sourceBindingPointId) != null;
        else
            return bindable.ResolveHandler(sourceBindingPointId) != null;
    }

    void UnloadSourceBindableState()
    {
        if (_bindableSource != null)
        {
            // The data is snapshotted before Refresh and before the reference is dropped, so it is
            // not lost.
            _sourceBindableData = SourceBindableData;
            _bindableSource.Refresh();
        }

        if (mBindableSource != null)
        {
            _sourceBindingPointData = SourceBindingPointData;
            (mBindableSource as IEditorHost)?.Initialize();
        }

        mBindableSource = null;
        _bindableSource = null;
    }

    /// <summary>
    /// Example: no user choice and compatible types [A, B] give A. Changing from A to B, with both
    /// non-null, discards the cached data. When no type resolves, no mapper is created.
    /// </summary>
    void LoadMapperState()
    {
        _loadingSourceBindable++;
        try
        {
            // Are we changing mapper type?
            Type newMapperType = ResolveMapperType();
            if (newMapperType != mMapperType && mMapperType != null && newMapperType != null)
            {
                // Clear any cached mapper data when changing mapper type
                _mapperData = null;
            }

            // New mapper?
            if (newMapperType != null)
            {
                // Setup the mapper
                mMapper = (IPluginSlot)Activator.CreateInstance(newMapperType);
                if (mMapper != null)
                {
                    // Pushes the cached data into the new mapper and clears the cache.
                    MapperData = _mapperData;
                    mMapper.SetEditor(this);
                }
            }

            // Remember the last mapper type
            mMapperType = newMapperType;
        }
        finally
        {
            _loadingSourceBindable--;
        }
    }

    void UnloadMapperState()
    {
        if (mMapper != null)
        {
            _mapperData = MapperData;
            mMapper.SetEditor(null);
        }

        mMapper = null;
    }

    public Type GetMapperType()
    {
        // The first compatible type, ignoring any user choice.
        var mapperTypes = GetCompatibleTypes();
        if (mapperTypes.Length == 0)
            return null;
        return mapperTypes[0];
    }

    public Type[] GetCompatibleTypes()
    {
        // Returns an empty array until both points are resolved, so mapper selection waits for
        // Activate.
        if (mBindableSource == null || _bindingPointTarget == null)
            return new Type[] { };

        var availableTypes = BindingPointBase.GetMatchingTypes(mBindableSource.GetKind(), mBindableSource.GetValueType(), _bindingPointTarget.GetKind(), _bindingPointTarget.GetValueType()).ToArray();
        if (availableTypes == null)
            return new Type[] { };

        return availableTypes;
    }

    /// <summary>
    /// Mirrors LoadSourceBindableState with the target flag false and ResolveHandler for the point
    /// lookup.
    /// </summary>
    void LoadTargetBindableState()
    {
        // Load the target bindable
        _loadingSourceBindable++;
        try
        {
            _bindableTarget = GetSession().GetBindableObject(_targetBindableId);
            if (_bindableTarget != null)
            {
                // Load it
                _bindableTarget = _bindableTarget.WithOptions(this, false);
                TargetBindableData = _bindableTargetData;

                // Load the target binding point
                _targetBindingPointId = _bindableTarget.Translate(_targetBindingPointId);
                _bindingPointTarget = _bindableTarget.ResolveHandler(_targetBindingPointId);
                if (_bindingPointTarget != null)
                {
                    if (mBindingPointTargetType == null || mBindingPointTargetType == _bindingPointTarget.GetType())
                        TargetBindingPointData = _bindingPointTargetData;

                    if (_bindingPointTarget is IEditorHost host)
                        host.SetEditor(this);
                }
            }
        }
        finally
        {
            _loadingSourceBindable--;
        }
    }

    void UnloadTargetBindableState()
    {
        if (_bindableTarget != null)
        {
            _bindableTargetData = TargetBindableData;
            _bindableTarget.Refresh();
        }

        if (_bindingPointTarget != null)
        {
            _bindingPointTargetData = TargetBindingPointData;
            (_bindingPointTarget as IEditorHost)?.Initialize();
        }

        _bindingPointTarget = null;
        _bindableTarget = null;
    }

    public void AddUpdatedHandler(Action handler)
    {
        Updated += handler;
    }

    public void RemoveUpdatedHandler(Action handler)
    {
        Updated -= handler;
    }

    public void AddChangedHandler(Action handler)
    {
        Changed += handler;
    }

    public void RemoveChangedHandler(Action handler)
    {
        Changed -= handler;
    }

    public void RaiseChanged()
    {
        Changed?.Invoke();
    }

    void UpdateSession(bool commitToRecentsList)
    {
        // The commit flag is forwarded unchanged to the rack, and nothing happens when there is no
        // rack.
        GetRack()?.UpdateSessionBinding(commitToRecentsList);
    }

    public void NotifyChanged(bool commitToRecentsList)
    {
        // Changed listeners run before the session is updated.
        RaiseChanged();
        UpdateSession(commitToRecentsList);
    }

    /// <summary>
    /// Used by setters whose change alters the wiring, so the slot rebinds before listeners are
    /// notified.
    /// </summary>
    void ReloadAndNotify(bool commitToRecentsList)
    {
        ReattachTypes();
        NotifyChanged(commitToRecentsList);
    }

    public bool IsRunnable()
    {
        // Requires an owner, the slot's own flag and the owner's enabled state.
        if (GetOwner() == null)
            return false;

        return _cfgEnabled && GetOwner().IsEnabled();
    }

    internal void ReloadIfEnabled()
    {
        // Disabled slots are left untouched.
        if (!_cfgEnabled)
            return;

        ReattachTypes();
        RaiseChanged();
    }

    [Json("groupId")]
    public int GroupID
    {
        // The serialized value always comes from the owner. A value read from JSON is stored in
        // groupIdValue.
        get
        {
            return GetOwner().UniqueId;
        }
        set
        {
            groupIdValue = value;
        }
    }

    public ConfigurableNode GetOwner()
    {
        return _owner;
    }

    public void SetOwner(ConfigurableNode owner)
    {
        // Only clearing the owner fires the owner notifier; setting one does not.
        _owner = owner;
        if (_owner == null)
            GetOwnerNotifier().Invoke();
    }

    public PrioritizedEvent GetOwnerNotifier()
    {
        return _ownerNotifier;
    }

    public TrackCollection GetRack()
    {
        // The rack is the owner's owner, and it is null without an owner.
        return GetOwner()?.GetOwner();
    }

    public RackDocument GetRackSession()
    {
        return GetRack()?.GetSession();
    }

    public string GetSourceBindableId()
    {
        return _sourceBindableId;
    }

    public void SetSourceBindableId(string value)
    {
        // Only an actual change reloads and notifies.
        if (_sourceBindableId != value)
        {
            _sourceBindableId = value;
            ReloadAndNotify(false);
        }
    }

    public string GetSourceBindingPointId()
    {
        return _sourceBindingPointId;
    }

    public void SetSourceBindingPointId(string value)
    {
        if (_sourceBindingPointId != value)
        {
            _sourceBindingPointId = value;
            ReloadAndNotify(false);
        }
    }

    [Json("sourceBindableData", ExcludeIfNull = true)]
    public Dictionary<string, object> SourceBindableData
    {
        // While the bindable is loaded, the getter snapshots it through Json.Format and
        // ParseDictionary, so an empty result becomes null and is left out of the JSON.
        get
        {
            if (_bindableSource != null)
                _sourceBindableData = ParseDictionary(Json.Format(_bindableSource));
            return _sourceBindableData;
        }
        set
        {
            // While the bindable is loaded, null is replaced by an empty dictionary before
            // reparsing, and the cache is cleared because the live object now owns the data.
            if (_bindableSource != null)
            {
                if (value == null)
                    value = new Dictionary<string, object>();
                Json.ReparseInto(_bindableSource, value);
                _sourceBindableData = null;
            }
            else
                _sourceBindableData = value;
        }
    }

    [Json("sourceBindingPointData", ExcludeIfNull = true)]
    public Dictionary<string, object> SourceBindingPointData
    {
        // Same pattern as SourceBindableData, applied to the resolved source binding point.
        get
        {
            if (mBindableSource != null)
                _sourceBindingPointData = ParseDictionary(Json.Format(mBindableSource));
            return _sourceBindingPointData;
        }
        set
        {
            if (mBindableSource != null)
            {
                if (value == null)
                    value = new Dictionary<string, object>();

                Json.ReparseInto(mBindableSource, value);
                _sourceBindingPointData = null;
            }
            else
                _sourceBindingPointData = value;
        }
    }

    /// <summary>
    /// Unloads so the new ids and data are cached, then reloads to the previous mode so the
    /// Load*State methods resolve them and push the data in.
    /// </summary>
    public void LoadSource(string bindableId, string bindableData, string bindingPointId, string bindingPointData)
    {
        var mode = _runMode;
        Load(RunMode.Unloaded);

        _sourceBindableId = bindableId;
        _sourceBindableData = ParseDictionary(bindableData);
        _sourceBindingPointId = bindingPointId;
        _sourceBindingPointData = ParseDictionary(bindingPointData);

        Load(mode);

        NotifyChanged(false);
    }

    public IAliasable GetSourceBindable()
    {
        return _bindableSource;
    }

    public IBindingSource GetSourceBindingPoint()
    {
        return mBindableSource;
    }

    public string DescribeSource()
    {
        // Example: with the source loaded and a child named like the point id, the result is
        // "description - translated child path". Without the loaded source, it is "bindable id -
        // point id".
        if (_sourceBindableId == null && _sourceBindingPointId == null)
            return "-";

        string szBindable = _sourceBindableId;
        string szBindingPoint = _sourceBindingPointId;

        if (_bindableSource != null)
        {
            szBindable = Localizer.Translate(_bindableSource.Description(), null);

            // Resolve id to description
            var p = _bindableSource.GetChildren().FirstOrDefault(x => x.name == _sourceBindingPointId);
            // Only a matching child replaces the raw id.
            if (!p.IsEmpty())
                szBindingPoint = Localizer.Translate(p.path, null);
        }

        // The point's name template has its placeholder replaced by the current text. A null name
        // makes the text null, which then shows as not resolved.
        if (mBindableSource is INameHolder nameHolder)
            szBindingPoint = ReplacePlaceholder(nameHolder.GetName(), StringDecoder.GetString(1410071829), szBindingPoint);

        if (szBindingPoint == null)
            szBindingPoint = Localizer.Translate("<not resolved>", null);

        string result = string.Format("{0} - {1}", szBindable, szBindingPoint);

        // Add modifiers
        if (_modifierFlags != 0)
        {
            var names = new List<string>();
            // Example: flags 5 set bits 0 and 2, giving "... w/ $1+$3". Bits above 3 are not
            // listed.
            for (int i = 0; i < 4; i++)
            {
                if (((int)_modifierFlags & (1 << i)) != 0)
                    names.Add($"${i + 1}");
            }

            result = result + " w/ " + string.Join("+", names);
        }

        // Is it resolved?
        if (mBindableSource == null && _sourceBindingPointId != null)
            return string.Format(Localizer.Translate("Unresolved Binding: {0}", null), result);

        return result ?? "-";
    }

    /// <summary>
    /// Sets the type without reloading anything.
    /// </summary>
    internal void SetMapperType(Type type)
    {
        mMapperType = type;
    }

    public Type GetUserMapperType()
    {
        return _userMapperType;
    }

    /// <summary>
    /// Null means automatic and is compared as the first compatible type. Example: current A, user
    /// picks B with a mapper loaded; the slot suspends, swaps the mapper, discards its data and
    /// restores the mode. Otherwise only the choice is stored, and the cached data is still
    /// discarded.
    /// </summary>
    public void SetUserMapperType(Type type)
    {
        var resolvedType = type;
        if (type == null)
            resolvedType = GetMapperType();

        if (mMapperType != resolvedType && mMapper != null)
        {
            var mode = GetRunMode();
            // Suspending detaches values while keeping both points resolved, so the mapper can be
            // replaced alone.
            Load(RunMode.Suspended);

            UnloadMapperState();
            _userMapperType = type;
            _mapperData = null;
            LoadMapperState();

            Load(mode);
            NotifyChanged(false);
        }
        else
        {
            _userMapperType = type;
            _mapperData = null;
        }
    }

    [Json("currentMapperId")]
    public string mapperId
    {
        // Stored by name, so the type is looked up again by name after loading.
        get { return BindingPointBase.GetNameByType(mMapperType); }
        set { mMapperType = BindingPointBase.GetTypeByName(value); }
    }

    [Json("userMapperId", ExcludeIfNull = true)]
    public string _autoMapper
    {
        get { return BindingPointBase.GetNameByType(_userMapperType); }
        set { _userMapperType = BindingPointBase.GetTypeByName(value); }
    }

    // Modifier flags
    public uint GetWindowId()
    {
        return _modifierFlags;
    }

    public void SetModifierFlags(uint value)
    {
        if (_modifierFlags != value)
        {
            // The flags are part of the sink chain, so a change rebinds.
            _modifierFlags = value;
            ReattachTypes();
            RaiseChanged();
        }
    }

    // Mapper
    [Json("mapperData", ExcludeIfNull = true)]
    public Dictionary<string, object> MapperData
    {
        get
        {
            // A loaded mapper is snapshotted through Json.Reparse, and an empty result becomes
            // null so it is left out of the JSON.
            if (mMapper != null)
            {
                _mapperData = Json.Reparse<Dictionary<string, object>>(mMapper);
                if (_mapperData.Count == 0)
                    _mapperData = null;
            }
            return _mapperData;
        }
        set
        {
            // A loaded mapper takes the data directly, with null replaced by an empty dictionary;
            // otherwise the data is cached for the next LoadMapperState.
            if (mMapper != null)
            {
                if (value == null)
                    value = new Dictionary<string, object>();
                Json.ReparseInto(mMapper, value);
                _mapperData = null;
            }
            else
                _mapperData = value;
        }
    }

    public IPluginSlot GetMapper()
    {
        return mMapper;
    }

    public string DescribeMapper()
    {
        // Without a resolved mapper type the text is "-"; otherwise the type's name, rewritten by
        // the mapper's name template when it has one.
        if (mMapperType == null)
            return "-";

        string desc = BindingPointBase.GetNameByType(mMapperType);

        if (mMapper is INameHolder nameHolder)
            desc = ReplacePlaceholder(nameHolder.GetName(), StringDecoder.GetString(1410071829), desc);

        return desc ?? "-";
    }

    // Targets
    public string GetTargetBindableId()
    {
        return _targetBindableId;
    }

    public void SetTargetBindableId(string value)
    {
        if (_targetBindableId != value)
        {
            // A new target resets the explicit mapper choice to automatic, since compatibility
            // depends on the target; the source setters keep it.
            _targetBindableId = value;
            _userMapperType = null;
            ReloadAndNotify(false);
        }
    }

    public string GetTargetBindingPointId()
    {
        return _targetBindingPointId;
    }

    public void SetTargetBindingPointId(string value)
    {
        if (_targetBindingPointId != value)
        {
            _targetBindingPointId = value;
            _userMapperType = null;
            ReloadAndNotify(false);
        }
    }

    [Json("targetBindableData", ExcludeIfNull = true)]
    public Dictionary<string, object> TargetBindableData
    {
        get
        {
            // Uses Json.Reparse directly, and maps an empty result to null like the mapper data.
            if (_bindableTarget != null)
            {
                _bindableTargetData = Json.Reparse<Dictionary<string, object>>(_bindableTarget);
                if (_bindableTargetData.Count == 0)
                    _bindableTargetData = null;
            }
            return _bindableTargetData;
        }
        set
        {
            if (_bindableTarget != null)
            {
                if (value == null)
                    value = new Dictionary<string, object>();
                Json.ReparseInto(_bindableTarget, value);
                _bindableTargetData = null;
            }
            else
                _bindableTargetData = value;
        }
    }

    [Json("targetBindingPointData", ExcludeIfNull = true)]
    public Dictionary<string, object> TargetBindingPointData
    {
        get
        {
            if (_bindingPointTarget != null)
            {
                _bindingPointTargetData = Json.Reparse<Dictionary<string, object>>(_bindingPointTarget);
                if (_bindingPointTargetData.Count == 0)
                    _bindingPointTargetData = null;
            }
            return _bindingPointTargetData;
        }
        set
        {
            if (_bindingPointTarget != null)
            {
                if (value == null)
                    value = new Dictionary<string, object>();
                Json.ReparseInto(_bindingPointTarget, value);
                _bindingPointTargetData = null;
            }
            else
                _bindingPointTargetData = value;
        }
    }

    public IAliasable GetTargetBindable()
    {
        return _bindableTarget;
    }

    public IBindingTarget GetTargetBindingPoint()
    {
        return _bindingPointTarget;
    }

    public string DescribeTarget()
    {
        // Mirrors DescribeSource but adds no modifier suffix.
        if (_targetBindableId == null && _targetBindingPointId == null)
            return "-";

        string szBindable = _targetBindableId;
        string szBindingPoint = _targetBindingPointId;

        if (_bindableTarget != null)
        {
            szBindable = Localizer.Translate(_bindableTarget.Description(), null);

            // Resolve id to description
            var p = _bindableTarget.GetChildren().FirstOrDefault(x => x.name == _targetBindingPointId);
            if (!p.IsEmpty())
                szBindingPoint = Localizer.Translate(p.path, null);
        }

        if (_bindingPointTarget is INameHolder nameHolder)
            szBindingPoint = ReplacePlaceholder(nameHolder.GetName(), StringDecoder.GetString(1410071829), szBindingPoint);

        if (szBindingPoint == null)
            szBindingPoint = Localizer.Translate("<not resolved>", null);

        string result = string.Format("{0} - {1}", szBindable, szBindingPoint);

        // Is it resolved?
        if (_bindingPointTarget == null && _targetBindingPointId != null)
            return string.Format(Localizer.Translate("Unresolved Binding: {0}", null), result);

        return result ?? "-";
    }

    public bool IsEnabled()
    {
        return _cfgEnabled;
    }

    public void SetEnabled(bool value)
    {
        _cfgEnabled = value;
        // Always reloads, even when the value is unchanged. The commit flag comes from flag 1, the
        // group that carries Enabled in the state methods.
        ReloadAndNotify(_stateManager.HasFlag(1L));
    }

    public bool HasDelay()
    {
        // A post-delay alone does not count as a delay.
        return _schedulerKind != BindingSchedulerKind.None || _preDelay != 0;
    }

    public BindingSchedulerKind GetScheduler()
    {
        return _schedulerKind;
    }

    public void SetScheduler(BindingSchedulerKind kind)
    {
        // Only notifies without rebinding, so the new kind takes effect at the next Bind; the same
        // applies to the delay setters below. Flag 16 is the group that carries the scheduler and
        // delays.
        _schedulerKind = kind;
        NotifyChanged(_stateManager.IsHidden(16L));
    }

    public int GetPreDelay()
    {
        return _preDelay;
    }

    public void SetPreDelay(int ms)
    {
        _preDelay = ms;
        NotifyChanged(_stateManager.IsHidden(16L));
    }

    public int GetPostDelay()
    {
        return _postDelay;
    }

    public void SetPostDelay(int ms)
    {
        _postDelay = ms;
        NotifyChanged(_stateManager.IsHidden(16L));
    }

    public bool GetBlockingDelay()
    {
        return _blockingDelay;
    }

    public void SetBlockingDelay(bool b)
    {
        _blockingDelay = b;
        NotifyChanged(_stateManager.IsHidden(16L));
    }

    public BasicColor Color
    {
        get
        {
            return _slotColor;
        }
        set
        {
            _slotColor = value;
            // Flag 4 is the group that carries the colour in the state methods.
            NotifyChanged(_stateManager.IsHidden(4L));
        }
    }

    public string GetTitle()
    {
        // Returns the user notes.
        return _userNotes;
    }

    public void SetUserNotes(string notes)
    {
        _userNotes = notes;
        // Flag 2 is the group that carries the notes.
        NotifyChanged(_stateManager.IsHidden(2L));
    }

    public int GetTriggerPeriod()
    {
        return _triggerPeriod;
    }

    public void SetTriggerPeriod(int period)
    {
        if (_triggerPeriod != period)
        {
            // The period is part of the sink chain, so a change rebinds.
            _triggerPeriod = period;
            ReloadAndNotify(false);
        }
    }

    string IObjectState<SlotState>.ObjectKindName
    {
        get
        {
            return StringDecoder.GetString(1410071923);
        }
    }

    SlotState IObjectState<SlotState>.SaveState(StateFlags flags)
    {
        // Saves every group whatever the flags. The data properties give live snapshots while
        // loaded. Source ids, bidirectional mode, modifier flags and trigger period are not part
        // of a state.
        return new SlotState()
        {
            Enabled = _cfgEnabled,
            UserNotes = _userNotes,
            SlotColor = _slotColor,
            TargetBindableID = _targetBindableId,
            TargetBindableData = TargetBindableData,
            TargetBindingPointID = _targetBindingPointId,
            TargetBindingPointData = TargetBindingPointData,
            UserMapperID = BindingPointBase.GetNameByType(_userMapperType),
            CurrentMapperID = BindingPointBase.GetNameByType(mMapperType),
            MapperData = MapperData,
            SchedulerKind = _schedulerKind,
            PreDelay = _preDelay,
            PostDelay = _postDelay,
            BlockingDelay = _blockingDelay,
            version = 1,
        };
    }

    void IObjectState<SlotState>.LoadState(SlotState state, StateFlags ctx)
    {
        // Example: a state that differs only in colour, merged with flag 4, causes no unload; the
        // colour is set, Load(mode) only reassigns, and listeners are notified.
        var mode = _runMode;
        bool rebindRequired = false;
        if (ctx.WillMerge(1L) && _cfgEnabled != state.Enabled)
        {
            Load(RunMode.Unloaded);
            rebindRequired = true;
            _cfgEnabled = state.Enabled;
        }

        // Must rebind if broken or fixed
        if (IsRunnable() != _healthy)
        {
            Load(RunMode.Unloaded);
            rebindRequired = true;
        }

        if (ctx.WillMerge(2L) && _userNotes != state.UserNotes)
        {
            rebindRequired = true;
            _userNotes = state.UserNotes;
        }
        if (ctx.WillMerge(4L) && _slotColor != state.SlotColor)
        {
            rebindRequired = true;
            _slotColor = state.SlotColor;
        }

        if (ctx.WillMerge(8L))
        {
            // Compares against the cached dictionaries and the mapper type names, not the live
            // objects.
            if (_targetBindableId != state.TargetBindableID ||
                !SameData(_bindableTargetData, state.TargetBindableData) ||
                _targetBindingPointId != state.TargetBindingPointID ||
                !SameData(_bindingPointTargetData, state.TargetBindingPointData) ||
                BindingPointBase.GetNameByType(_userMapperType) != state.UserMapperID ||
                BindingPointBase.GetNameByType(mMapperType) != state.CurrentMapperID ||
                !SameData(_mapperData, state.MapperData)
                )
            {
                rebindRequired = true;
                // Unloads before assigning so that the reload resolves the new ids and pushes in
                // the new data.
                Load(RunMode.Unloaded);
                _targetBindableId = state.TargetBindableID;
                _bindableTargetData = state.TargetBindableData;
                _targetBindingPointId = state.TargetBindingPointID;
                _bindingPointTargetData = state.TargetBindingPointData;
                mMapperType = BindingPointBase.GetTypeByName(state.CurrentMapperID);
                _userMapperType = BindingPointBase.GetTypeByName(state.UserMapperID);
                _mapperData = state.MapperData;
            }
        }
        if (ctx.WillMerge(16L))
        {
            if (_schedulerKind != state.SchedulerKind ||
                _preDelay != state.PreDelay ||
                _postDelay != state.PostDelay ||
                _blockingDelay != state.BlockingDelay)
            {
                rebindRequired = true;
                Load(RunMode.Unloaded);
                _schedulerKind = state.SchedulerKind;
                _preDelay = state.PreDelay;
                _postDelay = state.PostDelay;
                _blockingDelay = state.BlockingDelay;
            }
        }

        // Restores the mode from before the call. If nothing was unloaded, this only reassigns the
        // mode.
        Load(mode);

        // Listeners are notified only when some merged group actually changed or a rebind was
        // forced.
        if (rebindRequired)
            NotifyChanged(false);
    }

    /// <summary>
    /// Copies only the groups selected by ctx. The dictionaries are assigned by reference, so both
    /// states share them afterwards.
    /// </summary>
    void IObjectState<SlotState>.MergeStates(SlotState to, SlotState from, StateFlags ctx)
    {
        if (ctx.WillMerge(1L))
            to.Enabled = from.Enabled;
        if (ctx.WillMerge(2L))
            to.UserNotes = from.UserNotes;
        if (ctx.WillMerge(4L))
            to.SlotColor = from.SlotColor;
        if (ctx.WillMerge(8L))
        {
            to.TargetBindableID = from.TargetBindableID;
            to.TargetBindableData = from.TargetBindableData;
            to.TargetBindingPointID = from.TargetBindingPointID;
            to.TargetBindingPointData = from.TargetBindingPointData;
            to.UserMapperID = from.UserMapperID;
            to.CurrentMapperID = from.CurrentMapperID;
            to.MapperData = from.MapperData;
        }
        if (ctx.WillMerge(16L))
        {
            to.SchedulerKind = from.SchedulerKind;
            to.PreDelay = from.PreDelay;
            to.PostDelay = from.PostDelay;
            to.BlockingDelay = from.BlockingDelay;
        }
    }

    void IObjectState<SlotState>.SetModified(bool commitToRecentsList)
    {
        GetRackSession()?.MarkModified(commitToRecentsList, ModifySource.BindingContext);
    }

    SlotState IObjectState<SlotState>.ConvertExternalState(object json)
    {
        // A dictionary with the key customBindingExpression is converted through MidiBinding;
        // anything else is reparsed directly as a SlotState.
        var dict = json as IDictionary<string, object>;
        if (dict != null && dict.ContainsKey("customBindingExpression"))
            return new MidiBinding().ApplyStateToRecord(this, json);

        return Json.Reparse<SlotState>(json);
    }

    public string GetId()
    {
        return string.Format(StringDecoder.GetString(1410071954), uniqueId);
    }

    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        // Each id matches a flag group used by LoadState and MergeStates: 1 enable, 2 notes, 16
        // scheduler and delays, 4 colour, 8 target and mapper.
        yield return new IdNamePair(1L, Localizer.Translate(StringDecoder.GetString(1410057632), null));
        yield return new IdNamePair(2L, Localizer.Translate(StringDecoder.GetString(1410057224), null));
        yield return new IdNamePair(16L, Localizer.Translate(StringDecoder.GetString(1410057789), null));
        yield return new IdNamePair(4L, Localizer.Translate(StringDecoder.GetString(1410071096), null));
        yield return new IdNamePair(8L, Localizer.Translate(StringDecoder.GetString(1410057555), null));
    }

    ISequence ISourceBundle.GetSequence()
    {
        return _stateManager;
    }

    string ISourceBundle.GetName4()
    {
        return Localizer.Translate(StringDecoder.GetString(1410071923), null);
    }

    RackDocument ISourceBundle.GetStream()
    {
        return GetRackSession();
    }

    public bool MatchesBindable(IAliasable bindable)
    {
        // Matches when either id equals the bindable's title or appears among its aliases.
        if (GetSourceBindableId() == bindable.Title() || bindable.Aliases.Contains(GetSourceBindableId()))
            return true;

        if (GetTargetBindableId() == bindable.Title() || bindable.Aliases.Contains(GetTargetBindableId()))
            return true;

        return false;
    }

    /// <summary>
    /// Only an exact match renames, and an empty oldId never matches. Example: current "A", old
    /// "A", new "B" gives "B". A null newId yields null and is treated by callers as no rename.
    /// </summary>
    static bool TryRename(string current, string oldId, string newId, out string result)
    {
        result = null;
        if (string.IsNullOrEmpty(oldId))
            return false;

        if (current == oldId)
        {
            result = newId;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Renames the live source and target ids and every saved state's target id, recording the old
    /// values for UndoRename. Adds at most one change per slot, and does not reload the resolved
    /// objects.
    /// </summary>
    internal void RenameBindableIds(string oldId, string newId, List<RenameChange> changes)
    {
        RenameChange change = null;

        TryRename(GetSourceBindableId(), oldId, newId, out string newSourceId);
        TryRename(GetTargetBindableId(), oldId, newId, out string newTargetId);
        if (newSourceId != null || newTargetId != null)
        {
            change = new RenameChange();
            change.slot = this;
            if (newSourceId != null)
            {
                change.oldSourceBindableId = GetSourceBindableId();
                _sourceBindableId = newSourceId;
            }
            if (newTargetId != null)
            {
                change.oldTargetBindableId = GetTargetBindableId();
                _targetBindableId = newTargetId;
            }
            RaiseChanged();
        }

        // Saved states hold only target ids, so only those are renamed here.
        foreach (var entry in _stateManager.GetStateMap())
        {
            TryRename(entry.Value.TargetBindableID, oldId, newId, out string newStateTargetId);
            if (newStateTargetId != null)
            {
                if (change == null)
                {
                    change = new RenameChange();
                    change.slot = this;
                }
                if (change.oldStateTargetIds == null)
                    change.oldStateTargetIds = new Dictionary<long, string>();

                change.oldStateTargetIds.Add(entry.Key, entry.Value.TargetBindableID);
                entry.Value.TargetBindableID = newStateTargetId;
            }
        }

        if (change != null)
            changes.Add(change);
    }

    /// <summary>
    /// Restores each recorded value. States that are no longer in the map are skipped.
    /// </summary>
    internal void UndoRename(RenameChange change)
    {
        if (change.oldSourceBindableId != null)
            _sourceBindableId = change.oldSourceBindableId;

        if (change.oldTargetBindableId != null)
            _targetBindableId = change.oldTargetBindableId;

        if (change.oldStateTargetIds != null)
        {
            foreach (var entry in change.oldStateTargetIds)
            {
                if (_stateManager.GetStateMap().TryGetValue(entry.Key, out SlotState state))
                    state.TargetBindableID = entry.Value;
            }
        }

        // RenameBindableIds always sets change.slot to the slot that recorded the change.
        change.slot.RaiseChanged();
    }

    /// <summary>
    /// Listeners run first, then the owner is told its expanded view changed.
    /// </summary>
    void RaiseUpdated()
    {
        Updated?.Invoke();
        GetOwner()?.RaiseExpandedChanged();
    }

    string DescribeInstance()
    {
        return $"{GetRackSession().GetDisplayName()} - {uniqueId}  [{DescribeSource()}  |  {DescribeTarget()}]";
    }

    string DescribeInstanceReverse()
    {
        return $"{GetRackSession().GetDisplayName()} - {uniqueId}  [{DescribeSource()}{StringDecoder.GetString(1410072001)}{DescribeTarget()}]";
    }

    /// <summary>
    /// Chooses one of four message layouts, depending on the direction and on whether a second
    /// value is included.
    /// </summary>
    internal void LogValue(bool reverse, object value, bool single, object other)
    {
        if (reverse)
        {
            if (single)
            {
                AppLogger.Log($"{StringDecoder.GetString(1410072012)}{DescribeInstanceReverse()}{StringDecoder.GetString(1410072037)}{value}{StringDecoder.GetString(1410072052)}");
                return;
            }
            AppLogger.Log($"{StringDecoder.GetString(1410072012)}{DescribeInstanceReverse()}{StringDecoder.GetString(1410072037)}{value}{StringDecoder.GetString(1410071556)}{other}");
            return;
        }

        if (single)
        {
            AppLogger.Log($"{StringDecoder.GetString(1410071574)}{DescribeInstance()}{StringDecoder.GetString(1410072037)}{value}{StringDecoder.GetString(1410072052)}");
            return;
        }
        AppLogger.Log($"{StringDecoder.GetString(1410071574)}{DescribeInstance()}{StringDecoder.GetString(1410072037)}{value}{StringDecoder.GetString(1410071556)}{other}");
    }

    /// <summary>
    /// An editor counts as open exactly when the slot is connected.
    /// </summary>
    bool IPluginEditor.IsOpen() => IsConnected();

    void IPluginEditor.SetRange(double value, bool flag, double other)
    {
        // Both range callbacks log in the forward direction.
        LogValue(false, value, flag, other);
    }

    void IPluginEditor.SetObjectRange(object value, bool flag, object other)
    {
        LogValue(false, value, flag, other);
    }

    /// <summary>
    /// Reacts to edits from the source, target or mapper. A running slot is suspended first. When
    /// the sender is not the mapper, the mapper is kept if its type is still compatible; otherwise
    /// it is replaced. The original mode is then restored.
    /// </summary>
    void IPluginEditor.SetValue(object sender, bool modified)
    {
        // Does the event reflect the current source/dest?
        if (_loadingSourceBindable != 0)
            return;

        // Check run mode
        var curentRunMode = _runMode;
        if (_runMode == RunMode.Running)
            Load(RunMode.Suspended);

        if (sender != mMapper)
        {
            var validTypes = GetCompatibleTypes();
            if (validTypes != null && validTypes.Contains(mMapperType))
            {
                if (mMapper != null)
                {
                    // Re-registers this slot as the editor on the existing mapper.
                    mMapper.SetEditor(null);
                    mMapper.SetEditor(this);
                }
            }
            else
            {
                if (mMapper != null)
                    UnloadMapperState();

                // After the suspend above, the mode is Unloaded only if it started that way, and
                // then no mapper is loaded.
                if (_runMode != RunMode.Unloaded)
                    LoadMapperState();
            }
        }

        // Turn back on if running
        Load(curentRunMode);

        // Notify modified
        if (modified)
        {
            // The change is committed to the recents list only when the target sent it and flag
            // group 8 is hidden.
            bool writeBack = sender == _bindingPointTarget && _stateManager.IsHidden(8L);
            NotifyChanged(writeBack);
        }
    }

    IBindingSource IPluginEditor.GetHost()
    {
        return mBindableSource;
    }

    IBindingTarget IPluginEditor.GetTarget()
    {
        return _bindingPointTarget;
    }

    static string ReplacePlaceholder(string format, string placeholder, string value)
    {
        // A null template gives null, which callers show as unresolved or "-".
        if (format == null)
            return null;

        return format.Replace(placeholder, value);
    }

    public void SendValue(double value)
    {
        // The port takes precedence; the true flag distinguishes these sends from PushValue's.
        if (_port != null)
        {
            _port.NotifyChanged(true, value);
            return;
        }

        mMapper?.SetVolume(true, value);
    }

    public Action GetCloseAction()
    {
        // Offers the source's completion action only when the target has a binding source and no
        // delay wrapper is active.
        if (_bindingPointTarget.HasBindingSource() && _scheduler == null)
            return mBindableSource.GetCompletionAction();

        return null;
    }

    public static Dictionary<string, object> ParseDictionary(string json)
    {
        // Null and empty both give null, so ExcludeIfNull leaves empty data out of the JSON.
        if (json == null)
            return null;

        var parsed = Json.Parse<Dictionary<string, object>>(json);
        if (parsed.Count == 0)
            return null;

        return parsed;
    }

    public static bool SameData(Dictionary<string, object> a, Dictionary<string, object> b)
    {
        // Two nulls are equal, and null versus an empty dictionary is not. Two non-null
        // dictionaries are compared by their JSON text.
        if (a == null && b == null)
            return true;

        if (a == null || b == null)
            return false;

        return Json.Format(a) == Json.Format(b);
    }

    public ToggleState GetDirection()
    {
        // Enabled or Disabled comes from the source's flag; NotAvailable is returned when the
        // source is not flagged or is missing.
        var flagged = mBindableSource as IFlagged;
        if (flagged != null)
        {
            if (!flagged.GetFlag())
                return ToggleState.Disabled;

            return ToggleState.Enabled;
        }

        return ToggleState.NotAvailable;
    }

    public void SetDirection(ToggleState state)
    {
        // Any state other than Enabled clears the flag. The call is ignored when the source has no
        // flag.
        var flagged = mBindableSource as IFlagged;
        if (flagged != null)
        {
            flagged.SetFlag(state == ToggleState.Enabled);
        }
    }

    void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
    {
        // Convert old IDs
        if (_sourceBindableId == "~")
            _sourceBindableId = "#";
        if (_targetBindableId == "~")
            _targetBindableId = "#";
    }

    Type ResolveMapperType()
    {
        // Example: user type B with compatible types [A, B] gives B. User type C with [A, B]
        // clears the choice and gives A. With no compatible types, the choice is cleared and the
        // result is null.
        var mapperTypes = GetCompatibleTypes();

        // Explicit mapper?
        if (_userMapperType != null && EnumerableExtensions2.IndexOfElement(mapperTypes, _userMapperType) >= 0)
            return _userMapperType;

        // Otherwise automatic..
        _userMapperType = null;
        if (mapperTypes.Length == 0)
            return null;
        return mapperTypes[0];
    }

    public sealed class EmptyBindingArgs
    {
    }

    /// <summary>
    /// Records what a rename changed; a null field means that id was not renamed.
    /// </summary>
    internal sealed class RenameChange
    {
        public BindingSlot slot;
        public string oldSourceBindableId;
        public string oldTargetBindableId;
        public Dictionary<long, string> oldStateTargetIds;
    }

    /// <summary>
    /// One saved snapshot of a slot. Its target id key is targetBindableId, while the slot itself
    /// serializes the same id as targetBindable.
    /// </summary>
    public sealed class SlotState : BehaviourSettings
    {
        /// <summary>
        /// SaveState always writes 1.
        /// </summary>
        [Json("version")] public int version;

        [Json("enabled")] public bool Enabled;
        [Json("userNotes")] public string UserNotes;
        [Json("slotColor")] public BasicColor SlotColor;

        [Json("targetBindableId")] public string TargetBindableID;
        [Json("targetBindableData")] public Dictionary<string, object> TargetBindableData;
        [Json("targetBindingPointId")] public string TargetBindingPointID;
        [Json("targetBindingPointData")] public Dictionary<string, object> TargetBindingPointData;
        [Json("currentMapperId")] public string CurrentMapperID;
        [Json("userMapperId", ExcludeIfNull = true)] public string UserMapperID;
        [Json("mapperData")] public Dictionary<string, object> MapperData;

        [Json("scheduler")] public BindingSchedulerKind SchedulerKind;
        [Json("preDelay")] public int PreDelay;
        [Json("postDelay")] public int PostDelay;
        [Json("blockingDelay")] public bool BlockingDelay;
    }
}
