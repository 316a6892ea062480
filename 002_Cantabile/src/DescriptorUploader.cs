/// <summary>
/// Packs a source and a target pinned float matrix, each as a base address with row and column
/// counts, into a Descriptor and hands its stack address to InvokeNative with code 1000.
/// </summary>
internal sealed class DescriptorUploader : AudioDevice
{
    public DescriptorUploader() : base(0, DeviceInfo.Mock)
    {
    }

    public unsafe void SubmitDescriptor(long id, PinnedFloatMatrix source, PinnedFloatMatrix target)
    {
        var args = new Descriptor
        {
            Id = id,
            Address = source.GetBaseAddress(),
            Width = source.GetRowCount(),
            Height = source.GetColumnCount(),
            TargetAddress = target.GetBaseAddress(),
            TargetWidth = target.GetRowCount(),
            TargetHeight = target.GetColumnCount(),
        };
        // args lives on the stack, so the pointer is valid only for the length of this call.
        InvokeNative(1000, (nint)(&args));
    }

    public struct Descriptor
    {
        public long Id;
        public nint Address;
        public int Width;
        public int Height;
        public nint TargetAddress;
        public int TargetWidth;
        public int TargetHeight;
    }
}
