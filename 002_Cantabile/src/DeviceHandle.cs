using System;

internal sealed partial class DeviceHandle : TypedHandle<DeviceHandle.DeviceConfig>
{
    /// <summary>
    /// The host is created first with no context, then every function in the config is installed on
    /// it.
    /// </summary>
    public DeviceHandle(DeviceHandle.DeviceConfig functions) : base(NativeApi.CreateHost(HandleKind.Device, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
