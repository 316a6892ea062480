using System;

namespace Topten.GuiKit.Primitives
{
    /// <summary>
    /// A 3D point
    /// </summary>
    public struct Vector3
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// A 3D point in single precision (as laid out in vertex data)
    /// </summary>
    public struct Vector3F
    {
        public float X;
        public float Y;
        public float Z;

        public override string ToString() => $"{X},{Y},{Z}";
    }

    /// <summary>
    /// A 2D point in single precision (as laid out in vertex data)
    /// </summary>
    public struct VectorF
    {
        public float X;
        public float Y;
    }

    /// <summary>
    /// A 4x4 transform matrix, stored column-major as OpenGL reads it
    /// </summary>
    public struct Matrix4
    {
        double[] _m;

        /// <summary>
        /// An orthographic projection mapping left..right and top..bottom to the
        /// normalized device range (top at +1, so y grows downwards)
        /// </summary>
        public static Matrix4 CreateOrthoProjection(double left, double top, double right, double bottom, double near, double far)
        {
            var m = new double[16];
            m[0] = 2 / (right - left);
            m[5] = 2 / (top - bottom);
            m[10] = -2 / (far - near);
            m[12] = -(right + left) / (right - left);
            m[13] = -(top + bottom) / (top - bottom);
            m[14] = -(far + near) / (far - near);
            m[15] = 1;
            return new Matrix4() { _m = m };
        }

        /// <summary>
        /// The 16 elements, column-major, in single precision
        /// </summary>
        public float[] ToFloat()
        {
            var f = new float[16];
            if (_m != null)
            {
                for (int i = 0; i < 16; i++)
                    f[i] = (float)_m[i];
            }
            return f;
        }
    }
}
