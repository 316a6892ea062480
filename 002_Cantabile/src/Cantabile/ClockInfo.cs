using Cantabile.Core;

namespace Cantabile
{
    public struct ClockInfo
    {
        public ClockSource Source;                 // Source of the clock information
        public long Time;                                           // Time these values were calculated
        public double Position;                                          // Current position in beats
        public double HostPosition;                                          // Last reported host position in beats
        public double CycleLength;                                          // Length of last clock cycle in beats
        public double LoopStart;                                          // Start of loop in beats
        public double LoopEnd;                                          // End of loop in beats
        public double BarStart;                                          // Beat at bar start
        /// <summary>
        /// Keeps the space between the doubles and the ints in the layout.
        /// </summary>
        double _filler;                                        // Filler
        public int TimeSigNumerator;                             // Time signature numerator
        public int TimeSigDenominator;                             // Time signature denominator
        public int HostSyncMode;                                         // Host sync mode
        public long SourceSampleCount;                                      // Number of source samples in this clock cycle
        public long EngineSampleCount;                                      // Number of host/engine samples in this clock cycle
        public AudioTimestamp HostTimestamp;                       // Host timestamp
        public AudioTimestamp DeviceTimestamp;                       // Playback device timestamp
        public LoopMode LoopMode;                                    // Loop mode

        /// <summary>
        /// Counts denominator-sized beats from the loop start; e.g. position 6, loop start 2,
        /// denominator 8 gives 8, truncated toward zero.
        /// </summary>
        public int GetTimeSignatureBeats()     // Time signature beats since the loop start
        {
            return (int)((Position - LoopStart) * TimeSigDenominator / 4);
        }

        /// <summary>
        /// Packs numerator minus two above the low four bits and ORs in the beat count; a count of
        /// 16 or more overlaps the numerator bits, e.g. numerator 4 gives 32.
        /// </summary>
        public int GetEncodedBeat()
        {
            return (TimeSigNumerator - 2) << 4 | GetTimeSignatureBeats();
        }
    }
}
