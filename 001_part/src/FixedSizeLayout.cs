/// <summary>
/// Layout that always asks for 120 by 66, whatever space is available.
/// </summary>
internal sealed class FixedSizeLayout : LayoutBase
{
    public FixedSizeLayout() : base(true, false)
    {
    }
    public override Size GetPreferredSize(Size available)
    {
        return new Size(120.0, 66.0);
    }
}
