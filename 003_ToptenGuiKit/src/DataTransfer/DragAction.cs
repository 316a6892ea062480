/*
 * Drop-effect flags: Copy, Move and Link combine, and Scroll uses the top bit.
 */
using System;

namespace Topten.GuiKit.DataTransfer
{
    [Flags]
    public enum DragAction : uint
    {
        None = 0,
        Copy = 1,
        Move = 2, 
        Link = 4,
        Scroll = 0x80000000,

    }
}
