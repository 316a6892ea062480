using SkiaSharp;
using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// A border frame that plots a line graph
    /// </summary>
    /// <seealso cref="BorderFrame" />
    [System.Reflection.Obfuscation(Exclude = true)]
    public class LinePlot : BorderFrame
    {
        /// <summary>
        /// Creates a <see cref="LinePlot"/>.
        /// </summary>
        public LinePlot()
        {
            Width = 160;
            Height = 160;
            RenderMode = RenderMode.MustRasterize;
            ThemeClass = "LinePlot";
        }

        /// <summary>
        /// Gets or sets the function being plotted.
        /// </summary>
        /// <remarks>
        /// The input to the function is the x component (ie: the value along the x axis).
        /// The function should return the y component (ie: the value along the y axis).
        /// </remarks>
        public Func<double,double> Function
        {
            get => _function;
            set
            {
                _function = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the minimum x value.
        /// </summary>
        public double XRangeMin
        {
            get => _XRangeMin;
            set
            {
                _XRangeMin = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the maximum x value.
        /// </summary>
        public double XRangeMax
        {
            get => _XRangeMax;
            set
            {
                _XRangeMax = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the minimum y value.
        /// </summary>
        public double YRangeMin
        {
            get => _YRangeMin;
            set
            {
                _YRangeMin = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the maximum y value.
        /// </summary>
        public double YRangeMax
        {
            get => _YRangeMax;
            set
            {
                _YRangeMax = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Draws this view.
        /// </summary>
        /// <param name="ctx">A <see cref="DrawingContext"/> to be used for drawing.</param>
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            // A disabled plot shows only its frame.
            if (StateDisabled)
                return;

            using (var canvas = ctx.GetCanvas(VisibleBounds))
            {
                var rt = GetClientRect().Inflate(-1);

                // Generate path
                int pathWidth = (int)rt.Width;
                var pts = new SKPoint[pathWidth];
                for (int i = 0; i < pathWidth; i++)
                {
                    // This maps column i onto the x range. With a width of 101 and a range of 0 to
                    // 1, column 50 maps to x = 0.5. A width of 1 divides by zero.
                    double x = (double)i / (pathWidth - 1) * (_XRangeMax - _XRangeMin) + _XRangeMin;
                    double y = Function(x);
                    pts[i].X = (float)(rt.Left + i);
                    // The y value is flipped so that YRangeMin sits at the bottom edge. Values
                    // outside the y range are drawn outside the rect.
                    pts[i].Y = (float)(rt.Bottom - (y - _YRangeMin) * rt.Height / (_YRangeMax - _YRangeMin));
                }

                canvas.Canvas.DrawPoints(SKPointMode.Polygon, pts, new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = _themeData.PlotColor.ToSK(),
                    StrokeWidth = 1f,
                    IsAntialias = true,
                });

            }
        }

        /// <summary>
        /// Called when the theme has been changed
        /// </summary>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            _themeData = GetThemeClass<ThemeData>();
        }

        private double _XRangeMin;
        private double _YRangeMin;
        private ThemeData _themeData = new ThemeData();
        /// <summary>
        /// By default the plot shows y = x over the unit range.
        /// </summary>
        private Func<double, double> _function = (x) => x;
        private double _XRangeMax = 1;
        private double _YRangeMax = 1;

        [System.Reflection.Obfuscation(Exclude = true)]
        class ThemeData
        {
            public Color PlotColor = Color.Red;
        }
    }
}
