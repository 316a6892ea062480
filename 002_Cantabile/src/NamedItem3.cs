using System;

public sealed class NamedItem3 : INamedNode
{
    [Topten.JsonKit.Json("name")]
    public string Name { get; set; }

    /// <summary>
    /// A named channel is a leaf: it has no child records.
    /// </summary>
    public System.Collections.Generic.IEnumerable<AssignmentRecord> GetChildren(object context)
    {
        yield break;
    }

    public void SetChildren(object context, System.Collections.Generic.IEnumerable<AssignmentRecord> children)
    {
    }

    public AssignmentRecord GetParent()
    {
        return null;
    }
}
