/*
 * Wraps a native subscriber object that the constructor creates, and calls its native methods by
 * index through InvokeNative. Subscribe converts a MidiMessage into a native packet and passes
 * native code a function pointer. Each time native code calls that pointer, the call becomes a
 * MidiCompositeEvent2 for the managed handler.
 */
using System;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;

internal sealed class MidiEventSubscriber : NativeHandleObject
{
    private MidiEventCallback _callback;
    public MidiEventSubscriber()
        : base(NativeInterop.Interop_Construct(NativeFunction.MidiEventSubscriber, 0))
    {

    }

    public void Reset()
    {
        InvokeNative(0);
    }

    unsafe public void Subscribe(MidiMessage mm, Action<MidiCompositeEvent2> cb)
    {
        // ToNative may allocate a native blob for SysEx bytes. The finally block releases it after
        // the native call returns, even if that call throws.
        MidiEventPacket data = mm.ToNative();
        try
        {
            // The delegate behind this pointer is kept in _callback until the next Subscribe. Passing
            // it to native code alone would not keep it from being collected.
            MidiEventCallback callback = (ek, i1, i2, i3) =>
            {
                MidiCompositeEvent2 e;
                e.Kind = ek;
                e.Channel = i1;
                e.Value = i2;
                e.Parameter = i3;
                // Every event carries the subscribed message itself, captured by the lambda, as
                // Details.
                e.Details = mm;
                cb(e);
            };
            _callback = callback;
            var methodPointer = Marshal.GetFunctionPointerForDelegate<MidiEventCallback>(callback);
            InvokeNative(1, (nint)(&data), methodPointer);
        }
        finally
        {
            if (data.Payload != IntPtr.Zero)
            {
                NativeInterop.BlobRelease(data.Payload);
            }
        }
    }

    public delegate void MidiEventCallback(Cantabile.Core.MidiCompositeEventKind ek, Int32 i1, Int32 i2, Int32 i3);
}
