using System;

/// <summary>
/// How a document changes state: Reload applies the state even when it is already current.
/// </summary>
[Flags]
public enum StateChangeFlags
{
    None = 0,
    Reload = 1,
}
