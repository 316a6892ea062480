using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Which corners of a rectangle to round
    /// </summary>
    [Flags]
    public enum CornerMask
    {
        None = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 4,
        BottomLeft = 8,
        All = TopLeft | TopRight | BottomRight | BottomLeft,
    }
}
