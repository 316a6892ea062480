/// <summary>
/// Describes one entry by owner, byte offset, length, version and index; any nonzero Active byte
/// counts as active.
/// </summary>
public struct EntryHeader
{
    public dje_z736MLC6FCHUTVABR8ZS6Y6FX94J42N9KQS_ejd Owner;

    public long Offset;

    public long Length;

    public int Version;

    public int Index;

    public byte Active;

    public bool IsActive()
    {
        return Active != 0;
    }
}
