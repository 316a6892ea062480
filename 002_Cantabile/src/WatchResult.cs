/// <summary>
/// What a remote watch request answers, and what each change event of a watch carries: the
/// watch's id with the watched value
/// </summary>
internal sealed class WatchResult<TId, TValue>(TId watchId, TValue value)
{
	public TId watchId { get; } = watchId;

	public TValue value { get; } = value;
}
