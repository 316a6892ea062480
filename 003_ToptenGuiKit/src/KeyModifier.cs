/*
 * Modifier key flags, one bit each. Combined names are bitwise ORs; for example, ControlShift = 1
 * | 4 = 5.
 */
using System;

namespace Topten.GuiKit
{
    [Flags]
    public enum KeyModifier
    {
        None = 0,
        Control = 1 << 0,
        Alt = 1 << 1,
        Shift = 1 << 2,
        Command = 1 << 3,

        ControlAlt = Control | Alt,
        ControlShift = Control | Shift,
        AltShift = Alt | Shift,
        ControlAltShift = Control | Alt | Shift,
    }
}
