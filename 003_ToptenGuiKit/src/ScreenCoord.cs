using System;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// A position in global screen coordinates
    /// </summary>
    public struct ScreenCoord
    {
        /// <summary>
        /// An empty screen coordinate
        /// </summary>
        public static ScreenCoord Empty;

        /// <summary>
        /// Convert window client coordinates to screen coordinates
        /// </summary>
        /// <param name="windowClient">The window client</param>
        /// <param name="pixelPos">The client relative position</param>
        public ScreenCoord(WindowClient windowClient, VectorI pixelPos) : this(windowClient.Handle, new WinApi.POINT(pixelPos.X, pixelPos.Y))
        {
        }
        public ScreenCoord(WindowCore window, VectorI pixelPos) : this(window.Handle, new WinApi.POINT(pixelPos.X, pixelPos.Y))
        {
        }

        /// <summary>
        /// Convert the screen coordinates to window coordinate
        /// </summary>
        /// <param name="window">An existing GuiKit window</param>
        /// <returns>A vector of window coordinates</returns>
        public Vector Get(WindowCore window)
        {
            return impl_Get(window);
        } 

        public Vector Get(WindowClient client)
        {
            return impl_Get(client);
        }

        internal void Get(out IAnchorContainer container, out Vector position)
        {
            impl_Get(out container, out position);
        }



        internal ScreenCoord(IntPtr hWnd, WinApi.POINT pos)
        {
            _hWnd = hWnd;
            _pos = pos;
        }

        IntPtr _hWnd;
        WinApi.POINT _pos;

        Vector impl_Get(IntPtr hWndTarget)
        {
            // A default or Empty coordinate has no source window, so it converts to zero.
            if (_hWnd==IntPtr.Zero)
                return Vector.Zero;

            WinApi.POINT p = _pos;
            // The point is converted through screen space only when the target window differs.
            // Scaling always uses the target window's DPI.
            if (hWndTarget != _hWnd)
            {
                WinApi.ClientToScreen(_hWnd, ref p);
                WinApi.ScreenToClient(hWndTarget, ref p);
            }
            return GeometryUtils.FromWin32(p, DpiContext.ScaleForWindow(hWndTarget));
        }

        Vector impl_Get(WindowCore window)
        {
            // The client offset is subtracted so the result is relative to the window's content
            // rather than its native client origin.
            return impl_Get(window.Handle) - window.GetClientOffset();
        }
 
        Vector impl_Get(WindowClient client)
        {
            return impl_Get(client.Handle);
        }

        void impl_Get(out IAnchorContainer container, out Vector position)
        {
            // Figure the target monitor
            WinApi.POINT p = _pos;
            WinApi.ClientToScreen(_hWnd, ref p);
            // The monitor is chosen from the screen position of the point. The result is then
            // relative to that monitor's container and uses that monitor's scale.
            var monInfo = MonitorUtils.GetMonitorInfo(MonitorUtils.MonitorForPoint(p));

            // Return the position relative to work area
            position = monInfo.ScreenToContainer(new Rectangle(GeometryUtils.FromWin32(p, monInfo.ScaleFactor), Size.Empty)).TopLeft;
            container = monInfo;
        }
    }
}
