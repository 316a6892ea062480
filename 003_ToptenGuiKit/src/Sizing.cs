namespace Topten.GuiKit
{
    /// <summary>
    /// The size markers a view's Width or Height takes besides a size in points.
    /// </summary>
    public static class Sizing
    {
        public const double Fill = DimMath.FillWidth;
        public const double WrapContent = DimMath.WrapContent;
        public const double Auto = DimMath.WrapContent;
    }
}
