using System;
using System.Runtime.InteropServices;

namespace Topten.GuiKit
{
	/// <summary>
	/// Manages dispatching windows messages
	/// </summary>
	class WinInputDispatcher
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="target">The IMessageHandler window to attach to</param>
		/// <param name="hWndFor">The client window handle to attach to</param>
		public WinInputDispatcher(IInputHandler target, IntPtr hWndFor)
		{
			// A zero hWndFor means this dispatcher filters input for a modal tracking loop and not
			// for one client window.
			_target = target;
			_hWndFor = hWndFor;

			// Capture current active window/thread
			if (_hWndFor == IntPtr.Zero)
			{
				// Remembered so that Dispatch can notice another window becoming active and cancel
				// the mode.
				_hWndActive=Interop.WinApi.GetActiveWindow();
			}
		}

		/// <summary>
		/// Close and detach the dispatcher
		/// </summary>
		public void Close()
		{
			// Release mouse capture
			Interop.WinApi.ReleaseCapture();
			_hWndCaptured = IntPtr.Zero;
		}

		#region Instance Variables

		// Pointer id used for mouse generated pointer events
		const int MousePointerId = 0x10000000;

		// Instance variables
		IInputHandler _target;
		IntPtr _hWndFor;
		bool _trackingMouseLeave;
		IntPtr _hWndActive;
		IntPtr _hWndCaptured;
		/// <summary>
		/// Static because the capture change is raised synchronously on the same thread during
		/// ReleaseCapture, so its handler must tell our own release apart from capture being
		/// stolen.
		/// </summary>
		static IntPtr _releasingCaptureOf;
		object _keyState;

		#endregion

		/// <summary>
		/// Directly dispatch a windows message
		/// </summary>
		/// <param name="hWnd">The window handle</param>
		/// <param name="message">The message ID</param>
		/// <param name="wParam">The first parameter</param>
		/// <param name="lParam">The second parameter</param>
		/// <returns></returns>
		public bool Dispatch(IntPtr hWnd, uint message, IntPtr wParam, IntPtr lParam)
		{
			var msg = new Interop.WinApi.MSG
			{
				hWnd = hWnd,
				message = message,
				wParam = wParam,
				lParam = lParam
			};
			return Dispatch(ref msg);
		}

		/// <summary>
		/// Handle received windows messages and dispatch to target message handler
		/// </summary>
		/// <param name="msg">The message</param>
		/// <returns>True if the message was handled, false otherwise</returns>
		public bool Dispatch(ref Interop.WinApi.MSG msg)
		{
			// Detect if we've lost focus
			if (_hWndFor==IntPtr.Zero)
			{
				// In filter mode there is no window to receive WM_CAPTURECHANGED, so a lost
				// capture is found by polling on every message.
				if (_hWndCaptured != IntPtr.Zero && Interop.WinApi.GetCapture() != _hWndCaptured)
				{
					_hWndCaptured = IntPtr.Zero;
					// Cancel any captured pointers
					_target.OnPointerEvent(PointerEvent.Cancel, MousePointerId, ScreenCoord.Empty);
				}
				if (_hWndActive != Interop.WinApi.GetActiveWindow())
				{
					// Something else has become active, lookup focus
					_target.OnCancelMode();
				}
			}

			switch (msg.message)
			{
				case Interop.WinApi.WM_NCLBUTTONDOWN:
				case Interop.WinApi.WM_NCRBUTTONDOWN:
				case Interop.WinApi.WM_NCMBUTTONDOWN:
					_target.OnCancelMode();
					break;

				case Interop.WinApi.WM_MOUSEMOVE:
					// Mouse handling falls through to keyboard translation only when no case
					// returns.
					return DispatchMouseMessage(PointerEvent.Over, ref msg);

				case Interop.WinApi.WM_LBUTTONDOWN:
					return DispatchMouseMessage(PointerEvent.PrimaryDown, ref msg);

				case Interop.WinApi.WM_LBUTTONDBLCLK:
					return DispatchMouseMessage(PointerEvent.PrimaryDouble, ref msg);

				case Interop.WinApi.WM_LBUTTONUP:
					return DispatchMouseMessage(PointerEvent.PrimaryUp, ref msg);

				case Interop.WinApi.WM_RBUTTONDOWN:
					return DispatchMouseMessage(PointerEvent.AltDown, ref msg);

				case Interop.WinApi.WM_RBUTTONDBLCLK:
					return DispatchMouseMessage(PointerEvent.AltDouble, ref msg);

				case Interop.WinApi.WM_RBUTTONUP:
					return DispatchMouseMessage(PointerEvent.AltUp, ref msg);

				case Interop.WinApi.WM_MOUSELEAVE:
					if (_hWndFor!=IntPtr.Zero)
					{
						_target.OnMouseEnterLeave(false);
					}
					_trackingMouseLeave = false;
					break;

				case Interop.WinApi.WM_CANCELMODE:
					if (_hWndFor!=IntPtr.Zero)
					{
						// Release the mouse capture
						if (Interop.WinApi.GetCapture() == _hWndFor)
							Interop.WinApi.ReleaseCapture();
						Application.CancelInputFilter();
						_target.OnCancelMode();
					}
					break;

				case Interop.WinApi.WM_CAPTURECHANGED:
					if (_hWndFor != IntPtr.Zero)
					{
						// Capture lost during our own release on button-up is not a cancel; any
						// other loss cancels the mouse pointer.
						if (Interop.WinApi.GetCapture() != _hWndFor && _releasingCaptureOf!=_hWndFor)
						{
							_target.OnPointerEvent(PointerEvent.Cancel, MousePointerId, ScreenCoord.Empty);
						}
					}
					break;

				case Interop.WinApi.WM_MOUSEWHEEL:
				case Interop.WinApi.WM_MOUSEHWHEEL:
					return DispatchWheelMessage(ref msg);

				case Interop.WinApi.WM_POINTERDOWN:
					return DispatchPointerMessage(PointerEvent.PrimaryDown, ref msg);

				case Interop.WinApi.WM_POINTERUP:
					return DispatchPointerMessage(PointerEvent.PrimaryUp, ref msg);

				case Interop.WinApi.WM_POINTERUPDATE:
					return DispatchPointerMessage(PointerEvent.Drag, ref msg);

				case Interop.WinApi.WM_POINTERCAPTURECHANGED:
					return DispatchPointerMessage(PointerEvent.Cancel, ref msg);

			}

			// Every message not consumed above is offered to keyboard translation, which returns
			// null for anything that is not a key.
			var key = Keyboard.KeyFromMessage(msg.message, msg.wParam, msg.lParam, ref _keyState);
			return key != null ? _target.OnKeyEvent(key) : false;
		}

		/// <summary>
		/// Handle a mouse message
		/// </summary>
		/// <param name="pointerEvent">The event being handled</param>
		/// <param name="msg">The message structure</param>
		/// <returns>True if the message was handled</returns>
		bool DispatchMouseMessage(PointerEvent pointerEvent, ref Interop.WinApi.MSG msg)
		{
			// TrackMouseEvent fires WM_MOUSELEAVE only once, so tracking is re-armed on the first
			// move after each leave.
			if (_hWndFor!=IntPtr.Zero && !_trackingMouseLeave)
			{
				// First mouse message on this window, start tracking for WM_MOUSELEAVE
				_trackingMouseLeave=true;

				var tme = new Interop.WinApi.TRACKMOUSEEVENT
				{
					cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Interop.WinApi.TRACKMOUSEEVENT)),
					dwFlags = Interop.WinApi.TME_LEAVE,
					hWnd = _hWndFor,
					dwHoverTime = 0
				};

				Interop.WinApi.TrackMouseEvent(ref tme);
				_target.OnMouseEnterLeave(true);
			}


			switch (pointerEvent)
			{
				case PointerEvent.PrimaryDown:
				case PointerEvent.PrimaryDouble:
				case PointerEvent.AltDown:
				case PointerEvent.AltDouble:

					// Capture the mouse
					if (Interop.WinApi.GetCapture() == IntPtr.Zero)
					{
						Interop.WinApi.SetCapture(msg.hWnd);
						_hWndCaptured = msg.hWnd;
					}
					break;

				case PointerEvent.Over:
					// Movement with a left or right button held is reported as Drag, not Over.
					if ((msg.wParam.ToInt64() & (Interop.WinApi.MK_LBUTTON|Interop.WinApi.MK_RBUTTON))!=0)
					{
						pointerEvent = PointerEvent.Drag;
					}
					break;

				case PointerEvent.PrimaryUp:
				case PointerEvent.AltUp:
					// Release the mouse capture
					if ((msg.wParam.ToInt64() & (Interop.WinApi.MK_LBUTTON | Interop.WinApi.MK_RBUTTON)) == 0)
					{
						if (Interop.WinApi.GetCapture() == _hWndCaptured)
						{
							_releasingCaptureOf = _hWndCaptured;
							Interop.WinApi.ReleaseCapture();
							_releasingCaptureOf = IntPtr.Zero;
							_hWndCaptured = IntPtr.Zero;
						}
					}
					break;
			}

			// Convert the message and dispatch
			Interop.WinApi.POINT pt=Interop.WinApi.PointFromLParam(msg.lParam);
			return _target.OnPointerEvent(pointerEvent, MousePointerId, new ScreenCoord(msg.hWnd, pt));
		}

		/// <summary>
		/// Handle a mouse wheel message
		/// </summary>
		/// <param name="msg">The message</param>
		/// <returns>True if the message was handled</returns>
		bool DispatchWheelMessage(ref Interop.WinApi.MSG msg)
		{
			Interop.WinApi.POINT pt = Interop.WinApi.PointFromLParam(msg.lParam);
			// Wheel messages carry screen coordinates, unlike client-relative button messages.
			Interop.WinApi.ScreenToClient(msg.hWnd, ref pt);

			// One wheel click = delta of 120
			Vector scrollAmount;
			if (msg.message == Interop.WinApi.WM_MOUSEWHEEL)
			{
				// Shift turns a vertical wheel into horizontal scrolling. For example, a delta of
				// -240 gives a scroll of -2.
				if ((msg.wParam.ToInt64() & Interop.WinApi.MK_SHIFT) != 0)
					scrollAmount = new Vector(Interop.WinApi.WheelDeltaFromWParam(msg.wParam) / (double)Interop.WinApi.WHEEL_DELTA, 0);
				else
					scrollAmount = new Vector(0, Interop.WinApi.WheelDeltaFromWParam(msg.wParam) / (double)Interop.WinApi.WHEEL_DELTA);
			}
			else
			{
				// Horizontal wheel messages change sign!
				scrollAmount = new Vector(-Interop.WinApi.WheelDeltaFromWParam(msg.wParam) / (double)Interop.WinApi.WHEEL_DELTA, 0);
			}

			return _target.OnWheelEvent(new ScreenCoord(msg.hWnd,  pt), scrollAmount);
		}

		/// <summary>
		/// Handle a touch message
		/// </summary>
		/// <param name="pointerEvent">The event being handled</param>
		/// <param name="msg">The message structure</param>
		/// <returns>True if the message was handled</returns>
		bool DispatchPointerMessage(PointerEvent pointerEvent, ref Interop.WinApi.MSG msg)
		{
			var pointerId=Interop.WinApi.GetPointerId(msg.wParam);
			// Only touch pointers are handled here; pen and mouse pointers return false so default
			// processing still runs.
			if (!Interop.WinApi.GetPointerType(pointerId, out var pointerType) || pointerType != Interop.WinApi.PT_TOUCH)
			{
				return false;
			}
			if (!Interop.WinApi.GetPointerTouchInfo(pointerId, out var pointerTouchInfo))
				return false;

			Interop.WinApi.POINT pt = Interop.WinApi.PointFromLParam(msg.lParam);
			Interop.WinApi.ScreenToClient(msg.hWnd, ref pt);
			return _target.OnPointerEvent(pointerEvent, (int)pointerId, new ScreenCoord(msg.hWnd, pt));
		}

		/// <summary>
		/// Determines if a message is a keyboard message that should be dispatched to a WinInputDispatcher
		/// </summary>
		/// <param name="msg">The windows message ID</param>
		/// <returns>True if it's a keyboard message</returns>
		public static bool IsKeyboardMessage(UInt32 msg)
		{
			if (msg >= Interop.WinApi.WM_KEYFIRST && msg <= Interop.WinApi.WM_KEYLAST)
				return true;

			if (msg >= Interop.WinApi.WM_SYSKEYDOWN && msg <= Interop.WinApi.WM_SYSDEADCHAR)
				return true;

			return false;
		}

		/// <summary>
		/// Determines if a message is a mouse message that should be dispatched to a WinInputDispatcher
		/// </summary>
		/// <param name="msg">The windows message ID</param>
		/// <returns>True if it's a mouse message</returns>
		public static bool IsMouseMessage(UInt32 msg)
		{
			// WM_MOUSEFIRST .. WM_XBUTTONDBLCLK
			if (msg >= Interop.WinApi.WM_MOUSEFIRST && msg <= 0x020D)
				return true;

			if (msg >= Interop.WinApi.WM_NCMOUSEMOVE && msg<= Interop.WinApi.WM_NCMBUTTONDBLCLK)
				return true;

			return false;
		}

		/// <summary>
		/// Determine if a message is a mouse wheel message that must be dispatched to a WinInputDispatcher.
		/// </summary>
		/// <param name="msg">The windows message ID</param>
		/// <returns>True if it's a mouse wheel message</returns>
		public static bool IsMouseWheelMessage(UInt32 msg)
		{
			return msg == Interop.WinApi.WM_MOUSEWHEEL || msg == Interop.WinApi.WM_MOUSEHWHEEL;
		}

		public static bool IsPointerMessage(UInt32 msg)
		{
			// WM_POINTERUPDATE .. WM_POINTERLEAVE
			if (msg >= Interop.WinApi.WM_POINTERUPDATE && msg <= 0x024A)
				return true;

			// WM_NCPOINTERUPDATE .. WM_NCPOINTERUP
			if (msg >= 0x0241 && msg <= 0x0243)
				return true;

			return false;
		}


		/// <summary>
		/// Returns true if a given message is a "ending" message.
		/// </summary>
		/// <param name="message">The windows message ID</param>
		/// <returns>True if it's an ending message</returns>
		/// <remarks>
		/// MacOS terminology:  
		///   Beginning --> { Moved } --> Ended
		///   Beginning --> { Moved } --> Cancelled
		/// </remarks>
		public static bool IsCompletingMessage(UInt32 message)
		{
			switch (message)
			{
				case Interop.WinApi.WM_NCLBUTTONUP:
				case Interop.WinApi.WM_NCRBUTTONUP:
				case Interop.WinApi.WM_NCMBUTTONUP:
				case Interop.WinApi.WM_KEYUP:
				case Interop.WinApi.WM_SYSKEYUP:
				case Interop.WinApi.WM_LBUTTONUP:
				case Interop.WinApi.WM_RBUTTONUP:
				case Interop.WinApi.WM_MBUTTONUP:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Determine if a message is to be dispatched to a WinInputDispatcher
		/// </summary>
		/// <param name="msg">The windows message ID</param>
		/// <returns>True if it's a message to be dispatched</returns>
		public static bool IsInputMessage(UInt32 msg)
		{
			return IsMouseMessage(msg) || IsKeyboardMessage(msg) || IsPointerMessage(msg);
		}
	}
}
