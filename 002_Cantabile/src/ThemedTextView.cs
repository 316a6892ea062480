/*
 * A text view with a fixed theme class that fills its parent's width and has a bottom margin of
 * 10.
 */
using Topten.GuiKit;

internal class ThemedTextView : TextView
{
    public ThemedTextView(string text) : base(text)
    {
        ThemeClass = StringDecoder.GetString(1409904226);
        Width = AutoSize.FillParent;
        MarginBottom = 10;
    }
}
