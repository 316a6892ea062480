/// <summary>
/// Typed wrapper for struct T that hands the native nint handle unchanged to NativeHandleBase.
/// </summary>
internal class NativeHandle<T> : NativeHandleBase<T> where T : struct
{
    public NativeHandle(nint handle) : base(handle)
    {
    }
}
