/*
 * Holds a playback snapshot of meter, tempo, beat, loop and sample range, and packs the bar number
 * and in-bar offset into one integer.
 */
using System.Collections.Concurrent;

public unsafe struct TransportPosition
{
    public Meter Signature;
    public long Ticks;
    public double BeatPosition;
    public double Tempo;
    public double PlaybackOffset;
    public double BarStartBeat;
    public double LoopStartBeat;
    public double LoopEndBeat;
    private double _reserved;
    public int Bar;
    public int BeatsPerBar;
    public int BeatUnit;
    public long SampleStart;
    public long SampleEnd;
    public SongPosition LoopStart;
    public SongPosition LoopEnd;
    public Cantabile.Core.LoopMode LoopMode;

    public int GetBarOffset()
    {
        // Truncates toward zero, e.g. beat 10.5, bar start 8, four beats per bar gives 2.
        return (int)((BeatPosition - BarStartBeat) * BeatsPerBar / 4);
    }

    public int ToPackedValue()
    {
        // Offset fills the low four bits, e.g. bar 3, offset 2 gives 18.
        return ((Bar - 2) << 4) | GetBarOffset();
    }
}
