using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Tests.Part001
{
    public class InflaterTests
    {
        /// <summary>
        /// Disposing the zlib stream writes its trailer. ToArray still works after ms is closed
        /// with it.
        /// </summary>
        static byte[] Zlib(byte[] data, CompressionLevel level)
        {
            var ms = new MemoryStream();
            using (var z = new ZLibStream(ms, level))
            {
                z.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }

        static byte[] Sample()
        {
            // Repeated text with some noise, so the compressor uses back-references and its own tables.
            var rnd = new Random(5);
            var sb = new StringBuilder();
            for (int i = 0; i < 3000; i++)
            {
                sb.Append("Song ").Append(i % 37).Append(" in set ").Append(rnd.Next(100)).Append(";\n");
            }
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        // Feeds the stream in parts of the given size whenever the inflater asks for input.
        static byte[] InflateInParts(byte[] zlib, int partSize)
        {
            var inflater = new Inflater();
            var output = new MemoryStream();
            // Smaller than the output, so Inflate must resume across many calls.
            var buffer = new byte[700];
            int pos = 0;
            int steps = 0;
            while (!inflater.IsFinished())
            {
                // Fails a loop that never finishes instead of hanging the test run.
                Assert.True(++steps < 1000000, "the inflater makes no progress");
                if (inflater.NeedsInput())
                {
                    // Asking for input past the end means the inflater missed the end of the
                    // stream.
                    Assert.True(pos < zlib.Length, "the inflater wants more input than the stream holds");
                    int n = Math.Min(partSize, zlib.Length - pos);
                    inflater.AppendInput(zlib, pos, n);
                    pos += n;
                }
                int count = inflater.Inflate(buffer);
                output.Write(buffer, 0, count);
            }
            // All input must be used, including the trailing checksum.
            Assert.Equal(zlib.Length, inflater.GetTotalInput());
            return output.ToArray();
        }

        [Fact]
        public void InflatesACompressedZlibStreamFedInParts()
        {
            byte[] data = Sample();
            byte[] zlib = Zlib(data, CompressionLevel.Optimal);
            // Shows that the data really compressed, so back-references are exercised.
            Assert.True(zlib.Length < data.Length / 4);
            // 13-byte parts split headers and codes across appends.
            Assert.Equal(data, InflateInParts(zlib, 13));
        }

        [Fact]
        public void InflatesStoredBlocks()
        {
            byte[] data = Sample();
            Assert.Equal(data, InflateInParts(Zlib(data, CompressionLevel.NoCompression), 1000));
        }

        [Fact]
        public void AWrongChecksumRaisesInflateException()
        {
            byte[] zlib = Zlib(Sample(), CompressionLevel.Optimal);
            // The last byte belongs to the checksum, so only the check fails.
            zlib[zlib.Length - 1] ^= 0x55;
            Assert.Throws<InflateException>(() => InflateInParts(zlib, 4096));
        }

        [Fact]
        public void ABadHeaderRaisesInflateException()
        {
            byte[] zlib = Zlib(Sample(), CompressionLevel.Optimal);
            // The two header bytes must, read as a 16-bit number, divide by 31. Flipping a bit
            // breaks that.
            zlib[1] ^= 0x01;
            Assert.Throws<InflateException>(() => InflateInParts(zlib, 4096));
        }
    }
}
