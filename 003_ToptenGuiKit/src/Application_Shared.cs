using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Topten.GuiKit
{
    /// <summary>
    ///     Represents and controls the applications RunLoop.
    /// </summary>
    public static partial class Application
    {
        /// <summary>
        ///  A count of pending KeepAlive() calls.
        /// </summary>
        static int _keepAliveCount = 0;

        /// <summary>
        /// Gets/sets the application name
        /// </summary>
        /// <remarks>
        /// Typically this name will be displayed on application menus and used
        /// for various other dialog boxes.  
        /// 
        /// The default value for this member is set based on your application's
        /// executable name.
        /// </remarks>
        public static string Name
        {
            // Name has no guard and can be read or written at any time; on Windows the platform
            // hook called after the write does nothing.
            get { return _name; }
            set
            {
                // The field is assigned before the platform hook runs, so the hook can read the
                // new name from the field.
                _name = value;
                impl_SetName();
            }
        }
        static string _name = "GuiKit Application";

        /// <summary>
        /// Gets/sets the application identifier
        /// </summary>
        /// <remarks>
        /// This value must be set very early in the application's startup, it may not 
        /// be changed once set, and trying to set this value when the application already
        /// has an id set will cause an inexception to be thrown.
        /// 
        /// On Linux, this id should be the reverse domain name format - for example:
        /// 
        ///     com.example.appname
        ///     
        /// On macOS this id should match the application bundle's id - it should not
        /// be set to the same value as Name. 
        /// </remarks>
        public static string Id
        {
            get
            {
                return _applicationId;
            }
            set
            {
                // Null is the only state that means "not yet set". Assigning null while it is
                // still unset is accepted and leaves it unset.
                if (_applicationId != null)
                    throw new InvalidOperationException("The application id can't be changed once set");
                _applicationId = value;
            }
        }

        static string _applicationId = null;

        /// <summary>
        /// Gets the window state requested by the shell that launched the process, if any
        /// </summary>
        public static WindowState? ShellRequestedWindowsState
        {
            get
            {
                return impl_ShellRequestedWindowState();
            }
        }

        /// <summary>
        /// Application entry point.
        /// </summary>
        /// <param name="initCallback"></param>
        /// <returns>Returns the process exit code</returns>
        public static int Run(Func<object> initCallback)
        {
            try
            {
                // Run refuses to start without an Id, so the Id has to be assigned before Run is
                // called.
                if (_applicationId == null)
                {
                    throw new InvalidOperationException("GuiKit.Application.Id hasn't been set");
                }

                // Run is single-shot: the flag is never cleared, so a second call throws even
                // after the first one has returned.
                if (_runCalled)
                {
                    throw new InvalidOperationException("Application.Run() has already been called");
                }

                // The flag is set before impl_Run so that code running inside the loop already
                // sees CheckRunCalled pass.
                _runCalled = true;
                _initCallback = initCallback;
                impl_Run();

                // If nothing ever assigned an exit code (the loop ended without Quit being
                // called), the process exits with 0.
                return _exitCode ?? 0;
            }
            catch (Exception x) when (!(x is ApplicationInitException) && !ExceptionFilter(x))
            {
                // ExceptionFilter returned false
                return -1;
            }
        }

        /// <summary>
        /// Invokes the init callback and handles its result
        /// </summary>
        /// <returns>True if the run loop should be started</returns>
        static bool on_WillRun()
        {
            // The callback runs exactly once and the reference is dropped afterwards, so whatever
            // it captured can be collected.
            var result = _initCallback?.Invoke();
            _initCallback = null;

            // The init callback's result picks how startup goes. An int gives the exit code with
            // no loop, a window is opened and keeps the app running, and null just starts the
            // loop.
            if (result is int exitCode)
            {
                _exitCode = exitCode;
            }
            else if (result is Window window)
            {
                // Open comes before setting KeepsApplicationRunning, so the window is already open
                // when it starts to count toward keeping the app alive.
                window.Open();
                window.KeepsApplicationRunning = true;
            }
            else if (result is OpenGL.SimpleOpenGLWindow glWindow)
            {
                glWindow.Open();
                glWindow.KeepsApplicationRunning = true;
            }
            else if (result != null)
            {
                // Any other return type is an error. impl_Run wraps it in
                // ApplicationInitException.
                throw new InvalidOperationException("Unexpected return value from Application init callback");
            }

            // The loop starts only when no exit code is set yet. An int result, or a Quit call
            // made inside the callback, skips the loop.
            _runLoopStarted = !_exitCode.HasValue;
            return _runLoopStarted;
        }

        internal static void on_EnterIdle()
        {
            EnterIdle?.Invoke();
        }

        /// <summary>
        /// Called when the application is about to block waiting for events
        /// </summary>
        /// <remarks>
        /// On some platforms (macOS, iOS) this event will never be called.
        /// </remarks>
        public static event Action EnterIdle;

        internal static void CheckRunCalled()
        {
            if (!_runCalled)
                throw new InvalidOperationException("This operation is not valid before Application.Run() has been called");
        }

        /// <summary>
        /// Ensures the static constructor has run
        /// </summary>
        internal static void EnsureLoaded()
        {
        }

        static bool _runCalled = false;
        static bool _runLoopStarted = false;

        /// <summary>
        /// Close the application
        /// </summary>
        /// <returns>True if the application was closed, false if the close operation was veotoed</returns>
        public static bool Close()
        { 
            // Nothing is closed when any listener vetoes; it is all or nothing.
            if (!CanClose())
                return false;

            CloseAndQuit();
            return true;
        }

        /// <summary>
        /// Called to determine if it's okay to close the main application window(s)
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// Determines if it's okay to close the application (or proceed to windows shut down)
        /// The OnCanClose() method on each registered close listener will be called.  If any
        /// listener returns false, the entire process will be aborted and this method will return
        /// false.
        /// 
        /// Any windows for which KeepsapplicationRunning is true should call this method in it's
        /// OnCanClose() implementation.
        /// </remarks>
        public static bool CanClose()
        {
            // IsClosing stays true only while the listeners are being asked. The finally clears it
            // even if a listener vetoes or throws.
            IsClosing = true;
            try
            {
                // Listeners are asked newest first. Walking backward by index also lets a listener
                // remove itself during the call without skipping anyone.
                for (int i = _closeListeners.Count-1; i >=0 ; i--)
                {
                    if (!_closeListeners[i].CanClose())
                        return false;
                }
            }
            finally
            {
                IsClosing = false;
            }
            return true;
        }

        /// <summary>
        /// Get whether the application is in the process of closing
        /// </summary>
        public static bool IsClosing { get;private set; }

        /// <summary>
        /// Close all top level windows and stop the message loop
        /// </summary>
        public static void CloseAndQuit()
        {
            // IsClosing is set here and never cleared, because the application is quitting.
            IsClosing = true;

            // Walking in reverse tolerates listeners that revoke themselves from inside OnClose.
            for (int i = _closeListeners.Count - 1; i >= 0; i--)
            {
                _closeListeners[i].OnClose();
            }

            Quit(0);
        }

        /// <summary>
        /// Registers a close listener
        /// </summary>
        /// <param name="listener">A close listener</param>
        public static void RegisterCloseListener(IApplicationCloseListener listener)
        {
            // Nothing stops the same listener being registered twice; it would then be called
            // twice. Remove takes out one entry at a time.
            _closeListeners.Add(listener);
        }

        /// <summary>
        /// Revokes a close listener
        /// </summary>
        /// <param name="listener"></param>
        public static void RevokeCloseListener(IApplicationCloseListener listener)
        {
            _closeListeners.Remove(listener);
        }

        static List<IApplicationCloseListener> _closeListeners = new List<IApplicationCloseListener>();

        /// <summary>
        /// Stop the message loop
        /// </summary>
        /// <param name="exitCode">Process exit code</param>
        public static void Quit(int exitCode = 0)
        {
            // The exit code is stored even if the loop has not started yet, so a Quit call during
            // init makes on_WillRun skip the loop.
            _exitCode = exitCode;
            // The flag guards against posting a second quit message when Quit is called more than
            // once.
            if (_runLoopStarted)
            {
                impl_Quit();
                _runLoopStarted = false;
            }
        }
        static int? _exitCode;

        /// <summary>
        ///  A read-only property that indicates whether shared menus are supported.
        /// </summary>
        /// <remarks>
        /// On OSX when application windows are closed, the menu ceases to become available so 
        /// it's necessary to make this application menu available again via an NSMenu handed
        /// to the NSApplication object.
        /// </remarks>
        public static bool SupportsSharedMenu { get { return impl_GetSupportsSharedMenu(); } }

        /// <summary>
        /// Get/set the Menu to be used when the Menu for the topmost window is null
        /// </summary>
        public static Menu SharedMenu
        {
            get
            {
                return _sharedMenu;
            }

            set
            {
                // SupportsSharedMenu is always false on Windows, so setting this property always
                // throws there.
                if (!SupportsSharedMenu)
                    throw new InvalidOperationException("This platform doesn't support application wide shared menus");
                _sharedMenu = value;
                impl_SetSharedMenu();
            }
        }

        static Menu _sharedMenu = null;

        /// <summary>
        ///  Execute all pending gui events then return
        /// </summary>
        /// <param name="blockInput">True to use the application's input filter to block input events - false to allow input events.</param>
        /// <returns>True if the application is still running, or false if application has exited</returns>
        /// <remarks>
        /// This method doesn't block waiting for events, it simply processes long enough to clear
        /// the present event queue and then returns.
        /// </remarks>
        public static bool ProcessEvents(bool blockInput = false)
        {
            return impl_ProcessEvents(blockInput);
        }

        /// <summary>
        /// Sleep until the next event
        /// </summary>
        public static void Yield()
        {
            impl_WaitEvent();
        }

        /// <summary>
        /// Stop processing events
        /// </summary>
        /// <remarks>
        /// During ProcessEvents(), call this method to stop processing and return to the caller.
        /// </remarks>
        public static void AbortProcessEvents()
        {
            impl_AbortProcessEvents();
        }

        static Func<object> _initCallback;

        /// <summary>
        ///  A function to handle fatal exceptions on gui thread
        /// </summary>
        /// <remarks>
        /// The function should return true to exit the application, false to abort the operation that generated
        /// the exception and return to the main run loop.
        /// </remarks>
        public static Func<Exception, bool?> ExceptionHandler;

        static Theme _defaultTheme;

        /// <summary>
        /// Invokes a callback once the current input filter has been removed, or immediately
        /// if there is no input filter
        /// </summary>
        public static void NotifyInputFilterRemoved(Action callback)
        {
            // With no filter active the callback runs synchronously, right away, inside this call.
            if (_inputFilter==null)
            {
                callback();
                return;
            }
            // Callbacks are queued and run once by the InputFilter setter, the next time it
            // actually changes the filter.
            if (_inputFilterRemovedCallbacks == null)
                _inputFilterRemovedCallbacks = new List<Action>();
            _inputFilterRemovedCallbacks.Add(callback);
        }

        static IInputHandler _inputFilter;

        /// <summary>
        /// Gets or sets the current input filter that is blocking user input
        /// </summary>
        public static IInputHandler InputFilter
        {
            get => _inputFilter;
            set
            {
                // Assigning the current filter again is a no-op, so it neither cancels the filter
                // nor fires the queued callbacks.
                if (ReferenceEquals(_inputFilter, value))
                    return;

                // OnCancelMode is called only when one filter replaces another; clearing the
                // filter to null does not call it.
                if (_inputFilter != null && value != null)
                    _inputFilter.OnCancelMode();

                if (_inputFilter != null)
                {
                    // The field is cleared before impl_InputFilterEnd runs, so the platform side
                    // sees no active filter while it tears down the dispatcher.
                    _inputFilter = null;
                    impl_InputFilterEnd();
                }

                // The queued callbacks fire on every change, including a replacement, and each one
                // runs only once. Any callback added during this foreach makes the enumeration
                // throw.
                if (_inputFilterRemovedCallbacks != null)
                {
                    foreach (var cb in _inputFilterRemovedCallbacks)
                        cb();
                    _inputFilterRemovedCallbacks = null;
                }

                _inputFilter = value;
                if (_inputFilter != null)
                {
                    // Cancel all key sequences to prevent triggering of shortcuts
                    Window.AllWindows.ForEach(x => x.CancelKeySequence());

                    // The dispatcher is created only after _inputFilter has been assigned, because
                    // impl_InputFilterStart reads the field.
                    impl_InputFilterStart();
                }
            }
        }

        static List<Action> _inputFilterRemovedCallbacks;

        /// <summary>
        /// Cancel the input filter, if present.
        /// </summary>
        internal static void CancelInputFilter()
        {
            // This notifies the filter but does not remove it; the filter is expected to clear
            // InputFilter itself.
            _inputFilter?.OnCancelMode();
        }

        /// <summary>
        /// Handle exceptions on the gui thread.
        /// </summary>
        /// <param name="exception">The caught exception</param>
        /// <returns></returns>
        public static bool ExceptionFilter(Exception exception)
        {
            // When the debugger is attached, let the exception propagate
            if (System.Diagnostics.Debugger.IsAttached)
                return true;       


            // The handler returns true to let the exception propagate, false to swallow it, and
            // null to fall through to the fatal path below.
            if (ExceptionHandler != null)
            {
                var act = ExceptionHandler(exception);
                if (act != null)
                    return act.Value;
            }

            Logging.Log.WriteLine($"Unhandled exception: {exception}");
            // A LargestWindowWidth of 0 means there is no usable console. In that case the error
            // is shown in a message box before the process dies.
            if (System.Console.LargestWindowWidth == 0)
            {
                MessageBox.Fatal($"Unhandled exception: {exception}");
            }
            // FailFast terminates the process, so the return false after it is never reached.
            Environment.FailFast(exception.Message, exception);
            return false;
        }

        /// <summary>
        /// Gets/Sets the first resource provider used to locate image resources 
        /// </summary>
        /// <remarks>
        /// The default value is an AssemblyResourceProvider pointing to the entry point assembly
        /// which allows images to be used directly from the applications resources.
        /// 
        /// Your own implementations of IResourceProvider can return images from any
        /// location from web site to database or embedded stream.
        /// </remarks>
        public static IResourceProvider DefaultResourceProvider
        {
            get
            {
                // The provider is created lazily on first read. Assigning null makes the next read
                // rebuild the entry-assembly default.
                if (_defaultResourceProvider == null)
                {
                    // By default, load resources from the application entry assembly
                    _defaultResourceProvider = new AssemblyResourceProvider(Assembly.GetEntryAssembly(), (string)null);
                }
                return _defaultResourceProvider;
            }

            set
            {
                _defaultResourceProvider = value;
            }
        }

        static IResourceProvider _defaultResourceProvider;

        /// <summary>
        ///     Get/set the current mouse cursor shape.
        /// </summary>
        public static CursorKind CursorKind
        {
            get { return impl_GetCursorKind(); }
            set { impl_SetCursorKind(value); }
        }

        /// <summary>
        /// Determines if the currently focused widget is a text field
        /// </summary>
        public static bool IsTextFieldFocused
        {
            get
            {
                return impl_IsTextFieldFocused();
            }
        }

        /// <summary>
        /// Determines if the currently focused widget wants to eat all key events
        /// </summary>
        public static bool DoesFocusWantAllKeys
        {
            get
            {
                return impl_DoesFocusWantAllKeys();
            }
        }

        /// <summary>
        /// Gets/Sets the default theme
        /// </summary>
        /// <remarks>
        /// By default, this property is set to a default internal theme. Setting it
        /// to null during application runtime will force any widgets that reference
        /// the default theme to re-calculate.
        /// </remarks>
        public static Theme DefaultTheme
        {
            get
            {
                // Setting the theme to null makes the next read rebuild the built-in theme from
                // this assembly's embedded packages.
                if (_defaultTheme == null)
                {
                    _defaultTheme = new Theme();
                    _defaultTheme.PackageProvider.AddAssembly(typeof(Application).Assembly, "GuiKit.");
                    _defaultTheme.LoadPackage("GuiKit.Dark");
                }
                return _defaultTheme;
            }
            set
            {
                _defaultTheme = value;
            }
        }

        /// <summary>
        /// Gets or sets a multiplier to be applied to UI components - useful
        /// for zooming in on the UI.
        /// </summary>
        public static double UIScale
        {
            get => _uiScale;
            set
            {
                // The event is raised only when the value actually changes, so assigning the same
                // scale again does nothing.
                if (_uiScale!=value)
                {
                    _uiScale = value;
                    UIScaleChanged?.Invoke();
                }
            }
        }

        static double _uiScale = 1.0;
        public static event Action UIScaleChanged;

        /// <summary>
        /// Keep the application alive after the last window is closed
        /// </summary>
        /// <param name="keepAlive">True to keep, false to allow exit</param>
        /// <remarks>
        /// By default, the Application.Run() function will exit when the last open Window is closed.
        /// Use this method to enable the main window to be closed but keep the gui RunLoop going.
        /// </remarks>
        public static void KeepAlive(bool keepAlive)
        {
            // Each true must be balanced by a false. Extra false calls are clamped at zero rather
            // than going negative.
            if (keepAlive)
                _keepAliveCount++;
            else
            {
                if (_keepAliveCount > 0)
                    _keepAliveCount--;
            }

            // Whenever the count is zero, including after a false with no matching true, Close
            // runs, and close listeners can still veto it.
            if (_keepAliveCount == 0)
            {
                Close();
            }
        }

        /// <summary>
        /// Cancels any modal states
        /// </summary>
        public static void CancelMode()
        {
            // The loop iterates over a snapshot because cancelling a window's mode may open or
            // close windows.
            foreach (var ch in Window.AllWindows.ToList())
                ch.CancelMode();
        }

        /// <summary>
        /// Controls whether tooltips are enabled or not. If false, no tooltips will be displayed.
        /// </summary>
        public static bool EnableTooltips { get; set; } = true;

    }
}
