using Topten.GuiKit.Primitives;

namespace Topten.GuiKit
{
    /// <summary>
    /// A view that draws a themed border and exposes the client area inside it
    /// </summary>
    public class BorderFrame : View
    {
        /// <summary>
        /// The border starts with empty theme data: no background and zero insets until the theme
        /// loads.
        /// </summary>
        BorderThemeData _themeData = new BorderThemeData();

        public BorderFrame()
        {
        }

        /// <inheritdoc/>
        protected override void OnDraw(DrawingContext ctx)
        {
            ctx.DrawDrawable(_themeData.Background, VisibleBounds, ControlState);
        }

        /// <summary>
        /// Gets the client rectangle inside the border
        /// </summary>
        public Rectangle GetClientRect()
        {
            // Insets are snapped to the device-pixel grid at the content DPI, so the client edges
            // land on whole pixels.
            return VisibleBounds.ApplyInsets(_themeData.ClientInsets.Snap((double)DpiContent));
        }

        /// <summary>
        /// Gets the client rectangle inside the border, in pixels
        /// </summary>
        public RectangleI GetClientRectPixels()
        {
            var bounds = VisibleBoundsPixels;
            // Pixel variant: insets are converted straight to pixels and applied to the pixel
            // bounds.
            return bounds.ApplyInsets(DpiContent.ToPixels(_themeData.ClientInsets));
        }

        /// <summary>
        /// Gets the insets of the client area
        /// </summary>
        public EdgeInsets ClientInsets => _themeData.ClientInsets;

        /// <inheritdoc/>
        protected override void OnControlStateChanged(ControlState oldState)
        {
            // The border is redrawn only when the background drawable says the state change
            // affects its look.
            if (_themeData.Background.DoesNeedRedraw(oldState, ControlState))
                Invalidate();

            base.OnControlStateChanged(oldState);
        }

        /// <inheritdoc/>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            _themeData = GetThemeClass<BorderThemeData>();
        }

        protected BorderThemeData GetBorderThemeData()
        {
            return _themeData;
        }

        protected class BorderThemeData
        {
            public IDrawable Background;
            public EdgeInsets ClientInsets = EdgeInsets.Zero;
        }
    }
}
