/// <summary>
/// Groups a frame header with tick and index bounds; any nonzero flag byte counts as active.
/// </summary>
public struct StateSnapshot
{
    public FrameHeader Header;
    public long StartTicks;
    public long EndTicks;
    public int FirstIndex;     
    public int LastIndex;     
    public byte ActiveFlag; 
    
    public bool IsActive()
    {
        return ActiveFlag != 0;
    }
} 
