using System;

internal sealed class NativeWindow : NativeHandleObject
{
    private IWindowHandleSource _source;

    /// <summary>
    /// The native object is built from the source's handle at construction.
    /// </summary>
    public NativeWindow(IWindowHandleSource source) : base(NativeInterop.Interop_Construct(NativeFunction.Window, source.GetHandle2()))
    {
        _source = source;
    }

    /// <summary>
    /// Each check is nonzero only when the native window has that handle.
    /// </summary>
    public bool HasWindowHandle() => InvokeNative(3) != IntPtr.Zero;
    public bool HasDeviceHandle() => InvokeNative(4) != IntPtr.Zero;
    public bool HasCursorHandle() => InvokeNative(5) != IntPtr.Zero;

    public int GetStateCode()
    {
        return (int)InvokeNative(6);
    }

    public static void SetTitle(string title)
    {
        NativeInterop.Interop_SetTitle(title);
    }
}
