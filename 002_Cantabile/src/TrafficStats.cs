/*
 * Holds cumulative traffic counters and derives percentages from them. Difference turns two
 * snapshots into per-interval counts. WriteTo and ReadFrom store the counters as five fixed-width
 * binary values.
 */
using System.IO;

public struct TrafficStats
{
    public ulong Lost;
    public ulong Sent;
    public ulong Received;
    public ulong Retransmitted;
    public ulong Duplicated;

    public double RedundancyPercent()
    {
        // Example: Sent 10, Received 30, Retransmitted 2, Duplicated 2 gives 4 * 100 / 40 = 10;
        // with zero traffic the double division yields NaN or infinity rather than throwing.
        return (Retransmitted + Duplicated) * 100.0 / (Received + Sent);
    }

    public double LossPercent()
    {
        return (Sent + Received - Lost) * 100.0 / (Received + Sent);
    }

    public static TrafficStats Difference(TrafficStats a, TrafficStats b)
    {
        // Subtracts a from b field by field, so a should be the earlier snapshot.
        return new TrafficStats()
        {
            Retransmitted = b.Retransmitted - a.Retransmitted,
            Duplicated = b.Duplicated - a.Duplicated,
            Lost = b.Lost - a.Lost,
            Sent = b.Sent - a.Sent,
            Received = b.Received - a.Received,
        };
    }

    public void WriteTo(BinaryWriter sw)
    {
        sw.Write(Lost);
        sw.Write(Sent);
        sw.Write(Received);
        sw.Write(Retransmitted);
        sw.Write(Duplicated);
    }

    public void ReadFrom(BinaryReader sr, int version)
    {
        // Reads the fields in the same order WriteTo writes them, 40 bytes in all.
        Lost = sr.ReadUInt64();
        Sent = sr.ReadUInt64();
        Received = sr.ReadUInt64();
        Retransmitted = sr.ReadUInt64();
        Duplicated = sr.ReadUInt64();
    }
}
