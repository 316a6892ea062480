/*
 * Mirrors each setting in a field and forwards the new value to the native object, with each
 * setting on its own slot number. Getters read only the field. NotifyDuration and NotifyChanged
 * send values without storing them. SetHost keeps the link to the host two-way.
 */
#pragma warning disable CS8618, CS0169

using System;

internal sealed class ParameterNode : RegisteredListItem, IWindowHandleHolder
{
	private uint id;
	private IHandleSource4 parent;
	private IWindowHandleHolder listener;
	private long offset;
	private ValueChangedCallback callback;
	private int priority;
	private int depth;
	private bool enabled;
	private double duration;
	private IWindowHost host;

	public ParameterNode() : base(NativeInterop.Interop_Construct(NativeFunction.NProgramChangeMessage, IntPtr.Zero))
	{
	}

	public uint GetId()
	{
		return id;
	}

	public void SetId(uint a)
	{
		InvokeNative(4, id = a);
	}

	public IHandleSource4 GetParent()
	{
		return parent;
	}

	public void SetParent(IHandleSource4 a)
	{
		// A null parent is sent as IntPtr.Zero.
		InvokeNative(1, (parent = a)?.GetHandle3() ?? IntPtr.Zero);
	}

	public IWindowHandleHolder GetListener()
	{
		return listener;
	}

	public void SetListener(IWindowHandleHolder a)
	{
		InvokeNative(2, NativeHandleExtensions.ToIntPtr(listener = a));
	}

	public long GetOffset()
	{
		return offset;
	}

	public void SetOffset(long a)
	{
		InvokeNative(3, offset = a);
	}

	public ValueChangedCallback GetCallback()
	{
		return callback;
	}

	public void SetCallback(ValueChangedCallback a)
	{
		InvokeNative(5, callback = a);
	}

	public int GetPriority()
	{
		return priority;
	}

	public void SetPriority(int a)
	{
		InvokeNative(6, priority = a);
	}

	public int GetDepth()
	{
		return depth;
	}

	public void SetDepth(int a)
	{
		InvokeNative(7, depth = a);
	}

	public bool IsEnabled()
	{
		return enabled;
	}

	public void SetEnabled(bool a)
	{
		InvokeNative(8, enabled = a);
	}

	public double GetDuration()
	{
		return duration;
	}

	public void SetDuration(double a)
	{
		InvokeNative(9, duration = a);
	}

	public void NotifyDuration(double a)
	{
		InvokeNative(10, a);
	}

	public void NotifyChanged(bool a, double b)
	{
		// True selects slot 11 and false selects slot 12, and both carry the value b.
		InvokeNative(a ? 11 : 12, b);
	}

	nint IWindowHandleHolder.GetHandle2()
	{
		// The handle is read from native slot 0 on every call rather than stored.
		return InvokeNative(0);
	}

	public IWindowHost GetHost()
	{
		return host;
	}

	public void SetHost(IWindowHost a)
	{
		// Clears the old host's source only if it still points to this node, so a host already
		// handed to another node is left untouched.
		if (host != null && host.GetHandleSource() == this)
			host.SetHandleSource(null);

		host = a;

		if (host != null)
			host.SetHandleSource(this);
	}
}
