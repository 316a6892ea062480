/*
 * Touch behavior flags, one bit each, from 1 up to 32, combined with bitwise OR.
 */
using System;

namespace Topten.GuiKit
{
    [Flags]
    public enum TouchFlags
    {
        None = 0,
        DragHandle = 1 << 0,
        NoContextMenu = 1 << 1,
        NoTouchScroll = 1 << 2,
        NoEdgeScroll = 1 << 3,
        MoveHandle = 1 << 4,
        LongTapShouldNotCapture = 1 << 5,
    }
}
