/*
 * Creates a Thread-kind native host with a zero context, then applies the given settings.
 */
using System;

internal sealed partial class ThreadHandle : TypedHandle<ThreadHandle.ThreadConfig>
{
    public ThreadHandle(ThreadHandle.ThreadConfig functions) : base(NativeApi.CreateHost(HandleKind.Thread, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
