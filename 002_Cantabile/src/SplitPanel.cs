/// <summary>
/// Which side of a split rack view a view mode applies to.
/// </summary>
public enum SplitPanel
{
    Any,
    Active,
    Primary,
    Secondary,
}
