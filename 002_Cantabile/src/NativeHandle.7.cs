/// <summary>
/// Typed wrapper over a native handle; adds nothing to NativeValueBase except passing the handle to
/// it.
/// </summary>
internal class NativeHandle<T> : NativeValueBase<T> where T : unmanaged
{
    public NativeHandle(nint handle) : base(handle)
    {
    }
}
