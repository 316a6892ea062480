namespace Topten.GuiKit
{
    /// <summary>
    /// Insets in whole pixels (see <see cref="ScaleFactor.ToPixels(EdgeInsets)"/>)
    /// </summary>
    public struct EdgeInsetsI
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public EdgeInsetsI(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Totals of opposite edges; for example, 1,2,3,4 give Width 4 and Height 6.
        /// </summary>
        public int Width => Left + Right;
        public int Height => Top + Bottom;
    }
}
