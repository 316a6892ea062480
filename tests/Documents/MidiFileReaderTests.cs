using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Documents
{
    public class MidiFileReaderTests
    {
        static readonly byte[] Header = { (byte)'M', (byte)'T', (byte)'h', (byte)'d', 0, 0, 0, 6, 0, 1, 0, 1, 0, 96 };

        static byte[] File(byte[] header, params byte[][] tracks)
        {
            var ms = new MemoryStream();
            ms.Write(header);
            foreach (var t in tracks)
            {
                ms.Write(new byte[] { (byte)'M', (byte)'T', (byte)'r', (byte)'k', 0, 0, (byte)(t.Length >> 8), (byte)t.Length });
                ms.Write(t);
            }
            return ms.ToArray();
        }

        [Fact]
        public void AStandardMidiFileReadsIntoTracksOfTimedEvents()
        {
            var track = new byte[]
            {
                0, 0xFF, 0x03, 4, (byte)'L', (byte)'e', (byte)'a', (byte)'d',
                0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20,
                0x60, 0x90, 0x3C, 0x64,
                0x60, 0x3C, 0x00,           // running status: a second note on
                0, 0xFF, 0x2F, 0,
            };
            var file = DataFileReader.LoadStream(new MemoryStream(File(Header, track)));

            Assert.Equal(1, file.GetPrimaryWord());
            Assert.Equal(96, file.GetDataWord());
            var t = Assert.Single(file.GetChildItems());
            Assert.Equal("Lead", t.FirstLabel);
            Assert.Equal(120d, t.GetItems()[1].GetBpm());
            var notes = t.GetEnabledItems().ToList();
            Assert.Equal(2, notes.Count);
            Assert.All(notes, n => Assert.Equal(0x90, n.GetStatusByte()));
            Assert.Equal(new long[] { 96, 192 }, notes.Select(n => n.GetStartTick()));
            Assert.Equal(192, t.GetLastOffset());
        }

        [Fact]
        public void ATrackWithoutItsEndMarkerIsRefused()
        {
            var track = new byte[] { 0, 0x90, 0x3C, 0x64 };
            Assert.Throws<InvalidDataException>(() => DataFileReader.Parse(File(Header, track)));
        }

        [Fact]
        public void FewerTracksThanTheHeaderDeclaresIsRefused()
        {
            var header = (byte[])Header.Clone();
            header[11] = 2;
            var track = new byte[] { 0, 0xFF, 0x2F, 0 };
            Assert.Throws<InvalidDataException>(() => DataFileReader.Parse(File(header, track)));
        }
    }
}
