using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class CounterHost : NativeHandleObject
{
    private delegate void NotifyCallback(int kind);

    private enum Notification
    {
        Primary = 0,
        Secondary = 1,
    }

    private NotifyCallback callback;
    public Action OnPrimary;
    public Action OnSecondary;
    private Clock source;
    private int index;

    [DllImport("CantabileCore", EntryPoint = "GetMemoryCounters")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetMemoryCounters(out MemoryCounters counters);

    [DllImport("CantabileCore", EntryPoint = "GetCpuTimes")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool GetCpuTimes(out PerfCounterRange times);

    public CounterHost() : base(NativeInterop.Interop_Construct(NativeFunction.CounterHost, 0))
    {
        // The delegate is held in a field so it stays alive while native code may call it. A
        // delegate that is only passed to InvokeNative could be collected.
        callback = new NotifyCallback(OnNotify);
        InvokeNative(0, callback);
    }

    private void OnNotify(int kind)
    {
        switch ((Notification)kind)
        {
            case Notification.Primary:
                OnPrimary?.Invoke();
                return;
            case Notification.Secondary:
                OnSecondary?.Invoke();
                return;
        }
    }

    public Clock GetSource()
    {
        return source;
    }

    public void SetSource(Clock value)
    {
        // The field is assigned first, and the native call then gets the handle of the new value.
        InvokeNative(1, HandleExtensions2.GetNativeHandle(source = value));
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int value)
    {
        InvokeNative(2, index = value);
    }

    public long ReadCounterA()
    {
        return InvokeNative(3);
    }

    public long ReadCounterB()
    {
        return InvokeNative(4);
    }

    public int ReadCounterC()
    {
        return (int)InvokeNative(6);
    }

    /// <summary>
    /// The events queued since the last read; the buffer stays the engine's until the next read.
    /// </summary>
    public unsafe NativeEvent* ReadEvents(out int count)
    {
        int n = 0;
        var events = (NativeEvent*)InvokeNative(5, (IntPtr)(&n));
        count = n;
        return events;
    }
}
