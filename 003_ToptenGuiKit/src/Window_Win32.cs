/*
 * Win32 side of Window: it creates the native window, maps window state, full screen, placement,
 * icons and style flags onto Win32 calls, and handles the window's messages in WndProc. A state
 * requested before the window opens is held in _pendingWindowState and _showCommand, and impl_Open
 * turns it into one ShowWindow call. While in full screen, _preFullScreenState holds the original
 * styles and placement; leaving full screen restores them and then clears it. Key messages pass
 * through PreTranslateMessage in a fixed order: first the view tree, then shortcut key matching
 * against the command target, then OnUnhandledPreviewKeyEvent. Static counters disable the other
 * top-level windows while one window is disabled, and enable them again once the nesting count
 * returns to zero.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// Represents an application window with support for custom behavior, appearance, and user interaction.
    /// </summary>
    public partial class Window : WindowCore, IProvideCommandTarget
    {
        /// <summary>
        /// Called from the constructor. Field initializers have already run, so Resizeable and
        /// CanMinimize hold their defaults here, and the sizing, maximize and minimize boxes are
        /// all included. The public setters later toggle these bits on the live window through
        /// impl_SetResizeable and impl_SetCanMinimize.
        /// </summary>
        void impl_Window()
        {
            // Make sure initial DPI is set
            SystemMetrics.impl_InitDefaultDpiMode();

            // The style bits come from both the Win32 constants and the dialog style values
            // commented below. The sizing and box bits are the same ones that impl_SetResizeable
            // and impl_SetCanMinimize later clear and set.
            UInt32 flags =
                WinApi.WS_POPUP |
                WinApi.WS_BORDER |
                WinApi.WS_DLGFRAME |
                (Resizeable ? WinApi.WS_SIZEBOX : 0) |
                (Resizeable ? WinApi.WS_MAXIMIZEBOX : 0) |
                (CanMinimize ? WinApi.WS_MINIMIZEBOX : 0) |
                WinApi.WS_CLIPCHILDREN |
                WinApi.WS_SYSMENU |
                0x0004 |    // DS_3DLOOK
                0x0080      // DS_MODALFRAME
            ;
            // WS_EX_CONTROLPARENT lets dialog keyboard navigation, such as Tab, reach into child
            // windows of this window.
            UInt32 exstyle = WinApi.WS_EX_DLGMODALFRAME | WinApi.WS_EX_WINDOWEDGE | WinApi.WS_EX_CONTROLPARENT;

            // Create the window
            using (DpiContext.EnterMode(DpiMode.Window))
            {
                // The handle is created inside a DpiMode.Window context, so the window gets
                // per-window DPI behavior. The 800x100 rectangle is only a starting size.
                // OnWillOpen later sizes the window to its content or to 640x480, and positions it
                // unless a placement has already set the position.
                impl_SetHandle(WinApi.CreateWindowEx(
                    exstyle,
                    "#32770",
                    "",
                    flags,
                    100,
                    100,
                    800,
                    100,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero));
            }
        }

        /// <summary>
        /// The ShowWindow command that impl_Open uses. impl_SetPlacement stores the placement's
        /// show state here when the window isn't open yet. impl_Open may then replace it from
        /// _pendingWindowState, or set it to zero to hide the window instead of minimizing it.
        /// </summary>
        int _showCommand = WinApi.SW_SHOWNORMAL;
        /// <summary>
        /// True while the window is hidden instead of minimized because of HideWhenMinimized. Such
        /// a window isn't iconic, so impl_GetWindowState and impl_Activate check this flag as well
        /// as IsIconic.
        /// </summary>
        bool _hiddenByMinimize;

        static Window impl_GetActive()
        {
            // FromHandle returns null when the active HWND isn't one of the tracked windows, for
            // example a window from another toolkit.
            return FromHandle(WinApi.GetActiveWindow());
        }

        WindowState impl_GetWindowState()
        {
            // Not open yet?
            if (!IsOpen)
            {
                // Before the window opens, the getter reports what a caller asked for (or Normal),
                // because the native window has no meaningful state yet.
                if (!_pendingWindowState.HasValue)
                    return GuiKit.WindowState.Normal;
                return _pendingWindowState.Value;
            }

            // Minimized?
            if (WinApi.IsIconic(Handle) || _hiddenByMinimize)
                return GuiKit.WindowState.Minimized;

            if (WinApi.IsZoomed(Handle))
                return GuiKit.WindowState.Maximized;

            return GuiKit.WindowState.Normal;
        }

        /// <summary>
        /// Before open, the value is only recorded, and impl_Open converts it into a show command.
        /// A pending Restore leaves _showCommand unchanged, because the switch in impl_Open has no
        /// case for it.
        /// </summary>
        void impl_SetWindowState(WindowState value)
        {
            if (!IsOpen)
            {
                _pendingWindowState = value;
                return;
            }

            switch (value)
            {
                case WindowState.Restore:
                    {
                        // _restoreToMaximized is set by impl_Open when a maximized window was
                        // opened minimized. It is cleared after this one use, so later restores
                        // return to the normal rectangle.
                        WinApi.ShowWindow(Handle, _restoreToMaximized ? WinApi.SW_SHOWMAXIMIZED : WinApi.SW_RESTORE);
                        _restoreToMaximized = false;
                        break;
                    }

                case WindowState.Normal:
                    {
                        WinApi.ShowWindow(Handle, WinApi.SW_SHOWNORMAL);
                        break;
                    }

                case WindowState.Minimized:
                    {
                        WinApi.ShowWindow(Handle, WinApi.SW_SHOWMINIMIZED);
                        break;
                    }

                case WindowState.Maximized:
                    {
                        WinApi.ShowWindow(Handle, WinApi.SW_SHOWMAXIMIZED);
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs from OnWillOpen only when no position was set by Placement. It clamps the current
        /// screen rectangle to the size limits and centers it on the owner or on the primary
        /// monitor. It reads Size before the move and applies it again afterwards, clamped, so the
        /// window ends with the size it had before being positioned.
        /// </summary>
        void impl_SetInitialPosition()
        {
            // Get the normal screen position
            var p = impl_GetScreenPosition();
            bool centerOnOwner = false;

            // An owned window is centered on its owner's screen rectangle. An unowned window uses
            // the center of the primary monitor's screen bounds.
            if (_owner != null)
            {
                // Get owners position
                var owner_screenpos = _owner.impl_GetScreenPosition();

                // Size the window to the content, but no larger than the owner
                p.Size = ApplySizeLimits(p.Size);

                // Center on owning window
                p.Center = _owner.impl_GetScreenPosition().Center;

                // Only owned windows get the extra message sent after positioning.
                centerOnOwner = true;
            }
            else
            {
                // Size the window to the content, but no larger than the owner
                p.Size = ApplySizeLimits(p.Size);

                // Move to center of the screen
                var monitor = MonitorUtils.GetMonitorInfo(MonitorUtils.PrimaryMonitor);
                p.Center = monitor.ScreenBounds.Center;
            }

            var prevSize = Size;
            impl_SetScreenPosition(p);

            if (centerOnOwner)
            {
                WinApi.SendMessage(Handle, 0x0402, IntPtr.Zero, IntPtr.Zero);
            }

            // Resize back to original size
            Size = ApplySizeLimits(prevSize);
        }


        /// <summary>
        /// _fullscreen is written by impl_SetFullScreen and by impl_SetPlacement. The public
        /// FullScreen getter also requires the window to be resizeable.
        /// </summary>
        bool impl_GetFullScreen() => _fullscreen;

        /// <summary>
        /// The styles and placement are saved before any of them are changed, because leaving full
        /// screen writes back exactly these saved values. The window then covers rcMonitor, the
        /// whole monitor rectangle, of the monitor nearest the window.
        /// </summary>
        void impl_EnterFullScreen(WinApi.WINDOWPLACEMENT wp)
        {
            // Remember the current window state
            _preFullScreenState = new PreFullScreenState()
            {
                placement = wp,
                style = WinApi.GetWindowLong(Handle, WinApi.GWL_STYLE),
                exStyle = WinApi.GetWindowLong(Handle, WinApi.GWL_EXSTYLE),
            };

            // Remove frame and border
            WinApi.SetWindowLong(Handle, WinApi.GWL_STYLE, _preFullScreenState.style & ~(
                WinApi.WS_CAPTION |
                WinApi.WS_THICKFRAME |
                WinApi.WS_BORDER |
            0));

            // Removed frame etc flags from extended style
            WinApi.SetWindowLong(Handle, WinApi.GWL_EXSTYLE, _preFullScreenState.exStyle & ~(
                WinApi.WS_EX_WINDOWEDGE |
                WinApi.WS_EX_CLIENTEDGE |
                WinApi.WS_EX_STATICEDGE |
                WinApi.WS_EX_DLGMODALFRAME |
            0));

            // The client gets WS_BORDER. In full screen, impl_PositionChildWindows places the
            // client one pixel beyond each edge, so a one-pixel border falls outside the parent's
            // client area. The client's original style is saved for restoring.
            if (_client != null)
            {
                // Also update the client window's style
                _preFullScreenState.clientStyle = WinApi.GetWindowLong(_client.Handle, WinApi.GWL_STYLE);
                WinApi.SetWindowLong(_client.Handle, WinApi.GWL_STYLE, _preFullScreenState.clientStyle | WinApi.WS_BORDER);
            }

            // Find out what monitor we're on, and get it's rect
            var hMon = WinApi.MonitorFromWindow(Handle, WinApi.MONITOR_DEFAULTTONEAREST);
            var mi = new WinApi.MONITORINFO();
            // GetMonitorInfo requires cbSize to be set to the structure size before the call.
            mi.cbSize = Marshal.SizeOf<WinApi.MONITORINFO>();
            WinApi.GetMonitorInfo(hMon, ref mi);

            // Position it
            uint flags = WinApi.SWP_NOACTIVATE | WinApi.SWP_NOZORDER | WinApi.SWP_FRAMECHANGED;

            // SWP_FRAMECHANGED makes Windows recompute the non-client area after the style bits
            // above are removed.
            WinApi.SetWindowPos(Handle, IntPtr.Zero,
                mi.rcMonitor.Left, mi.rcMonitor.Top,
                mi.rcMonitor.Width, mi.rcMonitor.Height,
                flags);
        }

        /// <summary>
        /// The flag is set first, so impl_GetFullScreen already reports the new value while the
        /// change is applied. Leaving full screen reads _preFullScreenState, which only entering
        /// full screen fills. The FullScreen setter returns early when the value is unchanged, so a
        /// leave always follows an enter.
        /// </summary>
        void impl_SetFullScreen(bool value)
        {
            _fullscreen = value;

            WinApi.WINDOWPLACEMENT wp = default;
            if (value)
            {
                wp.length = Marshal.SizeOf(typeof(WinApi.WINDOWPLACEMENT));
                WinApi.GetWindowPlacement(Handle, out wp);
                impl_EnterFullScreen(wp);
            }
            else
            {
                if (_client != null)
                {
                    // Restore the client window's style
                    WinApi.SetWindowLong(_client.Handle, WinApi.GWL_STYLE, _preFullScreenState.clientStyle | WinApi.WS_VISIBLE);
                }

                // Restore the style and exstyle
                WinApi.SetWindowLong(Handle, WinApi.GWL_STYLE, _preFullScreenState.style | WinApi.WS_VISIBLE);
                // WS_VISIBLE is ORed into the restored style so the window stays shown even if the
                // saved style lacked it.
                WinApi.SetWindowLong(Handle, WinApi.GWL_EXSTYLE, _preFullScreenState.exStyle);

                // Restore position
                if (_preFullScreenState.placement.showCmd == 0)
                    _preFullScreenState.placement.showCmd = 1;
                // A stored showCmd of 0 is replaced by 1 (SW_SHOWNORMAL) just above.
                // impl_SetPlacement sets showCmd to 0 when it runs before the window opens, and
                // restoring that value as it is would hide the window.
                WinApi.SetWindowPlacement(Handle, ref _preFullScreenState.placement);

                uint flags = WinApi.SWP_NOACTIVATE | WinApi.SWP_NOZORDER | WinApi.SWP_FRAMECHANGED;
                // For a maximized restore, SetWindowPlacement has already given the window its
                // maximized geometry, so only the frame change is applied. Otherwise
                // rcNormalPosition is applied again along with the frame change.
                if (_preFullScreenState.placement.showCmd == WinApi.SW_SHOWMAXIMIZED)
                {
                    flags |= WinApi.SWP_NOSIZE | WinApi.SWP_NOMOVE;
                }

                WinApi.SetWindowPos(Handle, IntPtr.Zero,
                    _preFullScreenState.placement.rcNormalPosition.Left, _preFullScreenState.placement.rcNormalPosition.Top,
                    _preFullScreenState.placement.rcNormalPosition.Width, _preFullScreenState.placement.rcNormalPosition.Height,
                    flags
                    );

                // null marks that the window is not in full screen; impl_GetPlacement and the
                // restore path depend on this.
                _preFullScreenState = null;
            }

            // impl_SetPlacement sets _settingWindowPlacement and resets the same DWM attribute
            // itself at its end, so the reset here is skipped in that case.
            if (!_settingWindowPlacement)
            {
                // Apparently we still need to do a full desktop composition refresh 
                // to force the background to black after entering/leaving full screen
                WinApi.DwmSetWindowAttribute<int>(_handle, WinApi.DWMWINDOWATTRIBUTE.DWMWA_TRANSITIONS_FORCEDISABLED, 0);
            }
        }

        /// <summary>
        /// Runs after Activate has opened the window, cleared Hidden and undone any user hide. It
        /// first shows again any modeless windows hidden by ShowModelessWindows(false), then
        /// restores a minimized or hidden-by-minimize window, and finally makes it active.
        /// </summary>
        void impl_Activate()
        {
            ShowModelessWindows(true);

            // Restore from minimized...
            if (WinApi.IsIconic(Handle) || _hiddenByMinimize)
            {
                // SW_RESTORE both shows a hidden window and un-minimizes an iconic one, so it
                // serves both cases; afterwards the hide flag no longer applies.
                WinApi.ShowWindow(Handle, WinApi.SW_RESTORE);
                _hiddenByMinimize = false;
            }

            // Activate it
            WinApi.SetActiveWindow(Handle);
        }

        /// <summary>
        /// BringToFront calls Activate first, so the window is already shown and active inside the
        /// application when it is moved to the foreground.
        /// </summary>
        void impl_BringToFront()
        {
            // Bring to front
            WinApi.SetForegroundWindow(Handle);
        }

        /// <summary>
        /// Finds the Window instance that wraps a given HWND handle.
        /// </summary>
        /// <param name="handle">The window handle (HWND) to search for.</param>
        /// <returns>
        /// The <see cref="Window"/> instance that corresponds to the specified handle,
        /// or <c>null</c> if no match is found.
        /// </returns>
        /// <remarks>
        /// This method enumerates all currently tracked <see cref="Window"/> instances
        /// in <see cref="_allWindows"/> and compares their handles
        /// to the provided value.
        /// </remarks>
        internal static Window FromHandle(IntPtr handle) => _allWindows.FirstOrDefault(x => x.Handle == handle);

        /// <summary>
        /// Exposes the hide-when-minimized flag to the base class.
        /// </summary>
        private protected override bool impl_IsHiddenByMinimize()
        {
            return _hiddenByMinimize;
        }

        void impl_SetTitle(string value)
        {
            WinApi.SetWindowText(Handle, value);
        }

        void impl_SetIcon(Assembly assembly, string resourceName)
        {
            // LoadImage with LR_LOADFROMFILE takes a file path, so the resource bytes are first
            // copied to a temporary file.
            string filename = Path.GetTempFileName();
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (var fs = System.IO.File.Create(filename))
                {
                    stream.CopyTo(fs);
                }
            }


            // The same 64x64 icon handle is used for both the big and the small icon.
            var hIcon = WinApi.LoadImage(IntPtr.Zero, filename, WinApi.IMAGE_ICON, 64, 64, WinApi.LR_LOADFROMFILE);
            WinApi.SendMessage(Handle, WinApi.WM_SETICON, WinApi.ICON_BIG, hIcon);
            WinApi.SendMessage(Handle, WinApi.WM_SETICON, WinApi.ICON_SMALL, hIcon);

            try
            {
                // The temporary file is deleted after the icon has been loaded; a failure to
                // delete it is ignored.
                File.Delete(filename);
            }
            catch
            {
            }
        }

        void impl_SetResizeable(bool value)
        {
            var style = WinApi.GetWindowLong(Handle, WinApi.GWL_STYLE);
            // Both bits are cleared and then set again together, so the maximize box always
            // matches the sizing border.
            style &= ~(WinApi.WS_SIZEBOX | WinApi.WS_MAXIMIZEBOX);
            style |= value ? (WinApi.WS_SIZEBOX | WinApi.WS_MAXIMIZEBOX) : 0;
            WinApi.SetWindowLong(Handle, WinApi.GWL_STYLE, style);
        }

        void impl_SetHasCloseButton(bool value)
        {
            if (value)
            {
                // Only the Close item of the system menu is changed: it is enabled, or disabled
                // and grayed.
                WinApi.EnableMenuItem(WinApi.GetSystemMenu(Handle, false), WinApi.SC_CLOSE, WinApi.MF_ENABLED);
            }
            else
            {
                WinApi.EnableMenuItem(WinApi.GetSystemMenu(Handle, false), WinApi.SC_CLOSE, WinApi.MF_DISABLED | WinApi.MF_GRAYED);
            }
        }
        void impl_SetCanMinimize(bool value)
        {
            // The caller passes false for owned windows (see CanMinimize and OnOwnerChanged), so
            // owned windows never get a minimize box.
            var style = WinApi.GetWindowLong(Handle, WinApi.GWL_STYLE);
            style &= ~(WinApi.WS_MINIMIZEBOX);
            style |= value ? (WinApi.WS_MINIMIZEBOX) : 0;
            WinApi.SetWindowLong(Handle, WinApi.GWL_STYLE, style);
        }

        /// <summary>
        /// Returns the window placement and full-screen state (platform-specific).
        /// </summary>
        FramePlacement impl_GetPlacement()
        {
            // Runs in System DPI mode, and rcNormalPosition is converted from pixels with
            // SystemDpiScale. The Placement string therefore stores values that don't depend on
            // per-monitor scaling.
            using (DpiContext.EnterMode(DpiMode.System))
            {
                // Get placement info
                WinApi.WINDOWPLACEMENT wp;
                // In full screen the live placement would be the monitor rectangle. The saved
                // pre-full-screen placement is read instead, so a stored Placement records the
                // window's normal rectangle.
                if (_preFullScreenState != null)
                {
                    // If in full screen save the restore parameters instead
                    wp = _preFullScreenState.placement;
                }
                else
                {
                    wp.length = Marshal.SizeOf(typeof(WinApi.WINDOWPLACEMENT));
                    WinApi.GetWindowPlacement(Handle, out wp);
                }

                // Get frame
                var placement = new FramePlacement();

                // Normal position
                placement.frame = wp.rcNormalPosition.FromWin32(SystemMetrics.SystemDpiScale);

                // Maximized
                placement.maximized = wp.showCmd == WinApi.SW_MAXIMIZE;
                // This uses the public FullScreen getter, so a window that isn't resizeable always
                // reports false here.
                placement.fullscreen = FullScreen;

                return placement;
            }
        }

        /// <summary>
        /// Applies window placement and full-screen state (platform-specific).
        /// </summary>
        void impl_SetPlacement(FramePlacement p)
        {
            // DWM transitions are turned off while the window is repositioned and turned back on
            // at the end. The current placement is read first, so fields this method doesn't set
            // keep their values.
            using (DpiContext.EnterMode(DpiMode.System))
            {
                // Disable DWM transitions while repositioning
                WinApi.DwmSetWindowAttribute<int>(_handle, WinApi.DWMWINDOWATTRIBUTE.DWMWA_TRANSITIONS_FORCEDISABLED, 1);

                // Get existing values
                WinApi.WINDOWPLACEMENT wp;
                wp.length = Marshal.SizeOf(typeof(WinApi.WINDOWPLACEMENT));
                WinApi.GetWindowPlacement(Handle, out wp);

                // Set position
                if (Resizeable)
                {
                    // Resizeable windows use the whole rect
                    wp.rcNormalPosition = p.frame.ToWin32(SystemMetrics.SystemDpiScale);
                }
                else
                {
                    // Other windows resize to content
                    int cx = wp.rcNormalPosition.Right - wp.rcNormalPosition.Left;
                    // A window that isn't resizeable keeps its current pixel size, cx by cy; only
                    // its top-left corner follows the stored frame.
                    int cy = wp.rcNormalPosition.Bottom - wp.rcNormalPosition.Top;

                    // But they still follow the top left position set by the user
                    wp.rcNormalPosition.Left = (int)Math.Round((ScaleFactor)p.frame.Left * SystemMetrics.SystemDpiScale);
                    wp.rcNormalPosition.Top = (int)Math.Round((ScaleFactor)p.frame.Top * SystemMetrics.SystemDpiScale);
                    // For example, Left 100 at a system scale of 1.5 gives 150 px, and with cx 400
                    // the Right edge becomes 550.
                    wp.rcNormalPosition.Right = wp.rcNormalPosition.Left + cx;
                    wp.rcNormalPosition.Bottom = wp.rcNormalPosition.Top + cy;
                }

                // Set window state
                wp.showCmd = p.maximized ? WinApi.SW_SHOWMAXIMIZED : WinApi.SW_SHOWNORMAL;

                // If not open yet, can't set the window state yet so
                // delay it until after showing the window
                if (!IsOpen)
                {
                    // The show state is moved into _showCommand and showCmd is set to 0, so
                    // SetWindowPlacement only records the rectangle. impl_Open shows the window
                    // with the stored command, unless a pending WindowState replaces it.
                    _showCommand = wp.showCmd;
                    wp.showCmd = 0;
                }

                // Apply it
                _settingWindowPlacement = true;
                // There are three cases. Already in full screen: the saved placement is replaced,
                // so leaving full screen returns to the new rectangle, and FullScreen then leaves
                // or stays. Entering full screen: the flag is set directly and the new placement
                // becomes the saved one. Otherwise: the placement is applied as is.
                if (_fullscreen)
                {
                    _preFullScreenState.placement = wp;
                    FullScreen = p.fullscreen;
                }
                else if (p.fullscreen)
                {
                    _fullscreen = true;
                    impl_EnterFullScreen(wp);
                }
                else
                {
                    WinApi.SetWindowPlacement(Handle, ref wp);
                }

                // While the flag is set, WndProc swallows WM_WINDOWPOSCHANGING and skips the size
                // limits from WM_GETMINMAXINFO. impl_SetFullScreen also skips its own DWM reset.
                _settingWindowPlacement = false;

                // Reposition on screen
                impl_RepositionOnScreen();

                // Re-enable DWM transitions
                WinApi.DwmSetWindowAttribute<int>(_handle, WinApi.DWMWINDOWATTRIBUTE.DWMWA_TRANSITIONS_FORCEDISABLED, 0);
            }
        }

        /// <summary>
        /// Empty here: the size limits are applied in WndProc on each WM_GETMINMAXINFO, which reads
        /// resolvedMinimumSize and resolvedMaximumSize every time.
        /// </summary>
        void impl_SetMinimumSize()
        {
        }

        /// <summary>
        /// Empty for the same reason as impl_SetMinimumSize.
        /// </summary>
        void impl_SetMaximumSize()
        {
        }

        /// <summary>
        /// The client view fills the parent's client rectangle. In full screen it extends one pixel
        /// beyond every edge, for example 1920x1080 becomes -1,-1 with a size of 1922x1082.
        /// </summary>
        private protected override void impl_PositionChildWindows()
        {
            WinApi.GetClientRect(_handle, out var rc);
            if (_client != null)
            {
                if (_fullscreen)
                {
                    WinApi.SetWindowPos(_client.Handle, IntPtr.Zero, rc.Left - 1, rc.Top - 1, rc.Width + 2, rc.Height + 2,
                        WinApi.SWP_NOZORDER);
                }
                else
                {
                    WinApi.SetWindowPos(_client.Handle, IntPtr.Zero, rc.Left, rc.Top, rc.Width, rc.Height,
                        WinApi.SWP_NOZORDER);
                }
            }
        }

        void impl_SetMenu(Menu menu)
        {
        }

        /// <summary>
        /// Empty here: PreTranslateMessage reads the ShortcutKeys property directly on every key
        /// message.
        /// </summary>
        void impl_SetShortcutKeys()
        {
        }

        void impl_InvokeClose()
        {
            // The message is posted, not sent, so the close runs later through WndProc's WM_CLOSE
            // handling. That handling calls OnClose, which checks CanClose.
            WinApi.PostMessage(Handle, WinApi.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }
        /// <summary>
        /// A pending Maximized, Minimized or Normal state overrides any show command stored by
        /// impl_SetPlacement. Example: a placement stored as maximized sets SW_SHOWMAXIMIZED, then
        /// WindowState = Minimized before open sets _restoreToMaximized, so a later restore shows
        /// the window maximized.
        /// </summary>
        private protected override void impl_Open()
        {
            // Get the show window command
            if (_pendingWindowState.HasValue)
            {
                switch (_pendingWindowState.Value)
                {
                    case GuiKit.WindowState.Maximized:
                        _showCommand = WinApi.SW_SHOWMAXIMIZED;
                        break;

                    case GuiKit.WindowState.Minimized:
                        if (_showCommand == WinApi.SW_SHOWMAXIMIZED)
                        {
                            // This will ensure window is restored to maximized
                            // next time it's shown.
                            _restoreToMaximized = true;
                        }
                        _showCommand = WinApi.SW_SHOWMINIMIZED;
                        break;

                    case GuiKit.WindowState.Normal:
                        _showCommand = WinApi.SW_SHOWNORMAL;
                        break;
                }
            }
            // Clearing the pending state makes impl_GetWindowState query the real window from now
            // on.
            _pendingWindowState = null;

            // Hide instead of minimizing if requested
            _hiddenByMinimize = false;
            // With HideWhenMinimized set, the command becomes 0 (SW_HIDE), and the window counts
            // as minimized through _hiddenByMinimize.
            if (_showCommand == WinApi.SW_SHOWMINIMIZED && _hideWhenMinimized)
            {
                // Don't show minimized
                _showCommand = 0;
                _hiddenByMinimize = true;
            }

            // Show the window
            if (!this.Hidden)
                WinApi.ShowWindow(Handle, _showCommand);

            // Reposition on screen (matters now that window size may have changed)
            impl_RepositionOnScreen();

            // Update the client
            WinApi.UpdateWindow(Handle);
        }

        /// <summary>
        /// An empty hook here. It is called after the window is shown and after a placement is
        /// applied, when the window's size may have changed.
        /// </summary>
        private protected virtual void impl_RepositionOnScreen()
        {

        }

        /// <summary>
        /// Retrieves the handle of the keyboard focus window that was active
        /// immediately before this window gained focus.
        /// </summary>
        /// <remarks>
        /// The value is recorded in <see cref="WndProc"/> when
        /// <c>WM_ACTIVATE</c> reports the window as being deactivated
        /// (low word of <c>wParam</c> is 0) and the current focus is captured via
        /// <see cref="WinApi.GetFocus"/>.
        ///<br/><br/>
        /// When accessed, the method first checks whether this window is still
        /// the active top-level window using <see cref="WinApi.GetActiveWindow"/>.
        /// If it is, it returns the current focus handle directly so that any
        /// in-window focus change that may not have generated a
        /// <c>WM_ACTIVATE</c> event is reflected.
        /// Otherwise, the previously stored handle (<see cref="_lastFocus"/>)
        /// is returned.
        /// </remarks>
        internal IntPtr LastFocusedHandle
        {
            get
            {
                var activeHwnd = WinApi.GetActiveWindow();
                if (activeHwnd == this.Handle)
                    return WinApi.GetFocus();

                return _lastFocus;
            }
        }

        private protected override VectorI impl_GetClientOffsetPixels()
        {
            // Already using pixel-based measurements
            return VectorI.Zero;
        }


        /// <summary>
        /// Cases that return early skip base.WndProc; every other message reaches base.WndProc at
        /// the end.
        /// </summary>
        private protected override IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case WinApi.WM_WINDOWPOSCHANGING:
                    // During impl_SetPlacement, position-changing messages are answered with 0
                    // here and never reach base.WndProc.
                    if (_settingWindowPlacement)
                        return IntPtr.Zero;
                    break;

                // Hide window if minimized and HideWhenMinimized enabled
                case WinApi.WM_WINDOWPOSCHANGED:
                    // This runs after every position change. If the window has just been minimized
                    // it is hidden, and once it is visible again the hide flag is cleared.
                    if (HideWhenMinimized)
                    {
                        if (WinApi.IsIconic(Handle))
                        {
                            _hiddenByMinimize = true;
                            WinApi.ShowWindow(Handle, WinApi.SW_HIDE);
                        }
                        else if (WinApi.IsWindowVisible(Handle))
                        {
                            _hiddenByMinimize = false;
                        }
                    }

                    break;
                case WinApi.WM_ACTIVATE:
                    {
                        // base.WndProc runs first and its result is returned. A low word of wParam
                        // that isn't zero means activation; zero means deactivation.
                        var r = base.WndProc(hWnd, msg, wParam, lParam);

                        // When activated, remember top level window handle
                        // When deactivated, remember focused control in this window
                        if (((long)wParam & 0xFFFF) != 0)
                        {
                            _lastActiveWindow = Handle;
                        }
                        else
                        {
                            _lastFocus = WinApi.GetFocus();
                        }

                        // Broadcast?
                        if (((long)wParam & 0xFFFF) != 0)
                        {
                            OnActivate();

                            // On activation, focus goes to the client unless it is already on the
                            // client or one of its descendants. For example, focus left on a child
                            // of the client stays where it is.
                            if (_client != null && WinApi.IsWindowVisible(_handle))
                            {
                                var setfocushwnd = WinApi.GetFocus();
                                if (setfocushwnd == IntPtr.Zero || (setfocushwnd != _client.Handle && !WinApi.IsChild(_client.Handle, setfocushwnd)))
                                {
                                    WinApi.SetFocus(_client.Handle);
                                }
                            }
                        }
                        else
                        {
                            OnDeactivate();
                        }

                        // A partly typed shortcut sequence is dropped on every activation change,
                        // so its keys can't carry over between windows.
                        CancelKeySequence();
                        return r;
                    }


                case WinApi.WM_CLOSE:
                    // OnClose checks CanClose, then either ends the modal session with false or
                    // closes the window; the message still goes on to base.WndProc.
                    OnClose();
                    break;

                case WinApi.WM_GETMINMAXINFO:
                    // The minimum and maximum track sizes come from the resolved limits, which are
                    // null for windows that aren't resizeable. Returning 0 marks the message as
                    // handled. The limits are skipped while a placement is being applied, so a
                    // restored rectangle isn't clamped.
                    if (!_settingWindowPlacement)
                    {
                        var mmi = MarshalStruct.FromPointer<WinApi.MINMAXINFO>(lParam);
                        ApplyMiniMaxMetric(ref mmi.ptMinTrackSize, resolvedMinimumSize);
                        ApplyMiniMaxMetric(ref mmi.ptMaxTrackSize, resolvedMaximumSize);
                        MarshalStruct.ToPointer<WinApi.MINMAXINFO>(mmi, lParam, true);

                        return IntPtr.Zero;
                    }
                    break;

                case WinApi.WM_SETFOCUS:
                    if (_client != null)
                    {
                        // Focus given to the frame is passed on to the client view.
                        WinApi.SetFocus(_client.Handle);
                    }
                    break;

                case WinApi.WM_ENABLE:
                    // wParam 0 means this window is being disabled, for example while a modal
                    // window runs. The other top-level windows are disabled or enabled along with
                    // it through the nesting count.
                    if (wParam == IntPtr.Zero)
                    {
                        // About to be disabled, disable all top level windows
                        // excluding this window
                        DisableTopLevelWindows(this);
                    }
                    else
                    {
                        EnableTopLevelWindows();
                    }
                    break;

                case WinApi.WM_SYSCOMMAND:
                    switch ((uint)wParam)
                    {
                        case WinApi.SC_RESTORE:
                            // Consumes the restore command and shows the window maximized when it
                            // was opened minimized from a maximized placement; the flag applies
                            // once.
                            if (_restoreToMaximized)
                            {
                                _restoreToMaximized = false;
                                WinApi.ShowWindow(Handle, WinApi.SW_SHOWMAXIMIZED);
                                return IntPtr.Zero;
                            }
                            break;

                        // Block screen saver and monitor power-off while display suspend is prevented
                        case WinApi.SC_SCREENSAVE:
                        case WinApi.SC_MONITORPOWER:
                            if (PowerControl.impl_PreventDisplaySuspend())
                                return IntPtr.Zero;
                            break;
                    }
                    break;
                case WinApi.WM_POWERBROADCAST:
                    switch ((int)wParam)
                    {
                        case WinApi.PBT_APMQUERYSUSPENDFAILED:
                            break;

                        case WinApi.PBT_APMQUERYSTANDBYFAILED:
                            break;

                        case WinApi.PBT_APMQUERYSUSPEND:
                        case WinApi.PBT_APMQUERYSTANDBY:
                            // Refusing the suspend or standby query with BROADCAST_QUERY_DENY
                            // blocks the power change while PowerControl asks for it.
                            if (PowerControl.ShouldPreventPowerSuspend())
                                return WinApi.BROADCAST_QUERY_DENY;
                            break;


                        case WinApi.PBT_APMSUSPEND:
                        case WinApi.PBT_APMSTANDBY:
                            // Only the first window in AllWindows forwards power events, so each
                            // PowerControl is notified once per event, not once per window.
                            if (AllWindows.FirstOrDefault() == this)
                            {
                                PowerControl._all.ForEach(x => x.on_PowerSuspend());
                            }
                            break;

                        case WinApi.PBT_APMRESUMECRITICAL:
                        case WinApi.PBT_APMRESUMESUSPEND:
                        case WinApi.PBT_APMRESUMESTANDBY:
                        case WinApi.PBT_APMRESUMEAUTOMATIC:
                            if (AllWindows.FirstOrDefault() == this)
                            {
                                PowerControl._all.ForEach(x => x.on_PowerResume());
                            }
                            break;
                    }
                    break;

                case WinApi.WM_QUERYENDSESSION:
                    // Only the first tracked window answers for the application. It returns 1 to
                    // allow the session to end and 0 to refuse; every other window allows it.
                    if (AllWindows.FirstOrDefault() == this)
                    {
                        return Application.CanClose() ? 1 : 0;
                    }
                    return 1;

                case WinApi.WM_ENDSESSION:
                    // A wParam that isn't zero means the session really is ending; again only the
                    // first tracked window acts.
                    if (wParam != IntPtr.Zero && AllWindows.FirstOrDefault() == this)
                    {
                        // Forced quit, quit... at least our instance
                        Application.CloseAndQuit();
                    }
                    break;
            }

            return base.WndProc(hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// Turns a client size in DIPs into an outer window size in pixels for WM_GETMINMAXINFO.
        /// For example, a 400x300 minimum at scale 1.5 gives a 600x450 client, which is then
        /// enlarged by the frame for the current style and menu. An axis that isn't finite keeps
        /// the system's value.
        /// </summary>
        void ApplyMiniMaxMetric(ref WinApi.POINT point, Size? size)
        {
            // No size?
            if (!size.HasValue)
                return;

            var scaleFactor = DpiScale;
            var sizePx = scaleFactor.ToPixels(size.Value);

            // Adjust to requested client rect size
            var rc = DpiContext.AdjustWindowRect(
                        Handle,
                        GeometryUtils.ToWin32(sizePx),
                        WinApi.GetWindowLong(Handle, WinApi.GWL_STYLE),
                        WinApi.GetMenu(Handle) != IntPtr.Zero);

            // Now convert the outer rect size to an inner client rect size
            var clientExtras = impl_GetClientOffsetPixels();

            // The client offset is zero in this class, so the size from AdjustWindowRect is used
            // unchanged unless a derived class changes the offset.
            rc.Width += clientExtras.X;
            rc.Height += clientExtras.Y;

            // Set it
            if (DimMath.IsFinite(sizePx.Width))
                point.X = rc.Width;
            if (DimMath.IsFinite(sizePx.Height))
                point.Y = rc.Height;
        }

        private protected virtual bool ShouldDisableOwner()
        {
            return true;
        }


        /// <summary>
        /// Nesting depth of DisableTopLevelWindows calls; the windows are enabled again only when
        /// it returns to zero.
        /// </summary>
        private static int _topLevelDisableCount = 0;
        /// <summary>
        /// The windows that the outermost disable call actually disabled, so that exactly these are
        /// enabled again.
        /// </summary>
        private static List<Window> _disabledTopLevelWindows;
        /// <summary>
        /// EnableWindow sends WM_ENABLE to each window, and WndProc answers that by calling back
        /// into these methods. This guard stops that recursion.
        /// </summary>
        private static bool _inTopLevelWindowOp = false;

        // State for pending shortcut key sequence
        private ShortcutKeys.SequenceState _keySequenceContext;

        /// <summary>
        /// Gets the tokens of any pending shortcut-key sequence that's currently consuming key events.
        /// </summary>
        protected int[] PendingKeySequenceTokens => _keySequenceContext?.matchedTokens ?? Array.Empty<int>();


        /// <summary>
        /// Gets the display string for any pending shortcut key sequence that's currently consuming key events.
        /// </summary>
        protected string PendingKeySequenceDisplay => _keySequenceContext == null ? null : ShortcutKey.FormatTokensDisplay(_keySequenceContext.matchedTokens);

        /// <summary>
        /// Called when the pending key sequence state changes
        /// </summary>
        protected virtual void OnPendingKeySequenceChanged()
        {
        }

        /// <summary>
        /// Cancels any pending key sequence
        /// </summary>
        public void CancelKeySequence()
        {
            // Subclasses are notified only when a sequence was really pending.
            if (_keySequenceContext != null)
            {
                _keySequenceContext = null;
                OnPendingKeySequenceChanged();
            }
        }



        /// <summary>
        /// Gives the message loop access to the private protected virtual PreTranslateMessage.
        /// </summary>
        internal bool CallPreTranslateMessage(ref WinApi.MSG msg, Key key)
        {
            return PreTranslateMessage(ref msg, key);
        }
        /// <summary>
        /// Returns true when the message has been swallowed. Key messages pass through three stages
        /// in order: the view tree, then the shortcut key matcher, then OnUnhandledPreviewKeyEvent.
        /// Mouse wheel messages are passed on in notches.
        /// </summary>
        private protected virtual bool PreTranslateMessage(ref WinApi.MSG msg, Key key)
        {
            switch (msg.message)
            {
                case WinApi.WM_ENTERIDLE:
                    Application.on_EnterIdle();
                    break;

                case WinApi.WM_KEYDOWN:
                case WinApi.WM_KEYUP:
                case WinApi.WM_CHAR:
                case WinApi.WM_SYSKEYDOWN:
                case WinApi.WM_SYSKEYUP:
                case WinApi.WM_SYSCHAR:
                    if (key != null)
                    {
                        // See if this keystroke cancels or matches any shortcut keys
                        if (_keySequenceContext == null)
                        {
                            // The view tree is asked only when no sequence is pending, so the
                            // follow-up keys of a chord go straight to the matcher.
                            if (OnPreviewKeyEvent(key) || key.IsCancelled)
                            {
                                // Cancel any pending key sequence
                                CancelKeySequence();

                                // Keystroke has been swallowed, exit
                                return true;
                            }
                        }

                        bool hadKeySequenceContext = _keySequenceContext != null;
                        var shortcutKeyMatch = this.ShortcutKeys?.FindMatch(key, GetShortcutKeyContext(), ref _keySequenceContext);
                        // Subclasses are notified when a pending sequence ended, and also after
                        // every key that leaves a sequence pending, since each such key may add to
                        // the matched tokens.
                        if ((hadKeySequenceContext && _keySequenceContext == null) || (_keySequenceContext != null))
                        {
                            OnPendingKeySequenceChanged();
                        }

                        if (shortcutKeyMatch != null)
                        {
                            // Only the parameterless GetCommandTarget is used here, not the
                            // overload that takes an id.
                            var ct = GetCommandTarget();
                            if (ct != null)
                            {
                                var state = ct.GetCommandState(shortcutKeyMatch.id);
                                // A command that is supported but disabled still swallows the key
                                // without running. An unsupported command, or no command target,
                                // lets the key fall through to OnUnhandledPreviewKeyEvent.
                                if (state.HasFlag(CommandState.Supported))
                                {
                                    if (!state.HasFlag(CommandState.Disabled))
                                    {
                                        ct.ExecuteCommand(shortcutKeyMatch.id, null);
                                    }

                                    // Swallow the message
                                    return true;
                                }
                            }
                        }

                        return OnUnhandledPreviewKeyEvent(key);
                    }
                    break;

                case WinApi.WM_MOUSEWHEEL:
                    // The raw delta is divided by WHEEL_DELTA to give notches: 240 gives 2.0 and
                    // -120 gives -1.0. Vertical wheel movement goes into Y.
                    return OnPreviewMouseWheel(new Vector(0, (double)(WinApi.WheelDeltaFromWParam(msg.wParam) / ((double)WinApi.WHEEL_DELTA))));

                case WinApi.WM_MOUSEHWHEEL:
                    // Horizontal wheel movement goes into X.
                    return OnPreviewMouseWheel(new Vector((double)(WinApi.WheelDeltaFromWParam(msg.wParam) / ((double)WinApi.WHEEL_DELTA)), 0));
            }

            return false;
        }

        internal bool CallPreTranslateGlobalMessage(ref WinApi.MSG msg, Key key)
        {
            return PreTranslateGlobalMessage(ref msg, key);
        }

        private protected virtual bool PreTranslateGlobalMessage(ref WinApi.MSG msg, Key key)
        {
            // Global key messages are only offered to OnPreviewGlobalKeyEvent; there is no
            // shortcut matching at this stage.
            if (key != null && OnPreviewGlobalKeyEvent(key))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Only the outermost call disables anything: the enabled, visible windows other than
        /// forModalWindow. Example: two nested modal windows raise the count to 1 and then 2; the
        /// first EnableTopLevelWindows brings it to 1 and does nothing, and the second enables the
        /// saved list again.
        /// </summary>
        internal static void DisableTopLevelWindows(Window forModalWindow)
        {
            if (_inTopLevelWindowOp)
                return;

            _topLevelDisableCount++;
            if (_topLevelDisableCount > 1)
                return;

            _disabledTopLevelWindows = AllWindows.Where(x =>
                x != forModalWindow &&
                WinApi.IsWindowEnabled(x.Handle) &&
                WinApi.IsWindowVisible(x.Handle)).ToList();
            _inTopLevelWindowOp = true;
            foreach (var win in _disabledTopLevelWindows)
            {
                WinApi.EnableWindow(win.Handle, false);
            }
            _inTopLevelWindowOp = false;
        }

        internal static void EnableTopLevelWindows()
        {
            if (_inTopLevelWindowOp)
                return;

            // An enable call without a matching disable is ignored while the count is zero.
            if (_topLevelDisableCount == 0)
                return;

            _topLevelDisableCount--;
            if (_topLevelDisableCount > 0)
                return;

            if (_disabledTopLevelWindows != null)
            {
                _inTopLevelWindowOp = true;
                foreach (var win in _disabledTopLevelWindows)
                {
                    WinApi.EnableWindow(win.Handle, true);
                }
                _inTopLevelWindowOp = false;
                _disabledTopLevelWindows = null;
            }
        }



        void impl_SetTopMost()
        {
            if (this.Handle != IntPtr.Zero)
            {
                // SWP_NOMOVE and SWP_NOSIZE change only the z-order band, topmost or not, and
                // leave position and size as they are.
                WinApi.SetWindowPos(
                    Handle,
                    _topMost ? WinApi.HWND_TOPMOST : WinApi.HWND_NOTOPMOST,
                    0, 0, 0, 0,
                    WinApi.SWP_NOMOVE | WinApi.SWP_NOSIZE);
            }
        }

        void impl_SetIcon(bool large, IntPtr hIcon)
        {
            // The icon handle is sent to the window as either the big or the small icon.
            WinApi.SendMessage(Handle, WinApi.WM_SETICON, large ? WinApi.ICON_BIG : WinApi.ICON_SMALL, hIcon);
        }

        void impl_SetIcon(Image icon)
        {
            // A null image clears both icons. Otherwise the large icon is made at the SM_CXICON
            // size and the small one at the SM_CYSMICON size.
            if (icon == null)
            {
                impl_SetIcon(true, IntPtr.Zero);
                impl_SetIcon(false, IntPtr.Zero);
            }
            else
            {
                impl_SetIcon(true, icon.AsHIcon(WinApi.GetSystemMetrics(WinApi.SM_CXICON)));
                impl_SetIcon(false, icon.AsHIcon(WinApi.GetSystemMetrics(WinApi.SM_CYSMICON)));
            }
        }

        void impl_SetIcon(string iconfile)
        {
            if (iconfile == null)
            {
                impl_SetIcon(true, IntPtr.Zero);
                impl_SetIcon(false, IntPtr.Zero);
            }
            else
            {
                // A single 64x64 load from the file is used for both the big and the small icon; a
                // null filename clears both icons instead.
                var hIcon = WinApi.LoadImage(IntPtr.Zero, iconfile, WinApi.IMAGE_ICON, 64, 64, WinApi.LR_LOADFROMFILE);
                WinApi.SendMessage(Handle, WinApi.WM_SETICON, WinApi.ICON_BIG, hIcon);
                WinApi.SendMessage(Handle, WinApi.WM_SETICON, WinApi.ICON_SMALL, hIcon);
            }
        }

        /// <summary>
        /// The setting applies at once. Turning it on while the window is minimized hides the
        /// window; turning it off while the window is hidden this way shows it minimized again.
        /// </summary>
        void impl_SetHideWhenMinimized(bool value)
        {
            if (value)
            {
                if (WinApi.IsIconic(Handle))
                {
                    WinApi.ShowWindow(Handle, WinApi.SW_HIDE);
                    _hiddenByMinimize = true;
                }
            }
            else
            {
                if (_hiddenByMinimize)
                {
                    WinApi.ShowWindow(Handle, WinApi.SW_SHOWMINIMIZED);
                    _hiddenByMinimize = false;
                }
            }
        }

        /// <summary>
        /// WM_CANCELMODE is sent to the frame and then to the client view, so a capture or drag in
        /// either one is ended.
        /// </summary>
        void impl_CancelMode()
        {
            // Cancel the mode of the window itself & client view (this will cancel drag operation, slider dragging etc)
            WinApi.SendMessage(Handle, WinApi.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
            if (_client != null)
                WinApi.SendMessage(_client.Handle, WinApi.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
        }


    }
}
