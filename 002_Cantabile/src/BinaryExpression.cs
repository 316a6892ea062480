using System.Text;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;

/// <summary>
/// Defines a binary expression operator.
/// </summary>
internal sealed class BinaryExpression : MatchRuleBase
{
	public BinaryExpression(LocationLabel owner, ExpressionOperator op, MatchRuleBase lhs, MatchRuleBase rhs) : base(owner)
	{
		Operator = op;
		Left = lhs;
		Right = rhs;
	}

	/// <summary>
	/// Evaluate the expression
	/// </summary>
	/// <param name="ctx">The evaluation context</param>
	/// <returns>The expression result</returns>
	public override object Evaluate(ScopeStack ctx)
	{
		// And and or short-circuit: the right side is not evaluated when the left already decides
		// the result.
		switch (Operator)
		{
			case ExpressionOperator.logical_and:
			{
				var opl = Left.Matches(ctx);
				if (!opl)
					return false;
				var opr = Right.Matches(ctx);

				return opr;
			}

			case ExpressionOperator.logical_or:
			{
				var opl = Left.Matches(ctx);
				if (opl)
					return true;
				var opr = Right.Matches(ctx);

				return opr;
			}
		}

		var op = Operator;

		// Other logical operators evaluate both sides as booleans before dispatch.
		if (OperatorDispatch.IsLogicalOperator(op))
		{
			var opl = Left.Matches(ctx);

			var opr = Right.Matches(ctx);

			return OperatorDispatch.InvokeBinary(op, opl, opr);
		}

		// Non-logical operators receive raw values; the left side is always evaluated before the
		// right.
		var rawopl = Left.Evaluate(ctx);

		var rawopr = Right.Evaluate(ctx);

		return OperatorDispatch.InvokeBinary(op, rawopl, rawopr);
	}

	/// <summary>
	/// Dump human readable expression operator model
	/// </summary>
	/// <param name="depth">The nested depth, can be used for indenting</param>
	internal override void Dump(int depth)
	{
		TreeDumper.WriteIndented(depth, StringDecoder.GetString(1409886219), new object[] { Operator.ToString() });
		Left.Dump(depth + 1);
		Right.Dump(depth + 1);
	}

	/// <summary>
	/// The operator
	/// </summary>
	public ExpressionOperator Operator;

	/// <summary>
	/// Left side operator
	/// </summary>
	public MatchRuleBase Left;

	/// <summary>
	/// Right side operator
	/// </summary>
	public MatchRuleBase Right;
}
