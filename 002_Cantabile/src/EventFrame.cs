/// <summary>
/// Plain bundle of frame values; GetCellIndex shifts BarsBeatsTicks.Level minus 2 left by four bits
/// and ORs in the column, so Level 3, column 5 gives 21.
/// </summary>
public struct EventFrame
{
    public double Tempo;
    public double Y;
    public double Width;
    public double Height;
    public TileSize BarsBeatsTicks;
    public CellPosition position;
    public long Timestamp;
    public double ScaleX;
    public double ScaleY;
    public bool Visible;
    public double OffsetX;
    public double OffsetY;

    public int GetCellIndex()
    {
        return (BarsBeatsTicks.Level - 2) << 4 | (int)position.Column;
    }
}
