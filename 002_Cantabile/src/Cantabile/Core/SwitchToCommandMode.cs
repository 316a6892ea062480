namespace Cantabile.Core
{
    /// <summary>
    /// When a switch (an on/off value) sends its command: while it is on or off, when it turns on,
    /// off or either way, or repeatedly while it stays on or off.
    /// </summary>
    public enum SwitchToCommandMode
    {
        IfTrue,
        IfFalse,
        OnTrueEdge,
        OnFalseEdge,
        OnEdge,
        RepeatWhileTrue,
        RepeatWhileFalse,
    }
}
