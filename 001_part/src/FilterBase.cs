/// <summary>
/// The base of the name filters (RegexFilter).
/// </summary>
internal abstract class FilterBase
{
}
