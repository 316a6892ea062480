using System;
using System.Runtime.InteropServices;
using Topten.JsonKit;

/// <summary>
/// Represents a MIDI message
/// </summary>
public struct MidiMessage
{
    /// <summary>
    /// The status byte of the MIDI message
    /// </summary>
    public byte Status;

    /// <summary>
    /// The first data byte of the MIDI message if appropriate for <see cref="Status"/>
    /// </summary>
    public byte Data1;

    /// <summary>
    /// The second data byte of the MIDI message if appropriate for <see cref="Status"/>
    /// </summary>
    public byte Data2;

    /// <summary>
    /// The third data byte of the MIDI message
    /// </summary>
    public byte Data3;

    /// <summary>
    /// For SysEx messages, the bytes of the message.
    /// </summary>
    public byte[] SysExData;

    /// <summary>
    /// The timestamp at which the message arrived
    /// </summary>
    public uint Timestamp;

    public MidiMessage(uint timestamp, byte status, byte data1, byte data2 = 0, byte data3 = 0)
    {
        Status = status;
        Data1 = data1;
        Data2 = data2;
        Data3 = data3;
        Timestamp = timestamp;
        SysExData = null;
    }

    /// <summary>
    /// Field mapping mirrors ToNative: Data1 goes to Channel, Data2 to Data1, Data3 to Data2, and
    /// Timestamp to Length. The two methods must be changed together.
    /// </summary>
    internal MidiMessage(ref MidiEventPacket packet)
    {
        Status = packet.Status;
        Data1 = packet.Channel;
        Data2 = packet.Data1;
        Data3 = packet.Data2;
        Timestamp = packet.Length;
        if (packet.Payload != IntPtr.Zero)
        {
            uint size = NativeInterop.BlobSize(packet.Payload);
            // Copies the SysEx bytes into managed memory. The native blob is not released here;
            // FromNative releases it.
            SysExData = new byte[(int)size];
            Marshal.Copy(packet.Payload, SysExData, 0, (int)size);
            return;
        }
        SysExData = null;
    }

    private static string[] ControllerNames = {
        "C-2",
        "C#-2",
        "D-2",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "A#-2",
        "B-2",
        "C-1",
        "C#-1",
        "",
        "",
        "D#-1",
        "D#-1",
        "D#-1",
        "D#-1",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "F#-1",
        "G-1",
        "G#-1",
        "",
        "A-1",
        "A#-1",
        "B-1",
        "C0",
        "C#0",
        "",
        "D0",
        "D#0",
        "E0",
        "F0",
        "",
        "",
        "G0",
        "G0",
        "G0",
        "G0",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "A0A#0BCC#D",
        "E",
        "F",
        "F#G",
        "G#A",
        "AA#B",
        "B",
        "B",
        "",
        "",
        "",
        "",
        "",
        "",
        "B",
        "B",
        "B",
        "B",
        "B",
        "B",
        "E",
        "",
        "",
        "",
        "",
        "",
        "",
        "B",
        "C",
        "C#D",
        "D",
        "D#E",
        "E",
        "E",
        "E",
        "E",
        "F",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "",
        "F",
        "",
        "",
        "G",
        "G",
        "G",
        "G",
        ""
    };

    /// <summary>
    /// Takes ownership of the packet's blob: the message copies it first, then the blob is
    /// released.
    /// </summary>
    public static MidiMessage FromNative(ref MidiEventPacket packet)
    {
        var message = new MidiMessage(ref packet);
        if (packet.Payload != IntPtr.Zero)
        {
            NativeInterop.BlobRelease(packet.Payload);
        }
        return message;
    }

    internal MidiEventPacket ToNative()
    {
        var packet = default(MidiEventPacket);
        packet.Status = Status;
        packet.Channel = Data1;
        packet.Data1 = Data2;
        packet.Data2 = Data3;
        packet.Length = Timestamp;
        if (SysExData != null)
        {
            // The pinned handle is freed right after BlobAlloc returns, so the bytes are only
            // pinned for that call. The caller owns the returned blob and must release it.
            var handle = GCHandle.Alloc(SysExData, GCHandleType.Pinned);
            packet.Payload = NativeInterop.BlobAlloc(handle.AddrOfPinnedObject(), SysExData.Length);
            handle.Free();
        }
        else
        {
            packet.Payload = IntPtr.Zero;
        }
        return packet;
    }

    /// <summary>
    /// Gets the <see cref="MidiStatus"/> for this message.
    /// </summary>
    public MidiStatus GetStatusKind()
    {
        // System messages (0xF0 to 0xFF) keep their full byte; channel messages drop the channel
        // nibble. Example: 0x93 becomes 0x90.
        if ((Status & 0xF0) == 0xF0)
            return (MidiStatus)Status;
        return (MidiStatus)(Status & 0xF0);
    }

    /// <summary>
    /// Sets the <see cref="MidiStatus"/> for this message.
    /// </summary>
    /// <param name="command"></param>
    public void SetStatusKind(MidiStatus command)
    {
        if ((command & MidiStatus.SysEx) == MidiStatus.SysEx)
        {
            Status = (byte)command;
        }
        else
        {
            // Keeps the existing channel nibble and replaces only the command bits.
            Status = (byte)(((byte)command) | (Status & 0x0F));
        }
    }

    /// <summary>
    /// Returns true if this message is a system real-time message
    /// </summary>
    public bool IsRealTime()
    {
        return Status >= 0xF8;
    }

    public int GetChannel()
    {
        // Channel is -1 for data bytes below 0x80 and for system messages, 0xF0 and above.
        if (Status < 0x80 || Status >= 240)
            return -1;
        else
            return Status & 0x0F;
    }

    public void SetChannel(int value)
    {
        // The value is not masked, so anything over 15 also changes the command bits.
        Status = (byte)((Status & 240) | value);
    }

    /// <summary>
    /// Gets the CC number for this message
    /// </summary>
    /// <returns></returns>
    public int GetControllerNumber()
    {
        if (GetStatusKind() != MidiStatus.ControlChange)
            return -1;

        return Data1 & 0x7f;
    }

    public void SetControllerNumber(int value)
    {
        SetStatusKind(MidiStatus.ControlChange);
        Data1 = (byte)(value & 0x7f);
    }

    /// <summary>
    /// Gets the CC value for this message
    /// </summary>
    /// <returns></returns>
    public int GetControllerValue()
    {
        if (GetStatusKind() != MidiStatus.ControlChange)
            return -1;

        return Data2 & 0x7f;
    }

    public void SetControllerValue(int value)
    {
        Data2 = (byte)(value & 0x7f);
    }

    public int GetData1Value()
    {
        return Data1 & 0x7F;
    }

    public void SetData1Value(int value)
    {
        Data1 = (byte)(value & 0x7F);
    }

    public int GetData2Value()
    {
        return Data2 & 0x7F;
    }

    public void SetData2Value(int value)
    {
        Data2 = (byte)(value & 0x7F);
    }

    /// <summary>
    /// Gets the program number for this message
    /// </summary>
    /// <returns></returns>
    public int GetProgramNumber()
    {
        if (GetStatusKind() != MidiStatus.ProgramChange)
            return -1;

        return Data1 & 0x7f;
    }

    public void SetProgramNumber(int value)
    {
        SetStatusKind(MidiStatus.ProgramChange);
        Data1 = (byte)(value & 0x7f);
    }

    /// <summary>
    /// Gets the 14-bit pitch bend value for this message
    /// </summary>
    public int GetPitchBendValue()
    {
        // Rebuilds 14 bits from two 7-bit bytes, with Data2 as the high part. Example: Data1 0x00
        // and Data2 0x40 give 8192.
        return ((Data2 & 0x7F) << 7) | (Data1 & 0x7F);
    }

    public void SetPitchBendValue(int value)
    {
        SetStatusKind(MidiStatus.PitchWheel);
        Data1 = (byte)(value & 0x7F);
        Data2 = (byte)((value >> 7) & 0x7F);
    }

    /// <summary>
    /// Gets whether this message is a note on event with a non-zero velocity
    /// </summary>
    /// <returns></returns>
    public bool IsNoteOn()
    {
        return GetStatusKind() == MidiStatus.NoteOn && GetData2Value() != 0;
    }

    /// <summary>
    /// Gets whether this message is a note off event or a note on event with a zero velocity
    /// </summary>
    /// <returns></returns>
    public bool IsNoteOff()
    {
        return GetStatusKind() == MidiStatus.NoteOff || (GetStatusKind() == MidiStatus.NoteOn && GetData2Value() == 0);
    }

    /// <summary>
    /// Gets whether this is a CC message
    /// </summary>
    public bool IsControlChange()
    {
        return GetStatusKind() == MidiStatus.ControlChange;
    }

    /// <summary>
    /// Returns the raw Data1 byte without masking it to 7 bits.
    /// </summary>
    public int RequireControllerNumber()
    {
        if (!IsControlChange())
            throw new System.InvalidOperationException("Not a pitch wheel message");

        return Data1;
    }

    /// <summary>
    /// Creates and returns a note-on message
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="number"></param>
    /// <param name="value"></param>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static MidiMessage CreateNoteOn(int channel, int number, int value, uint timeStamp)
    {
        return new MidiMessage
        {
            Timestamp = timeStamp,
            Status = (byte)((byte)MidiStatus.NoteOn | (channel & 0x0F)),
            Data1 = (byte)(number & 0x7F),
            Data2 = (byte)(value & 0x7F),
        };
    }

    /// <summary>
    /// Creates and returns a note off message
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="number"></param>
    /// <param name="value"></param>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static MidiMessage CreateNoteOff(int channel, int number, int value, uint timeStamp)
    {
        return new MidiMessage
        {
            Timestamp = timeStamp,
            Status = (byte)((byte)MidiStatus.NoteOff | (channel & 0x0F)),
            Data1 = (byte)(number & 0x7F),
            Data2 = (byte)(value & 0x7F),
        };
    }

    /// <summary>
    /// Velocity 0 makes IsNoteOff return true and IsNoteOn false for this message.
    /// </summary>
    public static MidiMessage CreateNoteOnDefaultVelocity(int channel, int number, uint timeStamp)
    {
        return CreateNoteOn(channel, number, 0, timeStamp);
    }

    /// <summary>
    /// Creates and returns a CC message
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="number"></param>
    /// <param name="value"></param>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static MidiMessage CreateControlChange(int channel, int number, int value, uint timeStamp)
    {
        return new MidiMessage
        {
            Timestamp = timeStamp,
            Status = (byte)((byte)MidiStatus.ControlChange | (channel & 0x0F)),
            Data1 = (byte)(number & 0x7F),
            Data2 = (byte)(value & 0x7F),
        };
    }

    /// <summary>
    /// Creates and returns a program change message
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="number"></param>
    /// <returns></returns>
    public static MidiMessage CreateProgramChange(int channel, int number, uint timeStamp)
    {
        return new MidiMessage
        {
            Timestamp = timeStamp,
            Status = (byte)((byte)MidiStatus.ProgramChange | (channel & 0x0F)),
            Data1 = (byte)(number & 0x7F),
            Data2 = 0,
        };
    }

    /// <summary>
    /// Creates and returns a SysEx message
    /// </summary>
    public static MidiMessage CreateSysEx(byte[] data, uint timeStamp)
    {
        // SysExData is stored by reference, not copied, so later changes to the array show up in
        // the message.
        return new MidiMessage(timeStamp, 0xF0, 0, 0, 0) { SysExData = data };
    }

    public static MidiMessage CreateMasterVolume(sbyte deviceId, short value)
    {
        // A 14-bit value is split low 7 bits first, then high 7 bits. Example: 16383 becomes 0x7F
        // then 0x7F.
        return CreateSysEx(new byte[] { 0xF0, 0x7F, (byte)(deviceId & 0x7F), 0x04, 0x01, (byte)(value & 0x7F), (byte)((value >> 7) & 0x7F), 0xF7 }, 0u);
    }

    public static MidiMessage CreateMasterBalance(sbyte deviceId, short value)
    {
        return CreateSysEx(new byte[] { 0xF0, 0x7F, (byte)(deviceId & 0x7F), 0x04, 0x02, (byte)(value & 0x7F), (byte)((value >> 7) & 0x7F), 0xF7 }, 0u);
    }

    /// <summary>
    /// Creates and returns a pitch wheel message
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="value"></param>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public static MidiMessage CreatePitchBend(int channel, short value, uint timeStamp)
    {
        var message = default(MidiMessage);
        message.Timestamp = timeStamp;
        message.SetPitchBendValue(value);
        // SetChannel runs after SetPitchBendValue, because setting the status kind keeps the old
        // channel nibble.
        message.SetChannel(channel);
        return message;
    }

    public static MidiMessage CreateChannelPressure(int channel, int value, uint timeStamp)
    {
        return new MidiMessage(timeStamp, (byte)(0xD0 | (channel & 0x0F)), (byte)(value & 0x7F), 0, 0);
    }

    /// <summary>
    /// Creates and returns a song select message
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static MidiMessage CreateSongSelect(int number, uint timeStamp)
    {
        return new MidiMessage
        {
            Timestamp = timeStamp,
            Status = 0xF3,
            Data1 = (byte)(number & 0x7F),
            Data2 = 0,
        };
    }

    /// <summary>
    /// At most 16 bytes are written in hex, followed by the total count if there are more. A null
    /// array throws.
    /// </summary>
    public static string FormatBytes(byte[] message)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        int count = message.Length;
        if (count > 16)
            count = 16;
        for (int i = 0; i < count; i++)
        {
            if (i > 0)
                sb.Append(' ');
            sb.AppendFormat("{0:X2}", message[i]);
        }
        if (message.Length > 16)
        {
            sb.AppendFormat("... ({0} bytes)", message.Length);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the length in bytes including the status byte. It is 0 for data bytes, for 0xF0 and
    /// for 0xF7, whose length depends on the data that follows.
    /// </summary>
    public static int GetMessageLength(byte status)
    {
        if (status < 0x80)
            return 0;
        switch (status & 0xf0)
        {
            case 0xc0:
            case 0xd0:
                return 2;
            default:
                return 3;
            case 0xF0:
                switch (status)
                {
                    case 0xf0:
                    case 0xf7:
                        return 0;
                    case 0xf1:
                    case 0xf3:
                        return 2;
                    case 0xf2:
                        return 3;
                    default:
                        return 1;
                }
        }
    }

    /// <summary>
    /// Returns a <see cref="byte"/> array containing the MIDI message 
    /// </summary>
    /// <returns>A <see cref="byte"/> array</returns>
    public byte[] GetBytes()
    {
        // SysEx returns a copy of its data, so callers cannot change the message through the
        // returned array.
        if (Status == 0xF0)
        {
            if (SysExData != null)
            {
                return (byte[])SysExData.Clone();
            }
            else
            {
                return System.Array.Empty<byte>();
            }
        }
        else
        {
            // At least 1, so a status whose length reports 0 still yields its status byte.
            int len = Math.Max(1, GetMessageLength(Status));
            var buf = new byte[] { Status, Data1, Data2 };
            return buf[..len];
        }
    }

    /// <summary>
    /// Numbers outside 0 to 127 give null rather than throwing.
    /// </summary>
    public static string GetControllerName(int number)
    {
        if (number < 0 || number > 127)
            return null;
        return ControllerNames[number];
    }
}
