public sealed class ChannelItem : INamedNode
{
    private string name;
    private string text;

    public ChannelItem()
    {
    }

    /// <summary>
    /// Changing this JSON key stops previously saved names from loading.
    /// </summary>
    [Topten.JsonKit.Json("name")]
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public string GetLabel()
    {
        return text;
    }

    public void SetLabel(string value)
    {
        text = value;
    }

    /// <summary>
    /// Always yields an empty sequence, never null; context is ignored.
    /// </summary>
    public System.Collections.Generic.IEnumerable<AssignmentRecord> GetChildren(object context)
    {
        yield break;
    }

    /// <summary>
    /// A channel keeps no child records, so the given ones are not stored.
    /// </summary>
    public void SetChildren(object context, System.Collections.Generic.IEnumerable<AssignmentRecord> children)
    {
    }

    /// <summary>
    /// A channel makes no child records.
    /// </summary>
    public AssignmentRecord GetParent()
    {
        return null;
    }
}
