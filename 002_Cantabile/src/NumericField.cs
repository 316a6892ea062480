/*
 * Text field with a spinner that keeps an integer as formatted interval text; reads parse the
 * current text each time, so the text is the only stored state.
 */
using Topten.GuiKit;

internal sealed class NumericField : TextField
{
	public NumericField()
	{
		base.Width = 290.0;
		base.HasSpinner = true;
		base.SpinnerFunction = IntervalFormat.OffsetInterval;
		SetValue(0);
	}

	public int GetValue()
	{
		return IntervalFormat.ParseInterval(base.Text);
	}

	public void SetValue(int value)
	{
		base.Text = IntervalFormat.FormatIntervalPair(value);
	}

	public void SetValueAndNotify(int value, bool notify)
	{
		SetValue(value);
		if (notify)
		{
			OnTextChanged();
		}
	}

	protected override void OnFocusPresenceChanged()
	{
		// Losing focus reformats whatever was typed by parsing it and writing it back.
		if (base.ActiveFocusPresence == Presence.Absent)
		{
			SetValue(GetValue());
		}
		base.OnFocusPresenceChanged();
	}
}
