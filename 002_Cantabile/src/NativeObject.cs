/*
 * Wraps a native object built with constructor selector 71. Each member forwards to InvokeNative
 * with its own selector, and DrainEvents converts queued native records into TimedEvent entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal sealed class NativeObject : RegisteredListItem, IHandleSource
{
	/// <summary>
	/// Sequential layout with 1-byte packing places the payload directly after the 8-byte id with
	/// no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct NativeRecord
	{
		public long id;

		public MidiEventPacket payload;
	}

	private IHandleSource owner;

	public NativeObject()
		: base(NativeInterop.Interop_Construct((NativeFunction)71, IntPtr.Zero))
	{
	}

	public IHandleSource GetOwner()
	{
		return owner;
	}

	public void SetOwner(IHandleSource value)
	{
		// Stores the owner and passes its handle to native code in one step.
		InvokeNative(0, HandleExtensions.ToHandle(owner = value));
	}

	public int GetIndex()
	{
		return (int)InvokeNative(6);
	}

	public void SetTimeout(int value)
	{
		// Only positive values are accepted, and a zero native result is turned into an exception.
		ArgumentOutOfRangeException.ThrowIfNegativeOrZero(value, StringDecoder.GetString(1410029227));
		if (InvokeNative(7, value) == IntPtr.Zero)
		{
			throw new InvalidOperationException(StringDecoder.GetString(1410029232));
		}
	}

	public int GetFlags()
	{
		return (int)InvokeNative(3);
	}

	// Takes the queued events out one at a time until the native side has none left
	public unsafe List<TimedEvent> DrainEvents()
	{
		var events = new List<TimedEvent>();
		NativeRecord record;
		// One stack record is reused; each native call fills it before it is converted and added.
		while (InvokeNative(2, (nint)(&record)) != IntPtr.Zero)
			events.Add(new TimedEvent(record.id, MidiMessage.FromNative(ref record.payload)));
		return events;
	}

	public int GetLength()
	{
		return (int)InvokeNative(4);
	}

	public void Reset()
	{
		InvokeNative(5);
	}

	nint IHandleSource.GetHandle2()
	{
		return InvokeNative(1);
	}
}
