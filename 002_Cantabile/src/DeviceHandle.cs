using System;

internal sealed partial class DeviceHandle : TypedHandle<DeviceHandle.DeviceConfig>
{
    /// <summary>
    /// The host is created first with no context, then its settings are applied.
    /// </summary>
    public DeviceHandle(DeviceHandle.DeviceConfig functions) : base(NativeObjects.Create(NativeObjectType.Device, IntPtr.Zero))
    {
        SetValue(functions);
    }

    /// <summary>
    /// The range mapping's settings (RangeMapping): out-of-range mode, curve kind and amount,
    /// source and target ranges, jump prevention, and the source's and target's gain tables.
    /// </summary>
    internal struct DeviceConfig
    {
        public Cantabile.Core.OutOfRangeMode OutOfRangeMode;
        public Cantabile.Core.CurveKind CurveKind;
        public double CurveAmount;
        public double SourceMin;
        public double SourceMax;
        public double TargetMin;
        public double TargetMax;
        public bool JumpPrevention;
        public IntPtr SourceGainTable;
        public IntPtr TargetGainTable;
    }
}
