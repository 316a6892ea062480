/*
 * Supplies the Win32 side of PopupWindow. It registers two window classes, one of them with a drop
 * shadow, and creates a topmost tool window of the chosen class. It maps the ClickThrough and
 * Transparent flags onto extended window styles. Showing the popup and handling its messages keep
 * it from taking activation, and repositioning picks a monitor and passes that monitor's bounds to
 * PositionOnAnchor. Layered content is pushed from a DIB handed in by the caller.
 */
using System;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop;
using static Topten.GuiKit.Interop.WinApi;

namespace Topten.GuiKit
{
    public partial class PopupWindow
    {
        private void impl_PopupWindow(bool dropShadow)
        {
            // The window is created in window DPI mode as a popup with no size or position yet,
            // and the desktop window is its parent.
            using (DpiContext.EnterMode(DpiMode.Window))
            {
                // The suffix selects the class that the static constructor registered with
                // CS_DROPSHADOW.
                impl_SetHandle(WinApi.CreateWindowEx(
                    (uint)WS_EX.TOOLWINDOW | (uint)(WS_EX.TOPMOST),
                    win32ClassName + (dropShadow ? ".DropShadow" : ""),
                    null,
                    (uint)(WS.POPUP | WS.CLIPCHILDREN),
                    0,
                    0,
                    0,
                    0,
                    WinApi.GetDesktopWindow(),
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero));
            }
        }

        private protected override void impl_SetOwner(WindowCore w)
        {
            // If an owner is already set and a position was stored while no anchor container
            // existed, that position is converted with impl_WindowToScreen and applied before the
            // base class changes owners.
            if (_owner != null && _positionTemp!=null)
            {
                impl_SetScreenPosition(impl_WindowToScreen(new Rectangle(_positionTemp.Value, Size)));
            }

            base.impl_SetOwner(w);
        }

        void impl_SetClickThrough()
        {
            // WS_EX_TRANSPARENT lets mouse input fall through to the windows below, and WndProc
            // also returns HTTRANSPARENT from hit testing while click-through is on.
            uint exStyle = WinApi.GetWindowLong(Handle, GWL_EXSTYLE);
            if (_clickThrough)
            {
                exStyle |= (uint)WS_EX.TRANSPARENT;
            }
            else
            {
                exStyle &= ~(uint)WS_EX.TRANSPARENT;
            }
            WinApi.SetWindowLong(Handle, GWL_EXSTYLE, exStyle);
        }


        void impl_SetTransparent()
        {
            // WS_EX_LAYERED is required for the UpdateLayeredWindow call in UpdateLayeredContent
            // to work.
            uint exStyle = WinApi.GetWindowLong(_handle, GWL_EXSTYLE);
            if (_transparent)
            {
                exStyle |= (uint)WS_EX.LAYERED;
            }
            else
            {
                exStyle &= ~(uint)WS_EX.LAYERED;
            }
            WinApi.SetWindowLong(Handle, GWL_EXSTYLE, exStyle);
        }

        private protected override void impl_Open()
        {
            if (!Hidden)
            {
                // SW_SHOWNA shows the popup without activating it, which leaves activation with
                // the owner; a hidden popup is not shown.
                WinApi.ShowWindow(Handle, (int)SW.SHOWNA);
                WinApi.UpdateWindow(Handle);
            }
        }

        void impl_OnInitialShow()
        {
            // A position set explicitly before the first show is kept.
            if (!_positionSet)
            {
                impl_Reposition();
            }
        }

        void impl_Reposition()
        {
            MonitorUtils.MonitorInfo mi;
            // A monitor-anchored popup is placed within that monitor. Otherwise the monitor
            // nearest the owner window is used, and with no owner a null handle is passed.
            if (AnchorContainer is MonitorUtils.MonitorInfo monitor)
                mi = monitor;
            else
                mi = MonitorUtils.GetMonitorInfo(WinApi.MonitorFromWindow(Owner?.Handle ?? IntPtr.Zero, MONITOR_DEFAULTTONEAREST));
            PositionOnAnchor(mi.ScreenBounds, mi.ScaleFactor);
        }

        void ILayeredWindow.UpdateLayeredContent(IntPtr dib)
        {
            var dibsection = new WinApi.DIBSECTION();
            WinApi.GetObject(dib, Marshal.SizeOf(dibsection), ref dibsection);

            var hdcScreen = WinApi.CreateIC("display", null, null, IntPtr.Zero);
            // The DIB is selected into a memory DC compatible with the display, and the window
            // keeps its current screen rectangle while its pixels are replaced.
            var hdcMem = WinApi.CreateCompatibleDC(hdcScreen);

            var oldSelection = WinApi.SelectObject(hdcMem, dib);

            WinApi.RECT rcWnd;
            WinApi.GetWindowRect(Handle, out rcWnd);

            var ptPos = new WinApi.POINT(rcWnd.Left, rcWnd.Top);
            var sizeWnd = new WinApi.SIZE(rcWnd.Width, rcWnd.Height);
            var ptSrc = new WinApi.POINT(0, 0);
            WinApi.BLENDFUNCTION blend = new WinApi.BLENDFUNCTION();
            // Per-pixel alpha with full constant opacity, so the DIB's own alpha channel alone
            // decides the transparency.
            blend.AlphaFormat = BLEND_AC_SRC_ALPHA;
            blend.SourceConstantAlpha = 255;
            blend.BlendFlags = 0;
            blend.BlendOp = BLEND_AC_SRC_OVER;

            WinApi.UpdateLayeredWindow(Handle,
                IntPtr.Zero, 
                ref ptPos,
                ref sizeWnd,
                hdcMem,
                ref ptSrc,
                0,
                ref blend,
                (uint)ULW.ALPHA);

            // The original object is selected back in before the DC is deleted, so the DIB is not
            // left selected.
            WinApi.SelectObject(hdcMem, oldSelection);
            WinApi.DeleteDC(hdcMem);
            WinApi.DeleteDC(hdcScreen);
        }

        static PopupWindow()
        {
            // Both classes use DefWindowProc and redraw completely on resize. The shadow class is
            // a copy of the first with CS_DROPSHADOW added, registered under the name the
            // constructor builds from the suffix.
            wc.style = (uint)(CS.VREDRAW | CS.HREDRAW);
            wc.lpfnWndProc = new WinApi.WNDPROC(WinApi.DefWindowProc);
            wc.lpszClassName = win32ClassName;
            wc.hbrBackground = COLOR_WINDOW + 1;
            WinApi.RegisterClass(ref wc);

            wcShadow = wc;
            wcShadow.lpszClassName = "GuiKit.Popup.DropShadow";
            wcShadow.style |= (uint)CS.DROPSHADOW;
            WinApi.RegisterClass(ref wcShadow);
        }

        /// <summary>
        /// The static fields keep the WNDPROC delegate reachable for the life of the process.
        /// </summary>
        private static WinApi.WNDCLASS wc;

        private static WinApi.WNDCLASS wcShadow;

        const string win32ClassName = "GuiKit.Popup";
        const byte BLEND_AC_SRC_ALPHA = 1;
        const byte BLEND_AC_SRC_OVER = 0;
        private bool _clickThrough;
        private bool _transparent;

        private protected override IntPtr WndProc(IntPtr hWnd, uint message, IntPtr wParam, IntPtr lParam)
        {
            switch (message)
            {
                // Clicking the popup does not activate it, so activation stays with the owner
                // window.
                case WM_MOUSEACTIVATE:
                    return new IntPtr(MA_NOACTIVATE);

                case WM_NCHITTEST:
                    if (_clickThrough)
                        return new IntPtr(-1);      // HTTRANSPARENT
                    break;
            }

            return base.WndProc(hWnd, message, wParam, lParam);
        }

        private static void impl_EndTrackOSMenus()
        {
            WinApi.CancelCapture();
        }

        /// <summary>
        /// Explicit tracking owner; when set, ITrackablePopupWindow.Owner reports it instead of
        /// Owner.
        /// </summary>
        ITrackablePopupWindow _trackablePopupOwner;
    }
}
