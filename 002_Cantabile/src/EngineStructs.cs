/*
 * Holds value types for transport position, counters, traffic statistics, bar/beat locations and
 * packed native data. SongPosition derives a beat and a packed bar/beat integer from its own
 * fields, while CounterSnapshot and TrafficStats write and read their fields in one fixed binary
 * order. TrafficStats also gives percentages and deltas between two samples, and SongLocation
 * stores zero-based bar and beat but reads and writes one-based text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Cantabile.Core;

/// <summary>
/// Describes the current song position of the transport
/// </summary>
public struct SongPosition
{
    public TimeSignature Signature;
    public long Tick;
    public double QuarterNotes;
    public double Tempo;
    public double SecondsOffset;
    public double StartBeat;
    public double PreRollSeconds;
    public double PostRollSeconds;
    private double _reserved;
    public int BarNumber;
    public int BeatsPerBar;
    public int Channel;
    public long SampleOffset;
    public long SampleLength;
    public StateSnapshot LoopStart;
    public StateSnapshot LoopEnd;
    public LoopMode LoopMode;

    /// <summary>
    /// Scales quarter notes since StartBeat by BeatsPerBar / 4 and truncates toward zero:
    /// QuarterNotes 10, StartBeat 2, BeatsPerBar 4 gives 8; with BeatsPerBar 3 it gives 6.
    /// </summary>
    public int CalculateBeat()
    {
        return (int)((QuarterNotes - StartBeat) * BeatsPerBar / 4.0);
    }

    /// <summary>
    /// Shifts BarNumber minus 2 above the low four bits and ORs the beat into them: BarNumber 5
    /// with beat 3 gives (3 &lt;&lt; 4) | 3 = 51.
    /// </summary>
    public int ToPackedPosition()
    {
        return ((BarNumber - 2) << 4) | CalculateBeat();
    }
}

public struct CounterSnapshot
{
    public ulong Reads;
    public ulong Writes;
    public uint Errors;

    /// <summary>
    /// Writes 20 bytes, Reads and Writes as 8-byte values then Errors as 4, and ReadFrom reads them
    /// back in the same order and widths.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Reads);
        writer.Write(Writes);
        writer.Write(Errors);
    }

    public void ReadFrom(BinaryReader reader, int version)
    {
        Reads = reader.ReadUInt64();
        Writes = reader.ReadUInt64();
        Errors = reader.ReadUInt32();
    }
}

public struct TrafficStats
{
    public ulong StartCount;
    public ulong MidCount;
    public ulong TotalCount;
    public ulong Failures;
    public ulong Retries;

    /// <summary>
    /// Failures plus retries as a percentage of TotalCount plus MidCount: 2 failures, 3 retries, 40
    /// total and 10 mid give 5 * 100 / 50 = 10; with both counts zero the double division yields
    /// infinity or NaN instead of throwing.
    /// </summary>
    public double FailureRate()
    {
        return (Failures + Retries) * 100.0 / (TotalCount + MidCount);
    }

    public double ProgressRate()
    {
        // Start 10, mid 20 and total 30 give (50 - 10) * 100 / 50 = 80.
        return (MidCount + TotalCount - StartCount) * 100.0 / (TotalCount + MidCount);
    }

    public static TrafficStats Difference(TrafficStats from, TrafficStats to)
    {
        return new TrafficStats()
        {
            Failures = to.Failures - from.Failures,
            Retries = to.Retries - from.Retries,
            StartCount = to.StartCount - from.StartCount,
            MidCount = to.MidCount - from.MidCount,
            TotalCount = to.TotalCount - from.TotalCount,
        };
    }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(StartCount);
        writer.Write(MidCount);
        writer.Write(TotalCount);
        writer.Write(Failures);
        writer.Write(Retries);
    }

    public void ReadFrom(BinaryReader reader, int version)
    {
        StartCount = reader.ReadUInt64();
        MidCount = reader.ReadUInt64();
        TotalCount = reader.ReadUInt64();
        Failures = reader.ReadUInt64();
        Retries = reader.ReadUInt64();
    }
}

/// <summary>
/// A zero based bar/beat location within a song
/// </summary>
public struct SongLocation
{
    public int Bar;
    public double Beat;

    public SongLocation(int bar, double beat)
    {
        Bar = bar;
        Beat = beat;
    }

    public override string ToString()
    {
        return string.Format(StringDecoder.GetString(-1674936790), Bar + 1, Beat + 1.0);
    }

    public string ToInvariantString()
    {
        return FormatInvariant(Bar, Beat);
    }

    public string ToCompactString()
    {
        return FormatCompact(Bar, Beat);
    }

    /// <summary>
    /// Uses the same format string as ToString, but with the invariant culture so the decimal
    /// separator does not follow the user's locale.
    /// </summary>
    public static string FormatInvariant(int bar, double beat)
    {
        return string.Format(CultureInfo.InvariantCulture, StringDecoder.GetString(-1674936790), bar + 1, beat + 1.0);
    }

    /// <summary>
    /// Truncates the one-based beat to a whole number, so a stored beat of 1.5 prints as 2.
    /// </summary>
    public static string FormatCompact(int bar, double beat)
    {
        return string.Format(CultureInfo.InvariantCulture, StringDecoder.GetString(-1674838644), bar + 1, (int)(beat + 1.0));
    }

    /// <summary>
    /// Accepts one or two space-separated one-based parts: "3 2.5" gives Bar 2 and Beat 1.5, while
    /// "3" leaves Beat at 0. The bar takes digits only, the beat may have a decimal point, and
    /// values below 1 fail; on false, location can still hold a partly parsed bar.
    /// </summary>
    public static bool TryParse(string str, out SongLocation location)
    {
        location.Bar = 0;
        location.Beat = 0;

        var parts = str.Split(' ')
            .Select(x => x.Trim())
            .Where(x => !string.IsNullOrEmpty(x))
            .ToArray();

        if (parts.Length < 1 || parts.Length > 2)
            return false;

        if (parts.Length >= 1)
        {
            if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out location.Bar))
                return false;
            location.Bar--;
            if (location.Bar < 0)
                return false;
        }

        if (parts.Length >= 2)
        {
            if (!double.TryParse(parts[1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out location.Beat))
                return false;
            location.Beat--;
            if (location.Beat < 0)
                return false;
        }

        return true;
    }

    private string FormatJson()
    {
        return string.Format(StringDecoder.GetString(-1674936803), Bar + 1, Beat + 1.0);
    }

    /// <summary>
    /// Splits on colons and subtracts one from the first two numbers, so "4:2" gives bar 3, beat 1;
    /// any exception, such as a missing part or a non-number, is rethrown as InvalidDataException.
    /// </summary>
    public static BarBeatLocation ParseJson(string literal)
    {
        try
        {
            var parts = literal.Split(':');
            return new BarBeatLocation(int.Parse(parts[0]) - 1, int.Parse(parts[1]) - 1);
        }
        catch
        {
            throw new InvalidDataException(StringDecoder.GetString(-1674936821));
        }
    }
}

/// <summary>
/// Pack = 1 removes padding, so Size sits at offset 4, Handle at 8, and Checksum follows Handle,
/// whose width depends on the process pointer size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PackedHeader
{
    public byte Flags;
    public byte Version;
    public byte Reserved;
    public byte Kind;
    public uint Size;
    public nint Handle;
    public uint Checksum;
}

public struct TimingRecord
{
    public long StartTime;
    public int Frames;
    public int Offset;
    public long EndTime;
}

public enum AudioDriverType
{
    Null = 0,
    OfflineRender = 1,
    Multi = 2,
    Asio = 3,
    WASAPIOut = 4,
}

public struct IndexedValue
{
    public int Index;
    public double Value;
}
