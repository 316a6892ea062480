/*
 * Text view preset for tips, with bottom-left gravity, full parent width, height wrapped to its
 * text and a 20-unit top margin.
 */
namespace Cantabile.Options
{
    using Topten.GuiKit;

    public class WizardTipLabel : TextView
    {
        public WizardTipLabel(string text) : base(text)
        {
            Gravity = Gravity.BottomLeft;
            Width = AutoSize.FillParent;
            Height = AutoSize.WrapContent;
            MarginTop = 20;
        }
    }
}
