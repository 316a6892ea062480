/*
 * Defines plain value structs for transport timing, packet statistics and bar/beat positions.
 * StateSnapshot and PacketCounters write their fields with BinaryWriter and read them back in
 * exactly the same order, so each writer and reader pair must change together. TransportState
 * derives a tick count from its beat fields and packs it together with the meter numerator into a
 * single key. BarPosition2 stores zero-based bar and beat values, shows them one-based, and parses
 * one-based text back.
 */
using System;
using System.IO;
using System.Linq;

public struct StateSnapshot
{
    public ulong Timestamp;
    public ulong Checksum;
    public uint Version;

    /// <summary>
    /// Writes 20 bytes in little-endian order: two 8-byte values followed by a 4-byte Version.
    /// </summary>
    public void WriteTo(BinaryWriter w)
    {
        w.Write(Timestamp);
        w.Write(Checksum);
        w.Write(Version);
    }

    /// <summary>
    /// Reads the fields in the same order in which WriteTo emits them.
    /// </summary>
    public void ReadFrom(BinaryReader r, int meterStructSize)
    {
        Timestamp = r.ReadUInt64();
        Checksum = r.ReadUInt64();
        Version = r.ReadUInt32();
    }
}

public struct TransportState
{
    public dje_zFC668RN3BJWZ9652F7XDV6RRC7FSADE242_ejd Position;
    public long SampleTime;
    public double BeatStart;
    public double BeatEnd;
    public double Bpm;
    public double BeatOffset;
    public double PlaybackRate;
    public double Volume;
    private double reserved;
    public int Numerator;
    public int Resolution;
    public int Measure;
    public long Length;
    public long PreRoll;
    public SessionState LoopIn;
    public SessionState LoopOut;
    public Cantabile.Core.LoopMode LoopMode;

    /// <summary>
    /// Worked example: BeatStart 10, BeatOffset 2 and Resolution 480 give (8 * 480) / 4 = 960. The
    /// int cast truncates toward zero, and the result is negative when BeatStart is below
    /// BeatOffset.
    /// </summary>
    public int ComputeTicks()
    {
        return (int)((BeatStart - BeatOffset) * Resolution / 4d);
    }

    /// <summary>
    /// Worked example: Numerator 4 and 3 ticks give (2 &lt;&lt; 4) | 3 = 35. The two parts stay
    /// separable only while the tick count is between 0 and 15.
    /// </summary>
    public int ComputeKey()
    {
        return ((Numerator - 2) << 4) | ComputeTicks();
    }
}

public unsafe struct PacketCounters
{
    public ulong Lost;
    public ulong Received;
    public ulong Sent;
    public ulong Errors;
    public ulong Retries;

    /// <summary>
    /// Worked example: Errors 2, Retries 3, Received 60 and Sent 40 give 500 / 100 = 5. If Received
    /// and Sent are both zero, the double division yields NaN or infinity instead of throwing.
    /// </summary>
    public double ErrorPercent()
    {
        return ((Errors + Retries) * 100d) / (Received + Sent);
    }

    public double SuccessPercent()
    {
        // Worked example: Sent 40, Received 60 and Lost 5 give 9500 / 100 = 95.
        return ((Sent + Received - Lost) * 100d) / (Received + Sent);
    }

    /// <summary>
    /// Each field is second minus first, so the earlier sample goes first. For example, Sent 10
    /// followed by Sent 25 gives 15.
    /// </summary>
    public static PacketCounters Subtract(PacketCounters first, PacketCounters second)
    {
        PacketCounters result = new PacketCounters();
        result.Errors = second.Errors - first.Errors;
        result.Retries = second.Retries - first.Retries;
        result.Lost = second.Lost - first.Lost;
        result.Received = second.Received - first.Received;
        result.Sent = second.Sent - first.Sent;
        return result;
    }

    /// <summary>
    /// Writes five 8-byte values, 40 bytes in all, in the order ReadFrom expects.
    /// </summary>
    public void WriteTo(BinaryWriter w)
    {
        w.Write(Lost);
        w.Write(Received);
        w.Write(Sent);
        w.Write(Errors);
        w.Write(Retries);
    }

    public void ReadFrom(BinaryReader r, int structSize)
    {
        Lost = r.ReadUInt64();
        Received = r.ReadUInt64();
        Sent = r.ReadUInt64();
        Errors = r.ReadUInt64();
        Retries = r.ReadUInt64();
    }
}

public struct BarPosition2
{
    public int Bar;
    public double Beat;

    public BarPosition2(int bar, double beat)
    {
        Bar = bar;
        Beat = beat;
    }

    /// <summary>
    /// Uses the current culture, whereas ToDisplayString formats the same one-based values with the
    /// invariant culture.
    /// </summary>
    public override string ToString()
    {
        return string.Format(Strings.FormatBarBeat, Bar + 1, Beat + 1);
    }

    public string ToDisplayString()
    {
        return BarPosition2.FormatInvariant(Bar, Beat);
    }

    public string ToTruncatedString()
    {
        return BarPosition2.FormatInvariantTruncated(Bar, Beat);
    }

    public static string FormatInvariant(int bar, double beat)
    {
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, Strings.FormatBarBeat, bar + 1, beat + 1);
    }

    public static string FormatInvariantTruncated(int bar, double beat)
    {
        // The beat is truncated after being made one-based. For example, a beat of 1.75 becomes
        // (int)2.75 = 2.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, Strings.FormatBarBeatLocation, bar + 1, ((int)(beat + 1)));
    }

    /// <summary>
    /// Worked example: "3 2.5" gives Bar 2 and Beat 1.5, and "3" alone gives Bar 2 and Beat 0. A
    /// bar of 0, a beat below 1, a sign, or more than two parts returns false.
    /// </summary>
    public static bool TryParse(string str, out BarPosition2 result)
    {
        result.Bar = 0;
        result.Beat = 0;
        // Splits only on the space character and drops empty pieces, so runs of spaces are
        // accepted but tabs are not treated as separators.
        var parts = str.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
        if (parts.Length < 1 || parts.Length > 2)
            return false;

        // Bar
        if (parts.Length >= 1)
        {
            if (!int.TryParse(parts[0], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out result.Bar))
                return false;
            result.Bar-=1;
            if (result.Bar < 0)
                return false;
        }

        // Beat
        if (parts.Length >= 2)
        {
            if (!double.TryParse(parts[1], System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out result.Beat))
                return false;
            result.Beat-=1;
            if (result.Beat < 0)
                return false;
        }

        return true;
    }


    // 1 1 = 0,0
    // 1 2 = 0,1
    // 2 1 = 1, 0
    private string FormatJson()
    {
        return string.Format(Strings.FormatTransportPositionJson, Bar + 1, Beat + 1);
    }

    /// <summary>
    /// Worked example: "3:2" gives bar 2 and beat 1. A missing colon, non-integer text, or any
    /// other failure in the parse is reported as an InvalidDataException.
    /// </summary>
    public static BarPosition ParseJson(string literal)
    {
        try
        {
            var parts = literal.Split(':');
            return new BarPosition(int.Parse(parts[0]) - 1, int.Parse(parts[1]) - 1);
        }
        catch
        {
            throw new InvalidDataException(Strings.TransportPositionJsonInvalid);
        }
    }
}
