/*
 * Wraps a SwitchMode-kind native host built from the given settings, and offers static lookups
 * that turn a SwitchToCommandMode into localized display text.
 */
using System;
using Cantabile.Core;

internal sealed partial class SwitchModeText : TypedHandle<SwitchModeText.ModeConfig>
{
    /// <summary>
    /// The host is created with a zero context before SetAll applies the settings.
    /// </summary>
    public SwitchModeText(ModeConfig functions) : base(NativeApi.CreateHost(HandleKind.SwitchMode, IntPtr.Zero))
    {
        SetAll(functions);
    }

    /// <summary>
    /// Maps each of the seven known modes to a spaced, localized phrase; any other value, such as
    /// an out-of-range cast, falls through to the Unknown key.
    /// </summary>
    public static string GetModeDescription(SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case SwitchToCommandMode.IfTrue:
                return Localizer.Translate("Enabled", null);
            case SwitchToCommandMode.IfFalse:
                return Localizer.Translate("Disabled", null);
            case SwitchToCommandMode.OnTrueEdge:
                return Localizer.Translate("On Enable", null);
            case SwitchToCommandMode.OnFalseEdge:
                return Localizer.Translate("On Disable", null);
            case SwitchToCommandMode.OnEdge:
                return Localizer.Translate("On Change", null);
            case SwitchToCommandMode.RepeatWhileTrue:
                return Localizer.Translate("Repeating Enabled", null);
            case SwitchToCommandMode.RepeatWhileFalse:
                return Localizer.Translate("Repeating Disabled", null);
            default:
                return Localizer.Translate("Unknown", null);
        }
    }

    /// <summary>
    /// Follows the same mapping as GetModeDescription but uses unspaced keys for the edge and
    /// repeat modes, e.g. OnTrueEdge gives OnEnable rather than On Enable; IfTrue and IfFalse use
    /// the same keys in both methods.
    /// </summary>
    public static string GetModeTooltip(SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case SwitchToCommandMode.IfTrue:
                return Localizer.Translate("Enabled", null);
            case SwitchToCommandMode.IfFalse:
                return Localizer.Translate("Disabled", null);
            case SwitchToCommandMode.OnTrueEdge:
                return Localizer.Translate("OnEnable", null);
            case SwitchToCommandMode.OnFalseEdge:
                return Localizer.Translate("OnDisable", null);
            case SwitchToCommandMode.OnEdge:
                return Localizer.Translate("OnChange", null);
            case SwitchToCommandMode.RepeatWhileTrue:
                return Localizer.Translate("RepeatingEnabled", null);
            case SwitchToCommandMode.RepeatWhileFalse:
                return Localizer.Translate("RepeatingDisabled", null);
            default:
                return Localizer.Translate("Unknown", null);
        }
    }
}
