using System;
using System.Runtime.InteropServices;
using Topten.GuiKit;
using Xunit;

namespace Tests.Ui
{
    // What the program's windows show: their size and their ground, read back from the window's
    // pixels after a paint. Win32 windows: runs under Wine (.ci/run), skipped here.
    [Collection("AppHost")]
    public class WindowPaintTests
    {
        // The main window opens at the size its code sets (1000x600), and where no view draws it
        // shows a white ground, not the renderer's transparent black.
        [Fact, Trait("Win32", "Wine")]
        public void TheMainWindowOpensAtItsOwnSizeOnAWhiteGround()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var window = MainWindowCommandTests.StartOnASongWithThreeStates();

            Assert.Equal(new Size(1000, 600), window.Size);
            Assert.Equal(0xFFFFFFu, PixelAfterPaint(window, 500, 300));
        }

        // The crash check dialog shows its (blank placeholder) image, is sized to its content and
        // is centred on the screen.
        [Fact, Trait("Win32", "Wine")]
        public void TheCrashCheckDialogOpensSizedToItsContentAndCentred()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            Toolkit.EnsureRun();
            // The program's entry assembly, where its resources are looked up
            Application.DefaultResourceProvider = new AssemblyResourceProvider(typeof(AppHost).Assembly);
            var dialog = new OptionsDialog2();
            dialog.Open();
            try
            {
                Assert.Equal(dialog.Client.MeasureSize(dialog.DpiScale, MeasureKind.Preferred), dialog.Size);
                GetWindowRect(((WindowClient)dialog.Client).Handle, out var r);
                Assert.InRange((r.Left + r.Right) / 2 - GetSystemMetrics(0) / 2, -2, 2);
                Assert.InRange((r.Top + r.Bottom) / 2 - GetSystemMetrics(1) / 2, -2, 2);
            }
            finally
            {
                dialog.Close();
            }
        }

        // An exception thrown while a window paints (an image whose resource is missing) reaches
        // the toolkit's exception handler.
        [Fact, Trait("Win32", "Wine")]
        public void AnExceptionWhileAWindowPaintsGoesToTheExceptionHandler()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            Toolkit.EnsureRun();
            Exception caught = null;
            var handler = Application.ExceptionHandler;
            Application.ExceptionHandler = x => { caught = x; return false; };
            var window = new Window { Content = new ImageView("no such image") { Width = 32, Height = 32 } };
            window.Open();
            try
            {
                PixelAfterPaint(window, 1, 1);
                Assert.NotNull(caught);
            }
            finally
            {
                Application.ExceptionHandler = handler;
                window.Close();
            }
        }

        // Paints the window's client now and reads one of its pixels (0xBBGGRR)
        static uint PixelAfterPaint(WindowCore window, int x, int y)
        {
            var hwnd = ((WindowClient)window.Client).Handle;
            RedrawWindow(hwnd, IntPtr.Zero, IntPtr.Zero, 0x1 | 0x80 | 0x100);
            var dc = GetDC(hwnd);
            var pixel = GetPixel(dc, x, y);
            ReleaseDC(hwnd, dc);
            return pixel;
        }

        struct RECT { public int Left, Top, Right, Bottom; }

        [DllImport("user32.dll")] static extern bool RedrawWindow(IntPtr hwnd, IntPtr rect, IntPtr region, uint flags);
        [DllImport("user32.dll")] static extern IntPtr GetDC(IntPtr hwnd);
        [DllImport("user32.dll")] static extern int ReleaseDC(IntPtr hwnd, IntPtr dc);
        [DllImport("gdi32.dll")] static extern uint GetPixel(IntPtr dc, int x, int y);
        [DllImport("user32.dll")] static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);
        [DllImport("user32.dll")] static extern int GetSystemMetrics(int index);
    }
}
