/// <summary>
/// A document's name and content, the reply and event of one document (the watch record without
/// its watch id).
/// </summary>
class NamedContent<TName, TContent>
{
    public NamedContent(TName name, TContent content)
    {
        this.name = name;
        this.content = content;
    }

    public TName name { get; }
    public TContent content { get; }
}
