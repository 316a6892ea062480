/*
 * Numeric text field with a spinner that edits one integer in one of two formats, chosen by the
 * range flag: ProgramNumbers up to 2097151, or OneBasedValueFormatter up to 127. ReadValue parses
 * the text with the active formatter, and WriteValue clamps the value and writes it back as text.
 * Spinner steps and focus loss both read and then write. When empty is allowed, -1 stands for
 * blank text.
 */
global using ProgramNumberField = PathEditor;
using System;
using Topten.GuiKit;

internal sealed class PathEditor : Topten.GuiKit.TextField
{
    private bool _allowsEmpty;

    private bool _wideRange = true;

    public PathEditor()
    {
        this.Width = 120;
        this.HasSpinner = true;
    }
    
    public bool IsTextValid()
    {
        int resultSP;
        
        if (IsWideRange())
        {
            return ProgramNumbers.TryParse(this.Text, out resultSP);
        }
        else
        {
            return OneBasedValueFormatter.TryParse(Text, out resultSP);
        }
    }

    public bool IsWideRange()
    {
        return _wideRange;
    }

    public void SetWideRange(bool sp)
    {
        if (_wideRange != sp)
        {
            // Read before changing the flag, since parsing depends on it, then rewrite the value
            // in the new format.
            int valueSP = ReadValue();
            _wideRange = sp;
            WriteValue(valueSP);
        }
    }

    public bool AllowsEmpty()
    {
        return _allowsEmpty;
    }

    public void SetAllowsEmpty(bool sp)
    {
        _allowsEmpty = sp;
    }

    public int ReadValue()
    {
        if (AllowsEmpty() && String.IsNullOrWhiteSpace(Text)) return -1;
        int resultSP;
        if (IsWideRange())
        {
            ProgramNumbers.TryParse(this.Text, out resultSP);
            return resultSP;
        }
        else
        {
            int tempSP;
            OneBasedValueFormatter.TryParse(Text, out tempSP);
            resultSP = tempSP;
            return resultSP;
        }
    }

    public int Value
    {
        get => ReadValue();
        set => WriteValue(value);
    }

    public void WriteValue(int sp)
    {
        // Negative means blank only when empty is allowed, so writing back the -1 from an empty
        // read keeps the text blank; otherwise negatives become 0.
        if (AllowsEmpty() && sp < 0) { Text = string.Empty; return; }
        if (sp < 0) sp = 0;
        if (IsWideRange())
        {
            if (sp > 2097151) sp = 2097151;
            this.Text = ProgramNumbers.Format(sp);
        }
        else
        {
            if (sp > 127) sp = 127;
            this.Text = OneBasedValueFormatter.Format(sp);
        }
    }

    protected override void OnFocusPresenceChanged()
    {
        if (ActiveFocusPresence == Presence.Absent)
        {
            // Reformats typed text, clamping parsed values that are out of range.
            WriteValue(ReadValue());
        }

        base.OnFocusPresenceChanged();
    }

    protected override void OnSpinner(int change)
    {
        if (IsWideRange())
        {
            int i = ProgramNumbers.AddClamped(ReadValue(), change);
            WriteValue(i);
        }
        else
        {
            int sb = ReadValue() + change;
            // Keeps 0 minus 1 at 0, so a step cannot blank an emptiable field.
            if (sb < 0) sb = 0;
            else if (sb > 127) sb = 127;
            WriteValue(sb);
        }
    }
}
