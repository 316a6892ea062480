/*
 * Writes an event sequence to a file as one Deflate-compressed binary stream. The stream starts
 * with a header of signature, format version, start and end ticks, count and item count, and each
 * item then writes its own body. The nested usings dispose the writer first, which flushes into
 * the compressor before the compressor and file close.
 */
using System.IO;
using System.IO.Compression;

internal static class BunFileWriter
{
    public static uint Signature = 1213354051u;
    public static int FormatVersion = 1;

    public static void SaveToFile(this IEventSequence sequence, string path)
    {
        using (var file = new FileStream(path, FileMode.Create))
        using (var deflate = new DeflateStream(file, CompressionMode.Compress))
        using (var writer = new BinaryWriter(deflate))
        {
            writer.Write(Signature);
            writer.Write(FormatVersion);
            writer.Write(sequence.GetStartTicks());
            writer.Write(sequence.GetEndTicks());
            writer.Write(sequence.GetCount());
            writer.Write(sequence.GetItems().Count);
            foreach (ItemTree item in sequence.GetItems())
            {
                item.WriteTo(writer);
            }
        }
    }
}
