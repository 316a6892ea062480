/*
 * Exposes a constructor that passes a raw nint handle to NativeHandle's constructor.
 */
using System;
using System.Runtime.CompilerServices;

#pragma warning disable CS1591, CS0108, CS0162

internal class HandleWrapper<T> : NativeHandle<T> where T : struct
{
	public HandleWrapper(nint handle) : base(handle)
	{
	}
}
