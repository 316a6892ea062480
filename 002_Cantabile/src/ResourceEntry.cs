/// <summary>
/// A name, a path and a kind; a null name marks the entry empty.
/// </summary>
public struct ResourceEntry
{
    public string name;
    public string path;
    public ItemKind data;

    public bool IsEmpty()
    {
        return name == null;
    }
}
