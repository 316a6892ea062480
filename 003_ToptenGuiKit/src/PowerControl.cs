using System;
using System.Linq;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// Class to control the power state of the display and computer
    /// </summary>
    public class PowerControl : IDisposable
    {
        /// <summary>
        /// Construct a new PowerControl object 
        /// </summary>
        /// <param name="reason">A description of the reason power management will be suspended</param>
        public PowerControl(string reason)
        {
            _reason = reason;
            impl_PowerControl();
        }

        /// <summary>
        /// Controls whether the system is permitted to enter a low power state
        /// </summary>
        /// <remarks>
        /// Note that not all platforms support this - for example iOS does not allow the application
        /// to suspend or cancel suspend of the system.
        /// </remarks>
        public bool AllowPowerSuspend
        {
            get
            {
                return _allowPowerSuspend;
            }
            set
            {
                if (_allowPowerSuspend != value)
                {
                    _allowPowerSuspend = value;
                    impl_SetAllowPowerSuspend();
                }
            }
        }

        /// <summary>
        /// Controls whether the display is permitted to enter a low power state
        /// </summary>
        /// <remarks>
        /// Note that not all platforms support this - for example iOS does not allow the application
        /// to suspend or cancel suspend of the display.
        /// </remarks>
        public bool AllowDisplaySuspend
        {
            get
            {
                return _allowDisplaySuspend;
            }
            set
            {
                if (_allowDisplaySuspend != value)
                {
                    _allowDisplaySuspend = value;
                    impl_SetAllowDisplaySuspend();
                }
            }
        }

        bool _allowPowerSuspend = true;
        bool _allowDisplaySuspend = true;
        string _reason;

        /// <summary>
        /// An event raised when the computer is about to enter a low power state
        /// </summary>
        /// <remarks>
        /// The notification will only be dispatched if an existing PowerControl object
        /// has disabled power suspend - normally if no power control objects are present on
        /// the system, this notification won't be raised.
        /// </remarks>
        public event Action OnPowerSuspend;

        /// <summary>
        /// Event raised when the system resumes
        /// </summary>
        public event Action OnPowerResume;

        /// <summary>
        /// Destroy the power control object, allowing the system to resume normal power
        /// management
        /// </summary>
        public void Dispose()
        {
            // Resetting both flags releases this instance's hold on the execution state and the shared wake timer.
            AllowPowerSuspend = true;
            AllowDisplaySuspend = true;
            impl_Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destruct the power control object
        /// </summary>
        /// <remarks>
        /// Dispose() or destruction of the object causes the system to be allowed to resume
        /// normal power management
        /// </remarks>
        ~PowerControl()
        {
            impl_Dispose(false);
        }

        internal void on_PowerSuspend()
        {
            // Each transition is raised once: repeated suspend or resume notifications are ignored
            // until the state flips.
            if (!_suspended)
            {
                _suspended = true;
                OnPowerSuspend?.Invoke();
            }
        }

        internal void on_PowerResume()
        {
            if (_suspended)
            {
                _suspended = false;
                OnPowerResume?.Invoke();
            }
        }

        /// <summary>
        /// The list holds weak references, so an undisposed, unreachable object drops out of the
        /// checks for whether suspend should be prevented.
        /// </summary>
        internal static WeakList<PowerControl> _all = new WeakList<PowerControl>();

        bool _suspended;

        /// <summary>
        /// There is one wake timer shared by every instance. It is stopped only once no instance
        /// still forbids display suspend.
        /// </summary>
        static Timer _screenPreventTimer;

        void impl_PowerControl()
        {
            // Register with the list of all PowerControl objects
            _all.Add(this);
        }

        void impl_Dispose(bool disposing)
        {
        }

        internal void impl_SetAllowPowerSuspend()
        {
            UpdateThreadExecutionState();
        }

        internal void impl_SetAllowDisplaySuspend()
        {
            UpdateThreadExecutionState();

            if (!_allowDisplaySuspend)
            {
                if (_screenPreventTimer == null)
                {
                    // Every 5 seconds a synthetic zero-distance mouse move resets the idle timer,
                    // on top of ES_DISPLAY_REQUIRED.
                    _screenPreventTimer = new Timer(5, (Timer t) =>
                    {
                        WakeDisplay();
                    });
                    _screenPreventTimer.Start();
                }
            }
            else
            {
                if (_screenPreventTimer != null && !impl_PreventDisplaySuspend())
                {
                    _screenPreventTimer.Stop();
                    _screenPreventTimer.Dispose();
                    _screenPreventTimer = null;
                }
            }
        }

        void UpdateThreadExecutionState()
        {
            // ES_CONTINUOUS makes the state persist for the calling thread until it is changed
            // again. Each call replaces the thread's previous flags, so the flags are computed
            // from all live instances.
            WinApi.SetThreadExecutionState(
                WinApi.EXECUTION_STATE.ES_CONTINUOUS |
                (impl_PreventDisplaySuspend() ? WinApi.EXECUTION_STATE.ES_DISPLAY_REQUIRED : 0) |
                (ShouldPreventPowerSuspend() ? WinApi.EXECUTION_STATE.ES_SYSTEM_REQUIRED : 0));
        }


        public static void WakeDisplay()
        {
            // The input array is built once and reused. Its dx/dy of 0 with MOVE moves the cursor
            // by nothing.
            if (_fakeMouseEvent == null)
            {
                _fakeMouseEvent = new WinApi.INPUT[]
                {
                    new WinApi.INPUT()
                    {
                        dwType = WinApi.InputType.INPUT_MOUSE,
                        mkhi = new WinApi.MOUSEKEYBDHARDWAREINPUT()
                        {
                            mi = new WinApi.MOUSEINPUT()
                            {
                                dx = 0,
                                dy = 0,
                                mouseData = 0,
                                dwFlags = (uint)WinApi.MOUSEEVENTF.MOVE,
                                time = 0,
                                dwExtraInfo = IntPtr.Zero
                            }
                        }
                    }
                };
            }

            WinApi.SendInput(1, _fakeMouseEvent, Marshal.SizeOf(_fakeMouseEvent[0]));
        }

        static WinApi.INPUT[] _fakeMouseEvent;

        internal static bool ShouldPreventPowerSuspend()
        {
            return _all.Any(x => !x.AllowPowerSuspend);
        }

        internal static bool impl_PreventDisplaySuspend()
        {
            return _all.Any(x => !x.AllowDisplaySuspend);
        }
    }
}
