/*
 * A vertical layout that frames a small group of views, such as a title label above a button, with
 * 3 units of padding and spacing, filling its parent's height. After the base drawing it paints
 * the theme's background drawable over its visible bounds. Its accessible name joins the text of
 * its TextView children, so a label "Play" gives "Play". The two global aliases let the same class
 * be used as ToolbarPanel or ToolbarView.
 */
global using ToolbarPanel = Cantabile.ButtonFrame;
global using ToolbarView = Cantabile.ButtonFrame;
using System.Linq;
using Topten.RichTextKit;
using Topten.GuiKit;
using static Topten.GuiKit.Platform;

namespace Cantabile
{
    public class ButtonFrame : LinearLayout
    {
        ThemeData _themeData;

        public ButtonFrame() : base(Orientation.Vertical)
        {
            ThemeClass = ".ButtonFrame";
            RenderMode = RenderMode.Rasterized;
            Height = AutoSize.FillParent;
            Padding = new EdgeInsets(3);
            Spacing = 3;
        }

        public override string OnGetClassName()
        {
            return "ButtonFrame";
        }

        public override string OnGetName()
        {
            return string.Join(" - ", SubViews.OfType<TextView>().Select(x => x.Text));
        }

        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            // Draw the background
            if (_themeData.Background != null)
            {
                ctx.DrawDrawable(_themeData.Background, VisibleBounds, ControlState);
            }
        }

        protected override void OnLoadTheme()
        {
            // _themeData is filled here, so OnDraw relies on the theme having loaded before the
            // first draw.
            _themeData = GetThemeClass<ThemeData>();
        }

        class ThemeData
        {
            public IDrawable Background;
        }
    }
}
