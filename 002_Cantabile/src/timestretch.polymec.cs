/// <summary>
/// Stores a line's bounds, scroll offsets and tick times, and packs its level with a span derived
/// from its vertical extent into one int.
/// </summary>
public struct dje_z6PBH7TNC2XF2RTLE9HEDHG3FSB2A_ejd {
    public TrackRect Bounds;
    public long Timestamp;
    public double LineStartY;
    public double OffsetX;
    public double OffsetY;
    public double LineEndY;
    public double ScrollX;
    public double ScrollY;
    private double _reserved;
    public int Level;
    public int Resolution;
    public int Index;
    public long TickCount;
    public long ElapsedTicks;
    public long StartTicks;
    public long EndTicks;
    public int Flags;
    public int ComputeSpan() {
        // The cast truncates toward zero. For example, a start of 10, an end of 6 and a resolution
        // of 4 give 4.
        return (int)((LineStartY - LineEndY) * Resolution / 4d);
    }
    public int PackState() {
        // Computed as ((Level - 2) << 4) | span. For example, level 3 with span 4 gives 20.
        return Level - 2 << 4 | ComputeSpan();
    }
}
