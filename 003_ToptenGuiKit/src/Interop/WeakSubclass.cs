using System;
using System.Collections.Generic;

namespace Topten.GuiKit.Interop
{
    /// <summary>
    /// Subclasses a native window, passing its messages to a target that is held weakly.
    /// </summary>
    /// <remarks>
    /// The subclass keeps itself (and so its window procedure delegate) alive until the window
    /// is destroyed, but doesn't keep the target alive. Once the target has been collected,
    /// messages go straight to the original window procedure.
    /// </remarks>
    class WeakSubclass
    {
        public WeakSubclass(IntPtr hWnd, IWndProc target)
        {
            _hWnd = hWnd;
            _target = new WeakReference(target);
            _wndProc = WndProc;
            _oldWndProc = WinApi.SetWindowLongPtr(hWnd, WinApi.GWLP_WNDPROC, _wndProc);
            lock (_live)
                _live.Add(this);
        }

        // Live subclasses, rooted until their window is destroyed
        static HashSet<WeakSubclass> _live = new HashSet<WeakSubclass>();

        IntPtr _hWnd;
        WeakReference _target;
        WinApi.WNDPROC _wndProc;
        IntPtr _oldWndProc;

        /// <summary>
        /// When set, the window's menu is detached before the window is destroyed
        /// </summary>
        public bool DontDestroyMenu { get; set; }

        /// <summary>
        /// When set, the window's child windows are moved to the parking station before the
        /// window is destroyed
        /// </summary>
        public bool DontDestroyChildWindows { get; set; }

        /// <summary>
        /// Calls the original window procedure
        /// </summary>
        public IntPtr DefWndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            return WinApi.CallWindowProc(_oldWndProc, hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// Destroys the window (unless it's already gone)
        /// </summary>
        public void DestroyWindowSafe()
        {
            var hWnd = _hWnd;
            if (hWnd == IntPtr.Zero || !IsWindow(hWnd))
                return;

            if (DontDestroyMenu)
                SetMenu(hWnd, IntPtr.Zero);

            if (DontDestroyChildWindows)
            {
                var station = ParkedWindow.GetParkingStation(true).Handle;
                var child = WinApi.GetWindow(hWnd, WinApi.GW_CHILD);
                while (child != IntPtr.Zero)
                {
                    var next = WinApi.GetWindow(child, (uint)GetWindow_Cmd.GW_HWNDNEXT);
                    WinApi.SetParent(child, station);
                    child = next;
                }
            }

            WinApi.DestroyWindow(hWnd);
        }

        IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            IntPtr ret = IntPtr.Zero;
            var target = (IWndProc)_target.Target;
            // An exception must not escape into the native frames: the toolkit handles it as its message loop does
            try
            {
                if (target != null)
                    ret = target.WndProc(hWnd, msg, wParam, lParam);
                else
                    ret = DefWndProc(hWnd, msg, wParam, lParam);
            }
            catch (Exception x) when (!Application.ExceptionFilter(x))
            {
            }

            // The window is gone, unhook and let the subclass go
            if (msg == WinMsgs.WM_NCDESTROY)
            {
                WinApi.SetWindowLongPtr(hWnd, WinApi.GWLP_WNDPROC, _oldWndProc);
                _hWnd = IntPtr.Zero;
                lock (_live)
                    _live.Remove(this);
            }

            return ret;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool IsWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool SetMenu(IntPtr hWnd, IntPtr hMenu);
    }
}
