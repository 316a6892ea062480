using GuiKit;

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

    /// <summary>Converts GuiKit.Keyboard.KeyModifier to a string and returns it.</summary>
    /// <param name="mod">The key modifier.</param>
    /// <returns>Returns the string form of mod if it exists; otherwise, returns empty string.</returns>
    public static string ModifierToText(GuiKit.Keyboard.KeyModifier mod)
    {
        switch (mod)
        {
        case GuiKit.Keyboard.KeyModifier.Alt:
            return "Alt";

        case GuiKit.Keyboard.KeyModifier.AltShift:
            return "AltShift";

        case GuiKit.Keyboard.KeyModifier.Control:
            return "Control";

        case GuiKit.Keyboard.KeyModifier.ControlAlt:
            return "ControlAlt";

        case GuiKit.Keyboard.KeyModifier.ControlAltShift:
            return "ControlAltShift";

        case GuiKit.Keyboard.KeyModifier.ControlShift:
            return "ControlShift";

        case GuiKit.Keyboard.KeyModifier.Shift:
            return "Shift";

        default:
            return string.Empty;
        }
    }

    /// <summary>Converts the given string into GuiKit.Keyboard.KeyModifier.</summary>
    public static GuiKit.Keyboard.KeyModifier TextToModifier(string mod)
    {
        // Matching is case-sensitive, so "alt" gives None. Null also falls to the default case and
        // gives None.
        switch (mod)
        {
        case "Alt":
            return GuiKit.Keyboard.KeyModifier.Alt;

        case "AltShift":
            return GuiKit.Keyboard.KeyModifier.AltShift;

        case "Control":
            return GuiKit.Keyboard.KeyModifier.Control;

        case "ControlAlt":
            return GuiKit.Keyboard.KeyModifier.ControlAlt;

        case "ControlAltShift":
            return GuiKit.Keyboard.KeyModifier.ControlAltShift;

        case "ControlShift":
            return GuiKit.Keyboard.KeyModifier.ControlShift;

        case "Shift":
            return GuiKit.Keyboard.KeyModifier.Shift;

        default:
            return GuiKit.Keyboard.KeyModifier.None;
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
        IdHasher.SystemParametersInfo(SpiGetKeyboardDelay, 0u, ref delay, 0u);

        // The delay setting (0-3) maps linearly to 250-1000 ms.
        return 250 + delay * 750 / 3;
    }

    /// <summary>
    /// Gets the keyboard repeat period in milliseconds.
    /// </summary>
    public static int KeyboardRepeatRate()
    {
        int speed = 0;
        IdHasher.SystemParametersInfo(SpiGetKeyboardSpeed, 0u, ref speed, 0u);

        // Speed 0-31 maps to 400-30 ms with integer division. For example, 15 gives 400 - 5550 /
        // 31 = 400 - 179 = 221 ms, and 31 gives 30 ms.
        return (400 - (speed * 370) / 31);
    }
}
