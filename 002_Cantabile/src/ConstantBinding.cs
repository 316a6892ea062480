/*
 * An expression node that evaluates to its stored value whatever scope is passed; Dump prints that
 * value's text.
 */
using Cantabile;

sealed class ConstantBinding : MatchRuleBase
{
    public object constValue;

    public ConstantBinding(LocationLabel owner, object constValue) : base(owner)
    {
        this.constValue = constValue;
    }

    public override object Evaluate(ScopeStack value)
    {
        return constValue;
    }

    internal override void Dump(int indent)
    {
        TreeDumper.WriteIndented(indent, Strings.Binding_Const, new object[] { constValue.ToString() });
    }
}
