/*
 * Holds one timed MIDI event: start and end ticks, a status byte, a meta type and a data payload.
 * The predicates classify the event by status byte, and ToBytes rebuilds raw bytes from those
 * fields. The meta accessors decode tempo, time signature and text.
 */
using System;
using System.Linq;

namespace Cantabile;

internal sealed class Song2
{
    public Song2() { }
    public long GetStartTick() => startTick;

    public void SetStartTick(long value) => startTick = value;

    public long GetEndTick() => endTick;

    public void SetEndTick(long value) => endTick = value;

    public byte GetStatusByte() => statusByte;

    public void SetStatusByte(byte value) => statusByte = value;

    public int GetMetaType() => metaType;

    public void SetMetaType(int value) => metaType = value;

    public byte[] GetData() => data;

    public void SetData(byte[] value) => data = value;

    public bool IsMeta() => GetStatusByte() == 255;

    public bool IsSysEx() => GetStatusByte() == 240 || GetStatusByte() == 247;

    /// <summary>
    /// Channel messages are statuses 0x80 through 0xEF, that is 128 to 239.
    /// </summary>
    public bool IsChannelMessage() => GetStatusByte() >= 128 && GetStatusByte() < 240;

    public bool IsEndOfTrack() => GetMetaType() == 47;

    public int GetChannel()
    {
        if (!IsChannelMessage()) {
            return 0;
        }
        // The low nibble gives a 1-based channel, so status 0x93 (147) yields 3 + 1 = 4.
        return (GetStatusByte() & 15) + 1;
    }

    public byte[] ToBytes()
    {
        int offset = 0;
        byte[] payload;
        byte[] result;
        switch (GetStatusByte())
        {
            // A meta event is written as 0xFF, its type, then the data, with no length field
            // between type and data.
            case 255:
            {
                byte type = (byte)GetMetaType();
                payload = GetData();
                result = new byte[2 + payload.Length];
                result[offset++] = 255;
                result[offset++] = type;
                payload.CopyTo(result.AsSpan(offset, payload.Length));
                break;
            }
            case 247:
            {
                // Returns the stored data array itself, not a copy, with no status byte added.
                result = GetData();
                break;
            }
            // Covers channel messages and status 240 alike: the status byte followed by the data.
            default:
            {
                byte status = GetStatusByte();
                payload = GetData();
                result = new byte[1 + payload.Length];
                result[offset++] = status;
                payload.CopyTo(result.AsSpan(offset, payload.Length));
                break;
            }
        }
        return result;
    }

    public int? GetMicrosecondsPerQuarter()
    {
        if (GetMetaType() != 81 || GetData().Length != 3) {
            return null;
        }
        // The three data bytes form a big-endian 24-bit value, so 07 A1 20 gives 500000.
        return (GetData()[0] << 16) | (GetData()[1] << 8) | GetData()[2];
    }

    public double? GetBpm()
    {
        int? tempo = GetMicrosecondsPerQuarter();
        if (!(tempo > 0)) {
            return null;
        }
        // Tempo 500000 microseconds per quarter gives 60000000 / 500000 = 120 BPM.
        return 60000000d / (int)tempo;
    }

    public (int Numerator, int Denominator)? TimeSignature {
        get {
            byte[] bytes;
            // The second byte is a power-of-two exponent, and capping it below 31 keeps 1 << n
            // within int, so bytes 6, 3 give 6/8.
            if (GetMetaType() != 88 || (bytes = GetData()).Length < 2 || bytes[1] >= 31) {
                return null;
            }
            return (bytes[0], 1 << bytes[1]);
        }
    }

    /// <summary>
    /// Meta types 1 to 15 are read as UTF-8 text; any other type gives null.
    /// </summary>
    public string Text => GetMetaType() switch {
        >= 1 and <= 15 => System.Text.Encoding.UTF8.GetString(GetData()),
        _ => null
    };

    public override string ToString() => $"{GetStartTick()}/{GetEndTick()} [{string.Join(" ", ToBytes().Select(value => value.ToString("x2")))}]";

    private long startTick = 0L;

    private long endTick = 0L;

    private byte statusByte = 0;

    /// <summary>
    /// -1 is the meta type for events that are not meta events.
    /// </summary>
    private int metaType = -1;

    private byte[] data = Array.Empty<byte>();
}
