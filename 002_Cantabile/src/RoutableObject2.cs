using Cantabile.Racks;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Topten.JsonKit;

/// <summary>
/// Base class of all routes between routable objects
/// </summary>
public abstract class RoutableObject2 : IJsonWriting, INamedItem, IBlockProvider
{
    /// <summary>
    /// A unique identifier for this cable
    /// </summary>
    [Json("uniqueID")]
    public int UniqueID;

    RoutableObject _route;

    protected ResolvedState resolution;

    DocumentChild _wiringPath;

    /// <summary>
    /// The name of the cable.
    /// </summary>
    [Json("name")]
    protected string _name;

    /// <summary>
    /// The source port name
    /// </summary>
    [JsonAttribute("sourcePort")]
    internal string _sourcePortOnSave;

    /// <summary>
    /// The kind of object that is the cable target
    /// </summary>
    [Json("targetKind")]
    protected RoutableObjectKind _targetKind;

    /// <summary>
    /// The name of the object that is the cable target
    /// </summary>
    [Json("targetName")]
    protected string _targetName;

    /// <summary>
    /// The target port name
    /// </summary>
    [JsonAttribute("targetPort")]
    internal string _targetPortOnSave;

    protected string _userNotes;

    RoutableObjectViewModel _presenter;

    internal abstract DocumentChild CreateWiringPath();
    public abstract bool HasPendingTargetChange();
    private protected abstract RoutableObjectViewModel CreatePresenter();

    readonly PrioritizedEvent _secondaryImage = new PrioritizedEvent();
    StateFlags2 _state = StateFlags2.Disabled;
    public PrioritizedEvent Changed = new PrioritizedEvent();
    readonly PrioritizedEvent _primaryImage = new PrioritizedEvent();

    /// <summary>
    /// The enabled state of the cable
    /// </summary>
    [Json("enabled")]
    bool _enabled = true;

    /// <summary>
    /// Preferred x offset for exiting the source port
    /// </summary>
    [JsonAttribute("wiringStartInset")]
    public double WiringStartInset
    {
        get { return _wiringStartInset; }
        set { _wiringStartInset = value; }
    }
    double _wiringStartInset = 10;

    /// <summary>
    /// Preferred x offset for entering the target port
    /// </summary>
    [JsonAttribute("wiringEndInset")]
    public double WiringEndInset
    {
        get { return _wiringEndInset; }
        set { _wiringEndInset = value; }
    }
    double _wiringEndInset = 10;

    /// <summary>
    /// Returns the owning route object
    /// </summary>
    public RoutableObject GetRoute()
    {
        return _route;
    }

    internal void SetRoute(RoutableObject value)
    {
        // Clearing the route fires the secondary image event; assigning a non-null route does not.
        _route = value;
        if (_route == null)
        {
            GetSecondaryImage().Invoke();
        }
    }

    public PrioritizedEvent GetSecondaryImage()
    {
        return _secondaryImage;
    }

    public virtual void OnDelete()
    {
    }

    /// <summary>
    /// Called on every route when the document resets its routing.
    /// </summary>
    public virtual void ResetRouting()
    {
    }

    RackDocument GetRack()
    {
        return GetRoute()?.GetDocument();
    }

    void IJsonWriting.OnJsonWriting(IJsonWriter writer)
    {
        // The kind key is written before any other field so the type factory below can pick the
        // subclass from the first key it reads.
        writer.WriteKey(StringDecoder.GetString(1410066220));
        if (this is AudioRouteObject)
        {
            writer.WriteStringLiteral(StringDecoder.GetString(1409916236));
            return;
        }
        writer.WriteStringLiteral(StringDecoder.GetString(1409916259));
    }

    internal static void RegisterJsonFactory()
    {
        // Returns null for any other key so the reader carries on; an unknown kind value throws
        // InvalidDataException instead of creating a default cable.
        Json.RegisterTypeFactory(typeof(RoutableObject2), (reader, key) =>
        {
            if (key != StringDecoder.GetString(1410066220))
                return null;

            return reader.ReadLiteral(literal =>
            {
                var kind = (string)literal;
                if (kind == StringDecoder.GetString(1409916236))
                    return new AudioRouteObject();
                if (kind == StringDecoder.GetString(1409916259))
                    return new RouteConfig();
                throw new InvalidDataException(string.Format(StringDecoder.GetString(1409916275), literal));
            });
        });
    }

    public StateFlags2 GetState()
    {
        return _state;
    }

    /// <summary>
    /// Setting the same value does nothing, so watchers hear only real state changes.
    /// </summary>
    public void SetState(StateFlags2 value)
    {
        if (_state != value)
        {
            _state = value;
            NotifyChanged();
        }
    }

    public ActivationState GetStatus()
    {
        // Disabled wins over every other flag, so a disabled cable with a missing target still
        // reports Disabled, not Error.
        if ((_state & StateFlags2.Disabled) != 0)
            return ActivationState.Disabled;

        // Missing source, target or port, or a feedback loop, makes the cable an error even if one
        // end is also inactive, because this check runs before the inactive check.
        if ((_state & (StateFlags2.MissingSource | StateFlags2.MissingSourcePort | StateFlags2.MissingTarget | StateFlags2.MissingTargetPort | StateFlags2.FeedbackLoop)) != 0)
            return ActivationState.Error;

        // Reached only with no disabled or error bits set, so the Disabled bit tested here can
        // never be what matches; only the two inactive bits decide this result.
        if ((_state & (StateFlags2.Disabled | StateFlags2.SourceInactive | StateFlags2.TargetInactive)) != 0)
            return ActivationState.Inactive;

        return ActivationState.Active;
    }

    internal void UpdateResolution()
    {
        // Always starts from a fresh state, so a source or target found on an earlier pass never
        // survives into this one.
        resolution = new ResolvedState();
        if (GetRoute() != null)
        {
            resolution.Source = GetRoute();
            // The two subclasses resolve ports through different lookups on the route; the
            // subclass chooses the lookup, not the port name.
            resolution.SourceName = this is RouteConfig ? GetRoute().FindMidiPortName(GetSourcePort()) : GetRoute().FindAudioPortName(GetSourcePort());
            // Null when there is no document or no object with this kind and name, which sets
            // MissingTarget below.
            resolution.Target = GetRack()?.FindObject(GetTargetKind(), GetTargetName());
            if (resolution.Target != null)
            {
                // TargetName stays null when no target was found, so a missing target also raises
                // MissingTargetPort.
                resolution.TargetName = this is RouteConfig ? resolution.Target.ResolveMidiFolderName(GetTargetPort()) : resolution.Target.ResolveAudioPortName(GetTargetPort());
            }
        }

        // A disabled cable gets only the Disabled bit; the missing and inactive checks below are
        // skipped, so nothing broken is reported for it.
        StateFlags2 flags = IsEnabled() ? StateFlags2.None : StateFlags2.Disabled;
        if (IsEnabled())
        {
            if (resolution.Source == null)
                flags |= StateFlags2.MissingSource;
            else if (!resolution.Source.IsActive() || resolution.Source.GetLoadState() == LoadState.Failed)
                flags |= StateFlags2.SourceInactive;

            if (resolution.SourceName == null)
                flags |= StateFlags2.MissingSourcePort;

            if (resolution.Target == null)
                flags |= StateFlags2.MissingTarget;
            else if (!resolution.Target.IsActive() || resolution.Target.IsSuspended())
                flags |= StateFlags2.TargetInactive;

            if (resolution.TargetName == null)
                flags |= StateFlags2.MissingTargetPort;
        }
        resolution.Flags = flags;
    }

    internal bool IsResolved()
    {
        // False until UpdateResolution has run at least once, and false while any problem or
        // disabled bit is set.
        return resolution != null && (resolution.Flags & (StateFlags2.Disabled | StateFlags2.MissingSource | StateFlags2.MissingSourcePort | StateFlags2.MissingTarget | StateFlags2.MissingTargetPort | StateFlags2.SourceInactive | StateFlags2.TargetInactive | StateFlags2.FeedbackLoop)) == 0;
    }

    /// <summary>
    /// Returns an enumerable of all routes fed from the target of this route
    /// </summary>
    internal IEnumerable<RoutableObject2> GetChildren()
    {
        // Returns an empty sequence when there is no resolution or no resolved target, so walkers
        // can recurse without null checks.
        return resolution?.Target?.GetRoutes() ?? Enumerable.Empty<RoutableObject2>();
    }

    /// <summary>
    /// Call UpdateResolution first; resolution is read without a null check. The loop bit is added
    /// to the resolved flags before they become the visible state.
    /// </summary>
    internal void ApplyResolution(bool feedbackLoop)
    {
        if (feedbackLoop)
        {
            resolution.Flags |= StateFlags2.FeedbackLoop;
        }
        SetState(resolution.Flags);
    }

    public bool HasMatchingRoute(IEnumerable<RoutableObject> objects)
    {
        return objects.Any(MatchesTarget);
    }

    protected void RequestRouteRefresh()
    {
        GetRoute()?.GetDocument()?.MarkModified(false, ModifySource.Route);
    }

    /// <summary>
    /// Order matters: watchers and the document hear about the change before the document is marked
    /// modified and the primary image event fires.
    /// </summary>
    internal virtual void OnChanged()
    {
        NotifyChanged();
        RequestRouteRefresh();
        GetPrimaryImage().Invoke();
    }

    internal void NotifyChanged()
    {
        Changed.Invoke();
        GetRoute()?.GetDocument()?.MarkWireChanged(this);
    }

    void MarkWireChanged()
    {
        GetRoute()?.GetDocument()?.MarkWireChanged(this);
    }

    internal virtual DocumentChild GetWiringPath()
    {
        return _wiringPath;
    }

    internal virtual void SetWiringPath(DocumentChild value)
    {
        _wiringPath = value;
    }

    internal virtual bool IsActive()
    {
        return GetStatus() == ActivationState.Active;
    }

    public virtual bool TryRetarget(RoutableObjectKind kind, string oldName, string newName)
    {
        // Only a cable whose kind and old name both match is renamed; cables pointing at other
        // objects are left alone.
        if (_targetKind == kind && _targetName == oldName)
        {
            _targetName = newName;
            // Unlike SetTarget, this calls the target hook before OnChanged.
            OnTargetChanged();
            OnChanged();
            return true;
        }
        return false;
    }

    public void OnRouteNameChanged(string name)
    {
        GetPrimaryImage().Invoke();
    }

    public PrioritizedEvent GetPrimaryImage()
    {
        return _primaryImage;
    }

    /// <summary>
    /// Returns a string identifier of this cable suitable for debugging
    /// </summary>
    /// <returns>Descriptive string</returns>
    public string GetDescription()
    {
        StringBuilder sb = new StringBuilder();

        if (this is RouteConfig) sb.Append(Localizer.Translate("Extension:", null));
        if (this is AudioRouteObject) sb.Append(Localizer.Translate("Control:", null));

        sb.Append(Localizer.Translate("Cable:", null));

        bool first = true;
        bool haveSendName = false;
        if (GetRoute() != null)
        {
            sb.Append(Localizer.Translate("Rack:", null));
            first = false;
            string rackName = GetRoute().GetName();
            if (!string.IsNullOrEmpty(rackName))
            {
                sb.AppendFormat("({0})", rackName);
                haveSendName = true;
            }
        }

        // When the rack name was written, the port follows an opening bracket, as in
        // "(rack)[(port)".
        if (!string.IsNullOrEmpty(_sourcePortOnSave))
        {
            if (first) sb.Append(Localizer.Translate("Rack:", null));
            if (haveSendName)
                sb.Append("[");
            sb.AppendFormat("({0})", _sourcePortOnSave);
        }

        if (!string.IsNullOrEmpty(_targetName) || !string.IsNullOrEmpty(_targetPortOnSave))
        {
            sb.Append(Localizer.Translate("Dest:", null));
            if (!string.IsNullOrEmpty(_targetName))
            {
                sb.AppendFormat("({0})", _targetName);
            }
            if (!string.IsNullOrEmpty(_targetPortOnSave))
            {
                if (!string.IsNullOrEmpty(_targetName))
                {
                    sb.Append("[");
                }
                sb.AppendFormat("({0})", _targetPortOnSave);
            }
        }

        return sb.ToString();
    }

    public override string ToString()
    {
        if (!(this is AudioRouteObject))
            return StringDecoder.GetString(1409936619);
        return StringDecoder.GetString(1409935838);
    }

    public string GetName()
    {
        return _name;
    }

    // A new route has no name (it is named only by a rename): lists and windows title it by its
    // name, or else by its ends, as the routes' status key does
    string INamedItem.GetName() => SessionInfo.BuildSessionKey(this);

    public void SetName(string name)
    {
        _name = name;
        OnChanged();
    }

    /// <summary>
    /// Returns the source port name
    /// </summary>
    /// <returns>The port name</returns>
    public string GetSourcePort()
    {
        return _sourcePortOnSave;
    }

    /// <summary>
    /// Sets the source port name
    /// </summary>
    /// <param name="name">The port name</param>
    public void SetSourcePort(string name)
    {
        // An unchanged port raises no events and does not mark the wire changed.
        if (_sourcePortOnSave == name)
            return;
        _sourcePortOnSave = name;
        OnChanged();
        MarkWireChanged();
    }

    /// <summary>
    /// Returns the kind of object that is the cable target
    /// </summary>
    /// <returns>One of the RoutableObjectKinds enum values</returns>
    public RoutableObjectKind GetTargetKind()
    {
        return _targetKind;
    }

    /// <summary>
    /// Returns the target object name
    /// </summary>
    /// <returns>The target object name</returns>
    public string GetTargetName()
    {
        return _targetName;
    }

    /// <summary>
    /// Returns the target port name
    /// </summary>
    /// <returns>The port name</returns>
    public string GetTargetPort()
    {
        return _targetPortOnSave;
    }

    /// <summary>
    /// Sets the target kind, target name and port name.
    /// </summary>
    /// <param name="kind">The target kind</param>
    /// <param name="targetName">The target name</param>
    /// <param name="portName">The port name</param>
    public void SetTarget(RoutableObjectKind kind, string targetName, string portName)
    {
        // Only a change to kind, name or port fires events; setting the same three values does
        // nothing.
        if (_targetKind == kind && _targetName == targetName && _targetPortOnSave == portName)
            return;

        _targetKind = kind;
        _targetName = targetName;
        _targetPortOnSave = portName;
        OnChanged();
        OnTargetChanged();
        MarkWireChanged();
    }

    /// <summary>
    /// Called to update things when the target changes
    /// </summary>
    protected virtual void OnTargetChanged()
    {
    }

    /// <summary>
    /// Returns if this cable is enabled
    /// </summary>
    /// <returns>True if the cable is enabled</returns>
    public bool IsEnabled()
    {
        return _enabled;
    }

    /// <summary>
    /// Sets if the cable is enabled
    /// </summary>
    /// <param name="enabled">Enabled state of the cable</param>
    public void SetEnabled(bool enabled)
    {
        if (_enabled != enabled)
        {
            _enabled = enabled;
            OnChanged();
            OnEnabledChanged();
            MarkWireChanged();
        }
    }

    /// <summary>
    /// Called to update things when the connection is enabled/disabled
    /// </summary>
    protected virtual void OnEnabledChanged()
    {
    }

    /// <summary>
    /// User notes
    /// </summary>
    [JsonAttribute("userNotes")]
    public string UserNotes
    {
        get
        {
            return _userNotes;
        }
        set
        {
            if (_userNotes != value)
            {
                _userNotes = value;
                OnChanged();
            }
        }
    }

    public string GetRouteLabel()
    {
        if (GetRoute() != null && GetRoute().GetDocument() != null)
        {
            RoutableObject target = GetRoute().GetDocument().FindObject(GetTargetKind(), GetTargetName());
            if (target != null)
            {
                // Uses the target's display name when the document can find it; otherwise falls
                // back to the stored target name and port.
                return target.GetDisplayName() + StringDecoder.GetString(1410044274) + GetTargetPort();
            }
        }
        return string.Format(StringDecoder.GetString(1410071865), GetTargetName(), GetTargetPort());
    }

    IAliasable IBlockProvider.GetBlock()
    {
        // A cable with no name has no presenter; dropping the cached one means a new one is made
        // if a name is set later.
        if (string.IsNullOrEmpty(GetName()))
        {
            _presenter = null;
            return null;
        }
        if (_presenter == null)
        {
            _presenter = CreatePresenter();
        }
        return _presenter;
    }

    bool MatchesTarget(RoutableObject obj)
    {
        return obj.GetObjectKind() == GetTargetKind() && obj.GetName() == GetTargetName();
    }

    public sealed class ResolvedState
    {
        public StateFlags2 Flags;
        public RoutableObject Source;
        public string SourceName;
        public RoutableObject Target;
        public string TargetName;

        /// <summary>
        /// Compares only references and port names; Flags are ignored, so two states with the same
        /// ends but different problems count as the same.
        /// </summary>
        public bool SameAs(ResolvedState other)
        {
            return Source == other.Source
                && Target == other.Target
                && SourceName == other.SourceName
                && TargetName == other.TargetName;
        }
    }
}
