using System.Linq;
using Topten.RichTextKit;
using Topten.JsonKit;
using System.Runtime.CompilerServices;
using Cantabile.Util;
using Cantabile.Web.WebServer;
using Cantabile.Plugins.VST;

namespace Cantabile.Core
{
    /// <summary>
    /// Represents the state of an Arrangement or Transport 
    /// </summary>
    public struct TransportState
    {
        public BeatTime CurrentPosition;

        public long SamplePosition;

        /// <summary>
        /// The current position in beats
        /// </summary>
        public double BeatPosition;

        public double Tempo;

        public double CycleBeats;

        public double LoopStartBeat;

        public double PreRollBeats;

        public double PostRollBeats;

        /// <summary>
        /// The pre-count remaining to be played (this can be negative).
        /// </summary>
        double RemainingPreCount;

        /// <summary>
        /// PackState subtracts 2 from this before shifting it into the packed value.
        /// </summary>
        public int BarNumber;

        /// <summary>
        /// Scales the beat position in ComputeTicks, so zero always gives zero ticks.
        /// </summary>
        public int TicksPerBeat;

        /// <summary>
        /// The current 16th's within the time signature
        /// </summary>
        public int Sixteenth;

        public long StartTicks;

        public long EndTicks;

        /// <summary>
        /// The loop start location
        /// </summary>
        public LoopLocation LoopStart;

        /// <summary>
        /// The loop end location
        /// </summary>
        public LoopLocation LoopEnd;

        /// <summary>
        /// Gets the Arrangement's current loop mode
        /// </summary>
        public LoopMode LoopMode;

        /// <summary>
        /// Gets the tick position as a sixteenth note
        /// </summary>
        /// <remarks>
        /// Zero indexed from beginning of bar
        /// </remarks>
        public int ComputeTicks()
        {
            // Measured from LoopStartBeat, not from the bar start, then scaled by TicksPerBeat and
            // divided by 4 with truncation toward zero. With BeatPosition 5.5, LoopStartBeat 4 and
            // TicksPerBeat 16, this gives 6.
            return (int)((BeatPosition - LoopStartBeat) * TicksPerBeat / 4);
        }

        /// <summary>
        /// Gets a 16 bit int that combines bar number with the 16th tick within the bar
        /// </summary>
        public int PackState()
        {
            // The low four bits hold ComputeTicks and the bar goes above them, offset by 2.
            // BarNumber 3 with 6 ticks packs to 22. Values of 16 or more, or negative values,
            // overlap the bar bits.
            return ((BarNumber - 2) << 4) | ComputeTicks();
        }
    }
}
