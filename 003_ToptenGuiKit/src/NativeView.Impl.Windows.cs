using System;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// A view that contains operating system native content
    /// </summary>
    public class NativeView : View, IViewWithClippedBounds, IViewWithNativeHandle
    {
        // We use two windows to implement a native view.
        // One window (croppingWrapper) is a standard window created with the NOCLIPCHILDREN style.
        // This window is where we keep track of the bounds and positioning of the native window.
        //
        // The other window, we'll call the native window, is the actual native
        // window of the target.  It is reparented into the croppingWrapper window.
        // we resize and position the native window to match the present coordinates of this
        // view, and any parent views that clip our actual size.  (Any parts of the native
        // window clipped are just offscreen).
        //
        // We use two windows, code NOCLIPCHILDREN style so that only this windows content is
        // clipped to it's bounds, if we were to add the native window as a child of our main host
        // window, the content of the native window would clip this window and other controls...
        // but we don't want that.

        private IntPtr _nativeHandle;
        /// <summary>
        /// Set when a reposition has been posted, so several bounds changes before layout produce a
        /// single Reposition call.
        /// </summary>
        private bool _repositionPending;
        private ParkedWindow _croppingWrapper;
        /// <summary>
        /// True while Reposition moves the windows, so the WM_SIZE this causes is not reported
        /// through OnInternalResize.
        /// </summary>
        private bool _repositioning;

        /// <summary>
        /// Allows hooking a callback when the internal native window is resized
        /// </summary>
        public Action<Size> OnInternalResize;

        /// <summary>
        /// Constructs a new NativeView
        /// </summary>
        public NativeView()
        {
            TakesFocus = true;
            impl_NativeView();
        }

        private void impl_NativeView()
        {
            // Native controls don't respond correctly to WM_DPICHANGE.
            WinApi.DPI_HOSTING_BEHAVIOR? saved = null;
            // The thread DPI hosting behaviour is switched to mixed only while the wrapper is
            // created, then restored, so other windows on the thread are unaffected.
            if (WinApi.IsPerMonitorV2Supported && SystemMetrics.DpiMode == DpiMode.Window)
            {
                saved = WinApi.SetThreadDpiHostingBehavior(WinApi.DPI_HOSTING_BEHAVIOR.MIXED);
            }

            // Create the cropping wrapper window
            _croppingWrapper = new ParkedWindow();
            _croppingWrapper.Create(GenericWindow.ClassName,
                WinApi.WS_CHILD | WinApi.WS_VISIBLE | WinApi.WS_CLIPSIBLINGS | WinApi.WS_CLIPCHILDREN | WinApi.WS_TABSTOP,
                WinApi.WS_EX_CONTROLPARENT);
            _croppingWrapper.ExternalWndProc = WndProc;

            // Restore DPI hosting behavior
            if (saved != null)
            {
                WinApi.SetThreadDpiHostingBehavior(saved.Value);
            }
        }

        /// <summary>
        /// Create a temporary native window for testing
        /// </summary>
        public static IntPtr CreateNativeHandleForTesting(DpiMode dpiMode)
        {
            return impl_CreateNativeHandleForTesting(dpiMode);
        }

        /// <summary>
        /// Create a temporary native window for testing
        /// </summary>
        static IntPtr impl_CreateNativeHandleForTesting(DpiMode dpiMode)
        {
            // The visual styles and DPI mode scopes apply only to the window creation and end when
            // the handle is returned.
            using (VisualStyles.EnableVisualStyles(true))
            using (DpiContext.EnterMode(dpiMode))
            {
                return WinApi.CreateWindowEx(0, "BUTTON", "Test Button",
                        WinApi.WS_CHILD | WinApi.WS_VISIBLE | WinApi.WS_TABSTOP,
                        0, 0, 100, 100,
                        ParkedWindow.GetParkingStation(true).Handle,
                        IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Gets the cropping wrapper (windows) handle.
        /// </summary>
        public IntPtr CropperHandle
        {
            get
            {
                // WARNING hacky code:
                // When the host is removed from the visual tree,
                // the native controls are parked in the station window.
                // When WM_UPDATELAYEREDWINDOW is sent to the station
                // windows, all child windows are redrawn affecting resized
                // native components at their previous sizes.
                //
                // By resetting the native handle now, the native controls
                // will be detached from the cropper.  Then the cropper will
                // be detached and windows will ignore these windows and
                // only WM_UPDATELAYEREDWINDOW will be sent to the station
                // window.
                NativeHandle = IntPtr.Zero;

                return impl_GetCropperHandle();
            }
        }


        private IntPtr impl_GetCropperHandle()
        {
            return _croppingWrapper.Handle;
        }

        /// <summary>
        /// Find the native window handle (the first child of the cropping window).
        /// </summary>
        public void FindNativeHandle()
        {
            // Only the first child of the cropping window is taken as the native handle.
            _nativeHandle = WinApi.GetWindow(_croppingWrapper.Handle, WinApi.GW_CHILD);
            // The native handle might be larger before, so update the clipping offet
            ((IViewWithClippedBounds)this).OnClippedBoundsChanged();
        }


        /// <summary>
        /// Check of a child of the cropping window has the focus
        /// </summary>
        public bool DoesContentContainFocus => impl_DoesContentContainFocus();
        private bool impl_DoesContentContainFocus()
        {
            IntPtr focus = WinApi.GetFocus();
            // Focus on the wrapper itself does not count; only a descendant of it does.
            return WinApi.IsChild(_croppingWrapper.Handle, focus) && _croppingWrapper.Handle != focus;
        }


        /// <summary>
        /// Releases the native windows of this view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            impl_Dispose(disposing);
            base.Dispose(disposing);
        }

        private void impl_Dispose(bool disposing)
        {
            _croppingWrapper.DestroySafe();
        }

        /// <summary>
        /// Gets or sets the native window handle must be a top level window - and be a window descendant of this view.
        /// </summary>
        public IntPtr NativeHandle
        {
            get { return _nativeHandle; }
            set
            {
                IntPtr old = _nativeHandle;
                _nativeHandle = value;
                impl_NativeHandleChanged(old, _nativeHandle);
            }
        }

        private void impl_NativeHandleChanged(IntPtr oldHandle, IntPtr newHandle)
        {
            using (DpiContext.EnterModeForWindow(_croppingWrapper.Handle))
            {
                if (oldHandle != IntPtr.Zero)
                {
                    // The previous native window is moved to the parking station instead of being
                    // destroyed, so its owner can reuse it.
                    WinApi.SetParent(oldHandle, ParkedWindow.GetParkingStation(true).Handle);
                }

                if (newHandle != IntPtr.Zero)
                {
                    WinApi.SetParent(newHandle, _croppingWrapper.Handle);
                    ((IViewWithClippedBounds)this).OnClippedBoundsChanged();
                }
            }
        }


        /// <summary>
        /// Position the native window to match this control
        /// </summary>
        private void Reposition()
        {
            using (DpiContext.EnterModeForWindow(_croppingWrapper.Handle))
            {
                // Leaves early when nothing is pending, so a posted callback that was already
                // served does nothing.
                if (!_repositionPending)
                    return;
                _repositionPending = false;
                _repositioning = true;

                // What do we want?
                var frame = FrameInHostPixels;
                var clippedFrame = ClippedFrameInHostPixels;

                // Reposition windows
                if (_nativeHandle != IntPtr.Zero)
                {
                    // The native window is offset by the part clipped away. E.g. frame left 100
                    // and clipped left 130 place it at -30 inside the wrapper, hiding 30 pixels.
                    WinApi.SetWindowPos(_nativeHandle, IntPtr.Zero, frame.Left - clippedFrame.Left, frame.Top - clippedFrame.Top,
                        frame.Width, frame.Height, WinApi.SWP_NOZORDER | (DontResizeNativeView ? WinApi.SWP_NOSIZE : 0));
                }

                // The wrapper takes the clipped rectangle, so only the visible part of the native
                // window shows.
                WinApi.SetWindowPos(_croppingWrapper.Handle, IntPtr.Zero, clippedFrame.Left, clippedFrame.Top, clippedFrame.Width, clippedFrame.Height,
                    WinApi.SWP_NOZORDER);

                _repositioning = false;
            }
        }


        void IViewWithClippedBounds.OnClippedBoundsChanged()
        {
            // Without a host nothing can be positioned; BroadcastAttachHost calls this again once
            // attached.
            if (Host == null)
                return;

            if (!_repositionPending)
            {
                _repositionPending = true;
                Host.PostLayoutCallback(Reposition);
                InvalidateLayout();
            }
        }

        bool IViewWithNativeHandle.DoesHaveFocus()
        {
            var focus = WinApi.GetFocus();
            return focus == _croppingWrapper.Handle ||
                WinApi.IsChild(_croppingWrapper.Handle, focus);
        }

        internal override void BroadcastDetachHost()
        {
            // The wrapper is parked before the base detach runs, so it is moved out of the old
            // host window first.
            _croppingWrapper.Park();

            base.BroadcastDetachHost();
        }

        internal override void BroadcastAttachHost(ViewHost host)
        {
            base.BroadcastAttachHost(host);

            // The base attach sets Host, so the wrapper can only be reparented into the host
            // window after it.
            WinApi.SetParent(_croppingWrapper.Handle, Host.Handle);

            ((IViewWithClippedBounds)this).OnClippedBoundsChanged();
        }


        /// <summary>
        /// Called when the focus state changes
        /// </summary>
        protected override void OnFocusPresenceChanged()
        {
            if (ActiveFocusPresence == Presence.Present)
            {
                // Does one of the children have the focus?
                var currentFocus = WinApi.GetFocus();
                if (_nativeHandle != IntPtr.Zero)
                {
                    // Native control or the cropper have it...
                    if (!WinApi.IsChild(_croppingWrapper.Handle, currentFocus))
                    {
                        // Focus is passed to the native window only when neither the wrapper nor
                        // any descendant already has it.
                        WinApi.SetFocus(_nativeHandle);
                    }
                }
            }

            base.OnFocusPresenceChanged();
        }

        /// <summary>
        /// Sets if WM_SIZE messages sent to the native control
        /// are suppressed from the child.
        /// </summary>
        public bool DontResizeNativeView { get; set; }

        /// <summary>
        /// Sets the backrgound color to fill when a wm_erase_background message is received
        /// </summary>
        public Color BackgroundColor { get; set; }

        IntPtr WndProc(uint message, IntPtr wParam, IntPtr lParam)
        {
            switch (message)
            {
                case WinApi.WM_SIZE:
                    // Somehow the native view was resized, inform our owner...
                    // NOTE: Use callback because we don't want InvalidateLayout()
                    if (!_repositioning && OnInternalResize != null)
                    {
                        WinApi.GetClientRect(_croppingWrapper.Handle, out var r);
                        OnInternalResize(new Size(r.Width, r.Height));
                    }
                    break;

                case WinApi.WM_ERASEBKGND:
                    WinApi.GetClientRect(_croppingWrapper.Handle, out var rcClient);
                    // The colour is packed as a Win32 COLORREF, with red in the low byte, then
                    // green and blue; alpha is ignored.
                    var hBrush = WinApi.CreateSolidBrush((BackgroundColor.R | ((uint)BackgroundColor.G << 8) | ((uint)BackgroundColor.B << 16)));
                    WinApi.FillRect(wParam, ref rcClient, hBrush);
                    // The brush is deleted right after use so each erase does not leak a GDI
                    // object.
                    WinApi.DeleteObject(hBrush);
                    // Returning nonzero marks the background as erased, so the message is not
                    // passed to the default handler.
                    return 1;
            }
            return _croppingWrapper.WndProc(message, wParam, lParam);
        }

        protected override void OnSuperVisibilityChanged()
        {
            if (IsSuperVisible)
            {
                // SW_SHOWNA shows the wrapper without activating it, so visibility changes do not
                // take focus.
                WinApi.ShowWindow(_croppingWrapper.Handle, WinApi.SW_SHOWNA);
            }
            else
            {
                WinApi.ShowWindow(_croppingWrapper.Handle, WinApi.SW_HIDE);
            }
            base.OnSuperVisibilityChanged();
        }
    }
}
