/*
 * A numeric text field with a spinner for controller values, clamped between a minimum and a
 * maximum that start at 0 and 127. ParseValue reads the text back: it clamps a valid number, and
 * turns unparsable text into -1 when any of the three special states (unassigned, no value, off)
 * is allowed, or into 0 when none is. DisplayValue does the reverse: a negative value shows a
 * translated label for an allowed special state, and any other value is clamped and printed.
 * Leaving the field and spinning both run ParseValue and then DisplayValue, so either one rewrites
 * the text in its normal form.
 */
using Cantabile;
using Topten.GuiKit;

sealed class ControllerValueField : TextField
{
    public ControllerValueField()
    {
        Width = 60;
        HasSpinner = true;
        SetMinValue(0);
        SetMaxValue(127);
    }

    public ControllerKind GetControllerKind()
    {
        return _ControllerKind;
    }

    /// <summary>
    /// Only the maximum changes: it takes the kind's maximum, and a maximum of 0 disables the
    /// field. The text is then re-parsed and redisplayed so it fits the new range, e.g. text 100
    /// with a new maximum of 16 becomes 16.
    /// </summary>
    public void SetControllerKind(ControllerKind value)
    {
        if (_ControllerKind == value)
            return;

        _ControllerKind = value;
        int maxValue = ControllerKinds.GetMaxValue(_ControllerKind);
        SetMaxValue(maxValue);
        Enabled = maxValue != 0;
        DisplayValue(ParseValue());
    }

    public bool GetAllowUnassigned()
    {
        return _AllowUnassigned;
    }

    public void SetAllowUnassigned(bool value)
    {
        _AllowUnassigned = value;
    }

    public bool GetAllowNoValue()
    {
        return _AllowNoValue;
    }

    public void SetAllowNoValue(bool value)
    {
        _AllowNoValue = value;
    }

    public bool GetAllowOff()
    {
        return _AllowOff;
    }

    public void SetAllowOff(bool value)
    {
        _AllowOff = value;
    }

    public int GetMinValue()
    {
        return _MinValue;
    }

    public void SetMinValue(int value)
    {
        _MinValue = value;
    }

    public int GetMaxValue()
    {
        return _MaxValue;
    }

    public void SetMaxValue(int value)
    {
        _MaxValue = value;
    }

    public int ParseValue()
    {
        int value;
        if (int.TryParse(Text, out value))
        {
            if (value < GetMinValue())
                value = GetMinValue();
            if (value > GetMaxValue())
                value = GetMaxValue();
            return value;
        }

        // With no special state allowed, unparsable or empty text gives 0 directly, without
        // clamping to the minimum.
        if (!GetAllowUnassigned() && !GetAllowNoValue() && !GetAllowOff())
            return 0;

        return -1;
    }

    public void DisplayValue(int value)
    {
        // Negative values get a label only when a special state is allowed; otherwise they fall
        // through and are clamped, so -1 with minimum 0 shows 0.
        if (GetAllowUnassigned() || GetAllowNoValue() || GetAllowOff())
        {
            if (value < 0)
            {
                // When several states are allowed, off is checked first, then unassigned, then no
                // value.
                if (GetAllowOff())
                {
                    Text = Localizer.Translate(StringDecoder.GetString(1410065437), null);
                    return;
                }
                if (GetAllowUnassigned())
                {
                    Text = Localizer.Translate(StringDecoder.GetString(1410044615), null);
                    return;
                }
                if (GetAllowNoValue())
                {
                    Text = Localizer.Translate(StringDecoder.GetString(1410071402), null);
                }
                return;
            }
        }

        if (value < GetMinValue())
            value = GetMinValue();
        if (value > GetMaxValue())
            value = GetMaxValue();
        Text = value.ToString();
    }

    /// <summary>
    /// Updates the text first, then raises the text-changed notification so listeners see the new
    /// value.
    /// </summary>
    public void SetValue(int value, bool notify)
    {
        DisplayValue(value);
        OnTextChanged();
    }

    protected override void OnFocusPresenceChanged()
    {
        // Normalises only once focus presence is back to its default value.
        if (ActiveFocusPresence == default(Presence))
            DisplayValue(ParseValue());
        base.OnFocusPresenceChanged();
    }

    protected override void OnSpinner(int delta)
    {
        // Steps from the parsed value, so in a special state (-1) a +1 step gives 0; DisplayValue
        // then clamps the result to the range.
        DisplayValue(ParseValue() + delta);
    }

    bool _AllowUnassigned;
    bool _AllowNoValue;
    bool _AllowOff;
    int _MinValue;
    int _MaxValue;
    ControllerKind _ControllerKind;
}
