using System;

/// <summary>
/// The state an audio driver reports for itself (AudioDevice, native property 0).
/// </summary>
[Flags]
public enum DeviceFlags
{
    Active = 1,
    Locked = 2,
    Selectable = 4,
}
