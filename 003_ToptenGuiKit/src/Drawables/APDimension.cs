namespace Topten.GuiKit
{
    /// <summary>
    /// A length made of an absolute part (points) and a proportional part (a fraction of the
    /// length it's resolved against), eg: 50% less 4 points; theme scripts combine them with
    /// + - * and /
    /// </summary>
    public struct APDimension
    {
        public APDimension(double absolute, double proportional)
        {
            Absolute = absolute;
            Proportional = proportional;
        }

        public double Absolute;
        public double Proportional;

        public double Resolve(double length) => Absolute + Proportional * length;

        public static implicit operator APDimension(double absolute) => new APDimension(absolute, 0);
        public static APDimension operator +(APDimension a, APDimension b) => new APDimension(a.Absolute + b.Absolute, a.Proportional + b.Proportional);
        public static APDimension operator -(APDimension a, APDimension b) => new APDimension(a.Absolute - b.Absolute, a.Proportional - b.Proportional);
        public static APDimension operator -(APDimension a) => new APDimension(-a.Absolute, -a.Proportional);
        public static APDimension operator *(APDimension a, double b) => new APDimension(a.Absolute * b, a.Proportional * b);
        public static APDimension operator /(APDimension a, double b) => new APDimension(a.Absolute / b, a.Proportional / b);
    }
}
