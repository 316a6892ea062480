/// <summary>
/// Stores a checkpoint with start and end ticks, attempts and status, where any nonzero SetFlag
/// marks the record as set.
/// </summary>
public struct SessionRecord
{
    public Checkpoint Checkpoint;
    public long StartTicks;
    public long EndTicks;
    public int Attempts;
    public int StatusCode;
    public byte SetFlag;

    public bool IsSet()
    {
        return SetFlag != 0;
    }
}
