/// <summary>
/// A region shown on the timeline: its start and end positions, label, loop-count text and colour;
/// Tag carries any caller data.
/// </summary>
internal sealed class ItemInfo
{
    public long Start;
    public long End;
    public string Label;
    public string NumberText;
    public Cantabile.BasicColor Color;
    public object Tag;
}
