/*
 * Creates a Pipe-kind native host with zero context, then applies the settings.
 */
using System;

internal sealed partial class PipeHandle : TypedHandle<PipeHandle.PipeConfig>
{
    public PipeHandle(PipeHandle.PipeConfig functions) : base(NativeApi.CreateHost(HandleKind.Pipe, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
