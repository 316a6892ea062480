/// <summary>
/// Hands a raw pointer unchanged to aeh and requires a struct state type.
/// </summary>
internal class NativeHandle<T0> : aeh<T0> where T0 : struct
{
    public NativeHandle(System.IntPtr handle) : base(handle) { }
}
