/// <summary>
/// Holds a timed slot record with a header; it counts as active whenever any flag bit is set.
/// </summary>
public struct DataRecord
{
    public dje_zWZ9XT5YCSGPKJHTNJYS682WM3GWLFQAJLS_ejd Header;
    public long StartTicks;
    public long ExpiresTicks;
    public int SlotIndex;
    public int SlotCount;
    public byte Flags;

    public bool IsActive() => Flags != 0;
}
