/*
 * Every instance hands one shared static TickAllocator to the base dispatcher and resets it before
 * scheduling each action.
 */
using System;

/// <excludeDocs />
internal sealed class ScheduledDispatchBase : ThrottledDispatcher
{
    static TickAllocator s_allocator = new TickAllocator();

    protected override void Schedule(Action action)
	{
		s_allocator.Reset();
		base.Schedule(action);
	}

	public ScheduledDispatchBase(int period, int delay, bool repeat, IVolumeControl volumeControl) : base(s_allocator, period, delay, repeat, volumeControl)
	{
	}
}
