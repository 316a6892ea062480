/// <summary>
/// Plain timing snapshot of position, length, tempo, rate and counts; IsActive is true when Flags
/// has bit value 2 set.
/// </summary>
struct TimingInfo
{
    public double Position;
    public double Length;
    public double Tempo;
    public double Rate;
    public long SamplePosition;
    public long SampleLength;
    public int Index;
    public int Count;
    public uint Flags;
    public int Mode;

    public bool IsActive()
    {
        return (Flags & 2) != 0;
    }
}
