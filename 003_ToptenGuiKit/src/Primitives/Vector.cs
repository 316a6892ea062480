using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// A point or offset in points (device independent units)
    /// </summary>
    public struct Vector : IEquatable<Vector>
    {
        public double X;
        public double Y;

        public static readonly Vector Zero = new Vector(0, 0);

        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Length of the vector
        /// </summary>
        public double Magnitude => Math.Sqrt(X * X + Y * Y);

        /// <summary>
        /// Rotates the vector about the origin by an angle in radians
        /// </summary>
        public Vector Rotate(double angle)
        {
            var cos = Math.Cos(angle);
            var sin = Math.Sin(angle);
            return new Vector(X * cos - Y * sin, X * sin + Y * cos);
        }

        /// <summary>
        /// Rotates a point about a centre by an angle in radians
        /// </summary>
        public static Vector Rotate(Vector point, Vector center, double angle) => center + (point - center).Rotate(angle);

        /// <summary>
        /// The vector scaled to a length of one (the zero vector stays zero)
        /// </summary>
        public Vector Normalized => Magnitude == 0 ? this : this / Magnitude;

        public static double Distance(Vector a, Vector b) => (b - a).Magnitude;

        /// <summary>
        /// The vector as a size (X as the width, Y as the height)
        /// </summary>
        public Size ToSize() => new Size(X, Y);

        public static Vector operator +(Vector a, Vector b) => new Vector(a.X + b.X, a.Y + b.Y);
        public static Vector operator -(Vector a, Vector b) => new Vector(a.X - b.X, a.Y - b.Y);
        public static Vector operator -(Vector a) => new Vector(-a.X, -a.Y);
        public static Vector operator +(Vector a, Size b) => new Vector(a.X + b.Width, a.Y + b.Height);
        public static Vector operator -(Vector a, Size b) => new Vector(a.X - b.Width, a.Y - b.Height);
        public static Vector operator *(Vector a, double b) => new Vector(a.X * b, a.Y * b);
        public static Vector operator /(Vector a, double b) => new Vector(a.X / b, a.Y / b);
        public static bool operator ==(Vector a, Vector b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Vector a, Vector b) => !(a == b);

        public bool Equals(Vector other) => this == other;
        public override bool Equals(object obj) => obj is Vector v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"{X},{Y}";
    }
}
