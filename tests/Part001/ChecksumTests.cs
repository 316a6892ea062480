using System.Text;
using Xunit;

namespace Tests.Part001
{
    public class ChecksumTests
    {
        [Fact]
        public void Crc32OfTheCheckStringIsTheStandardValue()
        {
            // The usual CRC-32 check input, with a fixed expected result.
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0xCBF43926u, Crc32Algorithm.Compute(data));
            using (var crc = new Crc32Algorithm())
            {
                // The hash algorithm form gives the same value, big-endian.
                Assert.Equal(new byte[] { 0xCB, 0xF4, 0x39, 0x26 }, crc.ComputeHash(data));
            }
        }
    }
}
