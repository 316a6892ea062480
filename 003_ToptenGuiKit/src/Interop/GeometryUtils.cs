/*
 * Converts the toolkit's point-based sizes, vectors and rectangles to and from Win32 pixel
 * structures by multiplying or dividing by a DPI scale. The integer variants copy values without
 * scaling. The client/screen helpers chain these conversions. They enter per-window DPI mode and
 * take that window's own scale, convert to pixels, let Win32 map the coordinates, then convert
 * back. A round trip can therefore lose a fraction of a pixel.
 */
using System;

namespace Topten.GuiKit.Interop
{
    // Extension methods to allow conversion between System.Windows geometry and Win32 geometry
    internal static class GeometryUtils
    {
        // Convert to Win32 size
        public static WinApi.SIZE ToWin32(this SizeI size) => new WinApi.SIZE(size.Width, size.Height);

        // Convert to Win32 size
        public static WinApi.SIZE ToWin32(this Size size, double scale) => new WinApi.SIZE((int)(size.Width * scale), (int)(size.Height * scale));

        // Convert a Win32 SIZE structure to a POINT structure
        public static WinApi.POINT ToPoint(this WinApi.SIZE size) => new WinApi.POINT(size.Width, size.Height);

        // Convert to Win32 point
        public static WinApi.POINT ToWin32(this Vector size, double scale) => new WinApi.POINT((int)(size.X * scale), (int)(size.Y * scale));


        // Convert from Win32 size
        public static Size FromWin32(this WinApi.SIZE size, double scale) => new Size(size.Width / scale, size.Height / scale);

        /// <summary>
        /// Copies pixel values straight into SizeI with no scaling, for callers that already work
        /// in pixels.
        /// </summary>
        public static SizeI FromWin32I(this WinApi.SIZE size) => new SizeI(size.Width, size.Height);

        // Convert from Win32 POINT structure
        public static Vector FromWin32(this WinApi.POINT point, double scale) => new Vector(point.X / scale, point.Y / scale);


        // Convert a Rect to Win32 rect
        public static WinApi.RECT ToWin32Encompasing(this Rectangle r, double scale) => new WinApi.RECT((int)Math.Floor(r.Left * scale), (int)Math.Floor(r.Top * scale), (int)Math.Ceiling(r.Right * scale), (int)Math.Ceiling(r.Bottom * scale));

        // Convert a Rect to Win32 rect
        public static WinApi.RECT ToWin32(this Rectangle r, double scale) => new WinApi.RECT((int)Math.Round(r.Left * scale), (int)Math.Round(r.Top * scale), (int)Math.Round(r.Right * scale, 0), (int)Math.Round(r.Bottom * scale, 0));

        // Convert a Win32 RECT structure to a Rectrangle
        public static Rectangle FromWin32(this WinApi.RECT r, double scale) => new Rectangle(r.Left / scale, r.Top / scale, r.Width / scale, r.Height / scale);

        /// <summary>
        /// Uses the RECT's Width and Height as the size, so the pixel origin and extent carry over
        /// unchanged.
        /// </summary>
        public static RectangleI FromWin32I(this WinApi.RECT r) => new RectangleI(r.Left, r.Top, r.Width, r.Height);





        /// <summary>
        /// Example at scale 2: client point (10.3, 5) becomes pixels (20, 10) by truncation, is
        /// offset by the window's screen origin, then divided by 2, so the 0.3 is lost.
        /// </summary>
        public static Vector ClientToScreen(this Vector pt, nint hWnd)
        {
            // Window mode together with ScaleForWindow uses this window's own DPI, unlike
            // CursorUtils, which uses the system scale.
            using (DpiContext.EnterMode(DpiMode.Window))
            {
                var scale = DpiContext.ScaleForWindow(hWnd);
                var pt2 = pt.ToWin32(scale);
                WinApi.ClientToScreen(hWnd, ref pt2);
                return pt2.FromWin32(scale);
            }
        }
        
        /// <summary>
        /// Same steps as ClientToScreen, mapping in the opposite direction.
        /// </summary>
        public static Vector ScreenToClient(this Vector pt, nint hWnd)
        {
            using (DpiContext.EnterMode(DpiMode.Window))
            {
                var scale = DpiContext.ScaleForWindow(hWnd);
                var pt2 = pt.ToWin32(scale);
                WinApi.ScreenToClient(hWnd, ref pt2);
                return pt2.FromWin32(scale);
            }
        }
        
        /// <summary>
        /// Rectangles go through ToWin32, which rounds each edge with Math.Round's default
        /// round-half-to-even rule, so an edge at 1.25 points and scale 2 (2.5 pixels) becomes 2,
        /// not 3.
        /// </summary>
        public static Rectangle ClientToScreen(this Rectangle rect, nint hWnd)
        {
            using (DpiContext.EnterMode(DpiMode.Window))
            {
                var scale = DpiContext.ScaleForWindow(hWnd);
                var r = rect.ToWin32(scale);
                WinApi.ClientToScreen(hWnd, ref r);
                return r.FromWin32(scale);
            }
        }

        /// <summary>
        /// Same as the rectangle ClientToScreen in reverse, with the same edge rounding.
        /// </summary>
        public static Rectangle ScreenToClient(this Rectangle rect, nint hWnd)
        {
            using (DpiContext.EnterMode(DpiMode.Window))
            {
                var scale = DpiContext.ScaleForWindow(hWnd);
                var r = rect.ToWin32(scale);
                WinApi.ScreenToClient(hWnd, ref r);
                return r.FromWin32(scale);
            }
        }
    }
}
