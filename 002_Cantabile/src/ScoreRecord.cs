/// <summary>
/// Holds one score sample; its Current, Baseline, Multiplier and Level fields feed ComputeScore and
/// ComputeCode, which derive integer results from them.
/// </summary>
public struct ScoreRecord
{
    public Coordinate Origin;

    public long Timestamp;

    public double Current;
    public double Speed;
    public double Weight;
    public double Baseline;
    public double Threshold;
    public double Limit;
    double scale;

    public int Level;
    public int Multiplier;

    public int Hash;

    public long Sequence;
    public long Offset;
    public long Duration;
    public long Version;

    public int Priority;

    public int ComputeScore()
    {
        // The cast truncates toward zero, so Current 10, Baseline 2 and Multiplier 3 give 8 * 3 /
        // 4.0 = 6.
        return (int)((Current - Baseline) * Multiplier / 4.0);
    }
    public int ComputeCode()
    {
        // The shift binds tighter than the OR, so Level 3 and score 6 give (1 << 4) | 6 = 22.
        return (Level - 2) << 4 | ComputeScore();
    }
}
