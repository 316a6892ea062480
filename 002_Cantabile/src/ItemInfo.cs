/// <summary>
/// Per-item record of timing, thread name, context and colour; Tag carries any caller data.
/// </summary>
internal sealed class ItemInfo
{
    public long nominalStartTime;
    public long realStartTime;
    public string threadName;
    public string context;
    public Cantabile.BasicColor color;
    public object Tag;
}
