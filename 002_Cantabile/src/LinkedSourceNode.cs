/*
 * Wraps a native object built at construction and exposes it as both a handle source and an
 * indexed handle. The linked source and target are kept on the managed side, and their handles are
 * forwarded through InvokeNative, so the getters need no native call. Both GetHandle2
 * implementations query native code.
 */
using System;

internal sealed class LinkedSourceNode : RegisteredListItem, IHandleSource, IIndexedHandle
{
    private IHandleSource _linkedSource;
    private IIndexedHandle _linkedTarget;

    public LinkedSourceNode() : base(NativeInterop.Interop_Construct(NativeFunction.LinkedSourceNode, IntPtr.Zero))
    {
    }

    public IHandleSource GetLinkedSource()
    {
        return _linkedSource;
    }

    public void SetLinkedSource(IHandleSource source)
    {
        InvokeNative(1, HandleExtensions.ToHandle(_linkedSource = source));
    }

    public IIndexedHandle GetLinkedTarget()
    {
        return _linkedTarget;
    }

    public void SetLinkedTarget(IIndexedHandle target)
    {
        InvokeNative(3, NativeHandleExtensions2.ToNativeHandle(_linkedTarget = target));
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(0);
    }

    nint IIndexedHandle.GetHandle2()
    {
        return InvokeNative(2);
    }

    int IIndexedHandle.GetIndex()
    {
        // Zero when no target is linked.
        return GetLinkedTarget()?.GetIndex() ?? 0;
    }
}
