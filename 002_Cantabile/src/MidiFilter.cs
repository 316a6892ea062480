using System;
using System.Linq;
using Cantabile.Core;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// A chain of MIDI filter items. The native filter passes the events through its items in order;
/// the managed list of items is mirrored into it, and each item links itself to this filter and
/// reports its setting changes here.
/// </summary>
public sealed class MidiFilter : NativeHandleObject, IHandleSource, IWindowHandleHolder
{
    const NativeFunction FilterFunction = (NativeFunction)51;

    static MidiFilter()
    {
        // Items are read back by their "type" key, so the factory is in place before any filter
        // loads.
        FilterItemBase.RegisterJsonType();
    }

    public MidiFilter() : base(NativeInterop.Interop_Construct(FilterFunction, 0))
    {
        _items.onItemAdded = OnItemAdded;
        _items.onItemRemoved = OnItemRemoved;
        _items.onItemMoved = OnItemMoved;
    }

    /// <summary>
    /// Kept when loading, so the items read are added through the list and reach the native chain.
    /// </summary>
    [Json("items", KeepInstance = true)]
    ObservableList<FilterItemBase> _items = new ObservableList<FilterItemBase>();

    object _editorTag;
    FilterItemBase _activeItem;
    NativeHandleObject _output;
    MidiFilter _inputSource;

    /// <summary>
    /// Called whenever the items or any item's settings change.
    /// </summary>
    public Action AnythingChanged;

    public ObservableList<FilterItemBase> GetItems()
    {
        return _items;
    }

    /// <summary>
    /// Whether the filter does anything: some item of it is enabled.
    /// </summary>
    public bool IsActive()
    {
        return _items.Any(x => x.Enabled);
    }

    internal void OnSettingsChanged()
    {
        AnythingChanged?.Invoke();
    }

    /// <summary>
    /// The item whose events the native filter reports while its editor is monitoring (null for
    /// none).
    /// </summary>
    public void SetActiveItem(FilterItemBase item)
    {
        _activeItem = item;
        InvokeNative(2, item);
    }

    /// <summary>
    /// Sends the filtered events on to the given object (null to disconnect).
    /// </summary>
    public void SetOutput(NativeHandleObject target)
    {
        // A filter sending on to another filter is that filter's input source until it sends
        // elsewhere.
        if (_output is MidiFilter previous && previous._inputSource == this)
            previous._inputSource = null;
        if (target is MidiFilter next)
            next._inputSource = this;
        _output = target;
        InvokeNative(1, target);
    }

    /// <summary>
    /// Takes the filter's events from the given object (null to disconnect).
    /// </summary>
    public void SetInput(IHandleSource source)
    {
        InvokeNative(3, HandleExtensions.ToHandle(source));
    }

    /// <summary>
    /// The filter that sends its events on to this one (null when none does).
    /// </summary>
    public IHandleSource GetInputSource()
    {
        return _inputSource;
    }

    /// <summary>
    /// What an editor keeps with this filter between openings (its undo history, say).
    /// </summary>
    public object GetEditorTag()
    {
        return _editorTag;
    }

    public void SetEditorTag(object tag)
    {
        _editorTag = tag;
    }

    public nint GetHandle2() => InvokeNative(0);

    void OnItemAdded(int index, FilterItemBase item)
    {
        item.SetParent(this);
        SetPointerValue(index, item.GetHandle3());
        item.Initialize();
        OnSettingsChanged();
    }

    void OnItemRemoved(int index, FilterItemBase item)
    {
        if (item == _activeItem)
            SetActiveItem(null);
        item.Uninitialize();
        SetPointerRef(index, item.GetHandle3());
        item.SetParent(null);
        OnSettingsChanged();
    }

    void OnItemMoved(int from, int to)
    {
        SetIntValue(from, to);
        OnSettingsChanged();
    }
}
