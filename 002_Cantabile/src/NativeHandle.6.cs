/// <summary>
/// Wraps a native handle for an unmanaged type T, passing it unchanged to NativeBase&lt;T&gt;.
/// </summary>
internal class NativeHandle<T> : NativeBase<T> where T : unmanaged
{
    public NativeHandle(nint handle) : base(handle)
    {
    }
}
