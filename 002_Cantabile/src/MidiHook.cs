/*
 * Wraps a native MIDI hook. Each setter stores its value in a field and passes it to native code
 * under a fixed numeric slot through InvokeNative, while getters read only the stored fields.
 * Incoming note events arrive through the single _relay delegate, which forwards each one to
 * whatever managed callback is current at that moment.
 */
using Cantabile.Core;
using System;

public sealed class MidiHook : NativeHandleObject
{
    /// <summary>
    /// Created once in the constructor, and SetCallback hands this same instance to native code
    /// instead of the caller's delegate.
    /// </summary>
    private ItemCallback _relay;
    private ObservableItemHost _owner;
    private MidiCompositeEventKind _eventKind;
    /// <summary>
    /// Both filters start at -1, and native code receives a filter value only when its setter runs.
    /// </summary>
    private int _channelFilter = -1;
    private int _noteFilter = -1;
    private Action<NoteEvent> _callback;
    private long _offset;
    private MidiHookRoutingMode _routingMode;
    private uint _deviceId;
    private int _priority;

    public MidiHook() : base(NativeInterop.Interop_Construct(NativeFunction.MidiHook, IntPtr.Zero))
    {
        _relay = new ItemCallback(OnRelayMidiMessage);
        RegisterCallback();
    }

    private void OnRelayMidiMessage(NoteEvent m)
    {
        GetCallback()?.Invoke(m);
    }

    public ObservableItemHost GetOwner()
    {
        return _owner;
    }

    internal void SetOwner(ObservableItemHost value)
    {
        _owner = value;
    }

    public MidiCompositeEventKind GetEventKind()
    {
        return _eventKind;
    }

    public void SetEventKind(MidiCompositeEventKind value)
    {
        // The assignment inside the argument stores the field and yields the value sent, so the
        // cache and native code get the same value in one step.
        InvokeNative(1, (int)(_eventKind = value));
    }

    public int GetChannelFilter()
    {
        return _channelFilter;
    }

    public void SetChannelFilter(int value)
    {
        InvokeNative(2, _channelFilter = value);
    }

    public int GetNoteFilter()
    {
        return _noteFilter;
    }

    public void SetNoteFilter(int value)
    {
        InvokeNative(3, _noteFilter = value);
    }

    public Action<NoteEvent> GetCallback()
    {
        return _callback;
    }

    public void SetCallback(Action<NoteEvent> value)
    {
        // Native code is told only when the callback switches between set and unset: a null value
        // clears the relay there. Replacing one non-null callback with another only swaps the
        // field, because the relay reads it on each event.
        if ((_callback == null) != (value == null))
            InvokeNative(0, (value == null) ? null : _relay);
        _callback = value;
    }

    public long GetOffset()
    {
        return _offset;
    }

    public void SetOffset(long value)
    {
        InvokeNative(7, _offset = value);
    }

    public MidiHookRoutingMode GetRoutingMode()
    {
        return _routingMode;
    }

    public void SetRoutingMode(MidiHookRoutingMode value)
    {
        InvokeNative(4, (int)(_routingMode = value));
    }

    public uint GetDeviceId()
    {
        return _deviceId;
    }

    public void SetDeviceId(uint value)
    {
        InvokeNative(6, (int)(_deviceId = value));
    }

    public int GetPriority()
    {
        return _priority;
    }

    public void SetPriority(int value)
    {
        InvokeNative(5, _priority = value);
    }
}
