/// <summary>
/// Conditional block of a template: the true branch runs when the condition matches, else the
/// optional false branch.
/// </summary>
internal sealed class IfCommand : VisitorNodeBase
{
    public MatchRuleBase Condition;
    public CompositeNode IfTrue;
    public CompositeNode IfFalse;

    internal IfCommand(LocationLabel location)
        : base(location)
    {
    }

    internal override void Dump(int indent)
    {
        TreeDumper.WriteIndented(indent, "If");
        Condition.Dump(indent + 1);
        TreeDumper.WriteIndented(indent, "Then");
        IfTrue.Dump(indent + 1);
        if (IfFalse != null)
        {
            TreeDumper.WriteIndented(indent, "Else");
            IfFalse.Dump(indent + 1);
        }
    }

    internal override void Accept(ScopeStack scope)
    {
        if (Condition.Matches(scope))
            IfTrue.Accept(scope);
        else if (IfFalse != null)
            IfFalse.Accept(scope);
    }
}
