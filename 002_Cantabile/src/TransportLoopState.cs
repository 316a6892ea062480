/*
 * Holds transport and loop values in one struct, and derives from them a loop-relative length and
 * a packed grid index.
 */
using Cantabile.Core;

/// <summary>
/// Represents information about the transport.
/// </summary>
public struct TransportLoopState
{
    public SongPosition Position;

    public long SampleCount;

    public double Beat;

    public double Tempo;

    public double Shuffle;

    public double LoopStartBeat;

    public double LastSetPosition;

    public double TimeOffset;
    private double ElapsedSeconds;

    public int BarIndex;

    public int BeatsPerBar;

    public int Subdivision;

    public long SampleStart;

    public long SampleEnd;

    public LoopPoint LoopStart;

    public LoopPoint LoopEnd;

    public LoopMode LoopMode;

    public int ComputeBarLength()
    {
        // The cast truncates toward zero, so Beat 10, LoopStartBeat 2 and BeatsPerBar 4 give 8.
        return (int)((Beat - LoopStartBeat) * BeatsPerBar / 4);
    }

    public int ComputeGridIndex()
    {
        // The shift is applied before the OR, so BarIndex 3 and a bar length of 8 give 16 | 8 =
        // 24.
        return (BarIndex-2) << 4 | ComputeBarLength();
    }
}
