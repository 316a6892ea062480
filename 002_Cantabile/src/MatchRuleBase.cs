/// <summary>
/// Matches reports whether Evaluate's result is truthy, counting a thrown ConfiguredItem as no
/// match; the base Evaluate returns null.
/// </summary>
abstract class MatchRuleBase : TreeDumper
{
	public MatchRuleBase(LocationLabel location) : base(location)
	{
	}

	public virtual object Evaluate(ScopeStack scope)
	{
		return null;
	}

	public override string ToString()
	{
		return "";
	}

	public bool Matches(ScopeStack scope)
	{
		try
		{
			return ValueHelpers.IsTruthy(Evaluate(scope));
		}
		catch (ConfiguredItem)
		{
			return false;
		}
	}
}
