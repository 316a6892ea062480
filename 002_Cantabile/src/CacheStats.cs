/*
 * Keeps five cache counters, turns them into hit and miss percentages over lookups plus writes,
 * subtracts two snapshots to isolate the activity between them, and writes or reads the counters
 * as five consecutive 64-bit values.
 */
using System.IO;

public struct CacheStats
{
	public ulong EvictionCount;

	public ulong WriteCount;

	public ulong LookupCount;

	public ulong HitCount;

	public ulong PromotedCount;

	public double HitRate()
	{
		// Promoted entries count as hits; e.g. 30 hits, 10 promoted, 60 lookups, 20 writes gives
		// 40 * 100 / 80 = 50.
		return (HitCount + PromotedCount) * 100.0 / (LookupCount + WriteCount);
	}

	public double MissRate()
	{
		return (WriteCount + LookupCount - EvictionCount) * 100.0 / (LookupCount + WriteCount);
	}

	public static CacheStats Difference(CacheStats before, CacheStats after)
	{
		return new CacheStats
		{
			HitCount = after.HitCount - before.HitCount,
			PromotedCount = after.PromotedCount - before.PromotedCount,
			EvictionCount = after.EvictionCount - before.EvictionCount,
			WriteCount = after.WriteCount - before.WriteCount,
			LookupCount = after.LookupCount - before.LookupCount
		};
	}

	public void Serialize(BinaryWriter writer)
	{
		writer.Write(EvictionCount);
		writer.Write(WriteCount);
		writer.Write(LookupCount);
		writer.Write(HitCount);
		writer.Write(PromotedCount);
	}

	public void Deserialize(BinaryReader reader, int version)
	{
		// Must read in the exact order Serialize writes.
		EvictionCount = reader.ReadUInt64();
		WriteCount = reader.ReadUInt64();
		LookupCount = reader.ReadUInt64();
		HitCount = reader.ReadUInt64();
		PromotedCount = reader.ReadUInt64();
	}
}
