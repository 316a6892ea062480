/*
 * Defines a sample record that turns its value range and band count into one packed integer, and a
 * header of two 64-bit ids and a 32-bit checksum that is written to and read from binary streams
 * in the same field order.
 */
using System;
using System.IO;

#pragma warning disable CS0649
#pragma warning disable CS0169

public struct SampleRecord
{
    public Vector Kind;
    public long Timestamp;
    public double EndValue;
    public double Offset;
    public double Ratio;
    public double StartValue;
    public double LowBound;
    public double HighBound;
    private double _reserved;
    public int BandCount;
    public int Scale;
    public int LineCount;
    public long StartTicks;
    public long EndTicks;
    public long ElapsedTicks;
    public long Duration;
    public int Flags;

    public int ComputeScaledSpan()
    {
        // The value range is multiplied by Scale, divided by 4, and truncated toward zero. For
        // example, EndValue 3, StartValue 1 and Scale 2 give 1.
        return (int)(((EndValue - StartValue) * Scale) / 4d);
    }

    public int PackValue()
    {
        // Subtraction binds tighter than the shift, so BandCount 3 with span 1 packs to (1 << 4) |
        // 1 = 17.
        return (BandCount - 2 << 4) | ComputeScaledSpan();
    }
}

public struct SerializedHeader
{
    public ulong FirstId;
    public ulong SecondId;
    public uint Checksum;

    public void Save(BinaryWriter writer)
    {
        writer.Write(FirstId);
        writer.Write(SecondId);
        writer.Write(Checksum);
    }

    /// <summary>
    /// Reads the fields in the same order and widths that Save writes them, 20 bytes in all.
    /// </summary>
    public void Load(BinaryReader reader, int version)
    {
        FirstId = reader.ReadUInt64();
        SecondId = reader.ReadUInt64();
        Checksum = reader.ReadUInt32();
    }
}
