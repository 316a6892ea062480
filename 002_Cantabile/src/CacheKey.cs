/*
 * Writes two 64-bit ids and a 32-bit version in a fixed order, and Deserialize reads them back in
 * that same order.
 */
using System.IO;

public struct CacheKey
{
	public ulong FirstId;

	public ulong SecondId;

	public uint Version;

	public void Serialize(BinaryWriter writer)
	{
		writer.Write(FirstId);
		writer.Write(SecondId);
		writer.Write(Version);
	}

	public void Deserialize(BinaryReader reader, int version)
	{
		FirstId = reader.ReadUInt64();
		SecondId = reader.ReadUInt64();
		Version = reader.ReadUInt32();
	}
}
