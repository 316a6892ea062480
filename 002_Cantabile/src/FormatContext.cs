/*
 * Pairs a visitor node with a list of property bags, and formats values by rendering them through
 * a ScopeStack built on this context.
 */
using System.Collections.Generic;

sealed class FormatContext
{
    internal FormatContext(VisitorNodeBase owner, List<PropertyBag2> items)
    {
        _owner = owner;
        _items = items;
    }

    internal VisitorNodeBase GetOwner() => _owner;
    public List<PropertyBag2> GetItems() => _items;

    public string Format(object value) => new ScopeStack(this, value).RenderToString();

    /// <summary>
    /// Values are pushed as scopes in array order, then rendered once.
    /// </summary>
    public string Format(object[] values)
    {
        var stack = new ScopeStack(this);
        foreach (var value in values)
            stack.PushScope(value);
        return stack.RenderToString();
    }

    private readonly List<PropertyBag2> _items;
    private readonly VisitorNodeBase _owner;
}
