/*
 * Runs a nested, blocking event loop, optionally around a window that it opens and links to
 * itself. The constructor opens the window and disables the other top-level windows and the owner.
 * Run() pumps events until End() or Cancel() clears the continue flag. It then disposes the
 * session, which re-enables those windows, closes the window and unlinks it. End gives true or
 * false and Cancel gives null.
 */
using System;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    public class ModalSession : IDisposable
    {
        public ModalSession(Window window)
        {
            _continue = true;

            if (window != null)
            {
                // A window can belong to only one session at a time; Dispose clears this link
                // again.
                if (window._modalSession != null)
                    throw new InvalidOperationException("Modal session for window already started");
                _window = window;
                _window._modalSession = this;

                // If no owner, default to the currently active window as the owner
                if (_window.Owner == null && Window.Active != _window)
                    _window.Owner = Window.Active;


                _window.Open();
            }

            // This also runs for a null window, and then it only cancels mouse capture.
            impl_ModalSession();
        }


        public bool? Run()
        {
            // Each pass blocks until a message arrives and then drains the queue. Finish aborts
            // ProcessEvents so that this test is reached promptly.
            while (_continue)
            {
                Application.Yield();    // Not sure about this, but otherwise Run() method always returns immediately
                Application.ProcessEvents();
            }

            // Run disposes the session itself, so a caller needs no using block when it calls Run.
            Dispose();
            return _result;
        }

        public void End(bool result)
        {
            _result = result;
            Finish();
        }

        public void Cancel()
        {
            _result = null;
            Finish();
        }

        public bool IsCancelled
        {
            get
            {
                if (_continue)
                {
                    // Polling pumps pending events once, so an End or Cancel raised by a handler
                    // during this call is seen at once.
                    Application.ProcessEvents();
                }
                return !_continue;
            }
        }

        public void Sleep(double seconds)
        {
            bool finished = false;
            Timer.OneShot(seconds, () =>
            {
                finished = true;
                Application.AbortProcessEvents();
            });

            // The timer callback also aborts ProcessEvents, so the loop ends soon after the delay.
            // Other events are still handled while it waits.
            while (!finished)
            {
                Application.Yield();
                Application.ProcessEvents();
            }
        }

        public bool? Result { get { return _result; } }

        void Finish()
        {
            // A second End or Cancel only overwrites the result, because this guard skips aborting
            // again.
            if (_continue)
            {
                Application.AbortProcessEvents();
                _continue = false;
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                impl_Dispose();

                if (_window != null)
                {
                    _window.Close();
                    _window._modalSession = null;
                }
            }
        }

        void impl_ModalSession()
        {
            WinApi.CancelCapture();

            if (_window != null)
            {
                // Disable all other top level windows
                Window.DisableTopLevelWindows(_window);

                // Disable the owner, remembering whether it was enabled
                if (_window.Owner != null)
                {
                    // The owner is re-enabled on dispose only if it was enabled here, so an owner
                    // that was already disabled stays disabled.
                    _ownerWasEnabled = (WinApi.GetWindowLong(_window.Owner.Handle, WinApi.GWL_STYLE) & WinApi.WS_DISABLED) == 0;
                    WinApi.EnableWindow(_window.Owner.Handle, false);
                }
            }
        }

        void impl_Dispose()
        {
            if (_window != null)
            {
                if (_ownerWasEnabled)
                    WinApi.EnableWindow(_window.Owner.Handle, true);

                Window.EnableTopLevelWindows();
            }
        }

        Window _window;
        bool _continue;
        bool? _result;
        bool _disposed;
        bool _ownerWasEnabled;
    }
}
