/*
 * Plain value structs for song segments, a serializable hash key and a beat grid; BeatGrid derives
 * a bar index and a packed position from its own fields.
 */
using System.IO;
using Cantabile.Core;

public struct SongSegment
{
    /// <summary>
    /// Any set flag bit counts as enabled.
    /// </summary>
    public bool IsEnabled() => Flags != 0;
    public Region Origin;
    public long Start;
    public long End;
    public int Track;

    public int Index;
    public byte Flags;
}

public struct HashKey
{
    public ulong LowBits;
    public ulong HighBits;
    public uint Suffix;

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(LowBits);
        writer.Write(HighBits);
        writer.Write(Suffix);
    }

    /// <summary>
    /// Reads fields in the order WriteTo writes them, 20 bytes in all.
    /// </summary>
    public void ReadFrom(BinaryReader reader, int version)
    {
        LowBits = reader.ReadUInt64();
        HighBits = reader.ReadUInt64();
        Suffix = reader.ReadUInt32();
    }
}

public struct BeatGrid
{
    /// <summary>
    /// Example: StartBeat 8, OriginBeat 0, Denominator 4 gives 8; the cast truncates toward zero.
    /// </summary>
    public int ComputeBarIndex() => (int)((StartBeat - OriginBeat) * Denominator / 4);
    /// <summary>
    /// Numerator 4, bar index 3 gives (2 &lt;&lt; 4) | 3 = 35; the fields stay apart only while the
    /// bar index is below 16.
    /// </summary>
    public int GetEncodedPosition() => ((Numerator - 2) << 4) | ComputeBarIndex();

    public ClipAnchor Anchor;
    public long Offset;
    public double StartBeat;
    public double EndBeat;
    public double Tempo;
    public double OriginBeat;

    public double LoopStartBeat;
    public double LoopEndBeat;
    private double Reserved;

    public int Numerator;
    public int Denominator;
    public int Subdivision;

    public long StartTick;
    public long EndTick;

    public SongSegment LoopIn;
    public SongSegment LoopOut;

    public LoopMode LoopMode;
}
