/// <summary>
/// Conditional node: a condition plus a required true branch and an optional false branch.
/// </summary>
internal sealed class IfNode : CompositeNode
{
    public bool isNegated;
    public MatchRuleBase condition;
    public CompositeNode trueBody;
    public CompositeNode falseBody;

    internal IfNode(LocationLabel location)
        : base(location)
    {
    }

    internal override void Dump(int indent)
    {
        // Dump requires non-null condition and trueBody; only falseBody may be null.
        TreeDumper.WriteIndented(indent, "If");
        condition.Dump(indent + 1);
        TreeDumper.WriteIndented(indent, "Then");
        trueBody.Dump(indent + 1);
        if (falseBody != null)
        {
            TreeDumper.WriteIndented(indent, "Else");
            falseBody.Dump(indent + 1);
        }
    }

    /// <summary>
    /// If the condition throws ConfiguredItem, the node does nothing, and no report is made.
    /// </summary>
    internal override void Accept(ScopeStack scope)
    {
        object value;
        try
        {
            value = condition.Evaluate(scope);
        }
        catch (ConfiguredItem)
        {
            return;
        }

        // The evaluated value goes to the reporter together with this node and the scope.
        var reporter = new ErrorReporter();
        reporter.Report(this, scope, value);
    }
}

/// <summary>
/// Takes an if node's evaluated condition and runs the branch it selects: the true branch when
/// the value is truthy (falsy when the node is negated), otherwise the false branch if there is one.
/// </summary>
internal sealed class ErrorReporter
{
    internal void Report(IfNode node, ScopeStack scope, object value)
    {
        if (ValueHelpers.IsTruthy(value) != node.isNegated)
        {
            node.trueBody.Accept(scope);
        }
        else
        {
            node.falseBody?.Accept(scope);
        }
    }
}
