/*
 * Builds MIDI events, tracks and files in memory and serializes them to Standard MIDI File bytes.
 * The Create methods validate their arguments and fill Song2 events, which CreateTrack groups into
 * a ClipCollection and CreateFile wraps in an EncodedValue along with a format and a time
 * division. ToBytes checks the header values and writes the MThd block, then one MTrk block per
 * track. WriteTrack turns absolute ticks into variable-length deltas and passes each event to
 * WriteCommand, which encodes it by kind.
 */
using System.Runtime.CompilerServices;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Low-level functions for writing MIDI files
/// </summary>
static partial class MidiWriter
{
    /// <summary>
    /// Splits a complete message into status and data: for [0x90, 60, 100] the status byte is 0x90
    /// and the data is [60, 100]. An empty array throws because there is no status byte, and a
    /// one-byte array leaves the data empty.
    /// </summary>
    public static Song2 CreateRawEvent(long time, byte[] bytes)
    {
        // Validate
        if (bytes.Length == 0)
        {
            throw new ArgumentException("bytes must have length > 0", nameof(bytes));
        }

        var e = new Song2();
        e.SetStartTick(time);
        e.SetStatusByte(bytes[0]);
        e.SetData(bytes[1..]);
        return e;
    }

    public static Song2 CreateTempoEvent(long time, int bpm)
    {
        // The value is written as three big-endian bytes, so it must fit in 24 bits: 0x0186A0
        // becomes 0x01, 0x86, 0xA0.
        if (bpm <= 0 || bpm > 0xffffff)
        {
            throw new ArgumentOutOfRangeException(nameof(bpm), bpm, "bpm");
        }

        return CreateMetaEvent(time, 81, [
            (byte)(bpm >> 16),
            (byte)(bpm >> 8),
            (byte)bpm
        ]);
    }
    

    public static Song2 CreateTimeSignatureEvent(long time, int numerator, int denominator)
    {
        // Validate
        if (numerator < 1 || numerator > 255)
        {
            throw new ArgumentOutOfRangeException(nameof(numerator), numerator, "numerator");
        }

        // A power of two has a single set bit, so x & (x - 1) is zero: 8 passes (8 & 7 = 0) and 6
        // fails (6 & 5 = 4). The denominator is then stored as its base-2 log, so 4/8 is written
        // as 4, 3, followed by the two fixed bytes.
        if (denominator < 1 || (denominator & (denominator - 1)) != 0)
        {
            throw new ArgumentOutOfRangeException(nameof(denominator), denominator, "denominator must be a power of 2");
        }

        // Encode
        return CreateMetaEvent(time, 88, [
            (byte)numerator,
            (byte)System.Numerics.BitOperations.Log2((uint)denominator),
            24,
            8
        ]);	
    }

    /// <summary>
    /// The text is stored as UTF-8 bytes, and a null string throws from GetBytes.
    /// </summary>
    public static Song2 CreateTrackNameEvent(long time, string text)
    {
        // Encode
        return CreateMetaEvent(time, 3, System.Text.Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// WriteTrack builds one of these itself when a track does not already end with it.
    /// </summary>
    public static Song2 CreateEndOfTrackEvent(long time)
    {
        return CreateMetaEvent(time, 47, Array.Empty<byte>());
    }

    /// <summary>
    /// Meta events always get status 0xFF and keep their type separately. WriteCommand checks the
    /// 0-127 type range again before writing.
    /// </summary>
    public static Song2 CreateMetaEvent(long time, int command, byte[] data)
    {
        // Validate
        if (command < 0 || command > 127)
        {
            throw new ArgumentOutOfRangeException(nameof(command), command, "command must be in range 0 - 127");
        }

        // Encode
        var t = new Song2();
        t.SetStartTick(time);
        t.SetStatusByte(0xff);		// Meta event
        t.SetMetaType(command);
        t.SetData(data);
        return t;
    }

    public static ClipCollection CreateTrack(params Song2[] commands)
    {
        var t = new ClipCollection();
        t.SetItems(commands);
        return t;
    }

    /// <summary>
    /// Picks format 0 for exactly one track and format 1 otherwise, zero tracks included. Capping
    /// resolution at 32767, below the 65535 that ToBytes accepts, keeps the top bit of the division
    /// word clear.
    /// </summary>
    public static EncodedValue CreateFile(int resolution, params ClipCollection[] tracks)
    {
        // Validate
        if (resolution < 1 || resolution > 32767)
        {
            throw new ArgumentOutOfRangeException(nameof(resolution), resolution, "resolution must be between 1 and 32767");
        }

        var s = new EncodedValue();
        s.SetPrimaryWord(tracks.Length == 1 ? 0 : 1);
        s.SetDataWord(resolution);
        s.SetChildItems(tracks);
        return s;
    }

    public static void SaveFile(string path, EncodedValue song)
    {
        File.WriteAllBytes(path, ToBytes(song));
    }

    /// <summary>
    /// All header checks run before any bytes are written. Track-level errors are thrown later by
    /// WriteTrack, and in every case the method throws instead of returning partial output.
    /// </summary>
    public static byte[] ToBytes(EncodedValue song)
    {
        // Validate
        if (song.GetPrimaryWord() < 0 || song.GetPrimaryWord() > 2)
        {
            throw new ArgumentException($"MIDI Format {song.GetPrimaryWord()} not supported.", nameof(song));
        }

        if (song.GetPrimaryWord() == 0 && song.GetChildItems().Count != 1)
        {
            throw new ArgumentException($"A MIDI Format 0 file must have exactly 1 track.  There are {song.GetChildItems().Count} tracks", nameof(song));
        }

        if (song.GetChildItems().Count > 65535)
        {
            throw new ArgumentException($"Too many tracks ({song.GetChildItems().Count})", nameof(song));
        }

        if (song.GetDataWord() <= 0 || song.GetDataWord() > 65535)
        {
            throw new ArgumentException($"Time Division must be between 1 and 65535 ({song.GetDataWord()})", nameof(song));
        }

        // Write header block...
        var ms = new MemoryStream();
        // The six header bytes are the format, the track count and the division, each as a
        // big-endian 16-bit value. For example, format 1 with 2 tracks at 480 gives 00 01 00 02 01
        // E0.
        WriteBlock(ms, "MThd", [
            (byte)(song.GetPrimaryWord() >> 8), (byte)song.GetPrimaryWord(),
            (byte)(song.GetChildItems().Count >> 8), (byte)song.GetChildItems().Count,
            (byte)(song.GetDataWord() >> 8), (byte)song.GetDataWord(),
        ]);

        // Write each track...
        for (int i = 0; i < song.GetChildItems().Count; i++)
        {
            WriteBlock(ms, "MTrk", WriteTrack(song.GetChildItems()[i], i));
        }

        return ms.ToArray();
    }


    /// <summary>
    /// Events carry absolute ticks, but the file stores the gap since the previous event, so start
    /// ticks 0, 96, 96, 480 become deltas 0, 96, 0, 384. Equal ticks are allowed, and going
    /// backwards throws. t holds the last absolute tick, which also times the appended end-of-track
    /// event (tick 0 for an empty track).
    /// </summary>
    static byte[] WriteTrack(ClipCollection track, int index)
    {
        var ms = new List<byte>();
        long t = 0;
        var commands = track.GetItems();
        for (int i = 0; i < commands.Count; i++)
        {
            var item = commands[i];

            if (item.GetStartTick() < t)
            {
                throw new ArgumentException($"Track {index}, command {i} has time stamp {item.GetStartTick()} less than previous command time stamp {t}", nameof(track));
            }

            // Check EOT only on last message
            if (item.IsEndOfTrack() && (i != commands.Count - 1))
            {
                throw new ArgumentException($"Track {index}, command {i} is an EOT message but isn't the last message in the track", nameof(track));
            }

            var timeStampDelta = item.GetStartTick() - t;
            t = item.GetStartTick();

            // Write into stream...
            WriteVariableLengthNumber(ms, timeStampDelta);
            WriteCommand(ms, item, index, i);
        }

        // Add EOT if not present
        if (commands.Count == 0 || !commands[commands.Count - 1].IsEndOfTrack())
        {
            WriteVariableLengthNumber(ms, 0);
            WriteCommand(ms, CreateEndOfTrackEvent(t), index, commands.Count);
        }

        return ms.ToArray();
    }

    static void WriteCommand(List<byte> target, Song2 command, int trackIndex, int commandIndex)
    {
        // Channel messages carry no length, so the data size is checked against the status: 0xC0
        // and 0xD0 take one byte and every other channel status takes two. Every data byte must
        // also be 0-127.
        if (command.IsChannelMessage())
        {
            // Validate command type
            var cmd = command.GetStatusByte() & 0xf0;
            var expectedDataLen = (cmd == 0xc0 || cmd == 0xd0) ? 1 : 2;		// Sigh, C0 and D0 are single byte params

            // Check data length
            if (command.GetData().Length != expectedDataLen)
            {
                throw new ArgumentException($"in track {trackIndex}, command {commandIndex}, the command byte 0x{command.GetStatusByte():X2} expects {expectedDataLen} byte(s) of data, but got {command.GetData().Length} bytes");
            }

            // Exceed spec?
            if (command.GetData().Any(x => x > 127))
            {
                throw new ArgumentException($"In track {trackIndex}, command {commandIndex}, midi data contains invalid value. Values must be between 0 and 127");
            }

            // Write it...
            target.Add(command.GetStatusByte());
            target.AddRange(command.GetData());
            return;
        }

        // System exclusive data is written after the status byte with a variable-length length
        // prefix, and its contents are not range-checked.
        if (command.IsSysEx())
        {
            // Write it...
            target.Add(command.GetStatusByte());
            WriteVariableLengthNumber(target, command.GetData().Length);
            target.AddRange(command.GetData());
            return;
        }

        // A meta event is written as 0xFF, the type, a variable-length data length and then the
        // data, so an end-of-track event becomes FF 2F 00.
        if (command.IsMeta())
        {
            // Validate command type
            if (command.GetMetaType() < 0 || command.GetMetaType() > 127)
            {
                throw new ArgumentException($"in track {trackIndex} command {commandIndex}, unsupported meta event type {command.GetMetaType()} - valid values are 0-127");
            }

            // Write it...
            target.Add(0xff);
            target.Add((byte)command.GetMetaType());
            WriteVariableLengthNumber(target, command.GetData().Length);
            target.AddRange(command.GetData());
            return;
        }

        throw new ArgumentException($"In track {trackIndex} command {commandIndex}, unsupported command type 0x{command.GetStatusByte():X2}");
    }

    /// <summary>
    /// Each byte holds 7 bits, most significant group first, and every byte except the last has its
    /// high bit set. The low group is added first and each higher group is inserted in front of it
    /// at pos: 200 gives 0x48, then 200 &gt;&gt; 7 = 1 is inserted as 0x81, yielding 81 48.
    /// 0x0FFFFFFF is the largest value that fits in four such bytes.
    /// </summary>
    static void WriteVariableLengthNumber(List<byte> target, long value)
    {
        // Validate
        if (value < 0 || value > 268435455)
        {
            throw new ArgumentOutOfRangeException(nameof(value), value, "value must be between 0 and 268435455");
        }
        
        // Write...
        int pos = target.Count;
        target.Add((byte)(value & 0x7f));
        while ((value >>= 7) > 0)
        {
            target.Insert(pos, (byte)(0x80 | (value & 0x7f)));
        }
    }
}
