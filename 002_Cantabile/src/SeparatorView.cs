/*
 * A divider one unit wide and full height, with margins of 3. Its background comes from its theme
 * class, and it reports itself to accessibility clients as a separator control.
 */
using Topten.GuiKit;

internal sealed class SeparatorView : View
{
    public SeparatorView()
    {
        ThemeClass = StringDecoder.GetString(1409904245);
        Width = 1;
        Height = AutoSize.FillParent;
        Margins = new EdgeInsets(3, 3);
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // The background is read again on every theme load, so a theme change restyles the line.
        Background = GetThemeClass<ThemeData>().Background;
    }

    protected override AutomationPeerView OnCreateAutomationPeer()
    {
        return new SeparatorAutomationPeer(this);
    }

    private sealed class SeparatorAutomationPeer : AutomationPeerView<SeparatorView>
    {
        public SeparatorAutomationPeer(SeparatorView owner) : base(owner)
        {
        }

        protected override AutomationControlType GetControlType()
        {
            return AutomationControlType.Separator;
        }
    }

    private class ThemeData
    {
        public IDrawable Background;
    }
}
