#pragma warning disable 649


public struct LoopSegment
{
    public TimelineItem Parent;
    public long StartPosition;
    public long EndPosition;
    public int Length;
    public int Priority;
    public byte EnabledFlag;
    public bool IsEnabled() { return EnabledFlag != 0; }
}

public struct BarTiming
{
    public SourceClip Source;
    public long SamplePosition;
    public double EndBeat;
    public double Tempo;
    public double Swing;
    public double StartBeat;
    public double CurrentBeat;
    public double Humanize;
    private double _beatOffset;
    public int Layer;
    public int Numerator;
    public int Denominator;
    public long LoopStartSample;
    public long LoopEndSample;
    public LoopSegment LoopRange;
    public LoopSegment PlayRange;
    public Cantabile.Core.LoopMode LoopMode;
    public int CountBars()
    {
        // The beat span times Numerator over 4 is computed in double and truncated, e.g. beats 0
        // to 16 in 4 time give 16.
        return (int)((EndBeat - StartBeat) * Numerator / 4);
    }

    public int GetEncodedState()
    {
        // Shift binds tighter than OR, e.g. Layer 3 and 5 bars give 1<<4|5 = 21.
        return (Layer - 2) << 4 | CountBars();
    }
}

public struct ContentKey
{
    public ulong FirstHash;
    public ulong SecondHash;
    public uint Checksum;

    public void Serialize(System.IO.BinaryWriter writer)
    {
        writer.Write(FirstHash);
        writer.Write(SecondHash);
        writer.Write(Checksum);
    }

    public void Deserialize(System.IO.BinaryReader reader, int version)
    {
        // The read order matches Serialize: two 8-byte hashes, then the 4-byte checksum.
        FirstHash = reader.ReadUInt64();
        SecondHash = reader.ReadUInt64();
        Checksum = reader.ReadUInt32();
    }
}

#pragma warning restore 649
