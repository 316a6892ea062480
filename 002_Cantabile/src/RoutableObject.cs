using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Base class of the objects in a rack (plugins, media players, the input and output ports):
/// a name, a kind, a position in the routing diagram and the routes leaving it. The document
/// that holds it is its host; while the document runs, the object has a running module (its
/// wiring path).
/// </summary>
public abstract class RoutableObject : IJsonWriting, IColored
{
    /// <summary>
    /// A document's objects are saved with their kind first, so the factory can make the right
    /// class from the first key it reads.
    /// </summary>
    internal static void RegisterTypes()
    {
        Json.RegisterTypeFactory(typeof(RoutableObject), (reader, key) =>
        {
            if (key != "kind")
                return null;

            // An unknown kind name throws from Enum.Parse
            return reader.ReadLiteral(literal =>
            {
                switch (Enum.Parse<RoutableObjectKind>((string)literal))
                {
                    case RoutableObjectKind.Plugin: return new PluginHost();
                    case RoutableObjectKind.MediaPlayer: return new MediaPlayerRack();
                    case RoutableObjectKind.InputPortProvider: return new RackInputPorts();
                    case RoutableObjectKind.OutputPortProvider: return new OutputPorts();
                    case RoutableObjectKind.RackHost: return new RackHost2();
                }
                return null;
            });
        });
    }

    void IJsonWriting.OnJsonWriting(IJsonWriter writer)
    {
        writer.WriteKey("kind");
        writer.WriteStringLiteral(GetObjectKind().ToString());
    }

    [Json("name")]
    string _name;

    [Json("color")]
    BasicColor _color;

    /// <summary>
    /// Whether the object's row is shown expanded (its details open) in the rack's list.
    /// </summary>
    [Json("displayExpanded")]
    bool _isExpanded;

    /// <summary>
    /// Unique among the objects of one document (given when the object is added).
    /// </summary>
    [Json("uniqueId")]
    public int UniqueId;

    readonly PrioritizedEvent _primaryImage = new PrioritizedEvent();
    readonly PrioritizedEvent _secondaryImage = new PrioritizedEvent();
    readonly PrioritizedEvent _icon = new PrioritizedEvent();

    [Json("sendBalance")]
    float _sendBalance = 1f;

    [Json("wiringPositionX")]
    public double WiringPositionX = double.NaN;

    [Json("wiringPositionY")]
    public double WiringPositionY = double.NaN;

    /// <summary>
    /// KeepInstance so the handlers below stay on the list when a file is loaded into it.
    /// </summary>
    [Json("routes", KeepInstance = true)]
    ObservableList<RoutableObject2> _wires = new ObservableList<RoutableObject2>();

    RackDocument _host;
    ModuleBase _wiringPath;
    bool _running;
    int _updateDepth;
    ObjectActivity _activity;

    public PrioritizedEvent Changed = new PrioritizedEvent();

    protected RoutableObject()
    {
        // The document's hooks as its listeners read them: OnWireAdding for a route added,
        // OnWireAdded for one removed (after OnWireDiscarded, while the route still has its owner)
        _wires.onItemAdded = (index, wire) => { wire.SetRoute(this); _host?.OnWireAdding(this, index, wire); };
        _wires.onItemRemoved = (index, wire) => { _host?.OnWireDiscarded(wire); wire.SetRoute(null); _host?.OnWireAdded(this, index, wire); };
        _wires.onItemMoved = (from, to) => _host?.OnWireMoved(this, from, to);
    }

    public abstract RoutableObjectKind GetObjectKind();

    public string GetName() => _name;

    public void SetName(string value)
    {
        if (_name == value)
            return;
        string oldName = _name;
        _name = value;
        _host?.OnObjectRenamed(this, oldName);
        OnNameChanged();
        _primaryImage.Invoke();
        Notify();
    }

    protected virtual void OnNameChanged() { }

    public virtual string GetDisplayName() => _name;

    public virtual string GetTitle() => GetDisplayName();

    /// <summary>
    /// Whether a port name is listed to the user.
    /// </summary>
    public virtual bool IsNameVisible(string name) => true;

    public BasicColor Color
    {
        get => _color;
        set
        {
            if (_color == value)
                return;
            _color = value;
            OnColorChanged();
            _icon.Invoke();
            Notify();
        }
    }

    protected virtual void OnColorChanged() { }

    // Raised when the name (primary), the object's other shown text (secondary) or its colour
    // (icon) change
    public PrioritizedEvent GetPrimaryImage() => _primaryImage;
    public PrioritizedEvent GetSecondaryImage() => _secondaryImage;
    public PrioritizedEvent GetIcon() => _icon;

    /// <summary>
    /// Tells listeners that something shown of this object changed.
    /// </summary>
    protected void Notify()
    {
        _secondaryImage.Invoke();
        Changed.Invoke();
    }

    /// <summary>
    /// A kind of object ("plugin", "media player"...) with this object's name, as shown to the user.
    /// </summary>
    protected string FormatDisplayName(string kind) => string.Format("{0} \"{1}\"", kind, GetName());

    /// <summary>
    /// Changes to the object's ports wait until its document is not processing.
    /// </summary>
    protected void PerformChange(Action change)
    {
        if (_host != null)
            _host.RunWhenIdle(change);
        else
            change();
    }

    /// <summary>
    /// The ports changed: the document routes the object anew.
    /// </summary>
    public void NotifyStructureChanged()
    {
        _host?.MarkObjectChanged(this);
        Notify();
    }

    /// <summary>
    /// Whether the object runs changed (run mode, suspension): the document starts or stops it.
    /// </summary>
    protected void RefreshState()
    {
        _host?.MarkObjectChanged(this);
    }

    /// <summary>
    /// How much of the object's output goes to its sends (1 = all to the main routes).
    /// </summary>
    public float GetSendBalance() => _sendBalance;

    public void SetSendBalance(float value)
    {
        if (_sendBalance == value)
            return;
        _sendBalance = value;
        Notify();
    }

    /// <summary>
    /// The position in the routing diagram the object is put at when inserted.
    /// </summary>
    public void SetKeyRange(ValueRange position)
    {
        WiringPositionX = position.X;
        WiringPositionY = position.Y;
    }

    public bool HasWiringPosition() => !double.IsNaN(WiringPositionX) && !double.IsNaN(WiringPositionY);

    public virtual bool IsResizable() => true;

    /// <summary>
    /// The routes that leave this object.
    /// </summary>
    public ObservableList<RoutableObject2> GetWires() => _wires;

    public ObservableList<RoutableObject2> GetRoutes() => _wires;

    /// <summary>
    /// The routes of the host's objects that end at this object, and this object's own.
    /// </summary>
    public IEnumerable<RoutableObject2> GetConnectedWires()
    {
        if (_host == null)
            return _wires;
        return _wires.Concat(GetDependentWires());
    }

    /// <summary>
    /// True when this object, or an object its routes lead to (through any number of routes),
    /// is target; the route passed as except is not followed.
    /// </summary>
    public bool DependsOn(RoutableObject target, RoutableObject2 except)
    {
        var seen = new HashSet<RoutableObject>();
        var pending = new Stack<RoutableObject>();
        pending.Push(this);
        while (pending.Count > 0)
        {
            var obj = pending.Pop();
            if (obj == target)
                return true;
            if (!seen.Add(obj) || obj.GetDocument() == null)
                continue;
            foreach (var route in obj.GetWires())
            {
                if (route == except)
                    continue;
                var next = obj.GetDocument().FindObject(route.GetTargetKind(), route.GetTargetName());
                if (next != null)
                    pending.Push(next);
            }
        }
        return false;
    }

    public IEnumerable<RoutableObject2> GetDependentWires()
    {
        if (_host == null)
            return Enumerable.Empty<RoutableObject2>();
        return _host.GetObjects().Where(x => x != this).SelectMany(x => x.GetWires())
            .Where(x => x.GetTargetKind() == GetObjectKind() && x.GetTargetName() == GetName());
    }

    public RackDocument GetHost() => _host;

    public RackDocument GetDocument() => _host;

    internal void SetHost(RackDocument value)
    {
        _host = value;
    }

    internal ModuleBase GetWiringPath() => _wiringPath;

    internal void SetWiringPath(ModuleBase value)
    {
        _wiringPath = value;
    }

    internal virtual ModuleBase CreateWiringPath() => null;

    internal virtual bool IsActivelyProcessing() => true;

    public virtual RunMode GetRunMode() => RunMode.Running;

    public virtual bool IsSuspended() => false;

    /// <summary>
    /// Whether routes can leave this object, and whether routes can end at it.
    /// </summary>
    public virtual bool CanRoute() => false;
    public virtual bool AcceptsInput() => false;

    public virtual bool IsMediaPlayer() => false;

    internal virtual bool CheckFeatureAllowed() => true;

    public virtual string GetPrefix() => null;
    public virtual bool HasInputPort(string name) => false;
    public virtual bool IsRoutingBound() => false;
    public virtual void SyncPluginData() { }

    public void SetActivity(ObjectActivity value)
    {
        _activity = value;
    }

    public ObjectActivity GetActivity() => _activity;

    /// <summary>
    /// An object the current state switches off is inactive; routes from or to it carry nothing.
    /// </summary>
    public bool IsActive() => _activity != ObjectActivity.Inactive;

    public virtual LoadState GetLoadState() => LoadState.Loaded;

    public void StartRunning()
    {
        _running = true;
        _host?.MarkObjectChanged(this);
    }

    public void StopRunning()
    {
        _running = false;
        _host?.MarkObjectChanged(this);
    }

    public bool IsRunning() => _running;

    /// <summary>
    /// The path FindObjectByPath takes: the unique ids of the rack hosts from the outermost
    /// document down, then this object's own.
    /// </summary>
    public string GetObjectPath()
    {
        var outer = (GetDocument() as AudioMidiRack)?.GetParentRack();
        if (outer == null)
            return StringDecoder.GetString2(1410057067) + UniqueId;
        return outer.GetObjectPath() + "." + UniqueId;
    }

    /// <summary>
    /// What the object's select button shows: checked while it is selected, hidden while it takes
    /// no part in selection (inactive), unchecked otherwise.
    /// </summary>
    public filterState GetSelectionState()
    {
        switch (_activity)
        {
            case ObjectActivity.Selected:
                return filterState.Checked;
            case ObjectActivity.Inactive:
                return filterState.Unset;
            default:
                return filterState.Unchecked;
        }
    }

    public bool GetIsExpanded() => _isExpanded;

    public void SetIsExpanded(bool value)
    {
        _isExpanded = value;
    }

    public virtual void BeginUpdate()
    {
        _updateDepth++;
    }

    public virtual void EndUpdate()
    {
        _updateDepth--;
    }

    public virtual void MarkModified(bool significant, ModifySource source)
    {
        _host?.MarkModified(significant, source);
    }

    // Ports: routes leave from the MIDI and audio port names (outputs) and end at the folder
    // names (inputs); Find*PortName and Resolve*Name give the name a route uses, or null.
    public virtual IEnumerable<string> GetMidiPortNames(bool includePending) => Enumerable.Empty<string>();
    public virtual IEnumerable<string> GetAudioPortNames(bool includePending) => Enumerable.Empty<string>();
    public virtual IEnumerable<string> GetMidiFolderNames(bool includePending) => Enumerable.Empty<string>();
    public virtual IEnumerable<string> GetAudioFolderNames(bool includePending) => Enumerable.Empty<string>();
    public virtual string FindMidiPortName(string name) => null;
    public virtual string FindAudioPortName(string name) => null;
    public virtual string ResolveMidiFolderName(string name) => null;
    public virtual string ResolveAudioPortName(string name) => null;
    public virtual IAudioDevice FindPort(bool isInput, bool midi, string name) => null;

    // The object's part in the document's life: load, save, states, reset and removal
    public virtual void OnLoad() { }
    // The document resolves its objects after its file is read (RackDocument): each loads then
    public virtual void OnAfterLoad() { OnLoad(); }
    public virtual void OnSaving() { }
    public virtual void OnReset() { }
    public virtual void OnRemoved() { }
    public virtual void OnPreparingState() { }
    public virtual void OnRestoreUiState() { }
    public virtual void ResetRouting() { }
    public virtual void OnEnabled() { }
    public virtual void OnDisabled() { }
    public virtual void InitialActivate() { }
    public virtual void InitialDeactivate() { }
    protected virtual void OnDisposing() { }
    protected virtual bool HasUnsavedState() => false;
}
