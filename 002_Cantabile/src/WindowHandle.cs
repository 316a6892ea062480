/*
 * Creates a Window-kind native host with a zero context, then applies the given settings.
 */
using System;

internal sealed partial class WindowHandle : TypedHandle<WindowHandle.WindowConfig>
{
    public WindowHandle(WindowHandle.WindowConfig functions) : base(NativeApi.CreateHost(HandleKind.Window, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
