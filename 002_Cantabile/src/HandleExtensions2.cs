/*
 * Extension that returns an object's native handle, or IntPtr.Zero when the object is null.
 */
using System;

static class HandleExtensions2
{
	public static IntPtr GetNativeHandle(this NativeHandleObject me)
	{
		return me != null ? me.GetHandle3() : IntPtr.Zero;
	}
}
