namespace Topten.GuiKit.Primitives
{
    /// <summary>
    /// A 4x4 transform for column vectors (as shaders use it: transform * position)
    /// </summary>
    public struct Matrix4
    {
        /// <summary>
        /// The elements by row and column
        /// </summary>
        public double[,] M;

        /// <summary>
        /// The orthographic projection of the box from (left, top, near) to (right, bottom, far)
        /// onto clip space: left to right becomes -1 to 1, top to bottom 1 to -1
        /// </summary>
        public static Matrix4 CreateOrthoProjection(double left, double top, double right, double bottom, double near, double far)
        {
            var m = new double[4, 4];
            m[0, 0] = 2 / (right - left);
            m[0, 3] = -(right + left) / (right - left);
            m[1, 1] = 2 / (top - bottom);
            m[1, 3] = -(top + bottom) / (top - bottom);
            m[2, 2] = -2 / (far - near);
            m[2, 3] = -(far + near) / (far - near);
            m[3, 3] = 1;
            return new Matrix4() { M = m };
        }

        /// <summary>
        /// The elements as floats, column after column (OpenGL's order)
        /// </summary>
        public float[] ToFloat()
        {
            var f = new float[16];
            for (int c = 0; c < 4; c++)
                for (int r = 0; r < 4; r++)
                    f[c * 4 + r] = (float)M[r, c];
            return f;
        }
    }
}
