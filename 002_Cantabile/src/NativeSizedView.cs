/*
 * Wraps a native object constructed for NativeFunction.SizedView and returns its handle through
 * native call 0. GetIndex always throws NotSupportedException.
 */
using System;

internal sealed class NativeSizedView : RegisteredListItem, IIndexedHandle
{
    public NativeSizedView()
        : base(NativeInterop.Interop_Construct(NativeFunction.SizedView, 0))
    {
    }

    nint IIndexedHandle.GetHandle2()
    {
        return InvokeNative(0);
    }

    int IIndexedHandle.GetIndex()
    {
        throw new NotSupportedException(StringDecoder.GetString(1410031052));
    }
}
