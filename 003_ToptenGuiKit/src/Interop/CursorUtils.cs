/*
 * Reads and moves the mouse cursor in a window's client coordinates, and picks the cursor image by
 * kind. Positions are converted between pixels and points with the system DPI scale while system
 * DPI mode is entered. SetCursor records the requested kind for GetCursor. It then either loads a
 * stock cursor on every call or uses a handle cached in a static field. That handle is created on
 * first use, from an embedded .cur resource or, for the empty kind, from in-memory mask bits. A
 * cached handle stays zero after a failed load, so the load is tried again on the next request.
 */
using System;
using System.IO;

namespace Topten.GuiKit.Interop
{
    // Static class for managing the state of the mouse cursor
    internal static class CursorUtils
    {
        /// <summary>
        /// Reads the screen cursor position, maps it into the window's client area, then divides by
        /// the system DPI scale; for example pixel (150, 75) at scale 1.5 gives (100, 50).
        /// </summary>
        public static Vector GetPosition(IntPtr hWnd)
        {
            // The mode is scoped to the using block so the pixel values the Win32 calls return
            // match the SystemDpiScale used for the conversion.
            using (DpiContext.EnterMode(DpiMode.System))
            {
                // Get mouse position
                WinApi.GetCursorPos(out WinApi.POINT pt);

                // Convert to local coords
                WinApi.ScreenToClient(hWnd, ref pt);

                // Convert to points
                return GeometryUtils.FromWin32(pt, SystemMetrics.SystemDpiScale);
            }
        }

        /// <summary>
        /// Inverse of GetPosition: multiplies by the system DPI scale and truncates toward zero, so
        /// (100.9, 50) at scale 1.5 becomes pixels (151, 75) before mapping to the screen.
        /// </summary>
        public static void SetPosition(IntPtr hWnd, Vector value)
        {
            using (DpiContext.EnterMode(DpiMode.System))
            {
                // Map from client coordinates to global coordinates
                var pt = GeometryUtils.ToWin32(value, SystemMetrics.SystemDpiScale);
                // SetCursorPos takes screen coordinates, so the client point has to be mapped
                // first.
                WinApi.ClientToScreen(hWnd, ref pt);

                // Set the cursor position
                WinApi.SetCursorPos(pt.X, pt.Y);
            }
        }


        // hCurXXX are the custom cursor handles, loaded as necessary.
        static IntPtr hCurResizeColumn;
        static IntPtr hCurResizeHiddenColumn;
        static IntPtr hCurResizeRow;
        static IntPtr hCurResizeHiddenRow;
        static IntPtr hCurTouch;
        static IntPtr hCurRotate;

        // Loads a custom cursor stored in the dll resources
        static IntPtr LoadCustomCursor(string resourceName)
        {
            // Load from embedded resource
            try
            {
                // A resource name that isn't found gives a null stream, and the exception then
                // thrown by CopyTo is caught below, so every failure here ends as IntPtr.Zero.
                using (var stream = typeof(CursorUtils).Assembly.GetManifestResourceStream(resourceName))
                {
                    // The structure of .cur and .ico files is not marshalable with the current P/Invoke so we have to save to a temporary file and then load it.
                    string temp = Path.GetTempFileName();
                    try
                    {
                        using (var fileStream = File.Create(temp))
                        {
                            stream.CopyTo(fileStream);
                        }

                        // The cursor is loaded before the finally block deletes the file, so the
                        // temp file only has to exist for the length of this call.
                        return WinApi.LoadCursorFromFile(temp);
                    }
                    finally
                    {
                        try
                        {
                            // Deletion errors are swallowed so that a leftover temp file cannot
                            // turn a successfully loaded cursor into a failure.
                            File.Delete(temp);
                        }
                        catch { }
                    }
                }
            }
            catch
            {
                // Returning zero leaves the caller's cache field empty, so SetCursor tries to load
                // this cursor again the next time the kind is requested.
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Last kind passed to SetCursor, stored even when no handle could be obtained; it starts
        /// as default(CursorKind).
        /// </summary>
        static CursorKind _currentCursor;

        public static CursorKind GetCursor()
        {
            return _currentCursor;
        }
        static IntPtr _hNullCursor;

        /// <summary>
        /// Returns whatever WinApi.SetCursor returns for the chosen handle. It returns IntPtr.Zero,
        /// leaving the cursor unchanged, when no handle was found or the kind has no case below.
        /// </summary>
        public static IntPtr SetCursor(CursorKind kind)
        {
            // Save as the current cursor
            _currentCursor = kind;

            // Work out the cursor handle
            IntPtr hCursor = IntPtr.Zero;
            switch (kind)
            {
                // The empty kind uses a 32x32 cursor that is built once and kept in _hNullCursor
                // for all later calls.
                case CursorKind.None:
                    unsafe
                    {
                        // Create null cursor if necessary
                        if (_hNullCursor == IntPtr.Zero)
                        {
                            // One buffer is left as zero bytes and the other is filled with 0xff
                            // before both are handed to CreateCursor.
                            byte[] and_bits = new byte[32 * 32];
                            byte[] xor_bits = new byte[32 * 32];
                            for (int i = 0; i < xor_bits.Length; i++)
                            {
                                xor_bits[i] = 0xff;
                            }

                            // Pinning stops the garbage collector from moving the arrays while
                            // CreateCursor reads them through raw pointers.
                            fixed (byte* xor_bits_ptr = xor_bits)
                            {
                                fixed (byte* and_bits_ptr = and_bits)
                                {
                                    _hNullCursor = WinApi.CreateCursor(IntPtr.Zero, 0, 0, 32, 32, (IntPtr)xor_bits_ptr, (IntPtr)and_bits_ptr);
                                }
                            }
                        }

                        hCursor = _hNullCursor;
                    }
                    break;

                case CursorKind.Arrow:
                    // Stock cursors are fetched by numeric identifier with a null instance handle
                    // on every call and are not cached.
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32512);
                    break;

                case CursorKind.ResizeLeftRight:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32644);
                    break;

                case CursorKind.ResizeUpDown:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32645);
                    break;

                case CursorKind.ResizeAll:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32646);
                    break;

                case CursorKind.ResizeNESW:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32643);
                    break;

                case CursorKind.ResizeNWSE:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32642);
                    break;

                case CursorKind.Wait:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32514);
                    break;

                case CursorKind.Move:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32649);
                    break;

                case CursorKind.IBeam:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32513);
                    break;

                case CursorKind.Hand:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32649);
                    break;

                case CursorKind.NoSmoking:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32648);
                    break;

                case CursorKind.CrossHair:
                    hCursor = WinApi.LoadCursor(IntPtr.Zero, 32515);
                    break;

                // Each custom kind loads once into its own static field and returns directly from
                // its case, with the same result the shared tail below would give.
                case CursorKind.ResizeColumn:
                    if (hCurResizeColumn == IntPtr.Zero)
                    {
                        // The resource name must match the embedded manifest name exactly; if it
                        // doesn't, the result is zero and this kind leaves the cursor unchanged.
                        hCurResizeColumn = LoadCustomCursor("GuiKit.Resources.resizeColumn.cur");
                    }
                    hCursor = hCurResizeColumn;
                    if (hCursor != IntPtr.Zero)
                    {
                        return WinApi.SetCursor(hCursor);
                    }
                    return IntPtr.Zero;

                case CursorKind.ResizeRow:
                    if (hCurResizeRow == IntPtr.Zero)
                    {
                        hCurResizeRow = LoadCustomCursor("GuiKit.Resources.resizeRow.cur");
                    }
                    hCursor = hCurResizeRow;
                    if (hCursor != IntPtr.Zero)
                    {
                        return WinApi.SetCursor(hCursor);
                    }
                    return IntPtr.Zero;

                case CursorKind.ResizeHiddenColumn:
                    if (hCurResizeHiddenColumn == IntPtr.Zero)
                    {
                        hCurResizeHiddenColumn = LoadCustomCursor("GuiKit.Resources.resizeHiddenColumn.cur");
                    }
                    hCursor = hCurResizeHiddenColumn;
                    if (hCursor != IntPtr.Zero)
                    {
                        return WinApi.SetCursor(hCursor);
                    }
                    return IntPtr.Zero;

                case CursorKind.ResizeHiddenRow:
                    if (hCurResizeHiddenRow == IntPtr.Zero)
                    {
                        hCurResizeHiddenRow = LoadCustomCursor("GuiKit.Resources.resizeHiddenRow.cur");
                    }
                    hCursor = hCurResizeHiddenRow;
                    if (hCursor != IntPtr.Zero)
                    {
                        return WinApi.SetCursor(hCursor);
                    }
                    return IntPtr.Zero;

                case CursorKind.FakeTouch:
                    if (hCurTouch == IntPtr.Zero)
                    {
                        hCurTouch = LoadCustomCursor("GuiKit.Resources.fakeTouch.cur");
                    }
                    hCursor = hCurTouch;
                    if (hCursor != IntPtr.Zero)
                    {
                        return WinApi.SetCursor(hCursor);
                    }
                    return IntPtr.Zero;

                case CursorKind.Rotate:
                    if (hCurRotate == IntPtr.Zero)
                    {
                        hCurRotate = LoadCustomCursor("GuiKit.Resources.rotateCursor.cur");
                    }
                    hCursor = hCurRotate;
                    if (hCursor != IntPtr.Zero)
                    {
                        return WinApi.SetCursor(hCursor);
                    }
                    return IntPtr.Zero;
            }

            // if a system cursor, use it
            if (hCursor != IntPtr.Zero)
                return WinApi.SetCursor(hCursor);

            // Reached when a stock load gave zero or the kind has no case above.
            return IntPtr.Zero;
        }
    }
}
