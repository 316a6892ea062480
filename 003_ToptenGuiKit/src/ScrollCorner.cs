/*
 * Fills the square where a scroll area's horizontal and vertical scroll bars meet, and draws
 * nothing but a themed background. It sizes to wrap its content and draws directly. It is hidden
 * from automation, though its peer still reports a translated default name and marks itself as
 * neither content nor control.
 */
namespace Topten.GuiKit
{
    /// <summary>
    /// A ScrollCorner fills the space in the bottom right corner of a ScrollArea,
    /// when both scroll bars are visible.
    /// </summary>
    public class ScrollCorner : View
    {
        ThemeData _themeData = new ThemeData();

        public ScrollCorner()
        {
            ThemeClass = "ScrollCorner";
            // This colour lasts only until OnLoadTheme replaces it with the theme's background.
            Background = Color.Yellow;
            RenderMode = RenderMode.Direct;
            Width = DimMath.WrapContent;
            Height = DimMath.WrapContent;
            AutomationVisibility = AutomationVisibility.Hidden;
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();

            _themeData = GetThemeClass<ThemeData>();
            // The themed drawable, black by default in ThemeData, becomes the whole appearance of
            // the corner.
            Background = _themeData.Background;
        }

        class ThemeData
        {
            public IDrawable Background = Color.Black;
        }

        class AutomationScrollCorner : AutomationPeerView<ScrollCorner>
        {
            public AutomationScrollCorner(ScrollCorner owner) : base(owner)
            {
            }

            protected override AutomationControlType GetControlType()
            {
                return AutomationControlType.Custom;
            }

            protected override string GetName()
            {
                return Owner.Name ?? Translation.Translation.T("Scroll Corner");
            }

            protected override bool GetIsContent()
            {
                return false;
            }

            protected override bool GetIsControl()
            {
                return false;
            }
        }

        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationScrollCorner(this);
        }

        public override string OnGetClassName() => "ScrollCorner";
    }
}
