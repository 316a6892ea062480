// Moved out of UpdateNoticeView.cs so that it builds before the rest of that file.

/// <summary>
/// Wraps a string so it displays as itself
/// </summary>
sealed class DisplayText
{
    private string text;

    public DisplayText(string text)
    {
        this.text = text;
    }

    public override string ToString()
    {
        return text;
    }
}
