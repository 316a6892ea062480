/*
 * Wraps a native slot binding. The constructor creates the native object and pushes the host
 * handle, the name and the persistence flag to it through numbered InvokeNative calls. The target
 * and active setters forward their new values the same way. Routing and state are kept only on the
 * managed side.
 */
using System;

public sealed class SlotBinding : RegisteredListItem, IHandleSource
{
    private readonly FlagStore _host;
    private readonly string _name;
    private readonly bool _persistent;
    private IHandleSource _target;
    private MidiOutputNode _routing;
    private MidiEventSender _state;
    private bool _active;

    public SlotBinding(FlagStore host, string name) : base(NativeInterop.Interop_Construct(NativeFunction.CreateSlotBinding, IntPtr.Zero))
    {
        _host = host;
        InvokeNative(0, _host.GetHandle3());
        _name = name;
        InvokeNative(1, _name);
        // The persistence flag is read once from the host and cannot change afterwards.
        _persistent = host.IsFlagSet(false, name);
        InvokeNative(2, _persistent);
    }

    public FlagStore GetHost()
    {
        return _host;
    }

    public string GetName6()
    {
        return _name;
    }

    public bool IsPersistent()
    {
        return _persistent;
    }

    public IHandleSource GetTarget()
    {
        return _target;
    }

    public void SetTarget(IHandleSource target)
    {
        _target = target;
        InvokeNative(4, HandleExtensions.ToHandle(_target));
    }

    public bool HasValue()
    {
        // The answer comes from the native side, not from any managed field.
        return (nuint)InvokeNative(3) > 0;
    }

    public MidiOutputNode GetRouting()
    {
        return _routing;
    }

    public void SetRouting(MidiOutputNode routing)
    {
        _routing = routing;
    }

    public MidiEventSender GetState()
    {
        return _state;
    }

    public void SetState(MidiEventSender state)
    {
        _state = state;
    }

    public bool IsActive()
    {
        return _active;
    }

    public void SetActive(bool active)
    {
        _active = active;
        InvokeNative(6, _active);
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(5);
    }
}
