/*
 * Text view preset to fill its parent's width, wrap its height and keep a 20-unit top margin.
 */
using Topten.GuiKit;

public sealed class AutoSizedTextView : TextView
{
    public AutoSizedTextView(string Text)
        : base(Text)
    {
        Gravity = Gravity.Fill;
        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;
        MarginTop = 20;
    }
}
