/// <summary>
/// Registered native list item that forwards to a settable inner handle. SetInner passes the new
/// handle to native code, GetHandle2 asks native code, and GetIndex reads the inner handle or
/// returns 0.
/// </summary>
internal sealed class ForwardingWrapper : RegisteredListItem, IIndexedHandle
{
    private IIndexedHandle _inner;

    public ForwardingWrapper() : base(NativeInterop.Interop_Construct(default, 0))
    {
    }

    public IIndexedHandle GetInner()
    {
        return _inner;
    }

    public void SetInner(IIndexedHandle value)
    {
        InvokeNative(0, NativeHandleExtensions2.ToNativeHandle(_inner = value));
    }

    nint IIndexedHandle.GetHandle2()
    {
        return InvokeNative(1);
    }

    int IIndexedHandle.GetIndex()
    {
        return GetInner()?.GetIndex() ?? 0;
    }
}
