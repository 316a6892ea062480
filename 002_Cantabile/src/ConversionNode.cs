/// <summary>
/// Applies a unary operator to a child rule: logical operators receive the child's Matches result,
/// others its Evaluate result, both through OperatorDispatch.InvokeUnary; Dump writes the operator,
/// then the child one level deeper.
/// </summary>
internal sealed class ConversionNode : MatchRuleBase

{
	public ExpressionOperator target;

	public MatchRuleBase inner;

	public ConversionNode(LocationLabel location, ExpressionOperator op, MatchRuleBase operand)
		: base(location)
	{
		target = op;
		inner = operand;
	}

	public override object Evaluate(ScopeStack scope)
	{
		if (OperatorDispatch.IsLogicalOperator(target))
		{
			return OperatorDispatch.InvokeUnary(target, inner.Matches(scope));
		}
		return OperatorDispatch.InvokeUnary(target, inner.Evaluate(scope));
	}

	internal override void Dump(int indent)
	{
		TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409887152), target.ToString());
		inner.Dump(indent + 1);
	}
}
