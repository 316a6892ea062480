using System;

internal sealed partial class StreamHandle : TypedHandle<StreamHandle.StreamConfig>
{
    /// <summary>
    /// The host is created first with no context, then its settings are applied.
    /// </summary>
    public StreamHandle(StreamHandle.StreamConfig functions) : base(NativeObjects.Create(NativeObjectType.Stream, IntPtr.Zero))
    {
        SetValue(functions);
    }

    /// <summary>
    /// The switch-to-switch settings (SwitchToSwitchAction): whether the switch is inverted.
    /// </summary>
    internal struct StreamConfig
    {
        public bool Inverted;
    }
}
