/*
 * Wraps a native handle by passing it unchanged to NativeHandleBase<T>, adding no members of its
 * own.
 */
using System;

internal class NativeHandleHolder<T> : NativeHandleBase<T> where T : struct
{
    public NativeHandleHolder(nint handle) : base(handle)
    {
    }
}
