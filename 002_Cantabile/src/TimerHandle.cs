/*
 * Creates a Timer-kind native host with zero context, then applies settings; based directly on
 * HandleBase.
 */
using System;

internal sealed partial class TimerHandle : HandleBase<TimerHandle.TimerConfig>
{
    public TimerHandle(TimerHandle.TimerConfig functions) : base(NativeApi.CreateHost(HandleKind.Timer, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
