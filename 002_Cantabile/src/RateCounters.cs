/*
 * Keeps five ulong counters, expresses them as percentages of Requests plus Misses, subtracts two
 * snapshots to get an interval's counts, and saves them as a 40-byte record.
 */
using System.IO;

public struct RateCounters
{
	public ulong Baseline;
	public ulong Misses;
	public ulong Requests;
	public ulong Hits;
	public ulong PartialHits;

	public double HitRatio()
	{
		// Hits 30, PartialHits 10, Requests 60, Misses 20 gives 40 * 100 / 80 = 50; a zero total
		// gives NaN or infinity, because the division is done in double.
		return (Hits + PartialHits) * 100.0 / (Requests + Misses);
	}

	public double OtherRatio()
	{
		return (Misses + Requests - Baseline) * 100.0 / (Requests + Misses);
	}

	public static RateCounters Difference(RateCounters earlier, RateCounters later)
	{
		return new RateCounters {
			Hits = later.Hits - earlier.Hits,
			PartialHits = later.PartialHits - earlier.PartialHits,
			Baseline = later.Baseline - earlier.Baseline,
			Misses = later.Misses - earlier.Misses,
			Requests = later.Requests - earlier.Requests,
		};
	}

	public void Write(BinaryWriter writer){writer.Write(Baseline);writer.Write(Misses);writer.Write(Requests);writer.Write(Hits);writer.Write(PartialHits);}
	/// <summary>
	/// Reads the fields in the same order that Write emits them.
	/// </summary>
	public void Read(BinaryReader reader, int version){Baseline=reader.ReadUInt64();Misses=reader.ReadUInt64();Requests=reader.ReadUInt64();Hits=reader.ReadUInt64();PartialHits=reader.ReadUInt64();}
}
