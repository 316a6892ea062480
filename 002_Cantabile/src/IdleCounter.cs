/*
 * Counts application idle events: Subscribe hooks OnIdle to Application.EnterIdle at most once,
 * Unsubscribe unhooks it, and GetCount reads the total atomically.
 */
using System;
using System.Threading;
using Topten.GuiKit;

internal sealed class IdleCounter
{
	private long count;

	private bool subscribed;

	public long GetCount()
	{
		return Interlocked.Read(ref count);
	}

	public void Subscribe()
	{
		if (!subscribed)
		{
			Application.EnterIdle += new Action(OnIdle);
			subscribed = true;
		}
	}

	public void Unsubscribe()
	{
		if (subscribed)
		{
			Application.EnterIdle -= new Action(OnIdle);
			subscribed = false;
		}
	}

	internal void OnIdle()
	{
		Interlocked.Increment(ref count);
	}
}
