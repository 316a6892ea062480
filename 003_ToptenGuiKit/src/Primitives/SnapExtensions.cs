using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Rounding of point values to whole pixels, and of values to multiples of a unit
    /// </summary>
    public static class SnapExtensions
    {
        /// <summary>
        /// The nearest value in points that falls on a whole pixel at the given scale
        /// </summary>
        public static double Snap(this double value, ScaleFactor scale) => Math.Round(value * scale) / scale;

        public static EdgeInsets Snap(this EdgeInsets value, ScaleFactor scale) => new EdgeInsets(value.Left.Snap(scale), value.Top.Snap(scale), value.Right.Snap(scale), value.Bottom.Snap(scale));

        public static Size Snap(this Size value, ScaleFactor scale) => new Size(value.Width.Snap(scale), value.Height.Snap(scale));

        public static Rectangle Snap(this Rectangle value, ScaleFactor scale) => Rectangle.FromCoords(value.Left.Snap(scale), value.Top.Snap(scale), value.Right.Snap(scale), value.Bottom.Snap(scale));

        /// <summary>
        /// The nearest multiple of the unit
        /// </summary>
        public static double MathRound(this double value, double unit) => Math.Round(value / unit) * unit;

        /// <summary>
        /// The largest multiple of the unit not above the value
        /// </summary>
        public static double MathFloor(this double value, double unit) => Math.Floor(value / unit) * unit;
    }
}
