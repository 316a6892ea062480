/*
 * Wraps a native object, forwarding each setting to native code by a fixed call index from 0 to 6
 * while caching the value in a field. The getters return those cached fields and do not query
 * native code. Start, Stop and callback posting use indices 7, 8 and 9, and Dispose stops the
 * object before releasing the handle.
 */
using System;
using Cantabile.Core;

public sealed partial class NativeProxy : NativeHandleObject
{
    private NativeProxy.ExecutionState state;
    private NativeProxy.ExecutionMode mode;
    private int threadSlot;
    private int queueDepth;
    private bool enabled;
    private ThreadAffinityMode affinityMode;
    private ulong affinityMask;

    public NativeProxy() : base(NativeInterop.Interop_Construct((NativeFunction)52, 0))
    {
    }

    public override void Dispose()
    {
	// Stop runs before base.Dispose so the stop request is sent while the native handle still
	// exists.
	Stop();
	base.Dispose();
    }

    public NativeProxy.ExecutionState GetState()
    {
	return state;
    }

    public void SetState(NativeProxy.ExecutionState value)
    {
	// The field is assigned first, and the assigned value is passed to native as an int.
	InvokeNative(0, (int)(state = value));
    }

    public NativeProxy.ExecutionMode GetMode()
    {
	return mode;
    }

    public void SetMode(NativeProxy.ExecutionMode value)
    {
	InvokeNative(1, (int)(mode = value));
    }

    public int GetThreadSlot()
    {
	return threadSlot;
    }

    public void SetThreadSlot(int value)
    {
	InvokeNative(2, threadSlot = value);
    }

    public int GetQueueDepth()
    {
	return queueDepth;
    }

    public void SetQueueDepth(int value)
    {
	InvokeNative(3, queueDepth = value);
    }

    public bool IsEnabled()
    {
	return enabled;
    }

    public void SetEnabled(bool value)
    {
	InvokeNative(4, enabled = value);
    }

    public ThreadAffinityMode GetAffinityMode()
    {
	return affinityMode;
    }

    public void SetAffinityMode(ThreadAffinityMode value)
    {
	InvokeNative(5, (int)(affinityMode = value));
    }

    public ulong GetAffinityMask()
    {
	return affinityMask;
    }

    public void SetAffinityMask(ulong value)
    {
	InvokeNative(6, (long)(affinityMask = value));
    }

    public static ulong GetAllCpuMask()
    {
	return NativeInterop.GetProcessorCoreMask();
    }

    public static ulong GetSystemCpuMask()
    {
	return NativeInterop.GetProcessorEcoCoreMask();
    }

    /// <summary>
    /// Returns the bits of the core mask with every bit from the eco-core mask cleared.
    /// </summary>
    public static ulong GetAvailableMask()
    {
	return GetAllCpuMask() & ~GetSystemCpuMask();
    }

    public void Start()
    {
	InvokeNative(7);
    }

    public void Stop()
    {
	InvokeNative(8);
    }

    /// <summary>
    /// The GCHandle keeps the wrapper delegate alive until native code runs it. The wrapper frees
    /// the handle before invoking the callback.
    /// </summary>
    public bool PostToNative(Action callback)
    {
	global::System.Runtime.InteropServices.GCHandle gcHandle = default;
	// The closure captures the gcHandle variable, not its value, so the wrapper frees the handle
	// allocated on the next statement.
	var wrapper = () => {
	    gcHandle.Free(); 
	    callback();
	};

	gcHandle = global::System.Runtime.InteropServices.GCHandle.Alloc(wrapper);

	// A zero result means the post was not accepted; the handle is freed here and false is
	// returned.
	if (InvokeNative(9, wrapper) == global::System.IntPtr.Zero)
	{
	    gcHandle.Free();
	    return false;
	}

	return true;
    }

    private sealed class PinnedCallback
    {
	public global::System.Runtime.InteropServices.GCHandle handle;
	public Action callback;
    }
}
