/*
 * Creates its native object in the same way as the command classes, then maps SwitchToCommandMode
 * values to localized text. GetModeName returns a short label and GetModeDescription returns its
 * tooltip. Both use the same case order, and both fall back to the RepeatWhileTrue text for any
 * value without a case.
 */
using System;
using Cantabile.Core;
using Cantabile.Core.Localisation;

internal sealed partial class SwitchModeLabels : TypedHandle<SwitchModeLabels.SwitchModeLabelArgs>
{
    /// <summary>
    /// The handle comes from CreateObject with the SwitchModeLabels id before Initialize is given
    /// args.
    /// </summary>
    public SwitchModeLabels(SwitchModeLabelArgs args) : base(NativeEngine.CreateObject(NativeCommandId.SwitchModeLabels, IntPtr.Zero))
    {
        Initialize(args);
    }

    /// <summary>
    /// The label is read from Strings on each call, so it reflects whatever culture that resource
    /// class resolves.
    /// </summary>
    public static string GetModeName(SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case SwitchToCommandMode.IfTrue:
                return Strings.SwitchTo_If_True;
            case SwitchToCommandMode.IfFalse:
                return Strings.SwitchTo_If_False;
            case SwitchToCommandMode.OnTrueEdge:
                return Strings.SwitchTo_On_True_Edge;
            case SwitchToCommandMode.OnFalseEdge:
                return Strings.SwitchTo_On_False_Edge;
            case SwitchToCommandMode.OnEdge:
                return Strings.SwitchTo_On_Edge;
            case SwitchToCommandMode.RepeatWhileTrue:
                return Strings.SwitchTo_Repeat_While_True;
            case SwitchToCommandMode.RepeatWhileFalse:
                return Strings.SwitchTo_Repeat_While_False;
            // An unlisted mode value, such as one cast from an out-of-range integer, shows the
            // RepeatWhileTrue label.
            default:
                return Strings.SwitchTo_Repeat_While_True;
        }
    }

    /// <summary>
    /// Mirrors GetModeName case for case but returns the matching tooltip string.
    /// </summary>
    public static string GetModeDescription(SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case SwitchToCommandMode.IfTrue:
                return Strings.SwitchTo_If_True_Tip;
            case SwitchToCommandMode.IfFalse:
                return Strings.SwitchTo_If_False_Tip;
            case SwitchToCommandMode.OnTrueEdge:
                return Strings.SwitchTo_On_True_Edge_Tip;
            case SwitchToCommandMode.OnFalseEdge:
                return Strings.SwitchTo_On_False_Edge_Tip;
            case SwitchToCommandMode.OnEdge:
                return Strings.SwitchTo_On_Edge_Tip;
            case SwitchToCommandMode.RepeatWhileTrue:
                return Strings.SwitchTo_Repeat_While_True_Tip;
            case SwitchToCommandMode.RepeatWhileFalse:
                return Strings.SwitchTo_Repeat_While_False_Tip;
            // Falls back to the RepeatWhileTrue tooltip, matching GetModeName's default, so an
            // unlisted mode's label and tip stay consistent.
            default:
                return Strings.SwitchTo_Repeat_While_True_Tip;
        }
    }
}
