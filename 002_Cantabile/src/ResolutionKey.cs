/// <summary>
/// What a remote pattern watch request answers: the rendered name, whether the pattern is dynamic,
/// and the id of the watch (0 when none was made)
/// </summary>
internal sealed class ResolutionKey<TName, TValid, TId>(TName name, TValid isValid, TId watchId)
{
	public TName name { get; } = name;

	public TValid isValid { get; } = isValid;

	public TId watchId { get; } = watchId;
}
