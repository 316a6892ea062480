/*
 * Creates a native host object, registers the subclass's OnEvent with it as a callback, and
 * forwards target handles to it through SetTarget.
 */
using System;

public abstract class DelegateHostBase : RegisteredListItem
{
	private NativeCallback2 _callback;

	private IWindowHandleHolder _target;

	public abstract void OnEvent(long p0, double p1);

	public DelegateHostBase() : base(NativeInterop.Interop_Construct(NativeFunction.DelegateHost, IntPtr.Zero))
	{
		// The field keeps this delegate reachable for as long as this object lives.
		_callback = new NativeCallback2(OnEvent);
		InvokeNative(1, _callback);
	}

	public IWindowHandleHolder GetTarget()
	{
		return _target;
	}

	public void SetTarget(IWindowHandleHolder value)
	{
		InvokeNative(0, NativeHandleExtensions.ToIntPtr(_target = value));
	}
}
