/// <summary>
/// Wraps a raw native handle for an unmanaged T and hands it unchanged to the NativeObject base.
/// </summary>
internal class NativeHandle<T> : NativeObject<T> where T : unmanaged
{
	public NativeHandle(nint handle) : base(handle)
	{
	}
}
