/*
 * Wraps a native list-item wrapper handle, either adopting an existing handle or building one
 * bound to an item and index.
 */
using System;

public class NativeWrapper2 : RegisteredListItem, IHandleSource
{
    internal NativeWrapper2(nint handle) : base(handle)
    {
    }

    internal NativeWrapper2(RegisteredListItem item, int index) : base(NativeInterop.Interop_Construct(NativeFunction.ListItemWrapper, 0))
    {
        InvokeNative(1002, index);
        InvokeNative(1001, item.GetHandle3());
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(1000);
    }
}
