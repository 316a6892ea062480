/// <summary>
/// Mutable holder for two element items, an active flag and a search context.
/// </summary>
internal sealed class SearchState
{
  public ElementItem PrimaryItem;
  public ElementItem SecondaryItem;
  public bool IsActive;
  public SearchContext Context;
}
