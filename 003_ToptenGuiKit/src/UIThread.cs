using System;
using System.Collections.Generic;
using System.Diagnostics;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
	/// <summary>
	/// Callback triggers to execute an action on the UI thread (even if the action
	/// fauls will be appropriately caught and reported as a GUI fault).
	/// </summary>
	public static class UIThread
	{
		static object _lock = new object();
		static Queue<Action> _callbackQueue1 = new Queue<Action>();
		static Queue<Action> _callbackQueue2 = new Queue<Action>();
		static Queue<Action> _callbackQueueActive = _callbackQueue1;

		static void impl_NeedsDrain()
		{
			using (DpiContext.EnterMode(DpiMode.Window))
			{
				ParkedWindow.GetParkingStation(false).PostUIThreadCallback();
			}
		}

		/// <summary>
		/// Execute a delegate on the UI thread.  Call can be made from any thread.
		/// </summary>
		/// <param name="target">The delegate</param>
		public static void Callback(Action target)
		{
			lock (_lock)
			{
				_callbackQueueActive.Enqueue(target);
				// Only the first item queued after a drain posts a wake-up. Later items ride on
				// the same pending post until Drain swaps the queues.
				if (_callbackQueueActive.Count == 1)
				{
					impl_NeedsDrain();
				}
			}
		}

		public static void Drain()
		{
			// Swap queues
			var queue = _callbackQueueActive;
			lock (_lock)
			{
				queue = _callbackQueueActive;
				_callbackQueueActive = _callbackQueueActive == _callbackQueue1 ? _callbackQueue2 : _callbackQueue1;
			}

			// Process queue
			while (queue.TryDequeue(out var item))
			{
				// An exception thrown here stops the loop; the remaining items are moved ahead of
				// anything newer in the active queue so a later drain still runs them.
				try
				{
					item();
				}
				catch
				{
					lock (_lock)
					{
						var pending = _callbackQueueActive.Count;
						while (queue.TryDequeue(out var rest))
							_callbackQueueActive.Enqueue(rest);
						for (int i = 0; i < pending; i++)
							_callbackQueueActive.Enqueue(_callbackQueueActive.Dequeue());
						if (pending == 0 && _callbackQueueActive.Count > 0)
							impl_NeedsDrain();
					}
					throw;
				}
			}
		}
	}
}
