/*
 * Throttled dispatcher whose instances all share one static tick allocator; Schedule resets that
 * allocator whenever it is called under a different root event invocation than the previous call.
 */
using System;

sealed class GenerationScheduler : ThrottledDispatcher
{
    public GenerationScheduler(int first, int second, bool flag, IVolumeControl control) : base(s_allocator, first, second, flag, control)
    {
    }

    static uint s_lastRootInvocationId = 0;
    static TickAllocator s_allocator = new TickAllocator();

    protected override void Schedule(Action callback)
    {
        if (PrioritizedEvent.GetRootInvocationId() != s_lastRootInvocationId)
            s_allocator.Reset();

        s_lastRootInvocationId = PrioritizedEvent.GetRootInvocationId();
        base.Schedule(callback);
    }
}
