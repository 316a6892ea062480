using Topten.GuiKit;

/// <summary>
/// Text field for a value that is either a duration or a cell position (ObjectOrNumber).
/// TryParseText reads the text; GetParsedValue gives the value of the text when it parses, and
/// otherwise the last value parsed or set.
/// </summary>
internal sealed class ParsedTextField : TextField
{
    ObjectOrNumber _value;

    public ObjectOrNumber GetParsedValue()
    {
        TryParseText();
        return _value;
    }

    public void SetParsedValue(ObjectOrNumber value)
    {
        _value = value;
        Text = value.FormatText();
    }

    /// <summary>
    /// Blank or unreadable text gives false and keeps the last value.
    /// </summary>
    public bool TryParseText()
    {
        if (!ObjectOrNumber.TryParse(Text, out var value))
            return false;
        _value = value;
        return true;
    }
}
