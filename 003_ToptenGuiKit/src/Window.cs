using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// Represents an application window with support for custom behavior, appearance, and user interaction.
    /// </summary>
    public partial class Window : WindowCore, IProvideCommandTarget
    {
        /// <summary>
        /// Initializes a new instance of the Window class.
        /// </summary>
        public Window()
        {
            // Create the window
            impl_Window();

            // Keep track of all windows
            _allWindows.Add(this);
        }


        /// <summary>
        /// Gets an enumerable collection of all windows in the application.
        /// </summary>
        public static IEnumerable<Window> AllWindows => _allWindows;

        /// <summary>
        /// Gets the currently active window in the application.
        /// </summary>
        public static Window Active => impl_GetActive();

        /// <summary>
        /// Activates this window.
        /// </summary>
        public void Activate()
        {
            // Open comes first so that the activation below has an HWND and a shown window.
            Open();
            this.Hidden = false;
            UserHide(false);
            impl_Activate();
        }

        /// <summary>
        /// Brings this window to front
        /// </summary>
        public void BringToFront()
        {
            Activate();
            impl_BringToFront();
        }

        /// <summary>
        /// Gets or sets the windows state (should maximized, minimized, normal etc...)
        /// </summary>
        public WindowState WindowState
        {
            get => impl_GetWindowState();
            set => impl_SetWindowState(value);
        }

        bool _fullscreen = false;

        /// <summary>
        /// Gets or sets whether the window is in full screen mode.
        /// </summary>
        /// <remarks>
        /// Setting this property has no effect if the window is not resizeable.<br/>
        /// Setting <see cref="FullScreen"/> will typically entire the platform specific
        /// full screen mode.  For example on Win32 the whole screen will be taken over
        /// and the title bar and menu bar will be hidden.
        /// </remarks>
        public bool FullScreen
        {
            // A non-resizeable window never reports full screen, and the setter ignores changes
            // for it.
            get => _resizeable && impl_GetFullScreen();
            set
            {
                // This early exit stops impl_SetFullScreen from saving state twice, which would
                // overwrite the saved pre-full-screen state with the full-screen one.
                if (FullScreen == value)
                    return;
                if (!_resizeable)
                    return;
                impl_SetFullScreen(value);
            }
        }


        // State for full screen
        private PreFullScreenState _preFullScreenState;

        /// <summary>
        /// Holds what full screen overwrites. It is non-null only between entering and leaving full
        /// screen.
        /// </summary>
        private class PreFullScreenState
        {
            public WinApi.WINDOWPLACEMENT placement;
            public uint style;
            public uint exStyle;
            public uint clientStyle;
        }


        /// <summary>
        /// Set when the window opens minimized from a maximized placement, and consumed by the
        /// first restore.
        /// </summary>
        bool _restoreToMaximized = false;
        WindowState? _pendingWindowState = null;

        IntPtr _lastActiveWindow;
        IntPtr _lastFocus;

        /// <summary>
        /// True if the child modeless windows are shown
        /// </summary>
        public bool ModelessWindowsShown => _hiddenWindows == null;

        /// <summary>
        /// Enumerates child modeless windows
        /// </summary>
        public IEnumerable<Window> ModelessWindows => AllWindows.Where(x => x.Owner == this && !x.IsModal && !x.IsClosed && x.IsOpen);

        /// <summary>
        /// Windows that ShowModelessWindows(false) hid. Null means nothing is hidden. Weak
        /// references stop this list from keeping closed windows alive.
        /// </summary>
        WeakList<Window> _hiddenWindows = null;

        /// <summary>
        /// Show or hide all child modeless windows
        /// </summary>
        /// <param name="show"></param>
        public void ShowModelessWindows(bool show)
        {
            // The shown state comes from whether the list is null, so the call does nothing when
            // already in the requested state.
            if (show == ModelessWindowsShown)
                return;

            if (!show)
            {
                // Any to show?
                _hiddenWindows = new WeakList<Window>();
                foreach (var i in ModelessWindows.Where(x => !x.Hidden))
                {
                    i.UserHide(true);
                    _hiddenWindows.Add(i);
                }

                // When nothing needed hiding the list is dropped, so ModelessWindowsShown stays
                // true.
                if (!_hiddenWindows.Any())
                {
                    _hiddenWindows = null;
                }
            }
            else
            {
                foreach (var i in _hiddenWindows)
                {
                    i.UserHide(false);
                }
                _hiddenWindows = null;
            }
        }

        /// <summary>
        /// Optionally show or hide all child modeless windows
        /// </summary>
        public void ToggleModelessWindows()
        {
            ShowModelessWindows(!ModelessWindowsShown);
        }

        /// <summary>
        /// Called directly to close all modeless windows.
        /// </summary>
        public void OnCloseModelessWindows()
        {
            // A copy is taken because closing removes the window from the enumerated set.
            foreach (var window in ModelessWindows.ToList())
            {
                window.OnClose();
            }
        }

        /// <summary>
        /// Call to cleanly close all open modeless windows
        /// </summary>
        public void CloseModelessWindows()
        {
            foreach (var window in ModelessWindows.ToList())
            {
                window.Close();
            }
        }

        /// <summary>
        /// Registry of all created windows. Entries are added in the constructor and removed in
        /// OnDidClose. The first entry answers power and session-end messages.
        /// </summary>
        static WeakList<Window> _allWindows = new WeakList<Window>();

        // Handle window opened
        protected override void OnDidOpen()
        {
            base.OnDidOpen();
            UpdateKeepAppAlive();
        }

        // Handle window was closed
        protected override void OnDidClose()
        {
            // Remove from owner's list of hidden windows
            if (this.Owner is Window ownerWindow && ownerWindow._hiddenWindows != null)
            {
                // A closed child is removed here so a later ShowModelessWindows(true) does not try
                // to show it.
                ownerWindow._hiddenWindows.Remove(this);
            }

            // Remove for all global windows list
            _allWindows.Remove(this);

            // Don't keep app alive any more
            UpdateKeepAppAlive();
        }

        string _title;

        /// <summary>
        /// The title of the window
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    impl_SetTitle(value);
                }
            }
        }

        /// <summary>
        /// Sets the icon used for the window.
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="resourceName"></param>
        public void SetIcon(Assembly assembly, string resourceName)
        {
            impl_SetIcon(assembly, resourceName);
        }

        /// <summary>
        /// Scales the size of the window by a specified scaling factor.
        /// </summary>
        /// <param name="factor">The scaling factor to apply to the window's size. Values greater than 1.0 increase the size, while values less
        /// than 1.0 decrease it. Cannot be negative.</param>
        public override void ScaleSize(double factor)
        {
            // Only the client-derived limits are scaled. Limits set explicitly through MinimumSize
            // and MaximumSize stay as given.
            if (_minimumSizeFromClient != null)
                _minimumSizeFromClient = _minimumSizeFromClient.Value * factor;

            if (_maximumSizeFromClient != null)
                _maximumSizeFromClient = _maximumSizeFromClient.Value * factor;

            impl_SetMinimumSize();
            impl_SetMaximumSize();

            // Resizeable windows keep their current size. Only their limits change.
            if (!this.Resizeable)
                base.ScaleSize(factor);
        }

        Size? _minimumSizeFromWindow;

        /// <summary>
        /// Gets or sets the minimum allowed size for the window.
        /// </summary>
        public Size? MinimumSize
        {
            get => _minimumSizeFromWindow;
            set
            {
                _minimumSizeFromWindow = value;
                impl_SetMinimumSize();
                HandleSizeLimitsChanged();
            }
        }

        Size? _maximumSizeFromWindow;

        /// <summary>
        /// Gets or sets the maximum allowed size for the window.
        /// </summary>
        public Size? MaximumSize
        {
            get => _maximumSizeFromWindow;
            set
            {
                _maximumSizeFromWindow = value;
                impl_SetMaximumSize();
                HandleSizeLimitsChanged();
            }
        }

        /// <summary>
        /// Gets or sets the window placement encoded as a string.
        /// </summary>
        public string Placement
        {
            get
            {
                var p = impl_GetPlacement();
                // Format: left,top[,width,height,maximized:fullscreen],scale. For example, a
                // resizeable window gives "10,20,800,600,False:True,1".
                var s = string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R}", p.frame.Left, p.frame.Top);
                if (Resizeable)
                {
                    s += string.Format(CultureInfo.InvariantCulture, ",{0},{1}", p.frame.Width, p.frame.Height);
                    s += string.Format(CultureInfo.InvariantCulture, ",{0}:{1}", p.maximized, p.fullscreen);
                }
                // The trailing scale is always written as 1.
                s += string.Format(CultureInfo.InvariantCulture, ",{0}", 1);
                return s;
            }
            set
            {
                if (value == null)
                    return;

                // Malformed text is ignored as a whole, and the current placement stays unchanged.
                try
                {
                    // Split into parts
                    var parts = value.Split(',');

                    var p = impl_GetPlacement();

                    // Get existing size in DPI independent terms
                    ScaleFactor width = p.frame.Width * SystemMetrics.SystemDpiScale;
                    ScaleFactor height = p.frame.Height * SystemMetrics.SystemDpiScale;

                    double preferredScale = 0;

                    // Parse
                    if (parts.Length >= 2)
                    {
                        // "auto" in either coordinate keeps the current position and leaves
                        // _positionSet false, so the window is centered when it opens.
                        if (parts[0] != "auto" && parts[1] != "auto")
                        {
                            p.frame.Left = double.Parse(parts[0], CultureInfo.InvariantCulture);
                            p.frame.Top = double.Parse(parts[1], CultureInfo.InvariantCulture);
                            _positionSet = true;
                        }

                        // The size fields are used only when the window is resizeable. Otherwise
                        // the width and height come from the current frame multiplied by the
                        // system DPI scale.
                        if (Resizeable && parts.Length >= 4)
                        {
                            p.frame.Width = double.Parse(parts[2], CultureInfo.InvariantCulture);
                            p.frame.Height = double.Parse(parts[3], CultureInfo.InvariantCulture);
                            _sizeSet = true;

                            if (parts.Length >= 5)
                            {
                                var flags = parts[4].Split(':');
                                if (flags.Length >= 1)
                                    bool.TryParse(flags[0], out p.maximized);
                                if (flags.Length >= 2)
                                    bool.TryParse(flags[1], out p.fullscreen);
                            }

                            if (parts.Length >= 6)
                            {
                                preferredScale = double.Parse(parts[5], CultureInfo.InvariantCulture);
                            }
                        }
                        else
                        {
                            p.frame.Width = width;
                            p.frame.Height = height;
                            if (parts.Length >= 3)
                            {
                                preferredScale = double.Parse(parts[2], CultureInfo.InvariantCulture);
                            }
                        }

                        // A scale outside 1 to 4, including one that is missing or 0, is treated
                        // as 1.
                        if (preferredScale < 1 || preferredScale > 4)
                            preferredScale = 1;
                    }

                    // If we have a preferred scale, use it to adjust
                    // the actual frame size
                    if (preferredScale > 0)
                    {
                        // The frame is divided by the scale. For example, a scale of 2 turns a
                        // 1600x1200 frame into 800x600.
                        p.frame = p.frame.Scale(1 / preferredScale);
                    }

                    // Set it
                    impl_SetPlacement(p);
                }
                catch
                {
                }
            }
        }

        bool _resizeable = true;

        /// <summary>
        /// Sets whether a user can resize this window
        /// </summary>
        public bool Resizeable
        {
            get => _resizeable;
            set
            {
                if (_resizeable != value)
                {
                    _resizeable = value;
                    impl_SetResizeable(value);
                }
            }
        }

        bool _hasCloseButton = true;

        /// <summary>
        /// Sets whether the window should have a close button
        /// </summary>
        public bool HasCloseButton
        {
            get => _hasCloseButton;
            set
            {
                if (_hasCloseButton != value)
                {
                    _hasCloseButton = value;
                    impl_SetHasCloseButton(value);
                }
            }
        }


        bool _canMinimize = true;

        /// <summary>
        /// Controls whether the user can minimize this window
        /// </summary>
        /// <remarks>
        /// Has no effect if the window is a child window of another window.
        /// </remarks>
        public bool CanMinimize
        {
            get => _canMinimize;
            set
            {
                if (_canMinimize != value)
                {
                    _canMinimize = value;
                    // The minimize box appears only on windows without an owner. OnOwnerChanged
                    // applies the same rule.
                    impl_SetCanMinimize(value && _owner == null);
                }
            }
        }

        /// <summary>
        /// Override to provide default command target for the window
        /// </summary>
        /// <returns>The command target</returns>
        public virtual ICommandTarget GetCommandTarget()
        {
            return null;
        }

        /// <summary>
        /// Gets the command target for a specified command ID.
        /// </summary>
        /// <param name="id">The unique command ID.</param>
        /// <returns>The command target that can handle the command.</returns>
        public virtual ICommandTarget GetCommandTarget(string id)
        {
            return GetCommandTarget();
        }



        /// <summary>
        /// Gets the shortcut keys context as reported by <see cref="ShortcutKeys"/>
        /// </summary>
        /// <returns></returns>
        public virtual string GetShortcutKeyContext()
        {
            return null;
        }

        ShortcutKeys _shortcutKeys;

        /// <summary>
        /// Associate with the window's list of shortcut keys
        /// </summary>
        /// <remarks>
        /// Shortcut keys are implemented using the <see cref="Menu"/>.  Any menu
        /// items with shortcuts assigned will have their IDs registered with the shortcut keys
        /// system.  For platforms without a native menu system, the command target
        /// will be called directly.
        /// 
        /// Shortcut keys are processed at the start of <see cref="Window.OnPreviewKeyEvent(Key)"/>
        /// Any shortcut key that matches a keystroke and has a command target registered will be 
        /// invoked and the keystroke will be swallowed.
        /// </remarks>
        public ShortcutKeys ShortcutKeys
        {
            get => _shortcutKeys;
            set
            {
                // A copy is stored, so changes to the caller's instance afterwards have no effect.
                var copy = value == null ? null : new ShortcutKeys(value);
                _shortcutKeys = copy;
                impl_SetShortcutKeys();
            }
        }


        /// <summary>
        /// Invokes the window's close command as if the close button was clicked.
        /// </summary>
        public void InvokeClose()
        {
            impl_InvokeClose();
        }

        /// <summary>
        /// Determines whether the application is able to close.
        /// </summary>
        /// <returns>
        /// True if the application can close; otherwise, false.
        /// </returns>
        public virtual bool CanClose() { return true; }


        /// <summary>
        /// Called when application is attempting to close... calls close if <see cref="CanClose"/> returns true
        /// </summary>
        public virtual void OnClose()
        {
            // CanClose can veto the close. A modal window ends its session with false instead of
            // closing.
            if (!CanClose())
                return;

            if (IsModal)
            {
                EndModal(false);
            }
            else
            {
                Close();
            }
        }

        bool _keepsApplicationRunning = false;
        bool _keepAliveHeld = false;

        /// <summary>
        /// Gets or sets whether this window should serve as a keep alive for
        /// the main application.
        /// </summary>
        /// <remarks>
        /// Default is false but some window implementations (for example,
        /// <see cref="MainWindow"/>)'s will set this to true when the window 
        /// is opened.
        /// When true, the application will continue to run until this window is closed
        /// or hidden.
        /// </remarks>
        public bool KeepsApplicationRunning
        {
            get => _keepsApplicationRunning;
            set
            {
                if (_keepsApplicationRunning != value)
                {
                    _keepsApplicationRunning = value;
                    UpdateKeepAppAlive();
                }
            }
        }

        void UpdateKeepAppAlive()
        {
            // Holds at most one keep-alive reference for each window. It is released once the
            // window closes or the property is cleared.
            var shouldKeepAlive = IsOpen && _keepsApplicationRunning;

            if (shouldKeepAlive != _keepAliveHeld)
            {
                Application.KeepAlive(shouldKeepAlive);
                _keepAliveHeld = shouldKeepAlive;
            }
        }

        /// <summary>
        /// Modeless children close before the owner does.
        /// </summary>
        protected override void OnWillClose()
        {
            CloseModelessWindows();
            base.OnWillClose();
        }

        /// <summary>
        /// Calls OnOK and displays exception handling reporting issues.
        /// </summary>
        public void InvokeOK()
        {

            try
            {
                // OperationCanceledException stops OK without a message. Any other exception is
                // shown and keeps the dialog open.
                OnOK();
            }
            catch (OperationCanceledException)
            {
            }
            catch (ValidationErrorBase x)
            {
                MessageBox.Error(x.Message);
                x.OnErrorShown();
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }

        }

        /// <summary>
        /// Shows the window as a modal dialog
        /// </summary>
        /// <remarks>
        /// For a modal dialog with transfer to and from the user interface,
        /// Show class <see cref="UiController.TransferDataToUI"/> and
        /// <see cref="UiController.TransferDataFromUI"/> but overriding <see cref="Window.OnOK()"/>
        /// or <see cref="Window.CanClose()"/> to perform validation.
        /// </remarks>
        /// <returns>True if dialog was accepted by user, false if cancelled</returns>
        public bool DoModal()
        {
            ModalSession session = new ModalSession(this);
            // A null session result counts as cancelled.
            return session.Run().GetValueOrDefault();
        }

        /// <summary>
        /// Ends a modal dialog and returns the specified result.
        /// </summary>
        /// <param name="result">The value to be returned from the <see cref="DoModal"/> call.</param>
        public void EndModal(bool result)
        {
            if (!IsModal)
                throw new InvalidOperationException("EndModal called on non-modal dialog");

            // _modalSession is non-null here, as guaranteed by the IsModal check above.
            _modalSession.End(result);
        }

        /// <summary>
        /// Returns true if this window is open in modal state
        /// </summary>
        public bool IsModal => _modalSession != null;

        internal ModalSession _modalSession;

        /// <summary>
        /// Called when user attempts to accept a modal dialog (typically by pressing OK or Enter)
        /// </summary>
        /// <remarks>
        /// Defaults to calling <see cref="EndModal"/> if dialog is modal or <see cref="Window.OnClose"/>
        /// if not modal.  Override to validate inputs.  Throw an exception to prevent the dialog closing.
        /// </remarks>
        protected virtual void OnOK()
        {
            if (IsModal)
            {
                EndModal(true);
            }
            else
            {
                OnClose();
            }
        }



        /// <summary>
        /// Called when the user has pressed ESC to open the menu
        /// </summary>
        protected virtual void OnMenuWillAppear() { }

        /// <summary>
        /// Called when the user has closed the menu after previewing it
        /// </summary>
        protected virtual void OnMenuDidDisappear() { }

        protected override void OnWillOpen()
        {
            // A size set from Placement takes priority. Otherwise the window sizes to its content,
            // with 640x480 as the fallback.
            if (!_sizeSet)
            {
                SizeToContent();
            }

            // SizeToContent sets _sizeSet (through Size) when the content has a bounded size, so
            // 640x480 is applied only when it had none.
            if (!_sizeSet)
            {
                Size = new Size(640, 480);
            }

            if (!_positionSet)
            {
                impl_SetInitialPosition();
            }
        }

        /// <summary>
        /// Resizes window to fit to the content
        /// </summary>
        public void SizeToContent()
        {
            var preferred = _client?.MeasureSize(DpiScale, MeasureKind.Preferred);
            if (preferred != null)
            {
                var size = preferred.Value;

                // Is the width unconstrained?
                if (size.Width == double.MaxValue)
                {
                    // Apply minimum width (minimum height stays as max value)
                    if (resolvedMinimumSize.HasValue && resolvedMinimumSize.Value.Width > 0)
                        size.Width = resolvedMinimumSize.Value.Width;
                }

                // Height?
                if (size.Height == double.MaxValue)
                {
                    // Apply minimum height (minimum width stays as max value)
                    if (resolvedMinimumSize.HasValue && resolvedMinimumSize.Value.Height > 0)
                        size.Height = resolvedMinimumSize.Value.Height;
                }

                // Apply it
                if (size.Width != double.MaxValue && size.Height != double.MaxValue)
                    Size = size;
            }
        }

        protected override void OnClientMeasureChanged()
        {
            // Set the size of the window to preferred size for the client view.
            if (ShouldConstrainToClientMeasure)
            {
                // Update cached min/max client size
                if (Resizeable)
                {
                    _minimumSizeFromClient = _client.MeasureSize(DpiScale, MeasureKind.Minimum);
                    _maximumSizeFromClient = _client.MeasureSize(DpiScale, MeasureKind.Maximum);
                    impl_SetMinimumSize();
                    impl_SetMaximumSize();
                    HandleSizeLimitsChanged();
                    return;
                }

                var preferred = _client.MeasureSize(DpiScale, MeasureKind.Preferred);
                if (preferred != null)
                    Size = preferred.Value;
            }
        }


        /// <summary>
        /// Whether to update the window's size limits or size when the 
        /// client view's measure changes.
        /// </summary>
        public bool ShouldConstrainToClientMeasure { get; set; } = true;

        /// <summary>
        /// Called by platform implementation to dispatch mouse wheel events
        /// </summary>
        /// <param name="delta"></param>
        /// <returns>True if dispatched, false otherwise</returns>
        protected virtual bool OnPreviewMouseWheel(Vector delta)
        {
            return false;
        }

        /// <summary>
        /// Called by platform implementation to dispatch preview keyboard events
        /// </summary>
        /// <param name="key"></param>
        /// <returns>True if dispatched, false otherwise</returns>
        protected virtual bool OnPreviewKeyEvent(Key key)
        {
            if (_client?.OnPreviewKeyEvent(key) ?? false)
                return true;

            return false;
        }


        /// <summary>
        /// Called by the platform implementation for key events that aren't processed by
        /// the view tree or shortcut key system.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected virtual bool OnUnhandledPreviewKeyEvent(Key key)
        {
            return false;
        }

        /// <summary>
        /// Called by the platform implementation to dispatch global key events, which are
        /// filtered and modified before dispatch to <see cref="OnPreviewKeyEvent(Key)"/>
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected virtual bool OnPreviewGlobalKeyEvent(Key key)
        {
            return false;
        }

        bool _topMost = false;

        /// <summary>
        /// Gets or sets whether the window is topmost.
        /// </summary>
        public bool Topmost
        {
            get => _topMost;
            set
            {
                _topMost = value;
                impl_SetTopMost();
            }
        }


        /// <summary>
        /// Sets the icon used for the window.
        /// </summary>
        /// <param name="icon"></param>
        public void SetIcon(Image icon)
        {
            impl_SetIcon(icon);
        }

        /// <summary>
        /// Sets the window icon from an icon file
        /// </summary>
        /// <param name="filename"></param>
        public void SetIcon(string filename)
        {
            impl_SetIcon(filename);
        }

        bool _hideWhenMinimized = false;

        /// <summary>
        /// Gets or sets whether to have the window hidden when minimized
        /// </summary>
        public bool HideWhenMinimized
        {
            get => _hideWhenMinimized;
            set
            {
                if (_hideWhenMinimized != value)
                {
                    _hideWhenMinimized = value;
                    impl_SetHideWhenMinimized(value);
                }
            }
        }

        /// <summary>
        /// If the user is dragging something... stop them
        /// </summary>
        public void CancelMode()
        {
            impl_CancelMode();
        }

        private protected override bool OnCanSetSize()
        {
            // Size changes are refused while the state equals the default WindowState value.
            return this.WindowState != default(WindowState);
        }


        protected override void OnOwnerChanged()
        {
            impl_SetCanMinimize(_canMinimize && _owner == null);
        }

        /// <summary>
        /// Before a saved size is applied the window is brought back to Normal, so the size is not
        /// applied to a maximized or minimized frame.
        /// </summary>
        private protected override void OnRestoreWindowState()
        {
            if (this.WindowState != WindowState.Normal)
            {
                this.WindowState = WindowState.Normal;
            }
        }


        static Window()
        {
            // Registered once per process so that closing the application checks and closes every
            // window.
            Application.RegisterCloseListener(new WindowCloseListener());
        }

        private class WindowCloseListener : IApplicationCloseListener
        {
            public bool CanClose()
            {
                // Can close if all window allow close
                foreach (var w in Window.AllWindows)
                {
                    if (!w.CanClose())
                        return false;
                }
                return true;
            }

            public void OnClose()
            {
                // Close all windows
                foreach (var w in Window.AllWindows.ToList())
                {
                    w.Close();
                }
            }
        }


        /// <summary>
        /// Represents the full set of state parameters that describe a window's
        /// position, size, and presentation mode.
        /// </summary>
        private struct FramePlacement
        {
            /// <summary>
            /// Gets or sets the rectangle defining the window's frame (position and size).
            /// </summary>
            public Rectangle frame;
            /// <summary>
            /// Gets or sets a value indicating whether the window is maximized.
            /// </summary>
            public bool maximized;
            /// <summary>
            /// Gets or sets a value indicating whether the window is in full-screen mode.
            /// </summary>
            public bool fullscreen;
        }

        /// <summary>
        /// The minimum is applied first and the maximum second, so when they conflict the maximum
        /// wins.
        /// </summary>
        Size ApplySizeLimits(Size size)
        {
            var minimumSize = resolvedMinimumSize;
            if (minimumSize != null)
            {
                if (size.Width < minimumSize.Value.Width)
                    size.Width = minimumSize.Value.Width;
                if (size.Height < minimumSize.Value.Height)
                    size.Height = minimumSize.Value.Height;
            }

            var maximumSize = resolvedMaximumSize;
            if (maximumSize != null)
            {
                if (size.Width > maximumSize.Value.Width)
                    size.Width = maximumSize.Value.Width;
                if (size.Height > maximumSize.Value.Height)
                    size.Height = maximumSize.Value.Height;
            }

            return size;
        }

        void HandleSizeLimitsChanged()
        {
            impl_SetSize(ApplySizeLimits(Size));
        }

        Size? _minimumSizeFromClient = null;
        Size? _maximumSizeFromClient = null;

        /// <summary>
        /// Non-resizeable windows have no limits. A value set on the window takes priority over the
        /// value measured from the client.
        /// </summary>
        Size? resolvedMinimumSize => Resizeable ? (_minimumSizeFromWindow != null ? _minimumSizeFromWindow : _minimumSizeFromClient) : null;
        Size? resolvedMaximumSize => Resizeable ? (_maximumSizeFromWindow != null ? _maximumSizeFromWindow : _maximumSizeFromClient) : null;
    }
}
