/*
 * Edits a note number as text in a spinner field, converting between text and int through
 * NoteNumbers. An optional placeholder mode lets a blank or placeholder entry stand for -1. When
 * focus leaves, the text is re-parsed and rewritten.
 */
using System.Text;
using Topten.GuiKit;

internal sealed class IntegerSpinnerField2 : TextField
{
    /// <summary>
    /// When true, -1 is shown as the translated placeholder text, and the spinner uses
    /// NoteNumbers.TransposeNoteText.
    /// </summary>
    bool _emptyIsDefault;
    public IntegerSpinnerField2()
        : base()
    {
        this.Width = 80;
        this.HasSpinner = true;
        this.SpinnerFunction = NoteNumbers.TransposeNote;
    }

    public int ParseValue()
    {
        if (_emptyIsDefault)
        {
            // The placeholder is matched case-insensitively. Text that is empty or only whitespace
            // also maps to -1.
            if (string.Compare(Text, Localizer.Translate(StringDecoder.GetString(1410071402), null), true) == 0 || string.IsNullOrWhiteSpace(Text))
                return -1;
        }
        try
        {
            return NoteNumbers.ParseNote(Text);
        }
        catch
        {
            // Any parse failure falls back to 60, so callers always get a number.
            return 60;
        }
    }

    public void SetIntValue(int value)
    {
        if (_emptyIsDefault && value < 0)
        {
            Text = Localizer.Translate(StringDecoder.GetString(1410071402), null);
        }
        else
        {
            Text = NoteNumbers.FormatNumbered(value);
        }
    }

    public void SetValueAndRefresh(int value, bool userEdit)
    {
        SetIntValue(value);
        OnTextChanged();
    }

    public bool GetShowPlaceholder()
    {
        return _emptyIsDefault;
    }

    public void SetShowPlaceholder(bool value)
    {
        _emptyIsDefault = value;

        // Update spinner function
        if (value)
            SpinnerFunction = NoteNumbers.TransposeNoteText;
        else
            SpinnerFunction = NoteNumbers.TransposeNote;
    }

    protected override void OnFocusPresenceChanged()
    {
        if (ActiveFocusPresence == Presence.Absent)
        {
            // Normalises the text on blur. For example, unparsable "abc" parses to 60 and is
            // rewritten as FormatNumbered(60).
            SetIntValue(ParseValue());
        }
        base.OnFocusPresenceChanged();
    }
}
