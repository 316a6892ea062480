/*
 * Creates a Process-kind native host with a zero context, then applies the given settings.
 */
using System;

internal sealed partial class ProcessHandle : TypedHandle<ProcessHandle.ProcessConfig>
{
    public ProcessHandle(ProcessHandle.ProcessConfig functions) : base(NativeApi.CreateHost(HandleKind.Process, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
