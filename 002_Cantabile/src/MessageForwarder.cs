/*
 * Wraps a native plugin-host object that sends MIDI messages to a managed callback. The
 * constructor registers OnMessage with native code. Each incoming packet is turned into a
 * MidiMessage and passed to the callback that SetCallback last stored; while no callback is set,
 * messages are dropped.
 */
using System;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;

internal sealed class MessageForwarder : RegisteredListItem, IHandleSource
{
	public MessageForwarder() : base(NativeInterop.Interop_Construct(NativeFunction.PluginHostUi, IntPtr.Zero))
	{
		InvokeNative(0, _messageCallback = new PackedHeaderCallback(OnMessage));
	}

	nint IHandleSource.GetHandle2()
	{
		return InvokeNative(2);
	}

	/// <summary>
	/// The delegate is held in a field so it stays reachable while native code may still call it.
	/// </summary>
	private PackedHeaderCallback _messageCallback;

	private void OnMessage(MidiEventPacket msg)
	{
		GetCallback()?.Invoke(new MidiMessage(ref msg));
	}

	private IHandleSource _source;

	public IHandleSource GetSource()
	{
		return _source;
	}

	public void SetSource(IHandleSource value)
	{
		// The field is updated and the new source's handle is sent to native code on every set,
		// including a null source.
		InvokeNative(1, HandleExtensions.ToHandle(_source = value));
	}

	private System.Action<MidiMessage> _callback;

	public System.Action<MidiMessage> GetCallback()
	{
		return _callback;
	}

	public void SetCallback(System.Action<MidiMessage> value)
	{
		_callback = value;
	}
}
