/// <summary>
/// Holds a PathLink and a string label behind plain getters and setters; both start null and are
/// returned exactly as last stored.
/// </summary>
internal sealed class ItemHolder
{
    private PathLink _linkedItem;
    private string _label;

    public ItemHolder()
    {
    }

    public PathLink GetLinkedItem()
    {
        return _linkedItem;
    }

    public void SetLinkedItem(PathLink link)
    {
        _linkedItem = link;
    }

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string label)
    {
        _label = label;
    }
}
