using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Topten.GuiKit.Interop
{
    /// <summary>
    /// Monitor look-ups, with monitor bounds in points (pixels divided by the monitor's scale)
    /// </summary>
    static class MonitorUtils
    {
        /// <summary>
        /// A monitor's work area, as a container that popups can be anchored in
        /// </summary>
        public class MonitorInfo : IAnchorContainer
        {
            public MonitorInfo(IntPtr hMonitor, Rectangle screenBounds, ScaleFactor scaleFactor)
            {
                Handle = hMonitor;
                ScreenBounds = screenBounds;
                ScaleFactor = scaleFactor;
            }

            /// <summary>
            /// The monitor handle
            /// </summary>
            public IntPtr Handle { get; }

            /// <summary>
            /// The monitor's work area in screen coordinates (points)
            /// </summary>
            public Rectangle ScreenBounds { get; }

            /// <summary>
            /// The monitor's scale (pixels per point)
            /// </summary>
            public ScaleFactor ScaleFactor { get; }

            public Rectangle ScreenToContainer(Rectangle r) => r.Offset(-ScreenBounds.TopLeft);
            public Rectangle ContainerToScreen(Rectangle r) => r.Offset(ScreenBounds.TopLeft);
            public Size ContainerSize => ScreenBounds.Size;
            public Rectangle ConvertCoordsTo(WindowCore targetWindow, Rectangle rect) => targetWindow.impl_ScreenToWindow(ContainerToScreen(rect));
        }

        /// <summary>
        /// The primary monitor
        /// </summary>
        public static IntPtr PrimaryMonitor => MonitorFromPoint(new WinApi.POINT(0, 0), MONITOR_DEFAULTTOPRIMARY);

        /// <summary>
        /// The monitor containing (or nearest to) a point in screen pixels
        /// </summary>
        public static IntPtr MonitorForPoint(WinApi.POINT pt) => MonitorFromPoint(pt, WinApi.MONITOR_DEFAULTTONEAREST);

        /// <summary>
        /// The monitor that most of a rectangle (in points) lies on, or the primary monitor
        /// </summary>
        public static IntPtr MonitorForPointRect(Rectangle rect)
        {
            IntPtr best = IntPtr.Zero;
            double bestArea = 0;
            foreach (var hMon in EnumMonitors())
            {
                var bounds = GetMonitorBounds(hMon, false);
                var w = Math.Min(rect.Right, bounds.Right) - Math.Max(rect.Left, bounds.Left);
                var h = Math.Min(rect.Bottom, bounds.Bottom) - Math.Max(rect.Top, bounds.Top);
                if (w > 0 && h > 0 && w * h > bestArea)
                {
                    best = hMon;
                    bestArea = w * h;
                }
            }
            return best != IntPtr.Zero ? best : PrimaryMonitor;
        }

        /// <summary>
        /// Converts a rectangle in points to pixels at a monitor's scale
        /// </summary>
        public static WinApi.RECT PointsToPixels(IntPtr hMonitor, Rectangle rect)
        {
            return GeometryUtils.ToWin32(rect, ScaleForMonitor(hMonitor));
        }

        /// <summary>
        /// Gets a monitor's work area and scale
        /// </summary>
        public static MonitorInfo GetMonitorInfo(IntPtr hMonitor)
        {
            var scale = ScaleForMonitor(hMonitor);
            return new MonitorInfo(hMonitor, GetMonitorBounds(hMonitor, true), (ScaleFactor)scale);
        }

        // A monitor's full or work area in points
        static Rectangle GetMonitorBounds(IntPtr hMonitor, bool workArea)
        {
            var mi = new WinApi.MONITORINFO();
            mi.cbSize = Marshal.SizeOf<WinApi.MONITORINFO>();
            WinApi.GetMonitorInfo(hMonitor, ref mi);
            return GeometryUtils.FromWin32(workArea ? mi.rcWork : mi.rcMonitor, ScaleForMonitor(hMonitor));
        }

        // The scale of a monitor, as seen in the current DPI mode
        static double ScaleForMonitor(IntPtr hMonitor)
        {
            if (SystemMetrics.DpiMode == DpiMode.Window)
            {
                if (GetDpiForMonitor(hMonitor, 0 /* MDT_EFFECTIVE_DPI */, out var dpiX, out var dpiY) == 0)
                    return dpiX / 96.0;
                return SystemMetrics.SystemDpiScale;
            }
            else if (SystemMetrics.DpiMode == DpiMode.System)
            {
                return SystemMetrics.SystemDpiScale;
            }
            return 1.0;
        }

        static List<IntPtr> EnumMonitors()
        {
            var list = new List<IntPtr>();
            MonitorEnumProc proc = (IntPtr hMonitor, IntPtr hdc, ref WinApi.RECT rc, IntPtr data) =>
            {
                list.Add(hMonitor);
                return true;
            };
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, proc, IntPtr.Zero);
            GC.KeepAlive(proc);
            return list;
        }

        const uint MONITOR_DEFAULTTOPRIMARY = 1;

        delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref WinApi.RECT lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll")]
        static extern IntPtr MonitorFromPoint(WinApi.POINT pt, uint dwFlags);

        [DllImport("user32.dll")]
        static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        [DllImport("shcore.dll")]
        static extern int GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);
    }
}
