internal sealed class SequenceNode : VisitorNodeBase
{
	public MatchRuleBase first;
	public CompositeNode second;

	internal SequenceNode(LocationLabel a) : base(a)
	{
	}

	internal override void Dump(int a)
	{
		TreeDumper.WriteIndented(a, StringDecoder.GetString(1409886776));
		first.Dump(a + 1);
		TreeDumper.WriteIndented(a, StringDecoder.GetString(1409886795));
		second.Dump(a + 1);
	}

	/// <summary>
	/// Evaluates the rule first; a null result or a ConfiguredItem exception skips the body
	/// silently.
	/// </summary>
	internal override void Accept(ScopeStack a)
	{
		object b;
		try
		{
			b = first.Evaluate(a);
			if (b == null)
				return;
		}
		catch (ConfiguredItem)
		{
			return;
		}

		// The result becomes the scope for the body; an exception from the body leaves the scope
		// pushed.
		a.PushScope(b);
		second.Accept(a);
		a.PopScope();
	}
}
