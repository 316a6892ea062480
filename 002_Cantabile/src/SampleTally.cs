/// <summary>
/// Counts samples in five counters, turns them into percentages of sent plus accepted, subtracts
/// snapshots for interval counts, and stores them as five 64-bit values.
/// </summary>
public struct SampleTally {
    public ulong Rejected;
    public ulong Accepted;
    public ulong Sent;
    public ulong Matched;
    public ulong PartiallyMatched;
    public double MatchPercent() {
        // Multiplying by 100d makes the division floating point; for example Matched 3,
        // PartiallyMatched 1, Sent 6 and Accepted 2 give 400 / 8 = 50.
        return (Matched + PartiallyMatched) * 100d / (Sent + Accepted);
    }
    public double RejectPercent() {
        return (Accepted + Sent - Rejected) * 100d / (Sent + Accepted);
    }
    public static SampleTally Difference(SampleTally previous, SampleTally current) {
        return new SampleTally(){Matched = current.Matched - previous.Matched, PartiallyMatched = current.PartiallyMatched - previous.PartiallyMatched, Rejected = current.Rejected - previous.Rejected, Accepted = current.Accepted - previous.Accepted, Sent = current.Sent - previous.Sent};
    }
    /// <summary>
    /// ReadFrom reads the fields back in this same order.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer) {
        writer.Write(Rejected);
        writer.Write(Accepted);
        writer.Write(Sent);
        writer.Write(Matched);
        writer.Write(PartiallyMatched);
    }
    public void ReadFrom(System.IO.BinaryReader reader, int version) {
        Rejected = reader.ReadUInt64();
        Accepted = reader.ReadUInt64();
        Sent = reader.ReadUInt64();
        Matched = reader.ReadUInt64();
        PartiallyMatched = reader.ReadUInt64();
    }
}
