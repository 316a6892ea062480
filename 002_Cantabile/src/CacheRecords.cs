/*
 * Holds three value records: a transfer position, cache hit/miss counters with percentage and
 * delta math, and a cache size snapshot. The counter and snapshot structs persist themselves as
 * fixed-order binary fields, so each loader must read fields in the same order its saver writes
 * them.
 */
using System.IO;

public struct TransferState
{
    public RecordHeader Header;
    public long StartOffset;
    public long EndOffset;
    public int Index;
    public int Revision;
    public byte Flag;
    /// <summary>
    /// Any nonzero byte counts as set, not just 1.
    /// </summary>
    public bool IsFlagSet() => Flag != 0;
}

public struct CacheStatistics
{
    public ulong Evictions;
    public ulong Hits;
    public ulong Misses;
    public ulong PartialHits;
    public ulong FullHits;

    /// <summary>
    /// Sums partial and full hits over all lookups; with 3 partial, 5 full, 10 hits and 10 misses
    /// this gives 8 * 100 / 20 = 40. With no hits or misses the result is NaN.
    /// </summary>
    public double CalculateHitPercent() => (PartialHits + FullHits) * 100.0 / (Misses + Hits);

    /// <summary>
    /// With 10 hits, 10 misses and 5 evictions this gives 15 * 100 / 20 = 75. If evictions exceed
    /// hits plus misses, the unsigned subtraction wraps.
    /// </summary>
    public double CalculateRetainPercent() => (Hits + Misses - Evictions) * 100.0 / (Misses + Hits);
    
    /// <summary>
    /// Subtracts a from b field by field, so a is the earlier reading; any counter larger in a
    /// wraps around.
    /// </summary>
    public static CacheStatistics Difference(CacheStatistics a, CacheStatistics b) => new()
                                                                                      {
                                                                                          PartialHits =
                                                                                              b.PartialHits - a.PartialHits,
                                                                                          FullHits =
                                                                                              b.FullHits - a.FullHits,
                                                                                          Evictions =
                                                                                              b.Evictions - a.Evictions,
                                                                                          Hits =
                                                                                              b.Hits - a.Hits,
                                                                                          Misses =
                                                                                              b.Misses - a.Misses,
                                                                                      };
    
    /// <summary>
    /// Writes five 8-byte counters, 40 bytes in all.
    /// </summary>
    public void Save(BinaryWriter a)
    {
        a.Write(Evictions);
        a.Write(Hits);
        a.Write(Misses);
        a.Write(PartialHits);
        a.Write(FullHits);
    }

    public void Load(BinaryReader a, int b)
    {
        Evictions = a.ReadUInt64();
        Hits = a.ReadUInt64();
        Misses = a.ReadUInt64();
        PartialHits = a.ReadUInt64();
        FullHits = a.ReadUInt64();
    }
}

public struct CacheSnapshot
{
    public ulong Capacity;
    public ulong Size;
    public uint EntryCount;

    /// <summary>
    /// Writes 8 + 8 + 4 = 20 bytes.
    /// </summary>
    public void SaveState(BinaryWriter a)
    {
        a.Write(Capacity);
        a.Write(Size);
        a.Write(EntryCount);
    }

    public void LoadState(BinaryReader a, int b)
    {
        Capacity = a.ReadUInt64();
        Size = a.ReadUInt64();
        EntryCount = a.ReadUInt32();
    }
}
