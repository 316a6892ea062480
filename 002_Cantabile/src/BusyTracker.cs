/*
 * Counts nested busy and progress periods and raises an event only when a count leaves or returns
 * to zero, so listeners see one began/ended pair however deeply the work nests. The two counters
 * work independently but follow the same scheme, and BeginScope lets a caller end a busy period by
 * disposing. The constructor also registers two static classes as script objects.
 */
using System;
using Cantabile.Utils;

public sealed class BusyTracker : DebugLog
{
	private IDisposable scope;
	private int busyCount;
	private event Action busyBegan;
	private event Action busyEnded;
	private int progressCount;
	private event Action progressBegan;
	private event Action progressEnded;

	public BusyTracker()
	{
		RegisterScriptObject(StringDecoder.GetString(1409882193), new StaticClassRunner(typeof(FunctionLibrary)), true);
		RegisterScriptObject(StringDecoder.GetString(1409882208), new StaticClassRunner(typeof(Math)), true);
	}

	/// <summary>
	/// Adds one busy level now. The returned object is created once and handed to every caller, and
	/// it calls EndBusy when disposed.
	/// </summary>
	public IDisposable BeginScope()
	{
		BeginBusy();
		if (scope == null)
			scope = new ActionDisposable(EndBusy);
		return scope;
	}

	public void BeginBusy()
	{
		// A count of -1 means the ended handlers are running, so calls made from inside them are
		// ignored.
		if (busyCount == -1)
			return;

		busyCount++;
		// Example: two BeginBusy calls take the count from 0 to 1 to 2, and busyBegan fires only
		// on the first.
		if (busyCount == 1)
			busyBegan?.Invoke();
	}

	public void EndBusy()
	{
		if (busyCount == -1)
			return;

		busyCount--;
		if (busyCount != 0)
			return;

		// Block re-entrant calls while the handlers run
		busyCount = -1;
		busyEnded?.Invoke();
		busyCount = 0;
	}

	public void AddBusyBegan(Action handler)
	{
		busyBegan += handler;
	}

	public void RemoveBusyBegan(Action handler)
	{
		busyBegan -= handler;
	}

	public void AddBusyEnded(Action handler)
	{
		busyEnded += handler;
	}

	public void RemoveBusyEnded(Action handler)
	{
		busyEnded -= handler;
	}

	public void BeginProgress()
	{
		if (progressCount == -1)
			return;

		progressCount++;
		if (progressCount == 1)
			progressBegan?.Invoke();
	}

	public void EndProgress()
	{
		if (progressCount == -1)
			return;

		progressCount--;
		if (progressCount != 0)
			return;

		// Block re-entrant calls while the handlers run
		progressCount = -1;
		progressEnded?.Invoke();
		progressCount = 0;
	}

	public void AddProgressBegan(Action handler)
	{
		progressBegan += handler;
	}

	public void RemoveProgressBegan(Action handler)
	{
		progressBegan -= handler;
	}

	public void AddProgressEnded(Action handler)
	{
		progressEnded += handler;
	}

	public void RemoveProgressEnded(Action handler)
	{
		progressEnded -= handler;
	}
}
