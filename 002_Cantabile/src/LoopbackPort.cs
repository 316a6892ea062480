using System;

internal sealed class LoopbackPort : RegisteredListItem, IHandleSource
{
    IHandleSource _handleSource;

    public LoopbackPort() : base(NativeInterop.Interop_Construct(NativeFunction.LoopbackPort, IntPtr.Zero))
    {
    }

    /// <summary>
    /// Get the handle source
    /// </summary>
    public IHandleSource GetHandle()
    {
        return _handleSource;
    }

    /// <summary>
    /// Set the handle source
    /// </summary>
    /// <param name="value">The new handle source</param>
    public void SetHandle(IHandleSource value)
    {
        // The managed reference is kept so GetHandle returns the object that was set.
        _handleSource = value;
        InvokeNative(1, HandleExtensions.ToHandle(value));
    }

    nint IHandleSource.GetHandle2()
    {
        // Reads slot 0, while SetHandle writes slot 1.
        return InvokeNative(0);
    }
}
