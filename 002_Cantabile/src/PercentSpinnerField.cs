/*
 * A spinner text field that shows a fraction as a percentage. Writing passes the value times 100
 * to a format string, so 0.25 is formatted with 25. Reading removes a fixed string, parses the
 * rest and divides by 100. Both directions clamp to the minimum and maximum, which default to 0
 * and 1. Unparsable text yields the fallback value, and losing focus rewrites the text in its
 * formatted form.
 */
using System;
using System.Text;
using Topten.GuiKit;

internal sealed class PercentSpinnerField : TextField
{
    private double minimum;
    private double maximum;
    private double fallbackValue;
    public PercentSpinnerField()
    {
        Width = 80;
        HasSpinner = true;
        SetMinimum(0);
        SetMaximum(1);
    }

    public double GetMinimum()
    {
        return minimum;
    }

    public void SetMinimum(double a)
    {
        minimum = a;
    }

    public double GetMaximum()
    {
        return maximum;
    }

    public void SetMaximum(double a)
    {
        maximum = a;
    }

    public double GetFallbackValue()
    {
        return fallbackValue;
    }

    public void SetFallbackValue(double a)
    {
        fallbackValue = a;
    }

    public double GetValue()
    {
        double value;
        if (Double.TryParse(Text.Replace(StringDecoder.GetString(1410011700), string.Empty), out value))
        {
            value /= 100;
            if (value < GetMinimum())
            {
                value = GetMinimum();
            }
            if (value > GetMaximum())
            {
                value = GetMaximum();
            }
            return value;
        }
        return GetFallbackValue();
    }

    public void SetValue(double a)
    {
        if (a < GetMinimum())
        {
            a = GetMinimum();
        }
        if (a > GetMaximum())
        {
            a = GetMaximum();
        }
        Text = string.Format(StringDecoder.GetString(1410012375), a * 100);
    }

    protected override void OnFocusPresenceChanged()
    {
        if (ActiveFocusPresence == Presence.Absent)
        {
            SetValue(GetValue());
        }
        base.OnFocusPresenceChanged();
    }

    protected override void OnSpinner(int a)
    {
        // Each spinner step is one percentage point: +1 on 0.50 gives 0.51, and +1 on 1.00 stays
        // at 1.00 under the default maximum.
        SetValue(GetValue() + a / 100.0);
    }
}
