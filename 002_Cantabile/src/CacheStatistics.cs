/*
 * Tracks cache hit, miss, eviction, insert and update counts, derives percentages over all
 * lookups, subtracts snapshots into an interval, and saves or loads the five counters as UInt64
 * values.
 */
using System.IO;

public struct CacheStatistics
{
    public ulong Evictions;
    public ulong Misses;
    public ulong Hits;
    public ulong Inserts;
    public ulong Updates;

    public double WritePercent()
    {
        // With no hits or misses the divisor is zero, giving NaN or infinity, not an exception.
        return ((Inserts + Updates) * 100.0) / (Hits + Misses);
    }

    public double RetainedPercent()
    {
        return ((Misses + Hits - Evictions) * 100.0) / (Hits + Misses);
    }

    public static CacheStatistics Difference(CacheStatistics before, CacheStatistics after)
    {
        // Each after counter must be at least its before value, else the ulong subtraction wraps.
        return new CacheStatistics()
        {
            Inserts = after.Inserts - before.Inserts,
            Updates = after.Updates - before.Updates,
            Evictions = after.Evictions - before.Evictions,
            Misses = after.Misses - before.Misses,
            Hits = after.Hits - before.Hits,
        };
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(Evictions);
        writer.Write(Misses);
        writer.Write(Hits);
        writer.Write(Inserts);
        writer.Write(Updates);
    }

    public void Load(BinaryReader reader, int version)
    {
        // Fields are read in the same order Save writes them.
        Evictions = reader.ReadUInt64();
        Misses = reader.ReadUInt64();
        Hits = reader.ReadUInt64();
        Inserts = reader.ReadUInt64();
        Updates = reader.ReadUInt64();
    }
}
