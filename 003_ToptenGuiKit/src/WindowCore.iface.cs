using System;
using System.Runtime.InteropServices;
using Topten.GuiKit;
using Topten.GuiKit.Interop;
namespace Topten.GuiKit
{
	/// <summary>
	/// A windows subclass
	/// </summary>
    public abstract partial class WindowCore : IWindowCore, IWndProc
    {
		WeakSubclass _subClass;
        private protected IntPtr _handle;
		private protected bool _settingWindowPlacement;

		/// <summary>
		/// Performs the platform specific function of opening the window, ready
		/// to be placed on screen.
		/// </summary>
		private protected abstract void impl_Open();

		/// <summary>
		/// Platform specific initialization function.
		/// </summary>
		private protected void impl_WindowCore()
		{
		}

		/// <summary>
		/// A platform specific function to close the window and release native resources.
		/// </summary>
		/// <remarks>
		/// The base class impl_Close must be called AFTER doing any platform close work
		/// because impl_Close requires that the platform code destroy the window handle.
		/// </remarks>
        private protected virtual void impl_Close()
        {
			// The subclass destroys the native window, so the handle is cleared afterwards;
			// platform close work must run before this.
			_subClass.DestroyWindowSafe();
	        _handle = IntPtr.Zero;
        }

		/// <summary>
		/// Returns true if the window is enabled
		/// </summary>
		/// <returns>True if the window is enabled</returns>
		bool impl_GetEnabled()
		{
			return WinApi.IsWindowEnabled(Handle);
		}

		/// <summary>
		/// Returns the scale factor applicable to a window
		/// </summary>
		/// <returns>The scale factor applicable to the window</returns>
        double impl_GetWindowScale()
		{
			return DpiContext.ScaleForWindow(_handle);
		}

		/// <summary>
		/// Returns the DpiMode for the window
		/// </summary>
		/// <returns>The dpi mode for the window</returns>
		DpiMode impl_GetDpiMode()
		{
			// Is Window DPI mode explicitly selected?
			var dpiMode = SystemMetrics.DpiMode;
			if (dpiMode != DpiMode.Window)
				return dpiMode;

			// Determine from window
			unsafe
			{
				return DpiContext.ModeFromContext(WinApi.GetWindowDpiAwarenessContext(this.Handle));
			}
		}

		/// <summary>
		/// Returns the window handle
		/// </summary>
		/// <returns>The window handle</returns>
        IntPtr impl_GetHandle()
        {
			return _handle;
        }

		private protected void impl_SetHandle(IntPtr handle)
		{
			_handle = handle;
			// Subclassing is bound to the new handle, so this must be called once a native window
			// exists.
			_subClass = new WeakSubclass(this.Handle, this);
			// Menus and child windows are excluded from destruction, leaving the client view
			// window to be detached separately.
			_subClass.DontDestroyMenu = true;
			_subClass.DontDestroyChildWindows = true;
		}

		/// <summary>
		/// Sets the owner window
		/// </summary>
		/// <param name="w">The new owner</param>
		private protected virtual void impl_SetOwner(WindowCore w)
		{
			// If window not visible, just set the owner
			if (!WinApi.IsWindowVisible(this.Handle))
			{
				WinApi.SetWindowLongPtr(this.Handle, WinApi.GWL_HWNDPARENT, w==null ? IntPtr.Zero : w.Handle);
				return;
			}

			// Hide/show window to allow changing owner
			WinApi.ShowWindow(this.Handle, WinApi.SW_HIDE);
			WinApi.GetWindowPlacement(this.Handle, out var wp);
			WinApi.GetWindowRect(this.Handle, out var curPos);
			WinApi.SetWindowLongPtr(this.Handle, WinApi.GWL_HWNDPARENT, w==null ? IntPtr.Zero : w.Handle);
			// A zero-size pass followed by the saved normal position forces the window to refresh
			// its frame under the new owner.
			WinApi.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, 0, 0, WinApi.SWP_NOSENDCHANGING | WinApi.SWP_NOOWNERZORDER | WinApi.SWP_NOZORDER);
			WinApi.SetWindowPos(this.Handle, IntPtr.Zero, wp.rcNormalPosition.Left, wp.rcNormalPosition.Top, wp.rcNormalPosition.Width, wp.rcNormalPosition.Height, WinApi.SWP_NOSENDCHANGING | WinApi.SWP_NOZORDER);
			WinApi.SetWindowPlacement(this.Handle, ref wp);
			WinApi.ShowWindow(this.Handle, WinApi.SW_SHOW);

			// If the window has been minimized, and the owner was changed from
			// an owned owner to an unowned (and therefore visible) owner
			// the owned window will becoming a hanging window in the taskbar.
			// This work around fixes it.
			if (w!=null)
			{
				// An owner that is minimized, or this window hidden by minimization, is shown
				// without activation to prevent a stray taskbar entry.
				if (WinApi.IsIconic(w.Handle) || impl_IsHiddenByMinimize())
				{
					WinApi.ShowWindow(w.Handle, WinApi.SW_SHOWNOACTIVATE);
				}
			}

		}

		/// <summary>
		/// A function to check if the window is allowed to be hidden by
		/// by a minimization.  ie: if false, the window won't be hidden when its
		/// owner is minimized.  False by default.
		/// </summary>
		/// <returns>True if the window is hidden by a minimization</returns>
		private protected virtual bool impl_IsHiddenByMinimize()
		{
			return false;
		}

		/// <summary>
		/// Prepares the client view for rendering
		/// </summary>
		void impl_AttachClient()
		{
			// The GK client and window are at the same DPI scale, move
			// it into the client area of the platform window
			// and position
			DpiContext.SetParent(_client.Handle, this.Handle);
			// Rescaling happens right after reparenting, because the client now takes the DPI of
			// this window.
			_client.WindowDidChangeScale();

			impl_PositionChildWindows();
			WinApi.ShowWindow(_client.Handle, WinApi.SW_SHOWNORMAL);

			// Give keyboard focus to the GK client window
			if (WinApi.GetFocus() == this.Handle)
				WinApi.SetFocus(_client.Handle);
		}

		/// <summary>
		/// Position the client window
		/// </summary>
		private protected virtual void impl_PositionChildWindows()
		{
			if (_client!=null)
			{
				WinApi.GetClientRect(_handle, out var rcClient);
				// The client covers the whole client rectangle; any menu offset is not subtracted
				// here.
				WinApi.SetWindowPos(_client.Handle, IntPtr.Zero, rcClient.Left, rcClient.Top, rcClient.Width, rcClient.Height, 
				WinApi.SWP_NOZORDER);
			}
		}

		/// <summary>
		/// Detatches the client view from the window
		/// </summary>
		void impl_DetachClient()
		{
			// Hide it
			WinApi.ShowWindow(_client.Handle, WinApi.SW_HIDE);

			// Remove it from the window
			WinApi.SetParent(_client.Handle, WinApi.GetDesktopWindow());
		}

		/// <summary>
		/// Shows the window but does not give it keyboard focus
		/// </summary>
		void impl_Show()
		{
			// The window is shown without activation and painted at once, so it is visible before
			// the next message loop pass.
			WinApi.ShowWindow(this.Handle, WinApi.SW_SHOWNA);
			WinApi.UpdateWindow(this.Handle);
		}

		/// <summary>
		/// Hides the window
		/// </summary>
		void impl_Hide()
		{
			WinApi.ShowWindow(this.Handle, WinApi.SW_HIDE);
		}

		/// <summary>
		/// Gets the client size
		/// </summary>
		/// <returns>The current size</returns>
		Size impl_GetSize()
		{
			WinApi.GetClientRect(this.Handle, out var rcClient);

			// Adjust for menu bar (if any)
			var clientOffset = impl_GetClientOffsetPixels();
			// The reported size excludes the client offset; for example, a 600 pixel tall client
			// with a 20 pixel offset reports 580 pixels, converted to points.
			rcClient.Width -= clientOffset.X;
			rcClient.Height -= clientOffset.Y;

			return GeometryUtils.FromWin32(rcClient.Size, DpiScale);
		}

		/// <summary>
		/// Sets the window's size
		/// </summary>
		/// <param name="size">The new size</param>
		private protected void impl_SetSize(Size size)
		{
			var pos = GeometryUtils.ToWin32(size, DpiScale);

			WinApi.RECT rcClient = new WinApi.RECT(0, 0, pos.Width, pos.Height);
			// The window rectangle includes the non-client frame and menu bar, so the set size is
			// the client area in points.
			DpiContext.AdjustWindowRect(this.Handle, ref rcClient, WinApi.GetWindowLong(this.Handle, WinApi.GWL_STYLE), WinApi.GetMenu(this.Handle)!=IntPtr.Zero);

			// Adjust for menu bar (if any)
			var clientOffset = impl_GetClientOffsetPixels();
			rcClient.Width += clientOffset.X;
			rcClient.Height += clientOffset.Y;

			// If window is already the size we want, resize to something *slightly* different
			// to trigger a client update.  Otherwise aero snap can get into a position where 
			// view is wrong size
			WinApi.GetWindowRect(this.Handle, out var rcWindow);
			// When the size already matches, a one-pixel-larger resize goes out first with the
			// client unhooked, so positioning code skips it and the final resize still delivers a
			// real change.
			if (rcWindow.Width == rcClient.Width && rcWindow.Height==rcClient.Height)
			{
				// Temporarily unhook client
				var tempClient = _client;
				_client = null;

				WinApi.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, rcClient.Width+1, rcClient.Height+1, WinApi.SWP_NOZORDER | WinApi.SWP_NOMOVE | WinApi.SWP_NOACTIVATE | WinApi.SWP_NOSENDCHANGING);

				// Restore client
				_client = tempClient;
			}

			// Set the window size
			WinApi.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, rcClient.Width, rcClient.Height, WinApi.SWP_NOZORDER | WinApi.SWP_NOMOVE | WinApi.SWP_NOACTIVATE | WinApi.SWP_NOSENDCHANGING);
		}

		private protected bool impl_ClipCursor(bool confine)
		{
			if (!confine)
				return WinApi.ClipCursor(IntPtr.Zero);

			WinApi.GetWindowRect(this.Handle, out var r);

			// The cursor is confined to the window rectangle minus a 20 pixel inset on each side,
			// but only on axes wider than 40 pixels, so a small window is never collapsed to
			// nothing.
			if (r.Width > 40)
			{
				r.Left += 20;
				r.Width -= 40;
			}

			if (r.Height > 40)
			{
				r.Top += 20;
				r.Height -= 40;
			}

			return WinApi.ClipCursor(ref r);
		}

		IAnchorContainer impl_GetMonitorContainer()
		{
			return MonitorUtils.GetMonitorInfo(WinApi.MonitorFromWindow(this.Handle, WinApi.MONITOR_DEFAULTTONEAREST));
		}

		internal Rectangle impl_GetScreenPosition()
		{
			// Set DPI mode to system while doing this calculation
			using (DpiContext.EnterMode(DpiMode.System))
			{
				// Get the window size then convert from pixels to points
				// DPI sizing delta's will be ignored because we're in System mode
				return GetPositionRect();

				Rectangle GetPositionRect()
				{
					// A minimized or minimize-hidden window reports an empty rectangle rather than
					// its iconic position.
					if (WinApi.IsIconic(this.Handle) || impl_IsHiddenByMinimize())
						return Rectangle.Empty;

					WinApi.GetWindowRect(this.Handle, out var rc);
					Rectangle r = GeometryUtils.FromWin32(ClientPositionFromWindowPosition(rc), SystemMetrics.SystemDpiScale);
					// On Windows 7 and earlier the size is divided by the system DPI scale once
					// more to give points.
					if (WinApi.WindowsVersion <= WinApi.WindowsOSVersion.Windows7)
						r.Size /= SystemMetrics.SystemDpiScale;
					return r;
				}
			}
		}

		internal void impl_SetScreenPosition(Rectangle rect)
		{
			// Set position and size flags (in case called before windows is created)
			_positionSet = true;
			_sizeSet = true;

			// Convert rect from Points for outer monitor, to pixels
			var pixelRect = MonitorUtils.PointsToPixels(MonitorUtils.MonitorForPointRect(rect), rect);

            // Set DPI mode to Window while doing this calculation
            using (DpiContext.EnterMode(DpiMode.Window))
			{
				// Convert from client rect to window rect
				WinApi.RECT rc = WindowPositionFromClientPosition(pixelRect);

				// Set window position
				_settingWindowPlacement = true;
				WinApi.SetWindowPos(this.Handle, IntPtr.Zero, rc.Left, rc.Top, rc.Width, rc.Height, WinApi.SWP_NOZORDER | WinApi.SWP_NOACTIVATE | WinApi.SWP_NOSENDCHANGING);
				_settingWindowPlacement = false;
			}
		}

		/// <summary>
		/// Moves the cursor to a specific position
		/// </summary>
		/// <param name="pos">The new cursor position</param>
		void impl_SetCursorPosition(Vector pos)
		{
			CursorUtils.SetPosition(_handle, pos + GetClientOffset());
		}

		/// <summary>
		/// Gets the mouse position
		/// </summary>
		/// <returns>The mouse position</returns>
		Vector impl_GetCursorPosition()
		{
			// Cursor positions are relative to the client content, so the client offset is
			// removed; the setter adds it back.
			return CursorUtils.GetPosition(_handle) - GetClientOffset();
		}


		/// <summary>
		/// Convert coordinates in this window's client area coordinates to
		/// coordinates in the target window's client area coordinates
		/// </summary>
		/// <param name="targetWindow">The target window</param>
		/// <param name="point">The coordinates to convert</param>
		/// <returns>The converted coordinates</returns>
		Vector impl_ConvertCoordsTo(WindowCore targetWindow, Vector point)
		{
			// Conversion goes through screen coordinates, so the two windows may have different
			// scales or client offsets.
			var ptScreen = impl_WindowToScreen(point);
			return targetWindow.impl_ScreenToWindow(ptScreen);
		}

		/// <summary>
		/// Convert coordinates in this window's client area coordinates to
		/// coordinates in the target window's client area coordinates
		/// </summary>
		/// <param name="targetWindow">The target window</param>
		/// <param name="rect">The rectangle to convert</param>
		/// <returns>The converted coordinates</returns>
		Rectangle impl_ConvertCoordsTo(WindowCore targetWindow, Rectangle rect)
		{
			var rcScreen = impl_WindowToScreen(rect);
			return targetWindow.impl_ScreenToWindow(rcScreen);
		}

		/// <summary>
		/// Converts an window client area co-ordinate to screen co-ordinate
		/// </summary>
		/// <param name="pt">The point to convert</param>
		/// <returns>The converted point</returns>
		internal Vector impl_WindowToScreen(Vector pt)
		{
			return GeometryUtils.ClientToScreen(pt + GetClientOffset(), this.Handle);
		}

		/// <summary>
		/// Converts a screen coordinate to a window client area coordinate
		/// </summary>
		/// <param name="pt">The point to convert</param>
		/// <returns>The converted point</returns>
		internal Vector impl_ScreenToWindow(Vector pt)
		{
			return GeometryUtils.ScreenToClient(pt, this.Handle) - GetClientOffset();
		}

		/// <summary>
		/// Converts a client area of this window to screen coordinates
		/// </summary>
		/// <param name="rect">The rect to convert</param>
		/// <returns>The converted rect</returns>
		internal Rectangle impl_WindowToScreen(Rectangle rect)
		{
			return GeometryUtils.ClientToScreen(rect.Offset(GetClientOffset()), this.Handle);
		}

		/// <summary>
		/// Converts a screen co-ordinate rect to client area co-ordinate
		/// </summary>
		/// <param name="rect">The screen coordinate rect to convert</param>
		/// <returns>The converted rect</returns>
		internal Rectangle impl_ScreenToWindow(Rectangle rect)
		{
			return GeometryUtils.ScreenToClient(rect, this.Handle).Offset(-GetClientOffset());
		}

		/// <summary>
		/// Adjusts the client area to account for a menu bar (or other overhead)
		/// </summary>
		/// <returns>The client area offset</returns>
		private protected virtual VectorI impl_GetClientOffsetPixels()
		{
			return VectorI.Zero;
		}

		internal Vector GetClientOffset()
		{
			return DpiScale.ToPoints(impl_GetClientOffsetPixels());
		}

		/// <summary>
		/// Calculates the client area position given the window position
		/// </summary>
		/// <param name="rcWindow">The window position</param>
		/// <returns>The client area position</returns>
		internal WinApi.RECT ClientPositionFromWindowPosition(WinApi.RECT rcWindow)
		{
			// A 100 by 100 rectangle is adjusted to measure the frame: its left and top shift
			// become the frame's left and top insets, and anything past 100 on the right and
			// bottom is the far-side inset.
			WinApi.RECT frame = new WinApi.RECT(0, 0, 100, 100);
			DpiContext.AdjustWindowRect(this.Handle, ref frame, WinApi.GetWindowLong(this.Handle, WinApi.GWL_STYLE), WinApi.GetMenu(this.Handle)!=IntPtr.Zero);
			rcWindow.X -= frame.Left;
			rcWindow.Y -= frame.Top;
			rcWindow.Right -= (frame.Right - 100);
			rcWindow.Bottom -= (frame.Bottom - 100);

			// Take into account the menu offset
			var clientOffset = impl_GetClientOffsetPixels();
			rcWindow.Y += clientOffset.Y;
			rcWindow.X += clientOffset.X;

			return rcWindow;
		}

		/// <summary>
		/// Calculates the window position given the client area position
		/// </summary>
		/// <param name="rcWindow">The client area position</param>
		/// <returns>The window position</returns>
		internal WinApi.RECT WindowPositionFromClientPosition(WinApi.RECT rcWindow)
		{
			// The client offset is subtracted after the frame adjustment, mirroring the addition
			// in ClientPositionFromWindowPosition.
			DpiContext.AdjustWindowRect(this.Handle, ref rcWindow, WinApi.GetWindowLong(this.Handle, WinApi.GWL_STYLE), WinApi.GetMenu(this.Handle)!=IntPtr.Zero);

			// Take into account the menu offset
			var clientOffset = impl_GetClientOffsetPixels();
			rcWindow.Y -= clientOffset.Y;
			rcWindow.X -= clientOffset.X;

			return rcWindow;
		}


		/// <summary>
		/// Returns if a window belongs to us
		/// </summary>
		/// <param name="handle">The window to check</param>
		/// <returns>True if the window belongs to us.</returns>
		bool impl_IsSelfOrChild(IntPtr handle)
		{
            return handle == this.Handle || WinApi.IsChild(this.Handle, handle);
		}

		IntPtr IWndProc.WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
		{
			return WndProc(hWnd, msg, wParam, lParam);
		}

		/// <summary>
		/// Calculates a window frame to contain a client area of the specified size.
		/// </summary>
		/// <param name="clientSize">The client size (in pixels)</param>
		/// <returns>The adjusted window frame size</returns>
		internal WinApi.SIZE FrameSizeForClientSize(WinApi.SIZE clientSize)
		{
			var rc = new WinApi.RECT(0, 0, clientSize.Width, clientSize.Height);
            // The menu is excluded here, unlike the position conversions, so this size covers only
            // frame and client.
            DpiContext.AdjustWindowRect(this.Handle, ref rc, WinApi.GetWindowLong(this.Handle, WinApi.GWL_STYLE), false);
			return new WinApi.SIZE(rc.Width, rc.Height);
		}

		/// <summary>
		/// Calculates the client size from window frame size.
		/// </summary>
		/// <param name="frameSize">The frame size (in pixels)</param>
		/// <returns>The adjusted client size</returns>
		internal WinApi.SIZE ClientSizeForFrameSize(WinApi.SIZE frameSize)
		{
			var rc = new WinApi.RECT(0, 0, frameSize.Width, frameSize.Height);
            DpiContext.AdjustClientRect(this.Handle, ref rc, WinApi.GetWindowLong(this.Handle, WinApi.GWL_STYLE), false);
			return new WinApi.SIZE(rc.Width, rc.Height);
		}

		/// <summary>
		/// The main window event handler (native subclassed wndProc)
		/// </summary>
		private protected virtual IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case WinApi.WM_NCDESTROY:
                    // The handle is cleared as the native window is finally destroyed, so later
                    // calls see a zero handle.
                    _handle = IntPtr.Zero;
                    break;

                case WinApi.WM_ERASEBKGND:
                    // Returning zero skips background erasing; the client view covers the whole
                    // area.
                    return IntPtr.Zero;

				case WinApi.WM_WINDOWPOSCHANGING:
					// The proposed frame size is turned into a client size in points, passed to
					// OnConstrainSize, and written back only when it changed.
					var wp = (WinApi.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WinApi.WINDOWPOS));
					if ((wp.flags & WinApi.SWP_NOSIZE) == 0)
					{
						var size = GeometryUtils.FromWin32(ClientSizeForFrameSize(new WinApi.SIZE(wp.cx, wp.cy)), DpiScale);
						var constrainedSize = OnConstrainSize(size);
						if (constrainedSize!=size)
						{
							var frameSize = FrameSizeForClientSize(GeometryUtils.ToWin32(constrainedSize, DpiScale));
							wp.cx = frameSize.Width;
							wp.cy = frameSize.Height;
							Marshal.StructureToPtr(wp, lParam, true);
						}
					}
					break;

				case WinApi.WM_WINDOWPOSCHANGED:
					OnPositionChanged();
					break;

				case WinApi.WM_SIZE:
					impl_PositionChildWindows();
					break;

				// Windows 10
				case WinApi.WM_DPICHANGED:
					if (DpiContext.IsWindowDpiAware(this.Handle))
					{
						_client?.WindowDidChangeScale();
						OnScaleChanged();

						var changeInfo = MarshalStruct.FromPointer<WinApi.RECT>(lParam);
						if (!_settingWindowPlacement)
						{
							WinApi.SetWindowPos(Handle, IntPtr.Zero, changeInfo.Left, changeInfo.Top, changeInfo.Width, changeInfo.Height, WinApi.SWP_NOZORDER | WinApi.SWP_NOACTIVATE | WinApi.SWP_NOSENDCHANGING);
						}
					}
					break;

            }
            // Every message, including handled ones, is still passed to the default procedure
            // except background erasing.
            return _subClass.DefWndProc(hWnd, msg, wParam, lParam);
        }

		/// <summary>
		/// A flag controlling whether the window's content should be rescaled when the DPI changes.
		/// </summary>
		public bool ShouldRescaleWithContent { get; set; } = true;

    }
}
