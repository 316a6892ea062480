/*
 * A spinner text field that holds one value of a MIDI composite event kind. The value is clamped
 * to that kind's range, and the field is disabled when the kind has no values. Text is read back
 * through the kind's parser and written as the kind's label. An optional default text stands for
 * -1.
 */
using Cantabile.Core;
using Topten.GuiKit;

public sealed class SelectorView : TextField
{
    private string _defaultText;
    private MidiCompositeEventKind _kind;
    private int _maxValue;

    public SelectorView()
    {
        Width = 60;
        HasSpinner = true;
        _maxValue = 0;
        Enabled = false;
    }

    public MidiCompositeEventKind GetEventKind()
    {
        return _kind;
    }

    public void SetEventKind(MidiCompositeEventKind value)
    {
        if (_kind == value)
            return;
        _kind = value;
        var maxValue = MidiCompositeEvent2.GetMaxValue(_kind);
        if (maxValue == 0)
        {
            _maxValue = 0;
            Enabled = false;
            Text = 0.ToString();
        }
        else
        {
            // The range starts at zero, so a maximum of 128 allows values 0 to 127.
            _maxValue = maxValue - 1;
            Enabled = true;
            SetValue(-1);
        }
    }

    public string GetDefaultText()
    {
        return _defaultText;
    }

    public void SetDefaultText(string value)
    {
        _defaultText = value;
    }

    public int ReadValue()
    {
        if (!Enabled)
            return -1;

        if (MidiCompositeEvent2.TryParseValue(_kind, Text, out var index))
            return index;
        if (GetDefaultText() == null)
            return 0;
        // Text that fails to parse reads as -1, meaning the default, when a default text exists,
        // and as 0 otherwise.
        return -1;
    }

    public void SetValue(int value)
    {
        if (!Enabled)
            return;

        if (GetDefaultText() != null && value < 0)
        {
            Text = GetDefaultText();
            return;
        }

        if (value < 0)
            value = 0;
        if (value > _maxValue)
            value = _maxValue;
        Text = MidiCompositeEvent2.GetValueLabel(_kind, value);
    }

    public void UpdateValue(int value, bool updateStickyKey)
    {
        SetValue(value);
        OnTextChanged();
    }

    protected override void OnFocusPresenceChanged()
    {
        if (ActiveFocusPresence == Topten.GuiKit.Presence.Absent)
        {
            // Leaving the field rewrites whatever was typed as a clamped label.
            SetValue(ReadValue());
        }

        base.OnFocusPresenceChanged();
    }

    protected override void OnSpinner(int value)
    {
        ReadValue();
        // From the default state, -1 plus a step of 1 gives 0.
        SetValue(ReadValue() + value);
    }
}
