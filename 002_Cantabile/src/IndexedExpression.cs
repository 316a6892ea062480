using System.Text;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;

/// <summary>
/// Evaluates to an adapter over the context with a fixed index, not to a plain value.
/// </summary>
internal sealed class IndexedExpression : MatchRuleBase
{
	public IndexedExpression(LocationLabel owner, int constant) : base(owner)
	{
		_index = constant;
	}

	public override object Evaluate(ScopeStack ctx)
	{
		return new DynamicObjectAdapter(ctx, _index);
	}

	/// <summary>
	/// Dump human readable expression operator model
	/// </summary>
	/// <param name="depth">The nested depth, can be used for indenting</param>
	internal override void Dump(int depth)
	{
		// Writes the index as part of the debug dump.
		TreeDumper.WriteIndented(depth, StringDecoder.GetString(1409886425), new object[] { _index });
	}

	private readonly int _index;
}
