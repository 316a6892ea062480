using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// A size in whole pixels; int.MaxValue in either dimension means unbounded
    /// </summary>
    public struct SizeI : IEquatable<SizeI>
    {
        public int Width;
        public int Height;

        /// <summary>
        /// Same value as default(SizeI).
        /// </summary>
        public static readonly SizeI Empty = new SizeI(0, 0);

        public SizeI(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// In the default unchecked context int.MaxValue plus a positive value wraps negative, so
        /// unbounded sizes must be tested before adding.
        /// </summary>
        public static SizeI operator +(SizeI a, SizeI b) => new SizeI(a.Width + b.Width, a.Height + b.Height);
        public static SizeI operator -(SizeI a, SizeI b) => new SizeI(a.Width - b.Width, a.Height - b.Height);
        public static bool operator ==(SizeI a, SizeI b) => a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(SizeI a, SizeI b) => !(a == b);

        public bool Equals(SizeI other) => this == other;
        public override bool Equals(object obj) => obj is SizeI s && this == s;
        public override int GetHashCode() => HashCode.Combine(Width, Height);
        public override string ToString() => $"{Width} x {Height}";
    }
}
