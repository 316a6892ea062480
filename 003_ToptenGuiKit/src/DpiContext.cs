/*
 * Wraps the Win32 DPI-awareness calls so the rest of the toolkit can ask which DPI mode applies to
 * the current thread or to a window, switch the thread's mode temporarily, and size or reparent
 * windows with the right DPI. Every switching or querying path first checks SystemMetrics.DpiMode:
 * only when the process runs per-window (Window) is the thread or window context consulted;
 * otherwise the process-wide mode is the answer and no switch is made. Temporary switches are
 * returned as IDisposable objects meant for a using block, which put back the previous thread
 * context on Dispose.
 */
using System;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    public static class DpiContext
    {
        /// <summary>
        /// Scope object for a thread DPI switch: the constructor applies the new context and keeps
        /// the one it replaced, and Dispose puts that one back.
        /// </summary>
        private class DpiModeRestore : IDisposable
        {
            /// <summary>
            /// Previous thread context as returned by the set call; zero means the set did not take
            /// effect, so Dispose leaves the thread alone.
            /// </summary>
            private nint _oldContext;

            public DpiModeRestore(nint newContext)
            {
                _oldContext = WinApi.SetThreadDpiAwarenessContext(newContext);
            }

            public DpiModeRestore(WinApi.DPI_AWARENESS_CONTEXT newContext)
            {
                _oldContext = WinApi.SetThreadDpiAwarenessContext(newContext);
            }

            public void Dispose()
            {
                if (_oldContext != IntPtr.Zero)
                {
                    WinApi.SetThreadDpiAwarenessContext(_oldContext);
                }
            }
        }

        private static DpiMode impl_GetCurrent()
        {
            // If we're not per-window aware, that's the answer
            if (SystemMetrics.DpiMode != DpiMode.Window)
                return SystemMetrics.DpiMode;

            // Get the current context
            return ModeFromContext(WinApi.GetThreadDpiAwarenessContext());
        }

        /// <summary>
        /// Returns null outside per-window mode; a using block over null does nothing, so callers
        /// need no separate check.
        /// </summary>
        private static IDisposable? impl_EnterMode(DpiMode mode)
        {
            if (SystemMetrics.DpiMode != DpiMode.Window)
                return null;

            return new DpiModeRestore(ContextFromMode(mode));
        }

        /// <summary>
        /// Copies the awareness context of the given window onto the current thread, so code run
        /// inside the scope measures the way that window does.
        /// </summary>
        private static IDisposable? impl_EnterModeForWindow(nint handle)
        {
            if (SystemMetrics.DpiMode != DpiMode.Window)
                return null;

            return new DpiModeRestore(WinApi.GetWindowDpiAwarenessContext(handle));
        }

        private static DpiMode impl_ModeOfWindow(nint hWnd)
        {
            // If we're not per-monitor aware, that's the answer
            if (SystemMetrics.DpiMode != DpiMode.Window)
                return SystemMetrics.DpiMode;

            // Get the dpi mode of the specified window
            return ModeFromContext(WinApi.GetWindowDpiAwarenessContext(hWnd));
        }


        /// <summary>
        /// Collapses a context handle to its awareness level, so both per-monitor contexts map to
        /// Window; any other level throws.
        /// </summary>
        internal static DpiMode ModeFromContext(nint context)
        {
            // Get the underlying awareness level (there are more contexts than awareness levels)
            switch (WinApi.GetAwarenessFromDpiAwarenessContext(context))
            {
                case WinApi.DPI_AWARENESS.PER_MONITOR_AWARE:
                    return DpiMode.Window;

                case WinApi.DPI_AWARENESS.SYSTEM_AWARE:
                    return DpiMode.System;

                case WinApi.DPI_AWARENESS.UNAWARE:
                    return DpiMode.Standard;
            }

            throw new InvalidOperationException("Unexpected invalid dpi awareness mode");
        }

        /// <summary>
        /// Window maps to the V2 per-monitor context; a mode outside the three listed throws.
        /// </summary>
        private static WinApi.DPI_AWARENESS_CONTEXT ContextFromMode(DpiMode mode)
        {
            switch (mode)
            {
                case DpiMode.Window:
                    return WinApi.DPI_AWARENESS_CONTEXT.PER_MONITOR_AWARE_V2;

                case DpiMode.System:
                    return WinApi.DPI_AWARENESS_CONTEXT.SYSTEM_AWARE;

                case DpiMode.Standard:
                    return WinApi.DPI_AWARENESS_CONTEXT.UNAWARE;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// True only for per-monitor awareness; system-aware and unaware windows return false and
        /// so take the non-DPI paths below.
        /// </summary>
        internal static bool IsWindowDpiAware(nint hWnd)
        {
            return WinApi.GetAwarenessFromDpiAwarenessContext(WinApi.GetWindowDpiAwarenessContext(hWnd)) == WinApi.DPI_AWARENESS.PER_MONITOR_AWARE;
        }

        /// <summary>
        /// Per-monitor windows get frame sizes computed for their own DPI; the others use the plain
        /// call, which works from the system's metrics.
        /// </summary>
        internal static bool AdjustWindowRect(nint hWnd, ref WinApi.RECT lpRect, uint dwStyle, bool bMenu)
        {
            if (IsWindowDpiAware(hWnd))
            {
                int iDPI = WinApi.GetDpiForWindow(hWnd);
                return WinApi.AdjustWindowRectExForDpi(ref lpRect, dwStyle, bMenu, 0, iDPI);
            }
            else
            {
                return WinApi.AdjustWindowRect(ref lpRect, dwStyle, bMenu);
            }
        }

        /// <summary>
        /// Starts the rectangle at the origin so its final size is the client size plus the frame.
        /// The result of the inner call is not checked.
        /// </summary>
        internal static WinApi.SIZE AdjustWindowRect(nint hWnd, WinApi.SIZE size, uint dwStyle, bool bMenu)
        {
            WinApi.RECT rect = new WinApi.RECT(0, 0, size.Width, size.Height);
            AdjustWindowRect(hWnd, ref rect, dwStyle, bMenu);
            return rect.Size;
        }

        /// <summary>
        /// Same split as AdjustWindowRect: metrics are scaled to the window's DPI only when the
        /// window is per-monitor aware.
        /// </summary>
        internal static int GetSystemMetrics(nint hWnd, int smIndex)
        {
            if (IsWindowDpiAware(hWnd))
            {
                return WinApi.GetSystemMetricsForDpi(smIndex, WinApi.GetDpiForWindow(hWnd));
            }
            else
            {
                return WinApi.GetSystemMetrics(smIndex);
            }
        }

        /// <summary>
        /// Measures the frame on a sample 100,100–300,300 rectangle and removes those margins from
        /// lpRect. If the adjusted sample is 92,69,308,308, lpRect gains 8 on the left, 31 on top
        /// and loses 8 on the right and bottom, turning a window rectangle into a client rectangle.
        /// It returns true whatever the adjust call reports.
        /// </summary>
        internal static bool AdjustClientRect(nint hWnd, ref WinApi.RECT lpRect, uint dwStyle, bool bMenu)
        {
            WinApi.RECT rect = new(100, 100, 300, 300);
            WinApi.RECT rc = rect;
            AdjustWindowRect(hWnd, ref rc, dwStyle, bMenu);

            lpRect.Left -= rc.Left - rect.Left;
            lpRect.Right += rect.Right - rc.Right;
            lpRect.Top -= rc.Top - rect.Top;
            lpRect.Bottom += rect.Bottom - rc.Bottom;
            return true;
        }

        /// <summary>
        /// 96 DPI is scale 1.0, so a per-monitor window at 144 DPI gives 1.5; system mode uses the
        /// system-wide scale and unaware mode is always 1.0.
        /// </summary>
        internal static double ScaleForWindow(nint Handle)
        {
            if (SystemMetrics.DpiMode == DpiMode.Window)
            {
                return WinApi.GetDpiForWindow(Handle) / 96.0;
            }
            else if (SystemMetrics.DpiMode == DpiMode.System)
            {
                return SystemMetrics.SystemDpiScale;
            }
            else
            {
                return 1.0;
            }
        }

        // This fixes a bug with SetParent where WM_DPICHANGED_BEFOREPARENT and WM_DPICHANGED_AFTERPARENT
        // messages are not sent to the child window.  Thanks Microsoft!
        private static void SendChildDpiChangedMessages(nint hWnd, uint msg)
        {
            // First process children
            for (nint childHwnd = WinApi.GetWindow(hWnd, (uint)GetWindow_Cmd.GW_CHILD); childHwnd != IntPtr.Zero; childHwnd = WinApi.GetWindow(childHwnd, (uint)GetWindow_Cmd.GW_HWNDNEXT))
            {
                // Recursion walks the first child and then each sibling, so every descendant is
                // messaged before its parent: a post-order pass over the whole subtree.
                SendChildDpiChangedMessages(childHwnd, msg);
            }

            // Send message to this window
            WinApi.SendMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);
        }

        internal static void SetParent(nint hWndChild, nint hWndNewParent)
        {
            if (SystemMetrics.DpiMode == DpiMode.Window)
            {
                // Both DPIs are read before reparenting, since afterwards the child may already
                // report the new parent's DPI and the difference could not be seen.
                int iDpiChild = WinApi.GetDpiForWindow(hWndChild);
                int iDpiNewParent = WinApi.GetDpiForWindow(hWndNewParent);
                WinApi.SetParent(hWndChild, hWndNewParent);

                if (iDpiChild != iDpiNewParent)
                {
                    // The BEFOREPARENT pass covers the whole subtree before any window gets
                    // AFTERPARENT, so no window sees the second message before all have seen the
                    // first.
                    SendChildDpiChangedMessages(hWndChild, (uint)WindowMessages.WM_DPICHANGED_BEFOREPARENT);
                    SendChildDpiChangedMessages(hWndChild, (uint)WindowMessages.WM_DPICHANGED_AFTERPARENT);
                }
            }
            else
            {
                WinApi.SetParent(hWndChild, hWndNewParent);
            }
        }

        /// <summary> 
        /// Gets the current thread's DPI mode (hint).
        /// </summary>
        /// <remarks>
        /// Microsoft's docs say that you can set thread local DPI mode on Windows 10 v1607 (Build 14393), 
        /// but at least on Windows 19045 (Win 10 Pro 22H2), I couldn't get it to work.
        /// </remarks>
        public static DpiMode Current => impl_GetCurrent();

        /// <summary>
        /// Enters the process-wide mode, which in per-window mode sets the thread to the
        /// per-monitor V2 context.
        /// </summary>
        public static IDisposable? Enter()
        {
            return EnterMode(SystemMetrics.DpiMode);
        }

        public static IDisposable? EnterMode(DpiMode mode)
        {
            return impl_EnterMode(mode);
        }

        /// <summary>
        /// Tweak the thread local dpi mode to match that of a specified window
        /// </summary>
        /// <param name="handle">The window to match</param>
        public static IDisposable? EnterModeForWindow(nint handle)
        {
            return impl_EnterModeForWindow(handle);
        }

        /// <summary> 
        /// Gets the dpi mode of a window
        /// </summary>
        public static DpiMode ModeOfWindow(nint handle)
        {
            return impl_ModeOfWindow(handle);
        }
    }
}
