/*
 * Adds a button that shows its text on one line, uses a fixed theme class, and does not take
 * focus.
 */
using Topten.GuiKit;

internal class SingleLineButton : Button
{
    public SingleLineButton(string text)
        : base(text)
    {
        ThemeClass = StringDecoder.GetString(1409904270);
        TakesFocus = false;
        MaxLines = 1;
    }
}
