/*
 * Win32 window procedure signature: handle, message, wParam and lParam.
 */
using System;

namespace Topten.GuiKit.Interop
{
    interface IWndProc
    {
        IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
