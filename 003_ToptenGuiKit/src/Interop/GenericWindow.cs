using System;

namespace Topten.GuiKit.Interop
{
    // Generic Win32 window
    internal class GenericWindow
    {
        static WinApi.WNDCLASS _wndClass;
        // Regsiter the window class (in a static constructor)
        static GenericWindow()
        {
            _wndClass = new WinApi.WNDCLASS();
            _wndClass.style = WinApi.CS_DBLCLKS | WinApi.CS_VREDRAW | WinApi.CS_HREDRAW;
            // Messages go straight to DefWindowProc, so windows of this class have no behaviour of
            // their own.
            _wndClass.lpfnWndProc = WinApi.DefWindowProc;
            _wndClass.lpszClassName = win32ClassName;
            // With a null background brush the class never erases the background, so painting must
            // cover the whole client area.
            unsafe { _wndClass.hbrBackground = new IntPtr(null); }
            _wndClass.hCursor = WinApi.LoadCursor(IntPtr.Zero, 32512 /*IDC_ARROW*/);
            WinApi.RegisterClass(ref _wndClass);
        }

        // Name of the win32 window class
        const string win32ClassName = "GuiKit.Window";

        // String describing the window class used for a toplevel window.
        internal static string ClassName
        {
            get { return win32ClassName; }
        }

        // Constructor
        public GenericWindow()
        {
        }
    }
}
