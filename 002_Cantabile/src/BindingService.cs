/*
 * Serves the bindings request API over an HTTP router. Clients can list binding points, describe
 * one, query or invoke it once, prepare it for repeated invokes by id, or watch it for change
 * events. Each request turns a bindable id and binding point id into a new BindingSubscription
 * through ResolveBinding. Watched and prepared subscriptions are kept per connection in
 * dictionaries keyed by ids from increasing counters. Watched subscriptions call back through
 * IUpdateSink.Publish, which sends a watchInfo event to the client. Closing the connection
 * unsubscribes and clears every watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Cantabile.Bindings;

using Topten.JsonKit;

// A request handler that implements the bindings request API
internal sealed class BindingService : HttpRouter, BindingService.IUpdateSink
{
    /// <summary>
    /// Next id given out by /watch. It starts at 1 and is only incremented, so watch ids are not
    /// repeated within a connection.
    /// </summary>
    long _nextWatchId = 1;

    // Map of active watchers
    Dictionary<long, BindingSubscription> _watchers = new Dictionary<long, BindingSubscription>();

    /// <summary>
    /// Next id given out by /prepare, counted separately from the watch ids.
    /// </summary>
    long _nextPrepareId = 1;

    /// <summary>
    /// Prepared subscriptions keyed by prepare id, so /preparedInvoke can send values repeatedly
    /// without resolving the binding each time.
    /// </summary>
    Dictionary<long, BindingSubscription> _prepared = new Dictionary<long, BindingSubscription>();

    public override void OnEnter()
    {
        base.OnEnter();
    }

    // Cleanup waatchers when connection is closed
    public override void OnClose()
    {
        // Detach all watchers
        foreach (var watcher in _watchers.Values)
        {
            // Detaches each subscription from its binding point so it stops publishing to this
            // router once the connection is gone.
            watcher.Unsubscribe();
        }
        // Cleared after the loop because removing entries inside the foreach would invalidate the
        // enumerator.
        _watchers.Clear();

        // Call base
        base.OnClose();
    }

    // Send value changes of watched bindings to the client
    void IUpdateSink.Publish(long watchId, object value)
    {
        // The payload pairs the id returned by /watch with the new value so the client can match
        // the event to its watch.
        SendEvent("watchInfo", new
        {
            WatchID = watchId,
            Value = value
        });
    }

    // URI for available bindings path
    [PlaylistLabel]
    [Name("/availableBindingPoints")]
    object PathAvailableBindingPoints()
    {
        // ToArray forces the lazy GetBindings enumeration at this point.
        return GetBindings().ToArray();
    }

    // URI for binding info
    [PlaylistLabel]
    [Name("/bindingPointInfo")]
    object PathBindingPointInfo(string bindableId, string bindingPointId, bool source, object bindableParams = null, object bindingPointParams = null)
    {
        // The same source flag picks how the point is resolved and which info the descriptor
        // reads, so the two always agree.
        return new BindingPointDescriptor(ResolveBinding(bindableId, bindingPointId, source, bindableParams, bindingPointParams).GetBindingPoint(), source);
    }

    // URI for invoking command
    [SwitchToCommandDescriptor]
    [Name("/invoke")]
    void PathInvoke(string bindableId, string bindingPointId, object value = null, object bindableParams = null, object bindingPointParams = null)
    {
        // Find binding
        var watcher = ResolveBinding(bindableId, bindingPointId, false, bindableParams, bindingPointParams);

        // Try to update the value
        watcher.SendValue(value);
    }

    // URI for preparing a binding
    [SwitchToCommandDescriptor]
    [Name("/prepare")]
    object PathPrepare(string bindableId, string bindingPointId, object bindableParams = null, object bindingPointParams = null)
    {
        // Prepare, unprepare, preparedInvoke, watch and unwatch all reject the request unless
        // IsConnected reports a live connection.
        if (!IsConnected())
            throw new InvalidOperationException("Operation only valid for live controllers");

        // Find binding
        var watcher = ResolveBinding(bindableId, bindingPointId, false, bindableParams, bindingPointParams);
        // Stored under the current counter value, which is then incremented while the response is
        // built. The returned PrepareID therefore equals the stored key, and Add never meets a
        // duplicate.
        _prepared.Add(_nextPrepareId, watcher);

        // Return the prepareID
        return new { PrepareID = _nextPrepareId++ };
    }

    // URI for unpreparing a binding
    [SwitchToCommandDescriptor]
    [Name("/unprepare")]
    void PathUnprepare(long prepId)
    {
        if (!IsConnected())
            throw new InvalidOperationException("Operation only valid for live controllers");

        // Find watcher
        BindingSubscription watcher;
        // An unknown id is reported as an error rather than ignored.
        if (!_prepared.TryGetValue(prepId, out watcher))
            throw new InvalidOperationException($"A prepared binding with the id '{prepId}' was not found");

        // Remove it
        _prepared.Remove(prepId);
    }

    // URI for invoking command
    [SwitchToCommandDescriptor]
    [Name("/preparedInvoke")]
    void PathPreparedInvoke(long prepId, object value = null)
    {
        if (!IsConnected())
            throw new InvalidOperationException("Operation only valid for live controllers");

        // Find watcher
        BindingSubscription watcher;
        // The subscription was resolved as a target at prepare time, so this only has to convert
        // and send the value.
        if (!_prepared.TryGetValue(prepId, out watcher))
            throw new InvalidOperationException($"A prepared binding with the id '{prepId}' was not found");

        // Perform invoke
        watcher.SendValue(value);
    }

    // URI for single shot query
    [SwitchToCommandDescriptor]
    [Name("/query")]
    object PathQuery(string bindableId, string bindingPointId, object bindableParams = null, object bindingPointParams = null)
    {
        // Find binding
        var watcher = ResolveBinding(bindableId, bindingPointId, true, bindableParams, bindingPointParams);

        // Return result
        return new { Value = watcher.ReadValue() };
    }

    // URI for watching a value
    [SwitchToCommandDescriptor]
    [Name("/watch")]
    object PathWatch(string bindableId, string bindingPointId, object bindableParams = null, object bindingPointParams = null)
    {
        // Watching needs a live connection because change events are pushed back over it.
        if (!IsConnected())
            throw new InvalidOperationException("Operation only valid for live controllers");

        // Create watcher
        var w = ResolveBinding(bindableId, bindingPointId, true, bindableParams, bindingPointParams);
        // Registers this router as the sink, so later value changes arrive at IUpdateSink.Publish.
        w.Subscribe(this);

        // Store it
        w.SetWatchId(_nextWatchId++);
        // Keyed by the same id the subscription passes to Publish, so events and /unwatch refer to
        // the same entry.
        _watchers.Add(w.GetWatchId(), w);

        // The response includes the value read right away, so the client has a starting value
        // before any change event.
        return new
        {
            WatchID = w.GetWatchId(),
            Value = w.ReadValue()
        };
    }

    // URI for unwatching a value
    [SwitchToCommandDescriptor]
    [Name("/unwatch")]
    void PathUnwatch(long watchId)
    {
        if (!IsConnected())
            throw new InvalidOperationException("Operation only valid for live controllers");

        // Find watcher
        BindingSubscription watcher;
        // An unknown watch id is an error; a known one is unsubscribed before it is removed.
        if (!_watchers.TryGetValue(watchId, out watcher))
            throw new InvalidOperationException($"A watcher with the id '{watchId}' was not found");

        // Detach it
        watcher.Unsubscribe();

        // Remove it
        _watchers.Remove(watchId);
    }

    // Support class to represent returned binding info
    private sealed class BindingPointDescriptor
    {
        // Constructor
        public BindingPointDescriptor(IBindingPoint bindingPoint, bool providesValue)
        {
            // Store properties
            _bindingPoint = bindingPoint;

            // Get binding point info
            if (providesValue)
            {
                // A source reads its info through IBindingSource and a target through
                // IBindingTarget. The flag must match how the point was resolved in
                // ResolveBinding.
                _bpi = (bindingPoint as IBindingSource).BindingPointInfo;
            }
            else
            {
                _bpi = (bindingPoint as IBindingTarget).BindingPointInfo;
            }
        }

        /// <summary>
        /// Serialised from the target's Title, the same value ResolveBinding matches bindableId
        /// against.
        /// </summary>
        [Json("bindableId")]
        public string BindableId => _bindingPoint.GetTarget().Title();
        IBindingPoint _bindingPoint;


        [Json("bindingPointId")]
        public string BindingPointId => _bpi.name;

        /// <summary>
        /// Joins the target description and the info path with a dot, in the same format
        /// GetBindings uses.
        /// </summary>
        [Json("displayName")]
        public string DisplayName => _bindingPoint.GetTarget().Description() + "." + _bpi.path;
        ResourceEntry _bpi;

        [Json("kind")]
        public BindingPointKind Kind => _bindingPoint.GetKind();

        [Json("bindableParams")]
        public object BindableParams
        {
            // Lists the bindable's Json-keyed members as (key, type name) pairs, telling clients
            // which bindableParams they may send.
            get { return GetParameterDescriptors(_bindingPoint.GetTarget()); }
        }

        [Json("bindingPointParams")]
        public object BindingPointParams
        {
            // The same listing for the binding point itself, describing the bindingPointParams.
            get { return GetParameterDescriptors(_bindingPoint); }
        }

        [Json("valueFormat", ExcludeIfNull = true)]
        public object ValueFormat
        {
            get
            {
                // Value-only fields return null for other kinds, and ExcludeIfNull then leaves
                // them out of the JSON.
                if (Kind != BindingPointKind.Value)
                    return null;

                var vbp = _bindingPoint as IAudioHost;
                return vbp.GetValueType();
            }
        }

        [Json("valueMin", ExcludeIfNull = true)]
        public object ValueMin
        {
            get
            {
                if (Kind != BindingPointKind.Value)
                    return null;

                var vbp = _bindingPoint as IAudioHost;
                // Minimum and maximum come from the route reported for the point.
                return vbp.GetRoute().Min;
            }
        }

        [Json("valueMax", ExcludeIfNull = true)]
        public object ValueMax
        {
            get
            {
                if (Kind != BindingPointKind.Value)
                    return null;

                var vbp = _bindingPoint as IAudioHost;
                return vbp.GetRoute().Max;
            }
        }
    }

    /// <summary>
    /// Implements the editor and volume-control interfaces so it can be handed to a binding point
    /// as its bound client; only SetVolume and SetValue(bool, object) do anything, forwarding
    /// changes to the sink.
    /// </summary>
    public sealed class BindingSubscription : IPluginEditor, IVolumeControl
    {
        /// <summary>
        /// Id set by /watch and sent with every published value. It stays 0 until SetWatchId is
        /// called.
        /// </summary>
        long _watchId;

        IAliasable bindable;
        IBindingPoint bindingPoint;
        /// <summary>
        /// Initialize sets only one of this and commandBindingPoint, depending on the source flag;
        /// the other stays null.
        /// </summary>
        IBindingSource valueBindingPoint;
        IBindingTarget commandBindingPoint;
        /// <summary>
        /// Sink set by Subscribe and cleared by Unsubscribe.
        /// </summary>
        IUpdateSink handler;

        public BindingSubscription()
        {
        }

        public string GetTitle()
        {
            return null;
        }

        public bool IsOpen()
        {
            return false;
        }

        public Action GetCloseAction()
        {
            return null;
        }

        public IBindingSource GetHost()
        {
            return valueBindingPoint;
        }

        public IBindingTarget GetTarget()
        {
            return commandBindingPoint;
        }

        public void SetValue(object value, bool flag)
        {
        }

        public void SetRange(double min, bool flag, double max)
        {
        }

        public void SetObjectRange(object min, bool flag, object max)
        {
        }

        public void SetStatus(bool flag, string status)
        {
        }

        public uint GetWindowId()
        {
            return 0;
        }

        public long GetWatchId()
        {
            return _watchId;
        }

        public void SetWatchId(long watchId)
        {
            _watchId = watchId;
        }

        /// <summary>
        /// Converts the incoming value to suit the target's kind and applies it through SetVolume
        /// or SetValue. Conversion failures become InvalidOperationException.
        /// </summary>
        public void SendValue(object value)
        {
            // Special case null to string
            if (value is string && string.IsNullOrWhiteSpace(value as string))
            {
                // A blank or whitespace string counts as no value. A switch then toggles, and a
                // value falls back to 0.
                value = null;
            }

            // Issue command
            switch (commandBindingPoint.GetKind())
            {
                case BindingPointKind.Command:
                    {
                        // A command ignores the value and always fires with 1.
                        commandBindingPoint.SetVolume(true, 1);
                        break;
                    }

                case BindingPointKind.Switch:
                {
                    bool asBool;
                    // With no value the switch toggles: a current value below 0.5 becomes 1,
                    // anything else becomes 0.
                    if (value==null)
                        asBool = commandBindingPoint.GetVolume() < 0.5;
                    else
                    {
                        try
                        {
                            // Convert.ToBoolean accepts bools, numbers (0 is false, any other
                            // number is true) and the strings True and False.
                            asBool = System.Convert.ToBoolean(value);
                        }
                        catch
                        {
                            throw new InvalidOperationException("UpdateValue value could not be converted to correct type (should be bool or 0/1)");
                        }
                    }
                    commandBindingPoint.SetVolume(true, asBool ? 1 : 0);
                    break;
                }

                case BindingPointKind.Value:
                    float asFloat;
                    try
                    {
                        // A null value becomes "0", so a missing value sets 0. Otherwise
                        // Convert.ToSingle handles numbers and numeric strings, for example "0.75"
                        // gives 0.75f.
                        asFloat = System.Convert.ToSingle(value??"0");
                    }
                    catch
                    {
                        throw new InvalidOperationException("UpdateValue value could not be converted to float");
                    }
                    commandBindingPoint.SetVolume(true, asFloat);
                    break;

                case BindingPointKind.Object:
                    // An object value is passed through unchanged, null included.
                    commandBindingPoint.SetValue(true, value);
                    break;

                default:
                    throw new InvalidOperationException("Unknown binding point kind");
            }
        }

        public object ReadValue()
        {
            try
            {
                // Reads from the source side, so it needs a subscription resolved with source
                // true, as /query and /watch do.
                var bp = GetHost();

                // Check if we can read it
                if (!bp.CanRead())
                    return null;

                // Return current value
                switch (bp.GetKind())
                {
                    case BindingPointKind.Command:
                        return null;

                    case BindingPointKind.Switch:
                        // A switch reads back as a bool, using the same 0.5 threshold that
                        // SendValue uses when toggling.
                        return bp.GetVolume() >= 0.5;

                    case BindingPointKind.Value:
                        return bp.GetVolume();

                    case BindingPointKind.Object:
                        return bp.GetDefaultValue();

                    default:
                        throw new InvalidOperationException("Unknown binding point kind");
                }
            }
            catch (ConfigurationException2)
            {
                // A ConfigurationException2 raised while reading is turned into a null value
                // instead of failing the request.
                return null;
            }
        }

        public IBindingPoint GetBindingPoint()
        {
            return bindingPoint;
        }

        /// <summary>
        /// Keeps the bindable and the point. The source flag decides whether the point is kept as a
        /// source for reading and watching or as a target for sending values.
        /// </summary>
        public void Initialize(IAliasable bindable, IBindingPoint b, bool source)
        {
            this.bindable = bindable;
            bindingPoint = b;
            if (source)
            {
                this.valueBindingPoint = b as IBindingSource;
            }
            else
            {
                this.commandBindingPoint = b as IBindingTarget;
            }
        }

        /// <summary>
        /// Needs a source subscription. The sink receives values tagged with this subscription's
        /// watch id.
        /// </summary>
        public void Subscribe(IUpdateSink sink)
        {
            // Store handler
            handler = sink;

            // Attach binding point value changed handler
            (valueBindingPoint as IEditorHost)?.SetEditor(this);
            // Binding attaches this object as the client, so later value changes come back through
            // SetVolume or SetValue and reach the sink.
            valueBindingPoint.Bind(this, 0);
        }

        public void Unsubscribe()
        {
            // Undoes Subscribe by unbinding and reinitialising the editor host, then drops both
            // references so no further Publish can reach the old sink.
            valueBindingPoint.Bind(null, 0);
            (valueBindingPoint as IEditorHost)?.Initialize();
            valueBindingPoint = null;
            handler = null;
        }

        public double GetVolume()
        {
            return 0;
        }

        /// <summary>
        /// Numeric changes take the same path as object changes, so both reach the sink through
        /// SetValue.
        /// </summary>
        public void SetVolume(bool rate, double value)
        {
            SetValue(rate, value);
        }

        public void SetValue(bool rate, object value)
        {
            // Published with the watch id current at the time of the change.
            handler.Publish(GetWatchId(), value);
        }
    }

    /// <summary>
    /// Finds the first bindable whose Title equals bindableId and wraps it with WithOptions around
    /// a new subscription. It applies bindableParams, then finds the point by alias for sources or
    /// by handler for targets. Finally it applies bindingPointParams and initialises the
    /// subscription. Both params must be JSON objects (dictionaries) or null.
    /// </summary>
    internal BindingSubscription ResolveBinding(string bindableId, string bindingPointId, bool source, object bindableParams, object bindingPointParams)
    {
        // Find the bindable
        var bindable = ((IBindableObjectProvider)AppHost.GetInstance()).BindableObjects().FirstOrDefault(x => x.Title() == bindableId);

        // Check found
        if (bindable == null)
            throw new InvalidOperationException($"Failed to find bindable: {bindableId} ({source})");

        // Create a binding
        var binding = new BindingSubscription();
        // From here on the wrapped bindable is used, so params and the point lookup act on it.
        bindable = bindable.WithOptions(binding, source);

        // Source params?
        if (bindableParams!=null)
        {
            var d = bindableParams as IDictionary<string, object>;
            if (d==null)
                throw new InvalidOperationException("Bindable params must be json object");
            // Writes the JSON values onto the bindable's members before the point lookup, so the
            // lookup sees the configured bindable.
            Json.ReparseInto(bindable, (IDictionary<string,object>)bindableParams); 
        }

        // Find binding
        IBindingPoint b;
        if (source)
        {
            // Sources are resolved by FindAlias and targets by ResolveHandler; either returning
            // null is an error.
            b = bindable.FindAlias(bindingPointId);
        }
        else
        {
            b = bindable.ResolveHandler(bindingPointId);
        }

        if (b == null)
            throw new InvalidOperationException($"Failed to find binding point: {bindableId}.{bindingPointId} ({source})");

        // Target params?
        if (bindingPointParams != null)
        {
            var d = bindingPointParams as IDictionary<string, object>;
            if (d == null)
                throw new InvalidOperationException("Binding point params must be json object");
            Json.ReparseInto(b, (IDictionary<string, object>)bindingPointParams);
        }

        // Setup the binding
        binding.Initialize(bindable, b, source);

        return binding;
    }

    /// <summary>
    /// Lazily yields one anonymous entry for each child of each bindable the app host provides.
    /// </summary>
    IEnumerable<object> GetBindings()
    {
        // Enumerate bindables
        foreach (var bindable in ((IBindableObjectProvider)AppHost.GetInstance()).BindableObjects())
        {
            // Enumerate binding points
            foreach (var bp in bindable.GetChildren())
            {
                // Each flag is true only when every bit of that ItemKind value is set in the
                // child's data.
                yield return new
                {
                    BindableID = bindable.Title(),
                    BindingPointID = bp.name,
                    DisplayName = bindable.Description() + "." + bp.path,
                    IsPersistent = (bp.data & ItemKind.PersistValue) == ItemKind.PersistValue,
                    IsAlwaysNotify = (bp.data & ItemKind.AlwaysNotifyValueChanged) == ItemKind.AlwaysNotifyValueChanged,
                };
            }
        }
    }

    /// <summary>
    /// Yields a (Json key, CLR type name) pair for each field or property carrying JsonAttribute,
    /// in this type and its base types. For example, a property marked with Json("channel") of type
    /// int gives ("channel", "Int32"). A null object yields nothing.
    /// </summary>
    public static IEnumerable<(string, string)> GetParameterDescriptors(object obj)
    {
        if (obj == null)
            yield break;

        // Get type
        var type = obj.GetType();

        // Walk all fields & properties
        foreach (var member in GetDeclaredMembers(type))
        {
            // Skip if no json attribute
            var ja = member.GetCustomAttribute<JsonAttribute>();
            if (ja == null)
                continue;

            // Figure member type
            Type memberType;
            // GetDeclaredMembers returns only fields and properties, so any member that is not a
            // property is a field.
            if (member.MemberType == MemberTypes.Property)
            {
                memberType = (member as PropertyInfo).PropertyType;
            }
            else
            {
                memberType = (member as FieldInfo).FieldType;
            }

            yield return (ja.Key, memberType.Name);
        }
    }

    /// <summary>
    /// Recurses through BaseType with DeclaredOnly, so each level's members appear once, most
    /// derived first. It stops when the base type is null.
    /// </summary>
    public static IEnumerable<MemberInfo> GetDeclaredMembers(Type t)
    {
        if (t == null)
            return Enumerable.Empty<FieldInfo>();

        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
                             BindingFlags.DeclaredOnly;
        return t.GetMembers(flags).Where((_) => _ is FieldInfo || _ is PropertyInfo).Concat(GetDeclaredMembers(t.BaseType));
    }

    /// <summary>
    /// Receives the values that subscriptions publish, tagged with their watch id.
    /// </summary>
    public interface IUpdateSink
    {
        void Publish(long watchId, object value);
    }
}
