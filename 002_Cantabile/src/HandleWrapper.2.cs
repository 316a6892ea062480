/*
 * Wraps a handle from NativeHandles.Create, then applies the supplied configuration.
 */
using System;

internal sealed partial class HandleWrapper : HandleBase<HandleWrapper.HandleConfig>
{
    public HandleWrapper(HandleConfig config)
        : base(NativeHandles.Create(HandleFlags.Default, IntPtr.Zero))
    {
        // Runs only after the base constructor has received the handle.
        Configure(config);
    }
}
