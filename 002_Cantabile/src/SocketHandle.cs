/*
 * Creates a Socket-kind native host with a zero context, then applies the given settings.
 */
using System;

internal sealed partial class SocketHandle : TypedHandle<SocketHandle.SocketConfig>
{
    public SocketHandle(SocketHandle.SocketConfig functions) : base(NativeApi.CreateHost(HandleKind.Socket, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
