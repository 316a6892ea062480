/*
 * Creates a native resource-kind handle, then applies the given options to it.
 */
using System;

internal sealed partial class ResourceHandle : HandleBase<ResourceHandle.HandleOptions>
{
    public ResourceHandle(HandleOptions tData)
        : base(NativeMethods.CreateHandle(HandleKind.Resource, IntPtr.Zero))
    {
        // Runs only after the base constructor has received the new handle.
        ApplyOptions(tData);
    }
}
