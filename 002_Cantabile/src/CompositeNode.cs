using System.Collections.Generic;

// A node that holds a list of child nodes
internal class CompositeNode : VisitorNodeBase
{
    List<VisitorNodeBase> _children = new List<VisitorNodeBase>();

    internal CompositeNode(LocationLabel location) : base(location)
    {
    }

    // Add a child node
    internal void AddChild(VisitorNodeBase node)
    {
        _children.Add(node);
    }

    // Dump this node and its children
    internal override void Dump(int indent)
    {
        // The opening and closing markers wrap the children, which are each dumped one level
        // deeper.
        TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409964431));
        foreach (var child in _children)
        {
            child.Dump(indent + 1);
        }
        TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409964439));
    }

    // Pass the scope to each child
    internal override void Accept(ScopeStack scope)
    {
        // The same scope object is passed to every child in list order, so any change one child
        // makes to it is seen by the later ones.
        foreach (var child in _children)
        {
            child.Accept(scope);
        }
    }
}
