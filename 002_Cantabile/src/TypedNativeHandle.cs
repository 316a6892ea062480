/// <summary>
/// Wraps a native pointer in a handle typed by struct T0, passing it unchanged to the base.
/// </summary>
internal class TypedNativeHandle<T0> : NativeHandleBase<T0> where T0 : struct {
    public TypedNativeHandle(System.IntPtr pointer) : base(pointer) {
    }
}
