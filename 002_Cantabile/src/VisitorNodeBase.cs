/// <summary>
/// Abstract tree node that runs itself against a scope stack through Accept.
/// </summary>
internal abstract class VisitorNodeBase : TreeDumper
{
    internal VisitorNodeBase(LocationLabel location)
        : base(location)
    {
    }

    internal abstract void Accept(ScopeStack scope);
}
