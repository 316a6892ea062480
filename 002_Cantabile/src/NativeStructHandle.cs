/// <summary>
/// Wraps a native pointer for struct type T, passing it unchanged to NativeValueBase&lt;T&gt;.
/// </summary>
internal class NativeStructHandle<T> : NativeValueBase<T> where T : struct
{
    public NativeStructHandle(nint pointer) : base(pointer)
    {
    }
}
