/// <summary>
/// Wraps a native route object created through function 21. Each of the four setters stores its
/// value in a field and sends it under its own opcode, with the target converted through
/// HandleExtensions.ToHandle. The getters return those cached fields without a native call. The
/// explicit GetHandle2 asks the native object for its handle through opcode 0.
/// </summary>
internal sealed class RouteSettings : RegisteredListItem, IHandleSource
{
    const NativeFunction RouteFunction = (NativeFunction)21;

    IHandleSource target;
    uint mask;
    bool active;
    bool locked;

    public RouteSettings() : base(NativeInterop.Interop_Construct(RouteFunction, 0))
    {
    }

    public IHandleSource GetTarget()
    {
        return target;
    }

    public void SetTarget(IHandleSource value)
    {
        InvokeNative(1, HandleExtensions.ToHandle(target = value));
    }

    public uint GetMask()
    {
        return mask;
    }

    public void SetMask(uint value)
    {
        InvokeNative(2, mask = value);
    }

    public bool GetActive()
    {
        return active;
    }

    public void SetActive(bool value)
    {
        InvokeNative(3, active = value);
    }

    public bool GetLocked()
    {
        return locked;
    }

    public void SetLocked(bool value)
    {
        InvokeNative(4, locked = value);
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(0);
    }
}
