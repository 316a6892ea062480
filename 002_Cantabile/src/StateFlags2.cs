using System;

/// <summary>
/// A route's resolved state: why it does not carry signal, and what changed since it was made.
/// </summary>
[Flags]
public enum StateFlags2
{
    None = 0,
    Disabled = 1,
    MissingSource = 2,
    MissingSourcePort = 4,
    MissingTarget = 8,
    MissingTargetPort = 16,
    SourceInactive = 32,
    TargetInactive = 64,
    FeedbackLoop = 128,
    FilterActive = 256,
    SourcePortChanged = 512,
    TargetObjectChanged = 1024,
    TargetPortChanged = 2048,
}
