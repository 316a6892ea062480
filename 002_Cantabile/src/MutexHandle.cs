/*
 * Creates a Mutex-kind native host with a zero context, then applies the given settings.
 */
using System;

internal sealed partial class MutexHandle : TypedHandle<MutexHandle.MutexConfig>
{
    public MutexHandle(MutexHandle.MutexConfig functions) : base(NativeApi.CreateHost(HandleKind.Mutex, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
