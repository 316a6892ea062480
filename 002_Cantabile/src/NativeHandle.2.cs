/// <summary>
/// Concrete handle over struct T, adding only a constructor to NativeHandleBase.
/// </summary>
internal class NativeHandle<T> : NativeHandleBase<T> where T : struct
{
    /// <summary>
    /// Passes the raw nint handle unchanged to the base constructor.
    /// </summary>
    public NativeHandle(nint handle) : base(handle)
    {
    }
}
