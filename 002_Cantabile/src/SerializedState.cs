/*
 * Stores two 64-bit identifiers and a 32-bit revision, and round-trips them through a binary
 * stream as 20 bytes, read back in the order they were written.
 */
using System.IO;

public struct SerializedState
{
    public ulong FirstId;
    public ulong SecondId;
    public uint Revision;

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(FirstId);
        writer.Write(SecondId);
        writer.Write(Revision);
    }

    public void Deserialize(BinaryReader reader, int version)
    {
        FirstId = reader.ReadUInt64();
        SecondId = reader.ReadUInt64();
        Revision = reader.ReadUInt32();
    }
}
