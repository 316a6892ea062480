using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// A point or offset in whole pixels
    /// </summary>
    public struct VectorI : IEquatable<VectorI>
    {
        public int X;
        public int Y;

        /// <summary>
        /// Same value as default(VectorI).
        /// </summary>
        public static readonly VectorI Zero = new VectorI(0, 0);

        public VectorI(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Every int is exactly representable as a double, so the conversion loses nothing.
        /// </summary>
        public Vector AsVector() => new Vector(X, Y);

        public static VectorI operator +(VectorI a, VectorI b) => new VectorI(a.X + b.X, a.Y + b.Y);
        public static VectorI operator -(VectorI a, VectorI b) => new VectorI(a.X - b.X, a.Y - b.Y);
        /// <summary>
        /// In an unchecked context, negating int.MinValue leaves it unchanged.
        /// </summary>
        public static VectorI operator -(VectorI a) => new VectorI(-a.X, -a.Y);
        public static bool operator ==(VectorI a, VectorI b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(VectorI a, VectorI b) => !(a == b);

        public bool Equals(VectorI other) => this == other;
        public override bool Equals(object obj) => obj is VectorI v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"{X},{Y}";
    }
}
