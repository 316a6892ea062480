    internal sealed partial class ResourceHandle : StructHandleBase<ResourceHandle.HandleTag>
    {
        /// <summary>
        /// Native handle is created through CreateHandle with kind 57 and a zero pointer before
        /// SetTag runs.
        /// </summary>
        public ResourceHandle(ResourceHandle.HandleTag tag) : base(NativeMethods.CreateHandle(((HandleKind)57), global::System.IntPtr.Zero))
        {
            this.SetTag(tag);
        }
    }
    /// <summary>
    /// Only constrains T to unmanaged; the handle passes unchanged to HandleBase.
    /// </summary>
    internal class StructHandleBase<T> : HandleBase<T> where T : unmanaged
    {
        public StructHandleBase(global::System.IntPtr handle) : base(handle)
        {
        }
    }
