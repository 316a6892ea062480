using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Where an item sits within a larger area: the low three bits place it horizontally, the
    /// next three vertically. No bits on an axis places it at the start (left or top).
    /// </summary>
    [Flags]
    public enum Gravity
    {
        None = 0,
        Default = None,

        // Horizontal
        Left = 1,
        Right = 2,
        Center = Left | Right,
        FillHorizontal = 4,
        MaskH = 7,

        // Vertical
        Top = 8,
        Bottom = 16,
        Middle = Top | Bottom,
        FillVertical = 32,
        MaskV = 56,

        /// <summary>
        /// Vertically at the golden section, a little above the middle
        /// </summary>
        GoldenMean = 64,

        Fill = FillHorizontal | FillVertical,
        Expand = Fill,

        // Other names used for the same places
        Start = Left,
        End = Right,
        East = Right,
        South = Bottom,
        HCenter = Center,
        CenterX = Center,
        Centre = Center,
        CenterHorizontal = Center,
        VCenter = Middle,
        CenterY = Middle,
        CenterVertical = Middle,
        CenterV = Middle,
        CentreVertical = Middle,
        LeftRight = MaskH,
        Horz = MaskH,
        HorzMask = MaskH,
        VerticalMask = MaskV,
        TopLeft = Top | Left,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,
        BottomEnd = Bottom | End,
        StartEnd = Start | End,
        BottomCenter = Bottom | Center,
        TopStretch = Top | FillHorizontal,
        LeftCenter = Left | Middle,
        // Rows of labels and fields line up on their middles (the toolkit has no text baseline)
        Baseline = Middle,
        LeftOrFill = Left | FillVertical,
        TopCenter = Top | Center,
        CenterLeft = Left | Middle,
        CenterBoth = Center | Middle,
    }
}
