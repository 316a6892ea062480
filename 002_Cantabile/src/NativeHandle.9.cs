/// <summary>
/// Typed handle over a native pointer to unmanaged T; the constructor only forwards the pointer to
/// the base.
/// </summary>
internal class NativeHandle<T> : HandleBase<T> where T : unmanaged
{
    public NativeHandle(nint pointer) : base(pointer)
    {
    }
}
