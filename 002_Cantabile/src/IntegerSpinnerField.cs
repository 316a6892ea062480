/*
 * A spinner text field whose integer lives only in its text, capped at 16383. With an auto or off
 * value enabled, -1 is allowed and shown as a translated word; otherwise values stop at 0.
 * Spinning and losing focus both reparse and reformat the text, so typed input is normalised.
 */
using System;
using Topten.GuiKit;

public class IntegerSpinnerField : TextField
{
    private bool hasAutoValue;
    private bool hasOffValue;
    public IntegerSpinnerField()
    {
        Width = 80;
        HasSpinner = true;
    }

    public int GetIntValue()
    {
        return ParseValue(Text);
    }

    public void SetIntValue(int a)
    {
        Text = FormatValue(a);
    }

    public bool GetHasAutoValue()
    {
        return hasAutoValue;
    }

    public void SetHasAutoValue(bool a)
    {
        hasAutoValue = a;
    }

    public bool GetHasOffValue()
    {
        return hasOffValue;
    }

    public void SetHasOffValue(bool a)
    {
        hasOffValue = a;
    }

    public bool AllowsNegative()
    {
        return GetHasAutoValue() || GetHasOffValue();
    }

    private string FormatValue(int a)
    {
        if (AllowsNegative())
        {
            if (a < -1)
            {
                a = -1;
            }
        }
        else if (a < 0)
        {
            a = 0;
        }
        // 0x3FFF is 16383, so typing 20000 is shown as 16383 after reformatting.
        if (a > 0x3FFF)
        {
            a = 0x3FFF;
        }
        if (a < 0)
        {
            // Auto wins when both flags are set, so -1 is then always shown as the auto word.
            if (GetHasAutoValue())
            {
                return Localizer.Translate(StringDecoder.GetString(1410065437), null);
            }
            else if (GetHasOffValue())
            {
                return Localizer.Translate(StringDecoder.GetString(1410066298), null);
            }
        }
        return a.ToString();
    }

    private int ParseValue(string a)
    {
        int b;
        if (Int32.TryParse(a, out b))
        {
            return b;
        }
        // Unparsable text, including the translated auto or off word, reads back as -1 when
        // negatives are allowed, so those words round-trip; otherwise it reads as 0.
        if (!AllowsNegative())
        {
            return 0;
        }
        return -1;
    }

    protected override void OnSpinner(int a)
    {
        SetIntValue(GetIntValue() + a);
    }

    protected override void OnFocusPresenceChanged()
    {
        if (ActiveFocusPresence == Presence.Absent)
        {
            SetIntValue(GetIntValue());
        }
        base.OnFocusPresenceChanged();
    }
}
