/// <summary>
/// Groups a header with offset, size, kind and revision; any nonzero flag byte counts as active.
/// </summary>
public struct Record
{
    public Descriptor Header;
    public long Offset;
    public long Size;
    public int Kind;
    public int Revision;
    public byte ActiveFlag;

    public bool IsActive()
    {
        return ActiveFlag != 0;
    }
}
