using System;

namespace Topten.GuiKit.Interop
{
    /// <summary>
    /// A native window that can be parked (kept alive, hidden) in the parking station when
    /// it has no host window.
    /// </summary>
    /// <remarks>
    /// The parking station is itself a hidden top-level window of the UI thread. Besides
    /// holding parked windows, it receives the UI thread callback wake-ups and the notify icon
    /// callbacks.
    /// </remarks>
    class ParkedWindow : NativeWindow
    {
        /// <summary>
        /// Creates the native window as a child of the parking station
        /// </summary>
        public void Create(string className, uint style, uint exStyle)
        {
            Attach(WinApi.CreateWindowEx(exStyle, className, null, style, 0, 0, 0, 0,
                GetParkingStation(true).Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
        }

        /// <summary>
        /// A handler that receives this window's messages in place of WndProc (it calls WndProc
        /// for the default processing)
        /// </summary>
        public Func<uint, IntPtr, IntPtr, IntPtr> ExternalWndProc { get; set; }

        private protected override IntPtr DispatchMessage(uint message, IntPtr wParam, IntPtr lParam)
        {
            if (ExternalWndProc != null)
                return ExternalWndProc(message, wParam, lParam);
            return WndProc(message, wParam, lParam);
        }

        /// <summary>
        /// Moves this window back to the parking station
        /// </summary>
        public void Park()
        {
            if (Handle != IntPtr.Zero)
                WinApi.SetParent(Handle, GetParkingStation(true).Handle);
        }

        /// <summary>
        /// Destroys this window (if it still exists)
        /// </summary>
        public void DestroySafe()
        {
            Dispose();
        }

        static ParkedWindow _station;

        /// <summary>
        /// Gets the parking station, optionally creating it (on the calling thread, which must
        /// be the UI thread)
        /// </summary>
        public static ParkedWindow GetParkingStation(bool create)
        {
            if (_station == null && create)
            {
                var station = new ParkingStation();
                station.Attach(WinApi.CreateWindowEx(WS_EX_TOOLWINDOW, GenericWindow.ClassName, null,
                    WinApi.WS_POPUP | WinApi.WS_CLIPCHILDREN, 0, 0, 0, 0,
                    IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
                _station = station;
            }
            return _station;
        }

        /// <summary>
        /// Asks the UI thread to run its queued callbacks (callable from any thread)
        /// </summary>
        public void PostUIThreadCallback()
        {
            WinApi.PostMessage(Handle, WM_UITHREADCALLBACK, IntPtr.Zero, IntPtr.Zero);
        }

        // Private message for the UI thread callback wake-up (WM_USER range)
        const uint WM_UITHREADCALLBACK = 0x0400 + 0x100;

        const uint WS_EX_TOOLWINDOW = 0x00000080;

        class ParkingStation : ParkedWindow
        {
            public override IntPtr WndProc(uint message, IntPtr wParam, IntPtr lParam)
            {
                if (message == WM_UITHREADCALLBACK)
                {
                    UIThread.Drain();
                    return IntPtr.Zero;
                }

                // The station is the notify icons' callback window
                NotifyIcon.OnMessage(message, wParam, lParam);

                return base.WndProc(message, wParam, lParam);
            }
        }
    }
}
