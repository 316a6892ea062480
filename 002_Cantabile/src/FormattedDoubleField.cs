/*
 * A double field whose values are displayed using tempo formatting.
 */
using Topten.GuiKit;

internal sealed class FormattedDoubleField : DoubleField
{
	public FormattedDoubleField()
	{
	}

	public override string OnFormat(double value)
	{
		return TempoFormatter.FormatTempo(value);
	}
}
