using System;

namespace Topten.GuiKit.Primitives
{
    /// <summary>
    /// A 2D affine transform applied to row vectors: x' = x*M11 + y*M21 + M31, y' = x*M12 + y*M22 + M32.
    /// </summary>
    /// <remarks>
    /// In a product A * B, A applies first.
    /// </remarks>
    public struct Affine
    {
        public double M11, M12;
        public double M21, M22;
        public double M31, M32;

        public Affine(double m11, double m12, double m21, double m22, double m31, double m32)
        {
            M11 = m11; M12 = m12;
            M21 = m21; M22 = m22;
            M31 = m31; M32 = m32;
        }

        public static readonly Affine Identity = new Affine(1, 0, 0, 1, 0, 0);

        public static Affine MakeTranslate(double x, double y) => new Affine(1, 0, 0, 1, x, y);

        public static Affine MakeScale(double scale) => new Affine(scale, 0, 0, scale, 0, 0);

        /// <summary>
        /// The largest factor by which the transform stretches a length
        /// </summary>
        public double MaxScaleFactor => Math.Max(Math.Sqrt(M11 * M11 + M12 * M12), Math.Sqrt(M21 * M21 + M22 * M22));

        public Vector Transform(Vector pt) => new Vector(pt.X * M11 + pt.Y * M21 + M31, pt.X * M12 + pt.Y * M22 + M32);

        public Affine Inverse()
        {
            double det = M11 * M22 - M12 * M21;
            if (det == 0)
                throw new InvalidOperationException("Transform can't be inverted");
            double i11 = M22 / det, i12 = -M12 / det;
            double i21 = -M21 / det, i22 = M11 / det;
            return new Affine(i11, i12, i21, i22, -(M31 * i11 + M32 * i21), -(M31 * i12 + M32 * i22));
        }

        public static Affine operator *(Affine a, Affine b)
        {
            return new Affine(
                a.M11 * b.M11 + a.M12 * b.M21, a.M11 * b.M12 + a.M12 * b.M22,
                a.M21 * b.M11 + a.M22 * b.M21, a.M21 * b.M12 + a.M22 * b.M22,
                a.M31 * b.M11 + a.M32 * b.M21 + b.M31, a.M31 * b.M12 + a.M32 * b.M22 + b.M32);
        }
    }
}
