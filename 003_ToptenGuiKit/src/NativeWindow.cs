using System;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// A Win32 window that isn't a GuiKit window (eg: a hidden message window), its messages
    /// passing through WndProc
    /// </summary>
    public class NativeWindow : IWndProc, IDisposable
    {
        WeakSubclass _subClass;

        /// <summary>
        /// The window's handle (zero once the window is destroyed)
        /// </summary>
        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Takes a window's messages through WndProc
        /// </summary>
        protected void Attach(IntPtr hWnd)
        {
            Handle = hWnd;
            _subClass = new WeakSubclass(hWnd, this);
        }

        /// <summary>
        /// Handles a message; the default passes it to the window's own procedure
        /// </summary>
        public virtual IntPtr WndProc(uint message, IntPtr wParam, IntPtr lParam)
        {
            return _subClass.DefWndProc(Handle, message, wParam, lParam);
        }

        IntPtr IWndProc.WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            var result = WndProc(msg, wParam, lParam);
            if (msg == WinApi.WM_NCDESTROY)
            {
                Handle = IntPtr.Zero;
                _subClass = null;
            }
            return result;
        }

        /// <summary>
        /// Destroys the window
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (Handle != IntPtr.Zero)
                _subClass.DestroyWindowSafe();
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
