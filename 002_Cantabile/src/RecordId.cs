/*
 * Identifies a record by two ulong keys and a uint tag, written and read back in that order as 20
 * bytes.
 */
using System.IO;

public struct RecordId
{
	public ulong FirstKey;
	public ulong SecondKey;
	public uint Tag;
	public void Write(BinaryWriter writer){writer.Write(FirstKey);writer.Write(SecondKey);writer.Write(Tag);}
	public void Read(BinaryReader reader, int version){FirstKey=reader.ReadUInt64();SecondKey=reader.ReadUInt64();Tag=reader.ReadUInt32();}
}
