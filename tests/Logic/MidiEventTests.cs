using Cantabile.Core;
using Xunit;

namespace Tests.Logic
{
    public class MidiEventTests
    {
        [Fact]
        public void ANoteValueIsReadByNameOrNumberWithinTheMidiRange()
        {
            // C4 is 60, so octaves start at -1. Names ignore case and take sharps and flats: c#-1
            // is 1.
            Assert.True(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.Note, "C4", out int note));
            Assert.Equal(60, note);
            Assert.True(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.Note, "Db4", out note));
            Assert.Equal(61, note);
            Assert.True(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.Note, "c#-1", out note));
            Assert.Equal(1, note);
            Assert.True(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.Note, "127", out note));
            // A9 would be 129 (C9 is 120), above 127. H is not a note letter.
            Assert.False(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.Note, "A9", out note));
            Assert.False(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.Note, "H4", out note));
        }

        [Fact]
        public void AParameterNumberIsReadWholeOrAsCoarseAndFine()
        {
            // Coarse.fine form: 1 * 128 + 5 = 133.
            Assert.True(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.NRpnCoarse, "1.5", out int number));
            Assert.Equal(133, number);
            // The whole number gives the same value as "1.5".
            Assert.True(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.RpnFine, "133", out number));
            Assert.Equal(133, number);
            // The fine part must fit in 0..127, so 200 is refused.
            Assert.False(MidiCompositeEvent2.TryParseValue(MidiCompositeEventKind.RpnFine, "1.200", out number));
        }

        [Fact]
        public void AnInstrumentFileWhoseSectionsAreBasedOnEachOtherDoesNotLoad()
        {
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".ins");
            // A and B each name the other in BasedOn. TryLoad must notice the loop and return
            // null.
            System.IO.File.WriteAllText(path, ".Patch Names\n[A]\nBasedOn=B\n0=Piano\n[B]\nBasedOn=A\n.Instrument Definitions\n[Synth]\nPatch[0]=A\n");
            try
            {
                Assert.Null(ResourceIndex.TryLoad(path));
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
