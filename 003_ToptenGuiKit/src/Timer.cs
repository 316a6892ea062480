using System;
using System.Collections.Generic;
using System.Threading;
using Topten.GuiKit.Interop;
using WinApi = Topten.GuiKit.Interop.WinApi;

namespace Topten.GuiKit
{
	/// <summary>
	/// Provides a convenient animation frame timer.
	/// </summary>
	public class Timer : IDisposable
	{
		#region Public interface

		/// <summary>
		/// Create a new animation frame timer.
		/// </summary>
		/// <param name="Period">The interval between callbacks, in seconds</param>
		/// <param name="handler">Callback to be invoked</param>
		public Timer(double Period, Action<Timer> handler)
		{
			// Period is in seconds; the system timer path turns it into whole milliseconds, e.g.
			// 0.025 becomes 25.
			_period = Period;
			_handler = handler;
			impl_Timer();
		}

		public Timer(double Period, Action handler, bool start = true) : this(Period, timer => handler()) 
		{
			// Periods under 5 ms use the waitable timer thread.
			if (Period < 0.005) 
				Precise = true;
			if (start) 
				Start();
		}
		
		/// <summary>
		/// Attempts to ensure the smallest possible overheads when animating.
		/// </summary>
		/// <remarks>
		/// <para>It attempts to ensure a flat and glitch-free frame rate 
		/// by pulsing from a high-resolution waitable timer on a background thread
		/// rather than the system timer. Use it for apps that require especially high-quality fluid animation.</para>
		/// <para>High Precision animation timers run the timer callback on the 
		/// GUI thread and so it is strongly recommended to keep your 
		/// handler fast.</para>
		/// </remarks>
		public bool Precise
		{
			get
			{
				return _precise;
			}
			set
			{
				if (_precise != value)
				{
					if (_isStarted)
					{
						// The implementation is picked when the timer starts, so a running timer
						// must stop and restart to change mode.
						Stop();
						_precise = value;
						Start();
					}
					else
					{
						_precise = value;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the interval between callbacks, in seconds
		/// </summary>
		/// <remarks>
		/// Changing the period of a running timer restarts it.
		/// </remarks>
		public double Period
		{
			get
			{
				return _period;
			}
			set
			{
				if (_period != value)
				{
					_period = value;
					if (IsStarted)
					{
						Stop();
						Start();
					}
				}
			}
		}

		/// <summary>
		/// Start the timer
		/// </summary>
		/// <remarks>
		/// Calling this method on a running timer does nothing.
		/// </remarks>
		public void Start()
		{
			if (!_isStarted)
			{
				impl_Start();
				_isStarted = true;
			}
		}

		/// <summary>
		/// Stop the timer.
		/// </summary>
		/// <remarks>
		/// Calling this method on a stopped timer does nothing.
		/// </remarks>
		public void Stop()
		{
			if (_isStarted)
			{
				impl_Stop();
				_isStarted = false;
			}
		}

		/// <summary>
		/// Stop and restart a time to start timing afresh
		/// </summary>
		public void Restart()
		{
			Stop();
			Start();
		}

		/// <summary>
		/// Return the current running state of the time
		/// </summary>
		public bool IsStarted
		{
			get
			{
				return _isStarted;
			}
		}

		/// <summary>
		/// Keeps one-shot timers alive until they have fired.
		/// </summary>
		static List<Timer> _keepalive = new List<Timer>();

		/// <summary>
		/// Dispose the timer
		/// </summary>
		/// <remarks>
		/// Disposing of a running timer cancels timed callbacks.
		/// </remarks>
		/// <param name="disposing">True when called from <see cref="Dispose()"/></param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the explicit Dispose path touches the shared keep-alive list.
				_keepalive.Remove(this);
			}
			Stop();
			impl_Dispose(disposing);
		}

		/// <summary>
		/// Dispose the timer
		/// </summary>
		/// <remarks>
		/// Disposing of a running timer cancels timed callbacks.
		/// </remarks>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose the timer
		/// </summary>
		/// <remarks>
		/// Disposing of a running timer cancels timed callbacks.
		/// </remarks>
		~Timer()
		{
			Dispose(false);
		}

		/// <summary>
		/// Uses a high-precision timer to report the time (in milliseconds) since the last computer restart
		/// </summary>
		public static uint TickCount
		{
			get
			{
				return impl_GetTickCount();
			}
		}

		/// <summary>
		/// Gets a high-precision timer value
		/// </summary>
		public static double TimeStamp
		{
			get
			{
				return TickCount / 1000.0;
			}
		}

		/// <summary>
		/// Creates a one-shot timer
		/// </summary>
		/// <param name="delay">The delay in seconds until the callback is made</param>
		/// <param name="callback">The callback function</param>
		/// <remarks>
		/// <para>This method creates and starts a new <see cref="Timer"/> with 
		/// the specified delay and handler.  The timer is automatically
		/// destroyed after the callback is made.</para>
		/// </remarks>
		public static Timer OneShot(double delay, Action callback)
		{
			// The handler removes and disposes the timer before running the callback, so it fires
			// only once even if the callback throws.
			var t = new Timer(delay, (x) =>
				{
					_keepalive.Remove(x);
					x.Dispose();
					callback();
				});
			t.Start();
			// Keeps the timer reachable until it fires; otherwise only the returned value would
			// reference it.
			_keepalive.Add(t);
			return t;
		}

		#endregion

		#region Implementation

		double _period;
		Action<Timer> _handler;
		bool _isStarted;
		bool _precise;

		void on_TimerTick()
		{
			try
			{
				_handler(this);
			}
			catch (Exception x) when (!Application.ExceptionFilter(x))
			{
			}
		}

		// Implementation
		nint _timerId;

		Thread _thread;
		nint _hStopEvent;
		SynchronizationContext _ctx;

		void impl_Timer()
		{
		}


		void impl_Dispose(bool disposing)
		{
		}

		WinApi.TIMERPROC _callbackDelegate;

		void impl_Start()
		{
			// Precise timing?
			if (_precise)
			{
				// Captured on the starting thread, which must have a synchronization context, so
				// ticks can be posted back to it.
				_ctx = SynchronizationContext.Current;
				// Manual-reset event, so it stays signalled until the worker thread sees it.
				_hStopEvent = WinApi.CreateEvent(IntPtr.Zero, true, false, null);
				_thread = new Thread(ThreadProc);
				_thread.Start();
			}
			else
			{
				// For non precise timers, we can more efficently use the system timer
				_callbackDelegate = new WinApi.TIMERPROC(onTimerTick);
				UInt32 msec = (UInt32)(_period * 1000);
				_timerId = WinApi.SetTimer(IntPtr.Zero, IntPtr.Zero, msec, _callbackDelegate);
			}
		}

		void impl_Stop()
		{
			if (_precise)
			{
				WinApi.SetEvent(_hStopEvent);
				// Waits for the worker to exit before the stop event handle is closed.
				_thread.Join();
				_thread = null;
				WinApi.CloseHandle(_hStopEvent);
			}
			else
			{
				if (_timerId != IntPtr.Zero)
				{
					WinApi.KillTimer(IntPtr.Zero, _timerId);
					_timerId = IntPtr.Zero;
				}
			}
		}

		static uint impl_GetTickCount()
		{
			return WinApi.GetTickCount();
		}

		void onTimerTick(nint hWnd, uint uMsg, nint nIDEvent, uint dwTime)
		{
			// Ignores ticks already queued after KillTimer has cleared the id.
			if (_timerId != IntPtr.Zero)
				on_TimerTick();
		}

		void ThreadProc()
		{
			// Sets 1 ms system timer resolution for the waitable timer on this thread.
			WinApi.timeBeginPeriod(1);

			var _hTimer = WinApi.CreateWaitableTimer(IntPtr.Zero, false, null);

			// A negative due time is relative, in 100 ns units; e.g. 0.002 s becomes -20000.
			var pin = -(long)(_period * 10000000);
			WinApi.SetWaitableTimer(_hTimer, ref pin, (int)Math.Round(_period*1000), IntPtr.Zero, IntPtr.Zero, false);

			IntPtr[] handles = new IntPtr[] {_hStopEvent, _hTimer};
			bool callbackPending = false;
			while (true)
			{
				// Index 0 is the stop event, so a stop request ends the loop ahead of a pending
				// tick.
				uint wr = WinApi.WaitForMultipleObjects(2, handles, false, uint.MaxValue);
				if (wr == 0)
					break;
				
				
				// Guard against large number of callbacks being posted
				if (!callbackPending)
				{
					callbackPending = true;
					_ctx.Post((o) =>
					{
						// A tick still queued after Stop is skipped.
						if (_isStarted)
							on_TimerTick();
						callbackPending = false;
					}, null);
				}
			}

			WinApi.CloseHandle(_hTimer);
		}

		#endregion
	}
}
