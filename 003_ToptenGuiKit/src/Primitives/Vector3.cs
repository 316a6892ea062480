namespace Topten.GuiKit
{
    /// <summary>
    /// A point in 3D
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

        public override string ToString() => $"{X},{Y},{Z}";
    }

    /// <summary>
    /// A point in 3D in single precision, laid out as three floats (as vertex data is)
    /// </summary>
    public struct Vector3F
    {
        public float X;
        public float Y;
        public float Z;

        public override string ToString() => $"{X},{Y},{Z}";
    }

    /// <summary>
    /// A point in single precision, laid out as two floats (as vertex data is)
    /// </summary>
    public struct VectorF
    {
        public float X;
        public float Y;

        public override string ToString() => $"{X},{Y}";
    }
}
