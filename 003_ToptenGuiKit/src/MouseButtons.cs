/*
 * Down and up bits for five mouse buttons, two bits per button. Button n down is bit 2(n-1); for
 * example, Button3Down = 1 << 4 = 16.
 */
using System;

namespace Topten.GuiKit
{
    [Flags]
    public enum MouseButtons
    {
        Button1Down = 1 << 0,
        Button1Up = 1 << 1,
        Button2Down = 1 << 2,
        Button2Up = 1 << 3,
        Button3Down = 1 << 4,
        Button3Up = 1 << 5,
        Button4Down = 1 << 6,
        Button4Up = 1 << 7,
        Button5Down = 1 << 8,
        Button5Up = 1 << 9,
    }
}
