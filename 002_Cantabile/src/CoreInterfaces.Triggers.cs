/// <summary>
/// Holds one transport snapshot (beats, ticks, tempo, meter, loop bounds); GetPackedPosition builds
/// on GetBarIndex to fold track and bar into one int.
/// </summary>
public struct TransportPosition
{
    public MeterInfo Meter;
    public long SampleOffset;

    public double StartBeat;
    public double EndBeat;
    public double PreRollBeats;

    public double OriginBeat;
    public double TempoBpm;
    public double SwingAmount;

    private double seconds;

    public int TrackIndex;
    public int BeatsPerBar;
    public int Subdivision;

    public long StartTick;
    public long EndTick;

    public BeatPosition LoopStart;
    public BeatPosition LoopEnd;

    public Cantabile.Core.LoopMode LoopMode;

    public int GetBarIndex()
    {
        // Casting truncates toward zero; e.g. StartBeat 10, OriginBeat 2, BeatsPerBar 4 gives 8 *
        // 4 / 4.0 = 8.
        return (int)((StartBeat - OriginBeat) * BeatsPerBar / 4.0);
    }

    public int GetPackedPosition()
    {
        // E.g. TrackIndex 3 and bar 5 give (1 << 4) | 5 = 21.
        return ((TrackIndex - 2) << 4) | GetBarIndex();
    }
}
