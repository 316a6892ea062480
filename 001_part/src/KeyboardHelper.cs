using Topten.GuiKit;

/// <summary>
/// Helper methods for Keyboard related tasks
/// </summary>
static class KeyboardHelper
{
    /// <summary>
    /// Win32 SystemParametersInfo action codes for the keyboard speed and delay settings.
    /// </summary>
    private const uint SpiGetKeyboardSpeed = 10;
    private const uint SpiGetKeyboardDelay = 22;

    /// <summary>Converts KeyModifier to a string and returns it.</summary>
    /// <param name="mod">The key modifier.</param>
    /// <returns>Returns the string form of mod if it exists; otherwise, returns empty string.</returns>
    public static string ModifierToText(KeyModifier mod)
    {
        switch (mod)
        {
        case KeyModifier.Alt:
            return "Alt";

        case KeyModifier.AltShift:
            return "AltShift";

        case KeyModifier.Control:
            return "Control";

        case KeyModifier.ControlAlt:
            return "ControlAlt";

        case KeyModifier.ControlAltShift:
            return "ControlAltShift";

        case KeyModifier.ControlShift:
            return "ControlShift";

        case KeyModifier.Shift:
            return "Shift";

        default:
            return string.Empty;
        }
    }

    /// <summary>Converts the given string into KeyModifier.</summary>
    public static KeyModifier TextToModifier(string mod)
    {
        // Matching is case-sensitive, so "alt" gives None. Null also falls to the default case and
        // gives None.
        switch (mod)
        {
        case "Alt":
            return KeyModifier.Alt;

        case "AltShift":
            return KeyModifier.AltShift;

        case "Control":
            return KeyModifier.Control;

        case "ControlAlt":
            return KeyModifier.ControlAlt;

        case "ControlAltShift":
            return KeyModifier.ControlAltShift;

        case "ControlShift":
            return KeyModifier.ControlShift;

        case "Shift":
            return KeyModifier.Shift;

        default:
            return KeyModifier.None;
        }
    }

    /// <summary>
    /// Gets the keyboard repeat delay in milliseconds.
    /// </summary>
    public static int KeyboardDelay()
    {
        int delay = 0;
        // If the call fails, delay stays 0 and 250 ms is returned. For example, setting 2 gives
        // 250 + 1500 / 3 = 750 ms.
        Topten.GuiKit.Interop.WinApi.SystemParametersInfo(SpiGetKeyboardDelay, 0u, ref delay, 0u);

        // The delay setting (0-3) maps linearly to 250-1000 ms.
        return 250 + delay * 750 / 3;
    }

    /// <summary>
    /// Gets the keyboard repeat period in milliseconds.
    /// </summary>
    public static int KeyboardRepeatRate()
    {
        int speed = 0;
        Topten.GuiKit.Interop.WinApi.SystemParametersInfo(SpiGetKeyboardSpeed, 0u, ref speed, 0u);

        // Speed 0-31 maps to 400-30 ms with integer division. For example, 15 gives 400 - 5550 /
        // 31 = 400 - 179 = 221 ms, and 31 gives 30 ms.
        return (400 - (speed * 370) / 31);
    }
}
