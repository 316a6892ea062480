/*
 * Wraps a MIDI output node created natively by NativeInterop.Interop_Construct, and forwards
 * reads, sends and state queries through InvokeNative and GetDoubleValue with numeric selectors.
 * The child list is mirrored into the native object: the ObservableList callbacks pass each added
 * or removed child's index and handle to SetPointerValue or SetPointerRef. GetOrCreateChild adds
 * one MidiEventSender child on first use.
 */
using System;
using Cantabile.Core;
using Topten.GuiKit;

public sealed class MidiOutputNode : RegisteredListItem, IHandleSource
{
    private MidiEventSender? _sender;
    private uint _revision;
    private IndicatorState _state;
    private ObservableList<IHandleSource> _children = new ObservableList<IHandleSource>();

    public MidiOutputNode()
        : base(NativeInterop.Interop_Construct(NativeFunction.CreateMidiOutputNode, IntPtr.Zero))
    {
        _children.onItemAdded = OnChildAdded;
        _children.onItemRemoved = OnChildRemoved;
    }

    public ObservableList<IHandleSource> GetChildren()
    {
        return _children;
    }

    public MidiEventSender GetOrCreateChild()
    {
        if (_sender == null)
        {
            var sender = new MidiEventSender();
            sender.SetName((GetName() ?? StringDecoder.GetString(1410034058)) + StringDecoder.GetString(1410034074));
            _children.Add(sender);
            _sender = sender;
        }
        return _sender;
    }

    /// <summary>
    /// Returns 0 without a native call when channel is outside 0..15 or controller is outside
    /// 0..127.
    /// </summary>
    public int ReadControl(int channel, int controller)
    {
        if (channel < 0 || channel > 15 || controller < 0 || controller > 127)
            return 0;

        return (int)InvokeNative(2, channel, controller);
    }

    public double SendCompositeEvent(MidiCompositeEventKind kind, int data1, int data2)
    {
        // Packs three 16-bit fields into one value: kind in bits 0..15, data1 in bits 16..31 and
        // data2 in bits 32..47. Each data value is first clamped to the short range and then
        // reinterpreted as unsigned, so -1 becomes 0xFFFF and 40000 becomes 0x7FFF.
        long packed = (ushort)(short)(int)kind
            | (long)(ushort)(short)Math.Clamp(data1, short.MinValue, short.MaxValue) << 16
            | (long)(ushort)(short)Math.Clamp(data2, short.MinValue, short.MaxValue) << 32;
        return GetDoubleValue(3, (nint)packed);
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(0);
    }

    public IndicatorState GetPort()
    {
        // The native state is re-read only when TryGetRevision, which receives _revision by ref,
        // returns true. Otherwise the cached _state is returned.
        if (NativeHost.Current.TryGetRevision(ref _revision))
        {
            _state = (IndicatorState)(int)InvokeNative(1);
        }
        return _state;
    }

    private void OnChildAdded(int index, IHandleSource child)
    {
        SetPointerValue(index, child.GetHandle2());
    }

    private void OnChildRemoved(int index, IHandleSource child)
    {
        SetPointerRef(index, child.GetHandle2());
        // Clearing _sender lets the next GetOrCreateChild create a fresh sender.
        if (child == _sender)
            _sender = null;
    }
}
