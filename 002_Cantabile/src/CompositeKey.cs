/// <summary>
/// Holds two 64-bit keys and a 32-bit tag, written and read back in one fixed order, 20 bytes in
/// all.
/// </summary>
public struct CompositeKey
{
	public ulong PrimaryKey;
	public ulong SecondaryKey;
	public uint Tag;
	public void Serialize(System.IO.BinaryWriter writer)
	{
		writer.Write(PrimaryKey);
		writer.Write(SecondaryKey);
		writer.Write(Tag);
	}
	public void Deserialize(System.IO.BinaryReader reader, int version)
	{
		PrimaryKey = reader.ReadUInt64();
		SecondaryKey = reader.ReadUInt64();
		Tag = reader.ReadUInt32();
	}
}
