/*
 * Checks tempo detection from tapped beats and a cell position's JSON round trip under a culture
 * that writes decimals with a comma.
 */
using Xunit;

namespace Tests.Logic
{
    public class TempoTests
    {
        [Fact]
        public void TappedBeatsGiveTheTempoAndALongGapStartsAgain()
        {
            var detector = new TempoDetector();
            detector.AddBeat(10.0);
            detector.AddBeat(10.5);
            detector.AddBeat(11.0);
            // Beats 0.5 s apart give 60 / 0.5 = 120.
            Assert.Equal(120, detector.GetRoundedTempo());

            // More than two seconds after the last beat a new sequence starts; its second beat
            // sets the tempo from the new interval alone.
            detector.AddBeat(14.0);
            detector.AddBeat(14.4);
            // The 0.4 s interval gives 60 / 0.4 = 150.
            Assert.Equal(150, detector.GetRoundedTempo());
        }

        [Fact]
        public void TheRoundedTempoStaysWithinTheLimits()
        {
            var detector = new TempoDetector();
            detector.AddBeat(0);
            detector.AddBeat(0.1);
            // A 0.1 s interval would be 600, so 300 is the upper limit.
            Assert.Equal(300, detector.GetRoundedTempo());
        }

        [Fact]
        public void APositionWithAFractionalBeatReadsBackFromItsJsonText()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so the round trip must not depend on the current culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // FormatJson is non-public, so it is called through reflection.
                var text = (string)typeof(CellPosition).GetMethod("FormatJson", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(new CellPosition(3, 1.5), null);
                var position = CellPosition.ParseJson(text);
                Assert.Equal((3, 1.5), (position.Row, position.Column));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
