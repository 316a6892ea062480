/// <summary>
/// Holds a reading's fields and derives a band from the scaled value range, and a code that
/// combines the level with that band.
/// </summary>
public struct ScaledReading
{
    public Coordinate Origin;
    public long Timestamp;
    public double MaxValue;
    public double Ratio;
    public double Offset;
    public double MinValue;
    public double Step;
    public double Bias;
    double _spare;
    public int Level;
    public int Scale;
    public int Mode;
    public long TickOne;
    public long TickTwo;
    public long TickThree;
    public long TickFour;
    public int Counter;

    public int ComputeBand()
    {
        return (int)((MaxValue - MinValue) * Scale / 4);
    }

    public int ComputeCode()
    {
        // Subtraction binds before the shift, so Level 3 with band 6 gives (1 << 4) | 6 = 22.
        return Level - 2 << 4 | ComputeBand();
    }
}
