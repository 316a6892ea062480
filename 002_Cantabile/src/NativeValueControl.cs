using System;

/// <summary>
/// The native value processor behind a binding point. The binding point attaches a HandlerHost
/// whose callbacks carry the processed value to its target, feeds it incoming values, and tells it
/// the target's current position. Each derived control pushes its own settings in Initialize.
/// </summary>
public abstract class NativeValueControl : NativeHandleObject
{
    HandlerHost _host;

    protected NativeValueControl(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// Pushes the control's current settings to the native object.
    /// </summary>
    protected abstract void Initialize();

    /// <summary>
    /// The host is kept here so its delegates stay reachable while the native side holds it;
    /// null detaches it.
    /// </summary>
    internal void SetHost(HandlerHost host)
    {
        _host = host;
        InvokeNative(1, host);
    }

    internal void SetPosition(double value)
    {
        InvokeNative(2, value);
    }

    internal void ReadValue(bool enabled, double value)
    {
        InvokeNative(3, enabled);
        InvokeNative(4, value);
    }
}
