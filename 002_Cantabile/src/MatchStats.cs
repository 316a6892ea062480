public struct MatchStats
{
    public ulong Deaths;

    public ulong Wins;

    public ulong Matches;

    public ulong Hits;

    public ulong Assists;

    public double GetHitPercent()
    {
        // Divides by Matches + Wins, so when both are zero the result is NaN (no hits) or infinity
        // (hits present), not an exception.
        return (Hits + Assists) * 100.0 / (Matches + Wins);
    }

    public double GetSurvivalPercent()
    {
        // The subtraction is unsigned and wraps to a huge value if Deaths exceeds Wins + Matches.
        return (Wins + Matches - Deaths) * 100.0 / (Matches + Wins);
    }

    /// <summary>
    /// Calculate the difference between two sets of statistics
    /// </summary>
    /// <param name="first">Earlier statistics</param>
    /// <param name="second">Later statistics</param>
    /// <returns>Difference between the statistics</returns>
    public static MatchStats Subtract(MatchStats first, MatchStats second)
    {
        // Fields are unsigned, so any counter lower in second than in first wraps around instead
        // of going negative.
        return new MatchStats
        {
            Hits = second.Hits - first.Hits,
            Assists = second.Assists - first.Assists,
            Deaths = second.Deaths - first.Deaths,
            Wins = second.Wins - first.Wins,
            Matches = second.Matches - first.Matches
        };
    }

    /// <summary>
    /// Save to a binary stream
    /// </summary>
    /// <param name="writer">Writer</param>
    public void Save(System.IO.BinaryWriter writer)
    {
        // Write order must match the read order in Load: five 8-byte values, 40 bytes in all.
        writer.Write(Deaths);
        writer.Write(Wins);
        writer.Write(Matches);
        writer.Write(Hits);
        writer.Write(Assists);
    }

    /// <summary>
    /// Load from a binary stream
    /// </summary>
    /// <param name="reader">Reader</param>
    /// <param name="version">Version</param>
    public void Load(System.IO.BinaryReader reader, int version)
    {
        // Reads in the same order Save writes them.
        Deaths = reader.ReadUInt64();
        Wins = reader.ReadUInt64();
        Matches = reader.ReadUInt64();
        Hits = reader.ReadUInt64();
        Assists = reader.ReadUInt64();
    }
}
