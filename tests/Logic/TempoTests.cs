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
            Assert.Equal(120, detector.GetRoundedTempo());

            // More than two seconds after the last beat a new sequence starts; its second beat
            // sets the tempo from the new interval alone.
            detector.AddBeat(14.0);
            detector.AddBeat(14.4);
            Assert.Equal(150, detector.GetRoundedTempo());
        }

        [Fact]
        public void TheRoundedTempoStaysWithinTheLimits()
        {
            var detector = new TempoDetector();
            detector.AddBeat(0);
            detector.AddBeat(0.1);
            Assert.Equal(300, detector.GetRoundedTempo());
        }
    }
}
