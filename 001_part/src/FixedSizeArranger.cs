/// <summary>
/// Layout that reports a desired size of 120 by 22, whatever size it is offered.
/// </summary>
internal sealed class FixedSizeArranger : LayoutBase
{
	public FixedSizeArranger()
		: base(false, true) { }

	public override Size GetDesiredSize(Size trust) {
		return new Size(120, 22);
	}
}
