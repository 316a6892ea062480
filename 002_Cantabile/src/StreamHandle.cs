using System;

internal sealed partial class StreamHandle : TypedHandle<StreamHandle.StreamConfig>
{
    /// <summary>
    /// The host is created first with no context, then every stream function is installed on it.
    /// </summary>
    public StreamHandle(StreamHandle.StreamConfig functions) : base(NativeApi.CreateHost(HandleKind.Stream, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
