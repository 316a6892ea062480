/*
 * Wraps a text field holding an integer, with a spinner, where parsing and formatting go through
 * RpnHelper.
 */
using SkiaSharp;
using Topten.GuiKit;
using Cantabile;

internal sealed class IntegerTextField : TextField
{
	public IntegerTextField()
	{
		Width = 120;
		HasSpinner = true;
	}

	public bool IsValidNumber() => RpnHelper.TryParseRpn(Text, out int x);

	public int GetNumber()
	{
		RpnHelper.TryParseRpn(Text, out int x);
		return x;
	}

	public void SetNumber(int value) => Text = RpnHelper.FormatRpn(value);

	protected override void OnFocusPresenceChanged()
	{
		if (ActiveFocusPresence == Presence.Absent)
		{
			// Round-trips the text through parse and format when focus leaves, so the field shows
			// a normalized number.
			SetNumber(GetNumber());
		}

		base.OnFocusPresenceChanged();
	}

	protected override void OnSpinner(int dir)
	{
		// Steps by the spinner direction, clamped by RpnHelper.
		int value = RpnHelper.AddClamped(GetNumber(), dir);
		SetNumber(value);
	}
}
