/// <summary>
/// What a remote resolve request answers: the name a pattern renders to, and whether the pattern
/// is dynamic (worth watching)
/// </summary>
internal sealed class ResolvedPair<TName, TValid>(TName name, TValid isValid)
{
	public TName name { get; } = name;

	public TValid isValid { get; } = isValid;
}
