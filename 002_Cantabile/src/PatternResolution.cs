/// <summary>
/// What each change event of a pattern watch carries: the watch's id with the newly rendered name
/// </summary>
internal sealed class PatternResolution<TId, TName>(TId watchId, TName name)
{
	public TId watchId { get; } = watchId;

	public TName name { get; } = name;
}
