/*
 * Drives a native MIDI output object, reached only through numbered InvokeNative commands, and
 * mirrors the sink and enabled flag in managed fields for the getters. Every send path ends in the
 * single-message overload, which marshals one packet per call: arrays, raw bytes and composite
 * event kinds all get there. Composite kinds are expanded here into the standard channel,
 * controller, SysEx and realtime messages they stand for, so one call may emit several messages in
 * order.
 */
using System;
using System.Runtime.InteropServices;
using Cantabile.Core;

/// <summary>
/// Sends MIDI events to a native sink
/// </summary>
public sealed partial class MidiEventSender : RegisteredListItem, IHandleSource
{
    /// <summary>
    /// Kept only so GetSink can return the last value passed to SetSink; the native side receives
    /// the handle.
    /// </summary>
    IHandleSource _sink;
    bool _enabled = true;

    // Constructor
    public MidiEventSender() : base(NativeInterop.Interop_Construct((NativeFunction)36, IntPtr.Zero))
    {
    }

    // Sink
    public IHandleSource GetSink() => _sink;
    /// <summary>
    /// The assignment inside the argument stores the field before command 1 runs, so GetSink shows
    /// the new value even if the native call throws.
    /// </summary>
    public void SetSink(IHandleSource value) => InvokeNative(1, HandleExtensions.ToHandle(_sink = value));

    // Enabled?
    public bool IsEnabled() => _enabled;
    /// <summary>
    /// Same pattern as SetSink: the managed flag changes first, then command 2 carries it.
    /// </summary>
    public void SetEnabled(bool value) => InvokeNative(2, _enabled = value);

    // Send a single message
    public unsafe void SendMessage(MidiMessage message)
    {
        // ToNative may attach a payload blob, and this method must release it.
        MidiEventPacket packet = message.ToNative();
        try
        {
            // The packet is a local, so its address is valid only for the duration of this call.
            InvokeNative(3, (nint)(&packet));
        }
        finally
        {
            // Runs even when the native call throws, so an attached payload is released either
            // way.
            if (packet.Payload != IntPtr.Zero)
                NativeInterop.BlobRelease(packet.Payload);
        }
    }

    // Send several messages, in order
    public void SendMessage(MidiMessage[] messages)
    {
        // Each message is one native call, in array order; a null array throws before anything is
        // sent.
        foreach (var message in messages)
            SendMessage(message);
    }

    // Send data to a specific sample offset.
    public void SendMessageAtTime(MidiMessage message, long sampleOffset) => SendMessageAtTime([message], sampleOffset);

    public void SendMessageAtTime(MidiMessage[] messages, long sampleOffset)
    {
        foreach (var message in messages)
        {
            var m = message;
            // Every message in the batch gets the same offset. The unchecked cast keeps only the
            // low 32 bits, so -1 becomes 4294967295 and 4294967296 becomes 0.
            m.Timestamp = (uint)sampleOffset;
            SendMessage(m);
        }
    }

    // Send raw bytes: SysEx as it stands, else the status and up to two data bytes
    public void SendMessage(byte[] data) => SendMessage(FromBytes(data));

    /// <summary>
    /// Raw bytes are converted as in FromBytes, then stamped with sampleOffset.
    /// </summary>
    public void SendMessageAtTime(byte[] data, long sampleOffset) => SendMessageAtTime(FromBytes(data), sampleOffset);

    /// <summary>
    /// A leading 0xF0 sends the whole array as SysEx at timestamp 0. Otherwise the first byte is
    /// the status and the next two are data, with missing ones filled with 0 and extra ones
    /// dropped: {0x90, 60} gives status 0x90 with data 60 and 0. An empty array throws.
    /// </summary>
    static MidiMessage FromBytes(byte[] d) => d[0] == 0xF0 ? MidiMessage.CreateSysEx(d, 0) : new MidiMessage(0, d[0], d.Length > 1 ? d[1] : (byte)0, d.Length > 2 ? d[2] : (byte)0);

    /// <summary>
    /// Returns the result of native command 9, narrowed to int.
    /// </summary>
    public int GetQueuedCount() => (int)InvokeNative(9);

    // Implementation
    nint IHandleSource.GetHandle2() => InvokeNative(0);

    /// <summary>
    /// Maps a device number to a 7-bit SysEx device ID. Non-negative values keep their low seven
    /// bits (130 gives 2), and negative ones give 127, the all-devices ID of universal SysEx.
    /// </summary>
    private static byte SysexDeviceId(int n)
    {
        if (n >= 0)
            return (byte)(n & 127);
        else
            return 127;
    }

    /// <summary>
    /// Expands one composite event into MIDI messages. Number and value change roles from kind to
    /// kind, and for several kinds a negative number means value supplies it instead. Kinds with no
    /// case send nothing.
    /// </summary>
    public void SendMessage(MidiCompositeEventKind kind, int channel, int number, int velocity, int value, uint sampleOffset)
    {
        switch (kind)
        {
            case MidiCompositeEventKind.Controller:
                SendMessage(MidiMessage.CreateControlChange(channel, number, value, sampleOffset));
                break;

            case MidiCompositeEventKind.ControllerSwitch:
                // Any non-zero value is sent as 127, so the switch is either fully off or fully
                // on.
                SendMessage(MidiMessage.CreateControlChange(channel, number, value == 0 ? 0 : 127, sampleOffset));
                break;

            case MidiCompositeEventKind.ControllerButton:
                // Sends a press, then a release timestamped 100 samples later.
                SendMessage([
                    MidiMessage.CreateControlChange(channel, number, 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, number, 0, sampleOffset + 100)
                ]);
                break;

            // Sends only the press, with no matching release.
            case MidiCompositeEventKind.ControllerNonEdgeButton:
                SendMessage(MidiMessage.CreateControlChange(channel, number, 127, sampleOffset));
                break;

            // Splits a 14-bit value into a coarse byte on controller number and a fine byte on
            // number + 32. For example, value 8192 on controller 7 sends 64 on CC7 and 0 on CC39.
            case MidiCompositeEventKind.FineController:
                SendMessage([
                    MidiMessage.CreateControlChange(channel, number, (value >> 7) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, number + 32, (value) & 127, sampleOffset)
                ]);
                break;

            case MidiCompositeEventKind.ProgramChange:
                {
                    // A negative number takes the program from value.
                    int program = number < 0 ? value : number;
                    SendMessage(MidiMessage.CreateProgramChange(channel, program, sampleOffset));
                    break;
                }

            case MidiCompositeEventKind.BankedProgramChange:
                {
                    int program = number < 0 ? value : number;
                    // Bank MSB (CC0) gets bits 14 to 20, bank LSB (CC32) gets bits 7 to 13, and
                    // the program change gets bits 0 to 6. Program 300 gives bank 0 and 2 with
                    // program 44.
                    SendMessage([
                        MidiMessage.CreateControlChange(channel, 0, (program >> 14) & 127, sampleOffset),
                        MidiMessage.CreateControlChange(channel, 32, (program >> 7) & 127, sampleOffset),
                        MidiMessage.CreateProgramChange(channel, (program) & 127, sampleOffset),
                    ]);
                    break;
                }

            case MidiCompositeEventKind.PitchBend:
                // The short cast keeps only the low 16 bits, so 70000 arrives as 4464.
                SendMessage(MidiMessage.CreatePitchBend(channel, (short)value, sampleOffset));
                break;

            case MidiCompositeEventKind.ChannelPressure:
                SendMessage(MidiMessage.CreateChannelPressure(channel, value, sampleOffset));
                break;

            case MidiCompositeEventKind.Note:
                // With a negative number, value is the note and velocity defaults to 127.
                // Otherwise number is the note and a negative velocity falls back to value.
                if (number < 0)
                {
                    SendMessage(MidiMessage.CreateNoteOn(channel, value, velocity < 0 ? 127 : velocity, sampleOffset));
                }
                else
                {
                    SendMessage(MidiMessage.CreateNoteOn(channel, number, velocity < 0 ? value : velocity, sampleOffset));
                }
                break;

            case MidiCompositeEventKind.NoteVelocity:
                // Velocity is sent as given, with no fallback for a negative one.
                SendMessage(MidiMessage.CreateNoteOn(channel, number, velocity, sampleOffset));
                break;

            case MidiCompositeEventKind.NoteSwitch:
                // Zero sends the same default-velocity message NoteOff uses; non-zero sends a
                // note-on with velocity, or 127 when velocity is negative.
                if (value == 0)
                {
                    SendMessage(MidiMessage.CreateNoteOnDefaultVelocity(channel, number, sampleOffset));
                }
                else
                {
                    SendMessage(MidiMessage.CreateNoteOn(channel, number, velocity < 0 ? 127 : velocity, sampleOffset));
                }
                break;

            case MidiCompositeEventKind.NoteOff:
                // The note comes from value when number is negative.
                SendMessage(MidiMessage.CreateNoteOnDefaultVelocity(channel, number < 0 ? value : number, sampleOffset));
                break;

            case MidiCompositeEventKind.RpnCoarse:
                // RPN select: CC101 and CC100 carry the high and low seven bits of the parameter
                // number, then CC6 carries only the low seven bits of value.
                SendMessage([
                    MidiMessage.CreateControlChange(channel, 101, (number >> 7) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 100, (number) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 6, value & 127, sampleOffset),
                ]);
                break;

            case MidiCompositeEventKind.RpnFine:
                // Same selection as RpnCoarse, but value is split as 14 bits over CC6 and CC38;
                // value 200 sends 1 and 72.
                SendMessage([
                    MidiMessage.CreateControlChange(channel, 101, (number >> 7) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 100, (number) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 6, (value >> 7) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 38, (value) & 127, sampleOffset),
                ]);
                break;

            case MidiCompositeEventKind.NRpnCoarse:
                // NRPN selects with CC99 and CC98 and is otherwise identical to the RPN cases.
                SendMessage([
                    MidiMessage.CreateControlChange(channel, 99, (number >> 7) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 98, (number) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 6, value & 127, sampleOffset),
                ]);
                break;

            case MidiCompositeEventKind.NRpnFine:
                SendMessage([
                    MidiMessage.CreateControlChange(channel, 99, (number >> 7) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 98, (number) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 6, (value >> 7) & 127, sampleOffset),
                    MidiMessage.CreateControlChange(channel, 38, (value) & 127, sampleOffset),
                ]);
                break;

            case MidiCompositeEventKind.MasterVolume:
            case MidiCompositeEventKind.MasterBalance:
            case MidiCompositeEventKind.MasterFineTuning:
            case MidiCompositeEventKind.MasterCoarseTuning:
                {
                    // The sub-ID is the kind's enum value minus 18, so these four kinds must stay
                    // consecutive in the enum for their IDs to run in order. For example, an enum
                    // value of 20 gives sub-ID 2.
                    int msgIndex = (int)kind - 19 + 1;
                    // Universal realtime SysEx that sends the 14-bit value low seven bits first;
                    // 8192 sends 0, then 64.
                    var msg = new byte[]{
                        0xf0, 0x7f,
                        SysexDeviceId(number), 4, (byte)msgIndex, (byte)(value & 127), (byte)((value >> 7) & 127),
                        0xf7,
                    };
                    SendMessage(MidiMessage.CreateSysEx(msg, sampleOffset));
                    break;
                }

            case MidiCompositeEventKind.MmcStop:
            case MidiCompositeEventKind.MmcPlay:
            case MidiCompositeEventKind.MmcDeferredPlay:
            case MidiCompositeEventKind.MmcFastForward:
            case MidiCompositeEventKind.MmcRewind:
            case MidiCompositeEventKind.MmcRecordPunchIn:
            case MidiCompositeEventKind.MmcRecordPunchOut:
            case MidiCompositeEventKind.MmcRecordReady:
            case MidiCompositeEventKind.MmcPause:
            case MidiCompositeEventKind.MmcEject:
            case MidiCompositeEventKind.MmcChase:
            case MidiCompositeEventKind.MmcReset:
                // Same scheme as the master settings but minus 22, so all twelve transport kinds
                // must stay consecutive. Without braces these locals share the switch's scope,
                // which is why the array cannot reuse the name msg.
                int which = (int)kind - 23 + 1;
                var _msg = new byte[]{
                    0xf0, 0x7f,
                    SysexDeviceId(number), 6, (byte)which,
                    0xf7,
                };
                SendMessage(MidiMessage.CreateSysEx(_msg, sampleOffset));
                break;

            case MidiCompositeEventKind.SongSelect:
                {
                    // The song number comes from value when number is negative.
                    int song = number < 0 ? value : number;
                    SendMessage(MidiMessage.CreateSongSelect(song, sampleOffset));
                    break;
                }

            case MidiCompositeEventKind.ClockStart:
                // Realtime start, continue and stop carry only a status byte, and here the
                // timestamp is the constructor's first argument.
                SendMessage(new MidiMessage(sampleOffset, 0xFA, 0, 0, 0));
                break;

            case MidiCompositeEventKind.ClockContinue:
                SendMessage(new MidiMessage(sampleOffset, 0xFB, 0, 0, 0));
                break;

            case MidiCompositeEventKind.ClockStop:
                SendMessage(new MidiMessage(sampleOffset, 0xFC, 0, 0, 0));
                break;
        }
    }

    // Panic: all notes off and all controllers reset on each of the sixteen channels
    public void Reset()
    {
        // Sends CC123 (all notes off) and CC121 (reset all controllers) on channels 0 to 15 at
        // timestamp 0, 32 messages in all.
        for (int channel = 0; channel < 16; channel++)
            SendMessage([
                MidiMessage.CreateControlChange(channel, 123, 0, 0),
                MidiMessage.CreateControlChange(channel, 121, 0, 0),
            ]);
    }

    public void ClearQueue()
    {
        // Native command 6; no message is sent.
        InvokeNative(6);
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativeEventData
    {
        public long timestamp;
        public nint handle;
        public int count;
    }
}
