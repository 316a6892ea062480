using Xunit;

namespace Tests.Logic
{
    public class MidiMonitorTests
    {
        [Fact]
        public void AMonitorRowShowsItsEventsDataAndGathersOnlyTheSameController()
        {
            var note = new MidiEventKey(MidiMessage.CreateNoteOn(0, 60, 100, 5000));
            Assert.Equal("60 (C4) @ 100", note.GetLongDescription());

            var cc = new MidiEventKey(MidiMessage.CreateControlChange(2, 7, 90, 5000));
            Assert.Equal("90", cc.GetLongDescription());
            // The label shows channel 2 counted from one, as "3".
            Assert.Equal("3", cc.GetLabel());
            Assert.True(cc.Accepts(MidiMessage.CreateControlChange(2, 7, 10, 6000)));
            // A row gathers only its own controller on its own channel. Controller 10 or channel 3
            // is left out.
            Assert.False(cc.Accepts(MidiMessage.CreateControlChange(2, 10, 10, 6000)));
            Assert.False(cc.Accepts(MidiMessage.CreateControlChange(3, 7, 10, 6000)));
            // A note row gathers nothing, not even the same note.
            Assert.False(note.Accepts(MidiMessage.CreateNoteOn(0, 60, 100, 6000)));
        }
    }
}
