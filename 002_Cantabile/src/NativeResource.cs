/// <summary>
/// Concrete NativeHandleBase for unmanaged T that passes the raw handle unchanged to the base
/// constructor.
/// </summary>
internal class NativeResource<T> : NativeHandleBase<T> where T : unmanaged {
    public NativeResource(nint handle) : base(handle) {
    }
}
