/// <summary>
/// Match-rule node that resolves a member name. With no Target, it looks the name up in the scope
/// stack; otherwise it evaluates Target and reads the named property from the result. Dump prints
/// the node and its target as an indented tree.
/// </summary>
internal sealed class MemberAccess : MatchRuleBase
{
    public string MemberName;
    public MatchRuleBase Target;

    public MemberAccess(LocationLabel Location, MatchRuleBase Target, string MemberName)
        : base(Location)
    {
        this.Target = Target;
        this.MemberName = MemberName;
    }

    public override object Evaluate(ScopeStack scope)
    {
        if (Target == null)
        {
            if (scope.TryGetValue(MemberName, out var value, 0))
                return value;
            throw new ConfiguredItem(string.Format(StringDecoder.GetString(1409886449), MemberName), node);
        }

        var targetValue = Target.Evaluate(scope);
        // A null target value throws a LoadException, while a missing scope name or property
        // throws ConfiguredItem.
        if (targetValue == null)
            throw new LoadException(string.Format(StringDecoder.GetString(1409886994)), node);

        if (ValueHelpers.TryGetProperty(targetValue, MemberName, out var result))
            return result;

        throw new ConfiguredItem(string.Format(StringDecoder.GetString(1409887027), targetValue.GetType().ToString(), MemberName), node);
    }

    internal override void Dump(int indent)
    {
        if (Target != null)
        {
            TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409887085), new object[] { MemberName });
            // Target is dumped one level deeper, below this node's line.
            Target.Dump(indent + 1);
            return;
        }

        TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409887108), new object[] { MemberName });
    }
}
