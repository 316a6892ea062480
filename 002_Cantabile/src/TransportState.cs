/// <summary>
/// Holds transport timing and range values; GetBarCount turns the beat span into a truncated bar
/// count, and Encode packs Measure minus two with that count into one integer.
/// </summary>
public struct TransportState
{
    public TimeSignature Signature;
    public long SampleOffset;
    public double EndBeat;
    public double Tempo;
    public double PreRollBeats;
    public double StartBeat;

    public double PostRollBeats;
    public double BeatOffset;
    private double _position;

    public int Measure;
    public int BeatsPerBar;
    public int Division;

    public long StartSample;
    public long EndSample;

    public LoopPoint LoopStart;
    public LoopPoint LoopEnd;

    public Cantabile.Core.LoopMode LoopMode;

    public int GetBarCount()
    {
        // For example, beats 0 to 16 with BeatsPerBar 4 give 16.
        return (int)((EndBeat - StartBeat) * BeatsPerBar / 4f);
    }

    public int Encode()
    {
        // Measure 3 with 4 bars gives (1 << 4) | 4 = 20.
        return (Measure - 2) << 4 | GetBarCount();
    }
}
