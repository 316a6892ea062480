using System;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// Base class for a toolkit-internal native window (message-only helpers, parked windows)
    /// whose messages are handled by overriding WndProc.
    /// </summary>
    class NativeWindow : IWndProc, IDisposable
    {
        IntPtr _handle;
        WeakSubclass _subClass;

        /// <summary>
        /// The native window handle
        /// </summary>
        public IntPtr Handle => _handle;

        /// <summary>
        /// Takes over a window, routing its messages to WndProc
        /// </summary>
        public void Attach(IntPtr hWnd)
        {
            _handle = hWnd;
            _subClass = new WeakSubclass(hWnd, this);
        }

        /// <summary>
        /// Handles a message; the base implementation does the default processing
        /// </summary>
        public virtual IntPtr WndProc(uint message, IntPtr wParam, IntPtr lParam)
        {
            return _subClass.DefWndProc(_handle, message, wParam, lParam);
        }

        // Routes a message to the window's handler
        private protected virtual IntPtr DispatchMessage(uint message, IntPtr wParam, IntPtr lParam)
        {
            return WndProc(message, wParam, lParam);
        }

        IntPtr IWndProc.WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            var ret = DispatchMessage(msg, wParam, lParam);
            if (msg == WinMsgs.WM_NCDESTROY)
            {
                _handle = IntPtr.Zero;
                _subClass = null;
            }
            return ret;
        }

        /// <summary>
        /// Destroys the window
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Destroys the window
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            _subClass?.DestroyWindowSafe();
        }
    }
}
