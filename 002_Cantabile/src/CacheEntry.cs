/// <summary>
/// Cache item record; IsFlagged is true when any bit of Flags is set.
/// </summary>
public struct CacheEntry
{
    public CacheKey Key;
    public long CreatedTicks;
    public long ExpiresTicks;
    public int SizeBytes;
    public int Version;
    public byte Flags;

    public bool IsFlagged()
    {
        return Flags != 0;
    }
}
