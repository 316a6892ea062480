/*
 * Writes a two-part id and its tag with BinaryWriter, and reads them back in the same order.
 */
using System.IO;

public struct TaggedId
{
    public ulong FirstPart;
    public ulong SecondPart;
    public uint Tag;

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(FirstPart);
        writer.Write(SecondPart);
        writer.Write(Tag);
    }

    public void ReadFrom(BinaryReader reader, int version)
    {
        // Read order must match WriteTo: two ulongs, then the uint.
        FirstPart = reader.ReadUInt64();
        SecondPart = reader.ReadUInt64();
        Tag = reader.ReadUInt32();
    }
}
