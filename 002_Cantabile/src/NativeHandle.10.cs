/// <summary>
/// Wraps a native pointer-sized handle for an unmanaged type, handing it straight to the base
/// constructor.
/// </summary>
internal class NativeHandle<T> : NativeHandleBase<T> where T : unmanaged
{
    public NativeHandle(nint handle) : base(handle)
    {
    }
}
