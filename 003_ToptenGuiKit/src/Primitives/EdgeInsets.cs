using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Distances in points inset from each edge of a rectangle (padding, margins, borders)
    /// </summary>
    public struct EdgeInsets : IEquatable<EdgeInsets>
    {
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;

        /// <summary>
        /// Same value as default(EdgeInsets).
        /// </summary>
        public static readonly EdgeInsets Zero = new EdgeInsets(0);

        public EdgeInsets(double all)
            : this(all, all, all, all)
        {
        }

        /// <summary>
        /// Horizontal goes to left and right, vertical to top and bottom; for example, (4, 2) gives
        /// 4,2,4,2.
        /// </summary>
        public EdgeInsets(double horizontal, double vertical)
            : this(horizontal, vertical, horizontal, vertical)
        {
        }

        public EdgeInsets(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Total horizontal inset (left plus right)
        /// </summary>
        public double Width => Left + Right;

        /// <summary>
        /// Total vertical inset (top plus bottom)
        /// </summary>
        public double Height => Top + Bottom;

        /// <summary>
        /// Totals of opposite edges; for example, insets 1,2,3,4 give a size of 4 x 6.
        /// </summary>
        public Size Size => new Size(Width, Height);

        /// <summary>
        /// The offset from a rectangle's corner to the start of its inset content.
        /// </summary>
        public Vector TopLeft => new Vector(Left, Top);

        /// <summary>
        /// The same inset on every edge
        /// </summary>
        public static implicit operator EdgeInsets(double all) => new EdgeInsets(all);

        public static EdgeInsets operator +(EdgeInsets a, EdgeInsets b) => new EdgeInsets(a.Left + b.Left, a.Top + b.Top, a.Right + b.Right, a.Bottom + b.Bottom);
        /// <summary>
        /// Scales every edge alike; for example, 1,2,3,4 times 2 gives 2,4,6,8.
        /// </summary>
        public static EdgeInsets operator *(EdgeInsets a, double b) => new EdgeInsets(a.Left * b, a.Top * b, a.Right * b, a.Bottom * b);
        /// <summary>
        /// Exact comparison with no tolerance; an edge holding NaN makes an inset unequal even to
        /// itself.
        /// </summary>
        public static bool operator ==(EdgeInsets a, EdgeInsets b) => a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
        public static bool operator !=(EdgeInsets a, EdgeInsets b) => !(a == b);

        public bool Equals(EdgeInsets other) => this == other;
        public override bool Equals(object obj) => obj is EdgeInsets e && this == e;
        /// <summary>
        /// Hashes the same four fields that == compares, keeping Equals and GetHashCode consistent.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }
}
