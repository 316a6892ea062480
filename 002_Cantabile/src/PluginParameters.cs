/*
 * Wraps a native PluginParameters object created in the constructor and caches its host, loop
 * start and loop end in managed fields. Each setter stores the value and then forwards it to
 * native code through InvokeNative using its own slot number (1 to 3). Getters return only the
 * cached field.
 */
using System;

internal sealed class PluginParameters : RegisteredListItem, IWindowHandleHolder
{
    private IWindowHandleHolder _host;
    private long _loopStart;
    private long _loopEnd;

    public PluginParameters() : base(NativeInterop.Interop_Construct(NativeFunction.PluginParameters, IntPtr.Zero))
    {
    }

    public IWindowHandleHolder GetHost()
    {
        return _host;
    }

    public void SetHost(IWindowHandleHolder value)
    {
        _host = value;
        InvokeNative(1, NativeHandleExtensions.ToIntPtr(_host));
    }

    public long GetLoopStart()
    {
        return _loopStart;
    }

    public void SetLoopStart(long value)
    {
        _loopStart = value;
        InvokeNative(2, _loopStart);
    }

    public long GetLoopEnd()
    {
        return _loopEnd;
    }

    public void SetLoopEnd(long value)
    {
        _loopEnd = value;
        InvokeNative(3, _loopEnd);
    }

    /// <summary>
    /// The window handle is fetched from native slot 0 on every call rather than cached.
    /// </summary>
    nint IWindowHandleHolder.GetHandle2()
    {
        return InvokeNative(0);
    }
}
