/// <summary>
/// Bundles a creation timestamp, start and end ticks, version, flags, and a set marker, where any
/// nonzero marker counts as set.
/// </summary>
public struct TimingRecord
{
    public Timestamp Created;
    public long StartTicks;
    public long EndTicks;
    public int Version;
    public int Flags;
    public byte SetMarker;
    public bool IsSet()
    {
        return SetMarker != 0;
    }
}
