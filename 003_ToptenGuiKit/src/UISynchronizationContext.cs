using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Topten.GuiKit.Interop;
using WinApi = Topten.GuiKit.Interop.WinApi;

namespace Topten.GuiKit
{
	/// <summary>
	/// A UI synchronization context that supports alertable waits (ie: waits on
	/// APCs on the same thread) on phantom hWnd so the can pump user interface
	/// operations. 
	/// </summary>
	public class UISynchronizationContext : SynchronizationContext, IDisposable, IWndProc
	{
		/// <summary>
		/// A singleton instance of UI synchronization context
		/// </summary>
		public static UISynchronizationContext Instance;

		RestoreAlertable _restoreAlertable;

		class RestoreAlertable : IDisposable
		{
			private UISynchronizationContext _owner;
			private Stack<bool> _wasAlertableStack = new Stack<bool>();

			public RestoreAlertable(UISynchronizationContext owner)
			{
				_owner = owner;
			}

			public void Enter(bool alertable)
			{
				// Enter and Dispose must be paired like a stack; each Enter pushes the previous
				// setting so nested scopes restore it in reverse order.
				_wasAlertableStack.Push(_owner.AlertableWait);
				_owner.AlertableWait = alertable;
			}

			public void Dispose()
			{
				_owner.AlertableWait = _wasAlertableStack.Pop();
			}
		}

		internal static void Init()
		{
			Instance = new UISynchronizationContext();
			SetSynchronizationContext(Instance);
		}

		internal static void Done()
		{
			SetSynchronizationContext(null);
			Instance?.Dispose();
			Instance = null;
		}

		private nint _hWnd;
		private WeakSubclass _subClass;

		/// <summary>
		/// Whether to use alterable waits (defalt) or non-alertiable waits.
		/// </summary>
		public bool AlertableWait = true;

		private UISynchronizationContext()
		{
			// This is required for the runtime to route blocking waits through the Wait override
			// below.
			SetWaitNotificationRequired();
			impl_UISynchronizationContext();

			_restoreAlertable = new RestoreAlertable(this);
		}

		/// <summary>
		/// Gets an alertable context.  Pump user interface messages in this context.
		/// </summary>
		public static IDisposable Alertable
		{
			get
			{
				// Off the UI context this returns null, and a using statement on null is a no-op.
				if (Current is UISynchronizationContext ui)
				{
					ui._restoreAlertable.Enter(true);
					return ui._restoreAlertable;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a non-alertable context.  Does not pump user interface messages in this context.
		/// </summary>
		public static IDisposable NonAlertable
		{
			get
			{
				if (Current is UISynchronizationContext ui)
				{
					ui._restoreAlertable.Enter(false);
					return ui._restoreAlertable;
				}
				return null;
			}
		}

		class QueueEntry
		{
			public SendOrPostCallback callback;
			public object state;
			public bool isSend;
			public ExceptionDispatchInfo exception;

			public QueueEntry(SendOrPostCallback callback, object state, bool isSend)
			{
				this.callback = callback;
				this.state = state;
				this.isSend = isSend;
			}
		}

		private void process(nint opaque)
		{
			// Each handle is allocated once per message and freed here; a message that is never
			// processed leaks its handle and entry.
			var opaque_gch = GCHandle.FromIntPtr(opaque);
			var entry = (QueueEntry)opaque_gch.Target;
			opaque_gch.Free();

			if (entry.isSend)
			{
				try
				{
					entry.callback(entry.state);
				}
				catch (Exception ex)
				{
					// The exception is captured so that Send rethrows it on the calling thread
					// with its original stack.
					entry.exception = ExceptionDispatchInfo.Capture(ex);
				}
			}
			else
			{
				try
				{
					entry.callback(entry.state);
				}
				catch (Exception ex) when (!Application.ExceptionFilter(ex))
				{
				}
			}
		}

		/// <summary>
		/// The message number is a private value inside the WM_USER range.
		/// </summary>
		const uint WM_SYNCMESSAGE = 0x4400 + 0;

		/// <summary>
		/// Implements asynchronous code execution
		/// </summary>
		/// <param name="d">A SendOrPostCallback delegate to invoke</param>
		/// <param name="state">The state info to pass to the delegate</param>
		public override void Post(SendOrPostCallback d, object state)
		{
			GCHandle opaque_gch = GCHandle.Alloc(new QueueEntry(d, state, false));
			impl_Post(GCHandle.ToIntPtr(opaque_gch));
		}

		/// <summary>
		/// Implements synchronous code execution
		/// </summary>
		/// <param name="d">A SendOrPostCallback delegate to invoke</param>
		/// <param name="state">The state info to pass to the delegate</param>
		/// <remarks>
		/// This implementation doesn't support sending a message from the same context so
		/// care needs to be taken to make sure it doesn't happen
		/// </remarks>
		public override void Send(SendOrPostCallback d, object state)
		{
			QueueEntry queue_entry = new QueueEntry(d, state, true);
			GCHandle opaque_gch = GCHandle.Alloc(queue_entry);
			impl_Send(GCHandle.ToIntPtr(opaque_gch));
			// SendMessage blocks until process has run, so the exception field has been filled in
			// by the time it is read here.
			queue_entry.exception?.Throw();
		}

		/// <summary>
		/// Dispose of the synchronization context
		/// </summary>
		public void Dispose()
		{
			impl_Dispose();
		}

		private void impl_UISynchronizationContext()
		{
			// Create our phantom hWnd
			_hWnd = WinApi.CreateWindowEx(0, "#32770", "", WinApi.WS_CHILD, 0, 0, 0, 0, WinApi.GetDesktopWindow(), 0, 0, 0);

			// Subclass it
			_subClass = new WeakSubclass(_hWnd, this);
		}

		private void impl_Dispose()
		{
			if (_subClass != null)
			{
				// The window is destroyed through the subclass, which clears _subClass when
				// WM_NCDESTROY arrives.
				_subClass.DestroyWindowSafe();
			}
		}

		private void impl_Post(nint opaque)
		{
			WinApi.PostMessage(_hWnd, WM_SYNCMESSAGE, 0, opaque);
		}

		private void impl_Send(nint opaque)
		{
			WinApi.SendMessage(_hWnd, WM_SYNCMESSAGE, 0, opaque);
		}

		[DllImport("kernel32", SetLastError = true)]
		private static extern int WaitForMultipleObjectsEx(int nCount, nint[] pHandles, bool bWaitAll, int dwMilliseconds, bool bAlertable);

		/// <inheritdoc cref="SynchronizationContext.Wait(IntPtr[], bool, int)"/>
		public override int Wait(nint[] waitHandles, bool waitAll, int millisecondsTimeout)
		{
			// The alertable path uses the base wait; the non-alertable path calls the Win32 wait
			// directly with alerting turned off.
			if (AlertableWait)
				return base.Wait(waitHandles, waitAll, millisecondsTimeout);
			else
				return WaitForMultipleObjectsEx(waitHandles.Length, waitHandles, waitAll, millisecondsTimeout, false);
		}

		nint IWndProc.WndProc(nint hWnd, uint message, nint wParam, nint lParam)
		{
			// The default processing runs first, so the window keeps its normal behaviour before
			// the sync message is handled.
			nint ret = _subClass.DefWndProc(hWnd, message, wParam, lParam);

			if (message == WM_SYNCMESSAGE)
			{
				process(lParam);
			}

			if (message == WinMsgs.WM_NCDESTROY)
			{
				_subClass = null;
			}

			return ret;
		}
	}
}
