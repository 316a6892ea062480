using System;

/// <summary>
/// Concrete subclass that adds no members; its constructor only passes the raw handle to
/// NativeHandleBase.
/// </summary>
internal class NativeHandleWrapper<T> : NativeHandleBase<T> where T : struct
{
	public NativeHandleWrapper(IntPtr handle)
		: base(handle)
	{
	}
}
