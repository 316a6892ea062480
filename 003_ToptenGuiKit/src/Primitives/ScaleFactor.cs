using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// The number of pixels per point, converting between points and whole pixels.
    /// </summary>
    /// <remarks>
    /// Unbounded values pass through: int.MaxValue pixels is double.MaxValue points and back.
    /// </remarks>
    public struct ScaleFactor : IEquatable<ScaleFactor>
    {
        readonly double _scale;

        public ScaleFactor(double scale)
        {
            _scale = scale;
        }

        public static implicit operator ScaleFactor(double scale) => new ScaleFactor(scale);
        public static implicit operator double(ScaleFactor scale) => scale._scale;

        public static ScaleFactor operator *(ScaleFactor a, double b) => new ScaleFactor(a._scale * b);
        public static ScaleFactor operator /(ScaleFactor a, double b) => new ScaleFactor(a._scale / b);
        public static bool operator ==(ScaleFactor a, ScaleFactor b) => a._scale == b._scale;
        public static bool operator !=(ScaleFactor a, ScaleFactor b) => a._scale != b._scale;

        // Points to pixels (rounded to the nearest pixel)
        public int ToPixels(double points)
        {
            if (points == double.MaxValue)
                return int.MaxValue;
            return (int)Math.Round(points * _scale);
        }

        public VectorI ToPixels(Vector points) => new VectorI(ToPixels(points.X), ToPixels(points.Y));

        public SizeI ToPixels(Size points) => new SizeI(ToPixels(points.Width), ToPixels(points.Height));

        /// <summary>
        /// Each edge is rounded on its own, so the size is the difference of the rounded edges
        /// </summary>
        public RectangleI ToPixels(Rectangle points) => RectangleI.FromCoords(ToPixels(points.TopLeft), ToPixels(points.BottomRight));

        /// <summary>
        /// Rounds up, so that content measured in points always fits in the pixels
        /// </summary>
        public SizeI ToPixelsCeiling(Size points) => new SizeI(ToPixelsCeiling(points.Width), ToPixelsCeiling(points.Height));

        public int ToPixelsCeiling(double points)
        {
            if (points == double.MaxValue)
                return int.MaxValue;
            return (int)Math.Ceiling(points * _scale);
        }

        /// <summary>
        /// The smallest pixel rectangle that covers every pixel the rectangle touches
        /// </summary>
        public RectangleI ToPixelsEnclosing(Rectangle points)
        {
            return RectangleI.FromCoords(
                (int)Math.Floor(points.Left * _scale), (int)Math.Floor(points.Top * _scale),
                (int)Math.Ceiling(points.Right * _scale), (int)Math.Ceiling(points.Bottom * _scale));
        }

        // Pixels to points
        public double ToPoints(int pixels)
        {
            if (pixels == int.MaxValue)
                return double.MaxValue;
            return pixels / _scale;
        }

        public Vector ToPoints(VectorI pixels) => new Vector(ToPoints(pixels.X), ToPoints(pixels.Y));

        public Size ToPoints(SizeI pixels) => new Size(ToPoints(pixels.Width), ToPoints(pixels.Height));

        public Rectangle ToPoints(RectangleI pixels) => Rectangle.FromCoords(ToPoints(pixels.TopLeft), ToPoints(pixels.BottomRight));

        /// <summary>
        /// Each edge rounded on its own
        /// </summary>
        public EdgeInsetsI ToPixels(EdgeInsets points) => new EdgeInsetsI(ToPixels(points.Left), ToPixels(points.Top), ToPixels(points.Right), ToPixels(points.Bottom));

        // Total size of insets in pixels, each edge rounded on its own
        public int TotalWidth(EdgeInsets insets) => ToPixels(insets.Left) + ToPixels(insets.Right);

        public int TotalHeight(EdgeInsets insets) => ToPixels(insets.Top) + ToPixels(insets.Bottom);

        public SizeI TotalSize(EdgeInsets insets) => new SizeI(TotalWidth(insets), TotalHeight(insets));

        public bool Equals(ScaleFactor other) => this == other;
        public override bool Equals(object obj) => obj is ScaleFactor s && this == s;
        public override int GetHashCode() => _scale.GetHashCode();
        public override string ToString() => _scale.ToString();
    }
}
