/*
 * Plain value structs hold loop and transport position data, and BeatPosition derives a packed
 * beat-in-bar value from them.
 */
using Cantabile.Core;

public struct LoopState
{
    public LoopSource Source;
    public long StartTicks;
    public long EndTicks;
    public int Bar;
    public int Beat;
    public byte Enabled;

    public bool IsEnabled()
    {
        return Enabled != 0;
    }
}

public struct BeatPosition
{
    public MeterInfo Meter;
    public long SampleOffset;
    public double CurrentBeats;
    public double BarStartBeats;
    public double Bpm;
    public double LoopStartBeats;
    public double LoopEndBeats;
    public double Tempo;
    private double _reserved;
    public int BeatsPerBar;
    public int BeatUnit;
    public int BarIndex;
    public long SamplePosition;
    public long SampleLength;
    public LoopState CurrentLoop;
    public LoopState NextLoop;
    public LoopMode LoopMode;

    public int GetBeatInBar()
    {
        // Beats since loop start, scaled by BeatUnit/4 and truncated toward zero: CurrentBeats 6,
        // LoopStartBeats 4 and BeatUnit 8 give 4.
        return (int)((CurrentBeats - LoopStartBeats) * BeatUnit / 4d);
    }

    public int GetPackedPosition()
    {
        // Subtraction binds before the shift, so 4 beats per bar and beat 3 give (2<<4)|3 = 35.
        return BeatsPerBar - 2 << 4 | GetBeatInBar();
    }
}
