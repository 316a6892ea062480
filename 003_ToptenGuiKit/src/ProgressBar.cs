/*
 * Draws a horizontal bar in one of two modes. In determinate mode it fills a fraction of the inset
 * bounds given by Position. In indeterminate mode it turns on the animation timer, and every
 * redraw slides a fixed-width band across the bar, wrapping back to the start once the band leaves
 * the right edge. Its height is fixed at 12 points, and the theme class supplies the background,
 * fills and border insets.
 */
namespace Topten.GuiKit
{
    /// <summary>
    /// A progress bar control
    /// </summary>
    public class ProgressBar : View
    {
        /// <summary>
        /// Construct an ProgressBar instance
        /// </summary>
        public ProgressBar()
        {
            ThemeClass = "ProgressBar";
        }

        /// <summary>
        /// Gets or sets the position of the progress bar, between range 0.0 and 1.0
        /// </summary>
        public double Position
        {
            get => _position;
            set
            {
                // Out-of-range values are clamped rather than rejected, so 1.5 is stored as 1 and
                // -0.2 as 0.
                if (value < 0)
                    value = 0;
                if (value > 1)
                    value = 1;
                if (_position != value)
                {
                    _position = value;
                    // In indeterminate mode the animation timer already redraws on every tick, so
                    // no extra invalidate is needed.
                    if (!_indeterminate)
                        Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or set if this progress bar (spinner) animates continuously
        /// </summary>
        public bool Indeterminate
        {
            get => _indeterminate;
            set
            {
                if (_indeterminate == value)
                    return;
                _indeterminate = value;
                // The timer drives OnAnimationTimer, whose invalidate causes each redraw that
                // advances the band.
                WantsAnimationTimer = _indeterminate;
            }
        }

        /// <summary>
        /// Called on animation
        /// </summary>
        protected override void OnAnimationTimer()
        {
            // Just keep drawing stuff!
            Invalidate();
        }

        /// <summary>
        /// Called on theme changes
        /// </summary>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            _themeData = this.GetThemeClass<ThemeData>();
            Background = _themeData.Background;
        }

        /// <summary>
        /// Called to draw this view
        /// </summary>
        /// <param name="ctx">The drawing context</param>
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            // Border insets are snapped to the current scale before the fill area is computed.
            var bounds = VisibleBounds.ApplyInsets(_themeData.BorderInsets.Snap(DpiContent));

            if (_indeterminate)
            {
                var rr = bounds;
                // The band's right edge sits at _indeterminatePos, so it starts fully left of the
                // bar and the clip hides any part outside the bounds.
                rr.Left = _indeterminatePos - _themeData.IndeterminateWidth;
                rr.Width = _themeData.IndeterminateWidth;
                ctx.ClipRect(bounds);
                ctx.DrawDrawable(_themeData.IndeterminateFill, rr);
                // Each draw advances the band by 5, so a 105-wide band needs 42 draws before its
                // left edge reaches 105, and it resets once the left edge passes the right edge of
                // the visible bounds.
                if (rr.Left > VisibleBounds.Right)
                {
                    _indeterminatePos = 0;
                }
                else
                {
                    _indeterminatePos += 5;
                }
            }
            else
            {
                // The fill width scales with Position; for example, a 200-wide bar at 0.25 fills
                // 50.
                bounds.Width = bounds.Width * _position;
                ctx.DrawDrawable(_themeData.Fill, bounds);
            }
        }
        protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            var size = base.OnMeasureContent(dpi, measureKind, parentWidth, parentHeight);
            // The width comes from the base measurement, while the height is always 12 points
            // converted to pixels.
            size.Height = dpi.ToPixels(12);
            return size;
        }

        private class ThemeData
        {
            public IDrawable Background;
            public IDrawable IndeterminateFill;
            public IDrawable Fill;
            public EdgeInsets BorderInsets = new EdgeInsets(1);
            public double IndeterminateWidth = 105;
        }
        private ThemeData _themeData;
        private double _position;
        private bool _indeterminate;
        /// <summary>
        /// Right edge of the indeterminate band, changed only inside OnDraw.
        /// </summary>
        private double _indeterminatePos;
    }
}
