/*
 * Themed text label with a -10 left and 20 top margin.
 */
global using OutsetTitleLabel = OffsetLabel;
internal sealed class OffsetLabel : ThemedTextView
{
    public OffsetLabel(string label) : base(label)
    {
        MarginLeft = -10;
        MarginTop = 20;
    }
}
