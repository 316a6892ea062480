/*
 * Holds five unsigned 64-bit counters, derives percentages from them, subtracts snapshots field by
 * field, and writes or reads them in one fixed binary order.
 */
using System.IO;
public struct CounterSnapshot
{
    public ulong Released;
    public ulong Allocated;
    public ulong Reserved;
    public ulong Hits;
    public ulong Promoted;
    public double HitRatio()
    {
        // Base is Reserved plus Allocated: hits 3, promoted 1, reserved 2, allocated 6 gives 50; a
        // zero base yields NaN or infinity.
        return (Hits + Promoted) * 100.0 / (Reserved + Allocated);
    }
    public double LivePercent()
    {
        return (Allocated + Reserved - Released) * 100.0 / (Reserved + Allocated);
    }
    public static CounterSnapshot Difference(CounterSnapshot a, CounterSnapshot b)
    {
        // Subtracts each field of a from b; Hits 10 then 15 gives 5.
        return new CounterSnapshot
        {
            Hits = b.Hits - a.Hits,
            Promoted = b.Promoted - a.Promoted,
            Released = b.Released - a.Released,
            Allocated = b.Allocated - a.Allocated,
            Reserved = b.Reserved - a.Reserved
        };
    }
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        // Writes 40 bytes; ReadFrom must read the fields in this order.
        writer.Write(Released);
        writer.Write(Allocated);
        writer.Write(Reserved);
        writer.Write(Hits);
        writer.Write(Promoted);
    }
    public void ReadFrom(System.IO.BinaryReader reader, int b)
    {
        Released = reader.ReadUInt64();
        Allocated = reader.ReadUInt64();
        Reserved = reader.ReadUInt64();
        Hits = reader.ReadUInt64();
        Promoted = reader.ReadUInt64();
    }
}
