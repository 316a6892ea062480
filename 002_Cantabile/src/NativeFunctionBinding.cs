/*
 * Binds a managed callback to the native function the proxy resolves.
 */
using System;

internal sealed partial class NativeFunctionBinding : NativeBinding<NativeFunctionBinding.Callback>
{
    public NativeFunctionBinding(Callback callback)
        : base(NativeProxy.Resolve(NativeFunctionId.Function52, IntPtr.Zero))
    {
        // Attached only after the base constructor receives the resolved target.
        SetCallback(callback);
    }
}
