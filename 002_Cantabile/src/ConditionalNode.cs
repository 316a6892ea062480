/*
 * A rule-tree node that chooses between two subtrees. It tests its condition rule against the
 * scope, then evaluates and returns exactly one branch.
 */
using System;

internal sealed class ConditionalNode : MatchRuleBase
{
    public MatchRuleBase condition;
    public MatchRuleBase trueBranch;
    public MatchRuleBase falseBranch;

    public ConditionalNode(LocationLabel location, MatchRuleBase condition, MatchRuleBase trueBranch, MatchRuleBase falseBranch) : base(location)
    {
        this.condition = condition;
        this.trueBranch = trueBranch;
        this.falseBranch = falseBranch;
    }

    /// <summary>
    /// Only the chosen branch is evaluated, so the other branch's work never runs. A failed match
    /// falls through to the false branch.
    /// </summary>
    public override object Evaluate(ScopeStack scope)
    {
        if (condition.Matches(scope))
            return trueBranch.Evaluate(scope);
        return falseBranch.Evaluate(scope);
    }

    /// <summary>
    /// Writes its own label, then the condition, true and false subtrees one level deeper.
    /// </summary>
    internal override void Dump(int indent)
    {
        TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409887135), Array.Empty<object>());
        condition.Dump(indent + 1);
        trueBranch.Dump(indent + 1);
        falseBranch.Dump(indent + 1);
    }
}
