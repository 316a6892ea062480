using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// A rectangle in whole pixels
    /// </summary>
    public struct RectangleI : IEquatable<RectangleI>
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;

        public static readonly RectangleI Empty = new RectangleI();

        public RectangleI(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public RectangleI(VectorI topLeft, SizeI size)
            : this(topLeft.X, topLeft.Y, size.Width, size.Height)
        {
        }

        public static RectangleI FromCoords(int left, int top, int right, int bottom) => new RectangleI(left, top, right - left, bottom - top);

        public static RectangleI FromCoords(VectorI topLeft, VectorI bottomRight) => FromCoords(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);

        /// <summary>
        /// Setting the right edge keeps the left edge and changes the width
        /// </summary>
        public int Right
        {
            get => Left + Width;
            set => Width = value - Left;
        }

        /// <summary>
        /// Setting the bottom edge keeps the top edge and changes the height
        /// </summary>
        public int Bottom
        {
            get => Top + Height;
            set => Height = value - Top;
        }

        public SizeI Size
        {
            get => new SizeI(Width, Height);
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public VectorI TopLeft => new VectorI(Left, Top);
        public VectorI BottomRight => new VectorI(Right, Bottom);
        public VectorI Center => new VectorI(Left + Width / 2, Top + Height / 2);

        public bool IsEmpty => Width <= 0 || Height <= 0;

        /// <summary>
        /// Each side moves out by x and y (in by a negative amount)
        /// </summary>
        public RectangleI Inflate(int x, int y) => new RectangleI(Left - x, Top - y, Width + x * 2, Height + y * 2);

        // The band of a given thickness just inside one edge
        public RectangleI IntrudeLeft(int thickness) => new RectangleI(Left, Top, thickness, Height);
        public RectangleI IntrudeTop(int thickness) => new RectangleI(Left, Top, Width, thickness);
        public RectangleI IntrudeRight(int thickness) => new RectangleI(Right - thickness, Top, thickness, Height);
        public RectangleI IntrudeBottom(int thickness) => new RectangleI(Left, Bottom - thickness, Width, thickness);

        /// <summary>
        /// Half-open test: a point on the right or bottom edge is outside
        /// </summary>
        public bool Contains(VectorI pt) => pt.X >= Left && pt.X < Right && pt.Y >= Top && pt.Y < Bottom;

        public RectangleI ApplyInsets(EdgeInsetsI insets) => ApplyInsets(insets.Left, insets.Top, insets.Right, insets.Bottom);

        public RectangleI ApplyInsets(int left, int top, int right, int bottom) => new RectangleI(Left + left, Top + top, Width - left - right, Height - top - bottom);

        /// <summary>
        /// Places an item of the given size within this rectangle (see <see cref="Gravity"/>)
        /// </summary>
        public RectangleI ApplyGravity(SizeI size, Gravity gravity)
        {
            int x, w = size.Width;
            switch (gravity & Gravity.MaskH)
            {
                case Gravity.Right: x = Right - w; break;
                case Gravity.Center: x = Left + (Width - w) / 2; break;
                case Gravity.FillHorizontal: x = Left; w = Width; break;
                default: x = Left; break;
            }

            int y, h = size.Height;
            if ((gravity & Gravity.GoldenMean) != 0)
            {
                y = Top + (int)((Height - h) * Rectangle.GoldenSection);
            }
            else
            {
                switch (gravity & Gravity.MaskV)
                {
                    case Gravity.Bottom: y = Bottom - h; break;
                    case Gravity.Middle: y = Top + (Height - h) / 2; break;
                    case Gravity.FillVertical: y = Top; h = Height; break;
                    default: y = Top; break;
                }
            }

            return new RectangleI(x, y, w, h);
        }

        /// <summary>
        /// The overlap of two rectangles; false (and an empty result) when they don't overlap
        /// </summary>
        public bool Intersect(RectangleI other, out RectangleI result)
        {
            int left = Math.Max(Left, other.Left);
            int top = Math.Max(Top, other.Top);
            int right = Math.Min(Right, other.Right);
            int bottom = Math.Min(Bottom, other.Bottom);
            if (right <= left || bottom <= top)
            {
                result = Empty;
                return false;
            }
            result = FromCoords(left, top, right, bottom);
            return true;
        }

        /// <summary>
        /// Clips this rectangle to another in place; false (leaving it unchanged) when they don't overlap
        /// </summary>
        public bool Intersect(RectangleI other)
        {
            if (!Intersect(other, out var result))
                return false;
            this = result;
            return true;
        }

        /// <summary>
        /// The smallest rectangle holding both; an empty rectangle adds nothing
        /// </summary>
        public static RectangleI Union(RectangleI a, RectangleI b)
        {
            if (a.IsEmpty)
                return b;
            if (b.IsEmpty)
                return a;
            return FromCoords(Math.Min(a.Left, b.Left), Math.Min(a.Top, b.Top), Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));
        }

        public RectangleI Offset(VectorI offset) => this + offset;

        public static RectangleI operator +(RectangleI a, VectorI b) => new RectangleI(a.Left + b.X, a.Top + b.Y, a.Width, a.Height);
        public static RectangleI operator -(RectangleI a, VectorI b) => new RectangleI(a.Left - b.X, a.Top - b.Y, a.Width, a.Height);
        public static bool operator ==(RectangleI a, RectangleI b) => a.Left == b.Left && a.Top == b.Top && a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(RectangleI a, RectangleI b) => !(a == b);

        public bool Equals(RectangleI other) => this == other;
        public override bool Equals(object obj) => obj is RectangleI r && this == r;
        public override int GetHashCode() => HashCode.Combine(Left, Top, Width, Height);
        public override string ToString() => $"({Left},{Top})-({Right},{Bottom}) {Width} x {Height}";
    }
}
