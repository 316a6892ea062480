/// <summary>
/// Generic wrapper over a native handle whose payload is struct type T.
/// </summary>
internal class NativeHandle<T> : HandleBase<T> where T : struct {
  public NativeHandle(nint handle) : base(handle) {
  }
}
