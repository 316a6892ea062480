using System;

public sealed partial class TransportController
{
    /// <summary>
    /// What the native transport reports as changed (OnNativeUpdate).
    /// </summary>
    [Flags]
    public enum UpdateFlags
    {
        Beat = 1,
        Tempo = 2,
    }
}
