/// <summary>
/// Concrete subclass that only passes a raw native handle to NativeHandleBase, unchanged.
/// </summary>
internal class NativeHandleWrapper<T0> : NativeHandleBase<T0> where T0 : unmanaged {
    public NativeHandleWrapper(nint handle) : base(handle) {
    }

}
