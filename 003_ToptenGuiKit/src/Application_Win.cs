using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    ///     Represents and controls the applications RunLoop.
    /// </summary>
    public static partial class Application
    {
        [DllImport("ole32.dll")]
        static extern int OleInitialize(IntPtr pvReserved);

        [DllImport("ole32.dll")]
        static extern int OleUninitialize();

        static bool _continueProcessEvents;
        static WinInputDispatcher _inputDispatcher;
        static object _keyState;

        /// <summary>
        /// The static constructor runs the native setup, the sync context and the exit hook before
        /// any font or UI work can happen.
        /// </summary>
        static Application()
        {
            impl_Application();
            UISynchronizationContext.Init();
            // At process exit, pending messages are flushed and finalizers are forced to run
            // before the UI thread drains. That way window finalizers still find a live message
            // queue.
            AppDomain.CurrentDomain.ProcessExit += (s, a) =>
            {
                impl_FlushMessageQueue();
                GC.Collect(2, GCCollectionMode.Forced, true);
                GC.WaitForPendingFinalizers();

                // Drain the UI thread
                UIThread.Drain();

                // Break everything
                UISynchronizationContext.Done();
            };

            // Load any GuiKit fonts
            FontMapper.LoadGuiKitFonts();
        }

        /// <summary>
        /// The architecture is picked from the pointer size: 8 bytes means x64. Native libraries in
        /// that subfolder are loaded up front so SkiaSharp and HarfBuzzSharp bind to them.
        /// </summary>
        static void impl_Application()
        {
            // Load Skia library from correct directory
            string dir = Marshal.SizeOf(typeof(IntPtr)) == 8 ? "x64" : "x86";
            string skppath = Path.Combine(AppContext.BaseDirectory, $"{dir}\\libSkiaSharp.dll");
            if (File.Exists(skppath))
            {
                WinApi.LoadLibrary(skppath);
            }

            string hbpath = Path.Combine(AppContext.BaseDirectory, $"{dir}\\libHarfBuzzSharp.dll");
            if (File.Exists(hbpath))
            {
                WinApi.LoadLibrary(hbpath);
            }

            // The HRESULT is ignored here. OLE is initialised on the thread that runs this static
            // constructor.
            OleInitialize(IntPtr.Zero);

            // Set the time resolution - necessary for animation timers to function properly
            WinApi.timeBeginPeriod(1);
        }

        static void impl_SetName()
        {
        }

        static void impl_SetSharedMenu()
        {
        }

        static void impl_Run()
        {
            try
            {
                if (!on_WillRun())
                    return;
            }
            catch (Exception x)
            {
                throw new ApplicationInitException(x);
            }

            // Run Gui Message Loop
            while (impl_ProcessEvents(false))
            {
                // Wait for more events - on Windows (and probably other OSs) ProcessEvents
                // is not blocking, so we need to wait for more events
                impl_WaitEvent();
            }
        }

        /// <summary>
        /// PeekMessage with flag 0 leaves the message in the queue. WaitMessage only blocks while
        /// nothing is queued, so this returns as soon as there is work.
        /// </summary>
        static void impl_WaitEvent()
        {
            on_EnterIdle();

            // Wait for something to happen
            WinApi.MSG msg;
            // WaitMessage alone can stay blocked on messages that are already queued, because it
            // only wakes for new input. Peeking first avoids that.
            while (!WinApi.PeekMessage(out msg, IntPtr.Zero, 0, 0, 0))
            {
                WinApi.WaitMessage();
            }
        }

        static bool impl_ProcessEvents(bool blockInput)
        {
            // Pump all pending messages until the message queue is empty.  PostMessage() messages and Timer
            // messages are the events used on Windows.
            WinApi.MSG msg;
            // The outer loop re-checks after the inner loop drains the queue, catching messages
            // posted during dispatch. It returns false only on abort.
            while (WinApi.PeekMessage(out msg, IntPtr.Zero, 0, 0, 0))
            {
                // Flag 1 removes each message from the queue.
                while (WinApi.PeekMessage(out msg, IntPtr.Zero, 0, 0, 1))
                {
                    // While input is blocked, input messages are dropped. Release messages send
                    // WM_CANCELMODE so that captures and drags started earlier end cleanly.
                    if (blockInput && IsInputMessage(msg.message))
                    {
                        // Convert mouse & touch messages into "End" messages
                        if (IsCompletingMessage(msg.message))
                        {
                            WinApi.SendMessage(msg.hWnd, WinApi.WM_CANCELMODE, 0, 0);
                        }
                    }
                    else
                    {
                        // The flag is reset before each dispatch, so only AbortProcessEvents
                        // called during this particular message stops the pump.
                        _continueProcessEvents = true;
                        impl_ProcessEvent(ref msg);
                        // Based on message the event handler has just processed, determine if the Yield operation should continue or abort.
                        bool abort = !_continueProcessEvents;
                        _continueProcessEvents = true;

                        if (abort)
                        {
                            // Return to main run loop...
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        static void impl_AbortProcessEvents()
        {
            _continueProcessEvents = false;
        }

        /// <summary>
        /// After receiving each gui event from the message pump, call this function to allow
        /// GuiKit to determine if the result should return to the main run loop, or continue
        /// processing any remaining events in the pump.
        /// </summary>
        /// <remarks>
        /// The function can abort the current loop.  It also 
        /// DispatchMessage's the event to the correct widget/handler.
        /// </remarks>
        static void impl_ProcessEvent(ref WinApi.MSG msg)
        {
            try
            {
                // WM_QUIT is never dispatched. It ends the pump, which is how Quit stops Run's
                // loop.
                if (msg.message == (uint)WinApi.WM.QUIT)
                {
                    impl_AbortProcessEvents();
                }
                else
                {
                    // Special hit testing on input messages
                    if (_inputDispatcher != null)
                    {
                        // When the input filter's dispatcher consumes a message, it is translated
                        // but not dispatched, so character messages are still generated.
                        if (_inputDispatcher.Dispatch(ref msg))
                        {
                            WinApi.TranslateMessage(ref msg);
                            return;
                        }
                    }

                    // Pre-translate key messages 
                    bool pretranslated = PreTranslateMessage(ref msg);

                    if (!pretranslated)
                    {
                        // Pass to windows
                        WinApi.TranslateMessage(ref msg);
                        WinApi.DispatchMessage(ref msg);
                    }

                    // Check for keyboard focus change
                    if (_focusChangeHandlers != null)
                    {
                        // Focus is polled after every message because Win32 has no focus-change
                        // broadcast. Handlers get the previously focused handle, newest handler
                        // first.
                        var curFocus = WinApi.GetFocus();
                        if (curFocus != _lastFocus)
                        {
                            var oldFocus = _lastFocus;
                            _lastFocus = curFocus;
                            for (int i=_focusChangeHandlers.Count-1; i>=0; i--)
                                _focusChangeHandlers[i](oldFocus);
                        }
                    }
                }
            }
            catch (Exception x) when (!ExceptionFilter(x))
            {
            }
        }

        static bool IsCompletingMessage(uint message)
        {
            switch (message)
            {
                case (uint)WinApi.WM.NCLBUTTONUP:
                case (uint)WinApi.WM.NCRBUTTONUP:
                case (uint)WinApi.WM.NCMBUTTONUP:
                case (uint)WinApi.WM.KEYUP:
                case (uint)WinApi.WM.SYSKEYUP:
                case (uint)WinApi.WM.LBUTTONUP:
                case (uint)WinApi.WM.RBUTTONUP:
                case (uint)WinApi.WM.MBUTTONUP:
                    return true;
                default:
                    return false;
            }
        }

        static bool IsInputMessage(uint msg)
        {
            // These range tests depend on the numeric order of the WM_ constants: each range
            // covers a contiguous block of messages.
            if (msg >= (uint)WinApi.WM.KEYDOWN && msg <= (uint)WinApi.WM.UNICHAR)                  // Keydown, keyup, character too
                return true;
            if (msg >= (uint)WinApi.WM.SYSKEYDOWN && msg <= (uint)WinApi.WM.SYSDEADCHAR)           // System keys
                return true;
            if (msg >= (uint)WinApi.WM.MOUSEMOVE && msg <= (uint)WinApi.WM.XBUTTONDBLCLK)          // Mouse events
                return true;
            if (msg >= (uint)WinApi.WM.NCMOUSEMOVE && msg <= (uint)WinApi.WM.NCMBUTTONDBLCLK)      // Non-client mouse events
                return true;
            return false;
        }

        static List<Action<IntPtr>> _focusChangeHandlers;
        static IntPtr _lastFocus;

        internal static void RegisterWin32FocusChange(Action<IntPtr> handler)
        {
            if (_focusChangeHandlers == null)
            {
                _focusChangeHandlers = new List<Action<IntPtr>>();
                // The current focus is captured when the first handler registers, so that handler
                // is not called for focus that existed before it registered.
                _lastFocus = WinApi.GetFocus();
            }
            _focusChangeHandlers.Add(handler);
        }

        internal static void RevokeWin32FocusChange(Action<IntPtr> handler)
        {
            if (_focusChangeHandlers == null)
                return;
            _focusChangeHandlers.Remove(handler);
            if (_focusChangeHandlers.Count == 0)
            {
                // The list is dropped when empty, which turns off the per-message focus polling.
                _focusChangeHandlers = null;
            }
        }

        static void impl_InputFilterStart()
        {
            if (_inputFilter != null)
                _inputDispatcher = new WinInputDispatcher(_inputFilter, IntPtr.Zero);
        }

        static void impl_InputFilterEnd()
        {
            _inputDispatcher?.Close();
            _inputDispatcher = null;
        }

        /// <summary>
        ///  Dispatch all pending events on the message queue - used in window finalizers to ensure all input
        ///  events are dispatched and destroyed and during process exit to break reference loops
        /// </summary>
        static void impl_FlushMessageQueue()
        {
            WinApi.MSG msg;
            // Input and timer messages are discarded rather than dispatched while exiting or
            // finalizing. Release messages still send WM_CANCELMODE so capture state gets unwound.
            while (WinApi.PeekMessage(out msg, IntPtr.Zero, 0, 0, 1))
            {
                if (WinInputDispatcher.IsInputMessage(msg.message) || msg.message == (uint)WinApi.WM.TIMER)
                {
                    // Convert mouse and touch messages to cancel messages
                    if (WinInputDispatcher.IsCompletingMessage(msg.message))
                    {
                        WinApi.SendMessage(msg.hWnd, WinApi.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
                    }
                }
                else
                {
                    // Pass to windows - input events will arrive at finalizers before (because they're part of the reference hierarchy)
                    WinApi.DispatchMessage(ref msg);
                }
            }
        }

        static void impl_Quit()
        {
            // Abort all waiting . . .
            WinApi.PostQuitMessage(0);
        }

        /// <summary>
        ///  A read-only property that indicates whether shared menus are supported.
        /// </summary>
        /// <remarks>
        /// On OSX when application windows are closed, the menu ceases to become available so 
        /// it's necessary to make this application menu available again via an NSMenu handed
        /// to the NSApplication object.
        /// </remarks>
        static bool impl_GetSupportsSharedMenu()
        {
            return false;
        }

        /// <summary>
        ///  Returns the state desired by the host shell
        /// </summary>
        /// <returns>
        ///     Null if no state requested, WindowState.Minimized or WindowsState.Maximized
        /// </returns>
        static WindowState? impl_ShellRequestedWindowState()
        {
            // This reflects the show command passed in the process startup info. Normal and hidden
            // styles map to null.
            switch (WinApi.GetProcessWindowStyle())
            {
                case ProcessWindowStyle.Minimized:
                    return WindowState.Minimized;
                case ProcessWindowStyle.Maximized:
                    return WindowState.Maximized;
            }
            return null;
        }


        internal static void EnablePreTranslatePointerEvents(bool enable)
        {
            // This is a reference count: every enable call must be paired with a disable call.
            // Extra disables are clamped at zero.
            if (enable)
                PreTranslatePointerEvents++;
            else if (PreTranslatePointerEvents > 0)
                PreTranslatePointerEvents--;
        }

        static int PreTranslatePointerEvents = 0;

        static bool PreTranslateMessage(ref WinApi.MSG msg)
        {
            bool isPointerEvent = PreTranslatePointerEvents!=0
                && ((msg.message == WinApi.WM_POINTERDOWN) || (msg.message == WinApi.WM_POINTERUPDATE) || (msg.message == WinApi.WM_POINTERUP) ||
                (msg.message == (uint)WinApi.WM.LBUTTONDOWN) || (msg.message == (uint)WinApi.WM.RBUTTONDOWN) || (msg.message == (uint)WinApi.WM.MBUTTONDOWN) ||
                (msg.message == (uint)WinApi.WM.LBUTTONUP) || (msg.message == (uint)WinApi.WM.RBUTTONUP) || (msg.message == (uint)WinApi.WM.MBUTTONUP));

            if (((msg.message == (uint)WinApi.WM.KEYDOWN) || (msg.message == (uint)WinApi.WM.SYSKEYDOWN) || (msg.message == (uint)WinApi.WM.KEYUP) || (msg.message == (uint)WinApi.WM.SYSKEYUP) || (msg.message == (uint)WinApi.WM.CHAR) || (msg.message == (uint)WinApi.WM.SYSCHAR) || (msg.message == (uint)WinApi.WM.MOUSEWHEEL) || (msg.message == (uint)WinApi.WM.MOUSEHWHEEL) || (msg.message == (uint)WinApi.WM.MOUSEMOVE)) || (isPointerEvent))
            {
                var key = Keyboard.KeyFromMessage(msg.message, msg.wParam, msg.lParam, ref _keyState);
                if (key != null)
                {
                    // A focused control that asks for all keys gets them untouched, bypassing both
                    // the global and the per-window pretranslation.
                    if (DoesFocusWantAllKeys)
                        return false;

                    // Handle key events first in the global pre-translate handlers
                    foreach (var ch in Window.AllWindows.Reverse())
                    {
                        if (ch.CallPreTranslateGlobalMessage(ref msg, key))
                            return true;
                    }
                }

                // Then pre-translate just to windows involved in the event
                var window = Window.FromHandle(TopLevelWindow(msg.hWnd));
                if (window != null && window.CallPreTranslateMessage(ref msg, key))
                    return true;
            }

            return false;
        }


        internal static IntPtr TopLevelWindow(IntPtr hWnd)
        {
            // The walk stops at the first handle without WS_CHILD. It returns zero if the chain
            // runs out first.
            while (hWnd != IntPtr.Zero)
            {
                uint style = WinApi.GetWindowLong(hWnd, WinApi.GWL_STYLE);
                if ((style & WinApi.WS_CHILD) == 0)
                    break;
                hWnd = WinApi.GetParent(hWnd);
            }
            return hWnd;
        }

        internal static bool impl_DoesWantAllKeys(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
                return false;
            // The result must equal 12 exactly; a bit test is not used here.
            return WinApi.SendMessage(hWnd, WinApi.WM_GETDLGCODE, IntPtr.Zero, IntPtr.Zero).ToInt32() == 12;
        }

        internal static bool impl_IsTextField(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
                return false;
            if ((WinApi.SendMessage(hWnd, WinApi.WM_GETDLGCODE, IntPtr.Zero, IntPtr.Zero).ToInt32() & WinApi.DLGC_HASSETSEL) != 0)
                return true;
            // The class name check is case-insensitive. It catches edit controls even when they do
            // not report DLGC_HASSETSEL.
            if (string.Compare(WinApi.GetClassName(hWnd), "edit", true) == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Determines if the currently focused widget is a text field
        /// </summary>
        static bool impl_IsTextFieldFocused()
        {
            return impl_IsTextField(WinApi.GetFocus());
        }

        /// <summary>
        /// Determines if the currently focused widget wants to eat all key events
        /// </summary>
        static bool impl_DoesFocusWantAllKeys()
        {
            return impl_DoesWantAllKeys(WinApi.GetFocus());
        }


        /// <summary>
        /// Returns the current cursor style
        /// </summary>
        static CursorKind impl_GetCursorKind()
        {
            return CursorUtils.GetCursor();
        }

        /// <summary>
        /// Sets the current cursor style
        /// </summary>
        static void impl_SetCursorKind(CursorKind value)
        {
            CursorUtils.SetCursor(value);
        }

    }
}
