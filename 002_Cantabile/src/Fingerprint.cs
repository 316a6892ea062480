/*
 * Writes and reads a fixed 20-byte value: two 64-bit halves, then a 32-bit tag, little-endian
 * through BinaryWriter and BinaryReader.
 */
using System.Security.Cryptography;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Numerics;

public struct Fingerprint
{
    public ulong High;
    public ulong Low;
    public uint Tag;

    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(High);
        writer.Write(Low);
        writer.Write(Tag);
    }

    /// <summary>
    /// Reads fields in WriteTo's order; the length argument does not change how many bytes are
    /// consumed.
    /// </summary>
    public void ReadFrom(System.IO.BinaryReader reader, int length)
    {
        High = reader.ReadUInt64();
        Low = reader.ReadUInt64();
        Tag = reader.ReadUInt32();
    }
}
