/*
 * Holds five cumulative cache counters, turns them into hit and miss percentages, subtracts one
 * snapshot from another to get the activity between them, and writes or reads the counters as a
 * 40-byte block in one fixed field order.
 */
using System.IO;

public struct CacheStatistics
{
    public ulong Removals;
    public ulong Additions;
    public ulong Requests;
    public ulong Hits;
    public ulong Refreshes;

    public double HitRate()
    {
        // Both rates divide by requests plus additions. For example, 30 hits and 10 refreshes
        // against 80 requests and 20 additions give 40.0. With all counters zero the double
        // division yields NaN.
        return (Hits + Refreshes) * 100.0 / (Requests + Additions);
    }
    public double MissRate()
    {
        return (Additions + Requests - Removals) * 100.0 / (Requests + Additions);
    }

    /// <summary>
    /// Fields are subtracted one by one as unsigned values, so current is expected to be at least
    /// previous in every counter.
    /// </summary>
    public static CacheStatistics Delta(CacheStatistics previous, CacheStatistics current)
    {
        return new CacheStatistics()
        {
            Hits = current.Hits - previous.Hits,
            Refreshes = current.Refreshes - previous.Refreshes,
            Removals = current.Removals - previous.Removals,
            Additions = current.Additions - previous.Additions,
            Requests = current.Requests - previous.Requests
        };
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Removals);
        writer.Write(Additions);
        writer.Write(Requests);
        writer.Write(Hits);
        writer.Write(Refreshes);
    }

    /// <summary>
    /// Reads the fields back in the order Serialize writes them. The version argument is not
    /// consulted.
    /// </summary>
    public void Deserialize(BinaryReader reader, int version)
    {
        Removals = reader.ReadUInt64();
        Additions = reader.ReadUInt64();
        Requests = reader.ReadUInt64();
        Hits = reader.ReadUInt64();
        Refreshes = reader.ReadUInt64();
    }
}
