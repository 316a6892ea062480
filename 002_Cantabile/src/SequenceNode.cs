/// <summary>
/// Runs the second node inside a scope that holds the first rule's result. It skips this when the
/// result is null or when evaluation throws ConfiguredItem. Dump prints both children one level
/// deeper.
/// </summary>
internal sealed class SequenceNode : VisitorNodeBase
{
	public MatchRuleBase first;
	public CompositeNode second;

	internal SequenceNode(LocationLabel location) : base(location)
	{
	}

	internal override void Dump(int indent)
	{
		TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409886776));
		first.Dump(indent + 1);
		TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409886795));
		second.Dump(indent + 1);
	}

	internal override void Accept(ScopeStack scope)
	{
		object result;
		try
		{
			result = first.Evaluate(scope);
			if (result == null)
				return;
		}
		catch (ConfiguredItem)
		{
			return;
		}

		scope.PushScope(result);
		second.Accept(scope);
		scope.PopScope();
	}
}
