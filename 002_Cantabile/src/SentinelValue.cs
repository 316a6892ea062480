/// <summary>
/// The answer of a remote request that succeeds with nothing to return
/// </summary>
internal sealed class SentinelValue
{
}
