/*
 * A spinner text field that clamps its number to a min–max range. It can expose that number
 * relative to min, so range 10–20 reads as 0–10. ReadValue and WriteValue convert between text and
 * value and undo each other. Range changes, losing focus and spinning all rewrite the text through
 * the pair, which re-clamps it. The controller kind picks the range through ControllerKinds.
 */
using Cantabile;
using Cantabile.Core;
using Topten.GuiKit;

sealed class ValueSpinnerField : TextField
{
	public ValueSpinnerField()
	{
		Width = 60;
		HasSpinner = true;
		SetRange(0, 127, true);
	}

	public bool IsEmptyAllowed()
	{
		return _allowEmpty;
	}

	public void SetAllowEmpty(bool value)
	{
		_allowEmpty = value;
	}

	/// <summary>
	/// When the range is unchanged this returns early, so a new makeRelative is ignored. Otherwise
	/// the read-then-write re-clamps the current text: "130" under 0–127 becomes "127".
	/// </summary>
	public void SetRange(int min, int max, bool makeRelative)
	{
		if (_min == min && _max == max)
			return;

		_makeRelative = makeRelative;

		_min = min;
		_max = max;

		WriteValue(ReadValue());
	}

	public ControllerKind GetControllerKind()
	{
		return _kind;
	}

	public void SetControllerKind(ControllerKind kind)
	{
		SetControllerKind(kind, null);
	}

	public void SetControllerKind(ControllerKind kind, bool? reset)
	{
		if (_kind == kind)
			return;

		int min1, max1;
        bool wasrel;
		ControllerKinds.GetValueRange(_kind, out min1, out max1);

		_kind = kind;


		int min2, max2;
        ControllerKinds.GetValueRange(kind, out min2, out max2);
		SetRange(min2, max2, true);

		// Only runs when the range actually changed. It writes the absolute min (reset true) or
		// max (reset false). Relative mode is turned off for that write so min is not added on
		// top.
		if (reset.HasValue)
		{
            if (min1 != min2 || max1 != max2)
            {
                wasrel = _makeRelative;
                _makeRelative = false;
                WriteValue(reset.Value ? min2 : max2);
                _makeRelative = wasrel;
            }
        }
	}

	/// <summary>
	/// Returns -1 for unparseable text only when empty is allowed; otherwise it reads as 0 and is
	/// clamped. With range 10–20 in relative mode, "15" returns 5 and "abc" returns 0.
	/// </summary>
	public int ReadValue()
	{
		int value;
		if (!int.TryParse(Text, out value))
		{
			if (IsEmptyAllowed())
				return -1;

			value = 0;
		}

		if (value < _min)
			value = _min;
		if (value > _max)
			value = _max;

		if (_makeRelative)
			value -= _min;

		return value;
	}

	public void WriteValue(int value)
	{
		// A negative value with empty allowed shows the "*value" token instead of a number.
		if (IsEmptyAllowed() && value < 0)
		{
			Text = Localizer.Translate("*value", null);
			return;
		}

		if (_makeRelative)
			value += _min;

		if (value < _min)
			value = _min;
		if (value > _max)
			value = _max;

		Text = value.ToString();
	}

	protected override void OnFocusPresenceChanged()
	{
		if (ActiveFocusPresence == Presence.Absent)
			WriteValue(ReadValue());
		base.OnFocusPresenceChanged();
	}

	protected override void OnSpinner(int delta)
	{
		WriteValue(ReadValue() + delta);
	}

    int _min;
    int _max;
    bool _makeRelative;
    bool _allowEmpty;
	ControllerKind _kind;
}
