using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Topten.GuiKit.Interop;


namespace Topten.GuiKit
{
	/// <summary>
	/// Provides access to system metrics, such as fonts, DPI scaling, etc...
	/// </summary>
	public static class SystemMetrics
	{
		/// <summary>
		/// Gets the default system font used for general GUI elements.
		/// </summary>
		public static Font DefaultFont { get; set; } = new Font("GuiKitSans", 12, false);

		/// <summary>
		/// Gets a smaller member of the default system font.
		/// </summary>
		public static Font DefaultSmallFont { get; set; } = new Font("GuiKitSans", 10, false);

		/// <summary>
		/// Gets a bold member of the default system font.
		/// </summary>
		public static Font DefaultBoldFont { get; set; } = new Font("GuiKitSans", 12, true);

		/// <summary>
		/// Gets a monospaced member of the default system font.
		/// </summary>
		public static Font DefaultFixedFont { get; set; } = new Font("GuiKitMono", 12, false);

		/// <summary>
		/// The default font size to use for elements such as tooltips
		/// </summary>
		public const float DefaultFontSize = 12.0f;
		public const float DefaultSmallFontSize = 10.0f;

		static SystemMetrics()
		{
			Application.EnsureLoaded();
			impl_SystemMetrics();
		}

		/// <summary>
		/// Gets or sets the DPI mode used by the application.
		/// </summary>
		public static DpiMode DpiMode
		{
			get => impl_GetDpiMode();
			set
			{
				impl_SetDpiMode(value);
				// Clearing the cache forces SystemDpiScale to re-read the scale under the new
				// mode; zero is the "not yet read" marker, so a real scale of zero would never be
				// cached.
				_staticSystemScale = 0;
			}
		}

		/// <summary>
		/// Gets an enumeration of supported DPI modes.
		/// </summary>
		public static IEnumerable<DpiMode> SupportedDpiModes => impl_GetSupportedDpiModes();

		/// <summary>
		/// Gets whether or not the current user is right handed.
		/// </summary>
		public static bool IsUserRightHanded => impl_GetIsUserRightHanded();

		/// <summary>
		/// Gets or sets whether or not to fake touch support.  
		/// </summary>
		/// <remarks>
		/// This is mainly for debugging purposes.
		/// </remarks>
		public static bool FakeTouch { get; set; } = false;

		/// <summary>
		/// Gets whether the system supports touch input
		/// </summary>
		public static bool IsTouchSupported
		{
			get
			{
				if (FakeTouch)
					return true;

				return impl_GetIsTouchSupported();
			}
		}

		/// <summary>
		/// Gets the current system DPI scale factor.
		/// </summary>
		public static ScaleFactor SystemDpiScale
		{
			get
			{
				// In per-monitor mode the scale can change while running, so it is read every
				// time; the other modes cache the first value read.
				if (DpiMode == DpiMode.Window)
					return (ScaleFactor)impl_GetCurrentSystemScale();
				else
				{
					// Cache static DPI's
					if (_staticSystemScale == 0)
						_staticSystemScale = impl_GetCurrentSystemScale();
					return (ScaleFactor)_staticSystemScale;
				}
			}
		}
		/// <summary>
		/// Zero means "not cached yet". Setting DpiMode resets it.
		/// </summary>
		static double _staticSystemScale = 0;

		/// <summary>
		/// Gets the system font used for normal UI
		/// </summary>
		public static Font SystemFont { get; internal set; }

		/// <summary>
		/// Gets a bold member of the system font
		/// </summary>
		public static Font SystemBoldFont { get; internal set; }

		/// <summary>
		/// Gets a monospaced member of the system font
		/// </summary>
		public static Font SystemMonoFont { get; internal set; }

		/// <summary>
		/// Gets the text caret blink time, in seconds
		/// </summary>
		public static double CaretBlinkTime => impl_GetCaretBlinkTime();

		/// <summary>
		/// Gets the maximum gap between clicks considered to be a double click, in seconds
		/// </summary>
		public static double DoubleClickTime => impl_GetDoubleClickTime();

		/// <summary>
		/// Gets the window distance between clicks considered to be a double click, in pixels
		/// </summary>
		public static double DoubleClickArea => impl_GetDoubleClickArea();

		/// <summary>
		/// Gets the non-touch drag area, in device independent pixels
		/// </summary>
		public static int DragArea => impl_GetDragArea();

		/// <summary>
		/// Gets the touch drag area in device independent pixels
		/// </summary>
		public static int TouchDragArea => DragArea * 4;

		/// <summary>
		/// Gets the minimum time a touch must be down to be considered a long tap, in seconds
		/// </summary>
		public static double LongTapTime => 0.5;

		/// <summary>
		/// Detects whether a pointer has moved more than the drag threshold.
		/// </summary>
		/// <param name="ptOriginal">The initial or origian pointer position (typically in pointer down event handler)</param>
		/// <param name="ptNew">The new pointer position</param>
		/// <param name="pk">The pointer device kind</param>
		/// <returns>True if the drag threshold has been exceeded; otherwise false.</returns>
		public static bool DragDetect(Vector ptOriginal, Vector ptNew, PointerKind pk)
		{
			// Touch uses four times the mouse threshold, so with a DragArea of 2 a touch drag
			// starts only after moving more than 8 pixels on one axis.
			double dragArea = pk == PointerKind.Touch ? TouchDragArea : DragArea;
			// Each axis is tested on its own (a box test, not a distance test), and movement
			// exactly equal to the threshold does not count as a drag.
			return Math.Abs(ptOriginal.X - ptNew.X) > dragArea || Math.Abs(ptOriginal.Y - ptNew.Y) > dragArea;
		}

		/// <summary>
		/// Gets the keyboard auto-repeat delay - the minimum duration a key must be held down before auto-repeat effective - in seconds.
		/// </summary>
		public static double KeyboardAutoRepeatDelay => impl_GetKeyboardAutoRepeatDelay();

		/// <summary>
		/// Gets the keyboard auto-repeat interval - the time between auto-repeat events - in seconds.
		/// </summary>
		public static double KeyboardAutoRepeatInterval => impl_GetKeyboardAutoRepeatInterval();

		/// <summary>
		/// Gets a unique identifier for the machine
		/// </summary>
		public static string UniqueMachineIdentifier => impl_GetUniqueMachineIdentifier();

		/// <summary>
		/// Gets the power charging state or null if no battery attached
		/// </summary>
		public static float? BatteryLevel => impl_GetBatteryLevel();

		/// <summary>
		/// Gets the predicted battery time remaining or null if no battery attached
		/// </summary>
		public static TimeSpan? BatteryTime => impl_GetBatteryTime();

		/// <summary>
		/// Gets whether the device is mains powered
		/// </summary>
		public static bool IsMainsPowered => impl_GetMainsPowered();

		/// <summary>
		/// Gets whether the device battery is currently charging
		/// </summary>
		public static bool IsBatteryCharging => impl_GetBatteryCharging();

		static List<Action> _powerSettingsChangeListeners;
		static bool _lastWasCharging;

		/// <summary>
		/// Add or remove an event listener for power setting changes
		/// </summary>
		public static event Action PowerSettingsChange
		{
			add
			{
				// The first subscriber creates the listener list and the hidden notification
				// window, so no window exists while nobody is listening.
				if (_powerSettingsChangeListeners == null)
				{
					_powerSettingsChangeListeners = new List<Action>();
					impl_StartPowerSettingsChange();
				}

				_powerSettingsChangeListeners.Add(value);
			}
			remove
			{
				if (_powerSettingsChangeListeners != null)
				{
					// Removing a handler that was never added leaves the count unchanged and does
					// no harm.
					_powerSettingsChangeListeners.Remove(value);

					// The last unsubscribe disposes the window, and a later add will create a
					// fresh one.
					if (_powerSettingsChangeListeners.Count == 0)
					{
						_powerSettingsChangeListeners = null;
						impl_StopPowerSettingsChange();
					}
				}
			}
		}

		static PowerSettingsChangeWindow _powerSettingsChangeWindow;

		// An invisible window used for power setting change notifications
		class PowerSettingsChangeWindow : NativeWindow
		{
			public PowerSettingsChangeWindow()
			{
				// The window is created with zero size and never shown; it exists only to have a
				// handle that can receive timer and power broadcast messages.
				Attach(Interop.WinApi.CreateWindowEx(0, Interop.GenericWindow.ClassName, null, WindowStyles.WS_OVERLAPPEDWINDOW, 0, 0, 0, 0, Interop.WinApi.GetDesktopWindow(), 0, 0, 0));

				// Create a periodic timer to pick up battery state changes (ie: battery levels change)
				Interop.WinApi.SetTimer(Handle, 0, 1000, null);

				// Register for power setting changes
				Interop.WinApi.RegisterPowerSettingNotification(Handle, ref Interop.WinApi.GUID_ACDC_POWER_SOURCE, 0);
				// Personality covers a change of power scheme, and source covers AC/DC switches.
				Interop.WinApi.RegisterPowerSettingNotification(Handle, ref Interop.WinApi.GUID_POWERSCHEME_PERSONALITY, 0);
				Interop.WinApi.RegisterPowerSettingNotification(Handle, ref Interop.WinApi.GUID_BATTERY_PERCENTAGE_REMAINING, 0);
			}


			public override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
			}

			public override nint WndProc(uint message, nint wParam, nint lParam)
			{
				switch (message)
				{
					// The notification registration is released here, while the handle is still
					// valid.
					case WinMsgs.WM_DESTROY:
						Interop.WinApi.UnregisterPowerSettingNotification(Handle);
						break;

					case WinMsgs.WM_TIMER:
						// When the timer ticks, check if the battery charging state has changed, 
						// and if so send a battery settings changed event.
						if (_lastWasCharging != IsBatteryCharging)
							FirePowerSettingsChanged();
						break;

					case WinMsgs.WM_POWERBROADCAST:
						// Only power-setting changes fire the event; other power broadcasts such
						// as suspend or resume are ignored.
						if (wParam.ToInt32() == WinMsgs.PBT_POWERSETTINGCHANGE)
							FirePowerSettingsChanged();
						break;
				}


				// Base processing always runs, so handled messages still reach the default
				// handling.
				return base.WndProc(message, wParam, lParam);
			}
		}

		internal static void FirePowerSettingsChanged()
		{
			// The list is copied first, so a handler that unsubscribes during the callback does
			// not change the list being run over.
			_powerSettingsChangeListeners?.ToList().ForEach(x => x());
		}

		/// <summary>
		/// Gets whether this is a remote-desktop session
		/// </summary>
		public static bool IsRemoteSession => impl_IsRemoteSession();

		private static void impl_SystemMetrics()
		{
			// Get system fonts
			var ncm = new Interop.WinApi.NONCLIENTMETRICS();
			// cbSize must be set before the call, because the structure size tells the API which
			// layout to fill in.
			ncm.cbSize = Marshal.SizeOf(ncm);
			Interop.WinApi.SystemParametersInfo(Interop.WinApi.SPI_GETNONCLIENTMETRICS, 0, ref ncm, 0);

			// Only the face name comes from the system message font; the size is fixed at 12
			// whatever the system setting is.
			SystemFont = new Font(ncm.lfMessageFont.lfFaceName, 12);
			SystemBoldFont = new Font(ncm.lfMessageFont.lfFaceName, 12, true);
			SystemMonoFont = new Font("Courier New", 12);
		}

		static DpiMode _dpiMode;

		private static DpiMode impl_GetDpiMode()
		{
			// Until a mode is set explicitly, this reports per-monitor mode when it is supported,
			// even though _dpiMode still holds its default.
			if (!_didSetDpiMode)
			{
				if (impl_GetSupportedDpiModes().Contains(DpiMode.Window))
					return DpiMode.Window;
			}
			return _dpiMode;
		}

		internal static void impl_InitDefaultDpiMode()
		{
			if (!_didSetDpiMode)
			{
				if (impl_GetSupportedDpiModes().Contains(DpiMode.Window))
					impl_SetDpiMode(DpiMode.Window);
			}
		}

		static bool _didSetDpiMode = false;

		private static void impl_SetDpiMode(DpiMode mode)
		{

			if (_didSetDpiMode)
			{
				// The mode can be set only once per process. Setting the same mode again is
				// allowed and re-runs the setup below.
				if (mode != _dpiMode)
					throw new InvalidOperationException("Can't change DPI mode once set");
			}

			_didSetDpiMode = true;
			if (mode == DpiMode.Standard)
			{
				_dpiMode = DpiMode.Standard;
			}
			else if (Interop.WinApi.IsApiAvailable("user32.dll", "SetProcessDPIAware"))
			{
				Interop.WinApi.SetProcessDPIAware();
				_dpiMode = DpiMode.System;

				// Per-monitor V2 awareness is applied to the calling thread only, on top of
				// process-wide system awareness.
				if (mode == DpiMode.Window && Interop.WinApi.IsPerMonitorV2Supported)
				{
					_dpiMode = DpiMode.Window;
					Interop.WinApi.SetThreadDpiAwarenessContext(Interop.WinApi.DPI_AWARENESS_CONTEXT.PER_MONITOR_AWARE_V2);
				}
			}

			// Fonts are re-read because the metrics the system returns depend on the DPI awareness
			// that was just set.
			impl_SystemMetrics();

			// The parking station is created inside the DPI context, so its window picks up the
			// new awareness.
			using (DpiContext.Enter())
				Interop.ParkedWindow.GetParkingStation(true);
		}

		private static IEnumerable<DpiMode> impl_GetSupportedDpiModes()
		{
			yield return DpiMode.Standard;

			if (Interop.WinApi.IsApiAvailable("user32.dll", "SetProcessDPIAware"))
				yield return DpiMode.System;

			if (Interop.WinApi.IsPerMonitorV2Supported)
				yield return DpiMode.Window;
		}

		private static bool impl_GetIsUserRightHanded()
		{
			const uint SPI_GETMENUDROPALIGNMENT = 0x001B;
			int swap = 0;
			Interop.WinApi.SystemParametersInfo(SPI_GETMENUDROPALIGNMENT, 0, ref swap, 0);
			// A nonzero menu drop alignment (menus right-aligned) is reported as right-handed.
			return swap != 0;
		}

		private static double impl_GetCurrentSystemScale()
		{
			if (_dpiMode == DpiMode.Window)
			{
				using (DpiContext.EnterMode(DpiMode.Window))
				{
					// The result is relative to 96 DPI; for example 144 DPI gives a scale of 1.5.
					return Interop.WinApi.GetDpiForSystem() / 96.0;
				}
			}
			else
			{

				// Get the system DPI
				if (Interop.WinApi.WindowsVersion <= Interop.WinApi.Version.at_least_win_vista)
					return 1.0;


				var hDc = Interop.WinApi.CreateIC("display", null, null, System.IntPtr.Zero);

				// LOGPIXELSY is relative to 96, so 120 gives 1.25.
				var dpi = (double)Interop.WinApi.GetDeviceCaps(hDc, Interop.WinApi.LOGPIXELSY) / 96;

				// The information context is released before returning so the DC handle does not
				// leak on each call.
				Interop.WinApi.DeleteDC(hDc);
				return dpi;
			}
		}

		private static bool impl_GetIsTouchSupported()
		{
			return Interop.WinApi.GetSystemMetrics(Interop.WinApi.SM_MAXIMUMTOUCHES) > 0;
		}


		private static double impl_GetCaretBlinkTime()
		{
			return Interop.WinApi.GetCaretBlinkTime() / 1000.0;
		}

		private static double impl_GetDoubleClickTime()
		{
			// Milliseconds are converted to seconds, so 500 becomes 0.5.
			return (int)Interop.WinApi.GetDoubleClickTime() / 1000.0;
		}

		private static double impl_GetDoubleClickArea()
		{
			return Interop.WinApi.GetSystemMetrics(Interop.WinApi.SM_CXDOUBLECLK);
		}

		private static int impl_GetDragArea()
		{
			// SM_CXDRAG is the full width of the drag rectangle; halving it gives the distance
			// from the origin used by DragDetect.
			return Interop.WinApi.GetSystemMetrics(Interop.WinApi.SM_CXDRAG) / 2;
		}

		private static double impl_GetKeyboardAutoRepeatDelay()
		{
			int t = 0;
			Interop.WinApi.SystemParametersInfo(Interop.WinApi.SPI_GETKEYBOARDDELAY, 0, ref t, 0);
			// The setting runs from 0 to 3 and maps linearly onto 250 to 1000 ms: 0 gives 0.25 s
			// and 3 gives 1.0 s.
			return (250 + t * 750 / (double)3) / 1000;
		}

		private static double impl_GetKeyboardAutoRepeatInterval()
		{
			int t = 0;
			Interop.WinApi.SystemParametersInfo(Interop.WinApi.SPI_GETKEYBOARDSPEED, 0, ref t, 0);
			// The setting runs from 0 to 31 and maps onto roughly 400 to 30 ms, using integer
			// division before scaling; 0 gives 0.4 s and 31 gives 0.03 s.
			return (400 - t * 370 / 31) / (double)1000;
		}

		private static unsafe string GetRegistryString(nuint hKey, string key, string value)
		{
			// The first query passes no buffer and only obtains the size in bytes.
			if (Interop.WinApi.RegOpenKeyEx(hKey, key, 0, 0x20019, out var regKey) != 0)
				throw new InvalidOperationException("Failed to open registry key");

			int type;
			int cb = 0;
			if (Interop.WinApi.RegQueryValueEx(regKey, value, 0, out type, 0, ref cb) != 0)
			{
				Interop.WinApi.RegCloseKey(regKey);
				throw new InvalidOperationException("Failed to read registry value");
			}

			// The size can change between the two queries; the second call fails if the value has
			// grown.
			var data = new byte[cb];
			fixed (byte* pData = data)
			{
				if (Interop.WinApi.RegQueryValueEx(regKey, value, 0, out type, (nuint)pData, ref cb) != 0)
				{
					Interop.WinApi.RegCloseKey(regKey);
					throw new InvalidOperationException("Failed to read registry value");
				}
			}

			Interop.WinApi.RegCloseKey(regKey);
			// The raw bytes are decoded as UTF-8 without trimming, so any terminator stored with
			// the value stays in the string.
			return Encoding.UTF8.GetString(data);
		}

		private static string GetRegistryString(nuint hKey, string key, string value, string defaultValue)
		{
			try
			{
				// Any failure, including a missing key or value, yields defaultValue.
				return GetRegistryString(hKey, key, value);
			}
			catch
			{
			}
			return defaultValue;
		}

		private static string CalculateHash(string data)
		{
			var hash = System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(data));
			var sb = new StringBuilder();
			// Lowercase hex gives a 64-character string for the 32-byte SHA-256 digest.
			foreach (var b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}


		private static string impl_GetUniqueMachineIdentifier()
		{
			var windows_directoryCreationTimeUtc = System.IO.Directory.GetCreationTimeUtc(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows));
			var user_profile_CreationTimeUtc = System.IO.Directory.GetCreationTimeUtc(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
			var machine_name = System.Environment.MachineName;
			var user_name = System.Environment.UserName;
			var machine_guid = GetRegistryString(Interop.WinApi.HKEY_LOCAL_MACHINE, "SOFTWARE\\Microsoft\\Cryptography", "MachineGuid", "noguid");
			// Changing any input, including the user name, produces a different identifier, so the
			// value is per user as well as per machine.
			var combined = $"{windows_directoryCreationTimeUtc.ToBinary()}-{user_profile_CreationTimeUtc.ToBinary()}-{machine_name}-{user_name}-{machine_guid}";
			return CalculateHash(combined);
		}

		private static string GetUniqueMachineIdentifierOld()
		{
			try
			{
				// Get the digital product id from the registry.
				if (Interop.WinApi.RegOpenKeyEx(Interop.WinApi.HKEY_LOCAL_MACHINE, @"Software\Microsoft\Windows NT\CurrentVersion", 0, 0x20019, out var regKey) != 0)
					throw new InvalidOperationException("Failed to open registry key");

				try
				{
					unsafe
					{
						int type;
						var digitalProductId = new byte[512];
						int cb = digitalProductId.Length;
						fixed (byte* pDigitalProductId = digitalProductId)
						{
							if (Interop.WinApi.RegQueryValueEx(regKey, "DigitalProductId", 0, out type, (nuint)pDigitalProductId, ref cb) != 0)
								throw new InvalidOperationException("Failed to read registry value");
						}

						var sb = new System.Text.StringBuilder();
						for (int i = 0; i < cb; i++)
						{
							sb.Append(digitalProductId[i].ToString("X2"));
						}
						return sb.ToString();
					}
				}
				finally
				{
					Interop.WinApi.RegCloseKey(regKey);
				}
			}
			catch (Exception)
			{
				var windows_directoryCreationTimeUtc = System.IO.Directory.GetCreationTimeUtc(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows));
				var user_profile_CreationTimeUtc = System.IO.Directory.GetCreationTimeUtc(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
				var machine_name = System.Environment.MachineName;
				var user_name = System.Environment.UserName;
				return $"{windows_directoryCreationTimeUtc.ToBinary()}-{user_profile_CreationTimeUtc.ToBinary()}-{machine_name}-{user_name}";
			}
		}

		private static float? impl_GetBatteryLevel()
		{
			if (Interop.WinApi.GetSystemPowerStatus(out var status))
			{
				// Values above 100 mark an unknown level and are reported as no battery.
				if (status.BatteryLifePercent > 100)
					return null;

				// The level is scaled to 0..1; 75 percent becomes 0.75.
				return status.BatteryLifePercent / 100f;
			}

			return null;
		}

		private static bool impl_GetMainsPowered()
		{
			if (Interop.WinApi.GetSystemPowerStatus(out var status))
			{
				// Only an explicit offline status counts as battery power; unknown status or a
				// failed query is treated as mains.
				if (status.ACLineStatus == 0)
					return false;
			}
			return true;
		}

		private static bool impl_GetBatteryCharging()
		{
			if (Interop.WinApi.GetSystemPowerStatus(out var status))
			{
				// Bit 8 of BatteryFlag marks charging. The result is stored in _lastWasCharging as
				// a side effect, which the timer relies on.
				if ((status.BatteryFlag & 8) != 0)
					return _lastWasCharging = true;
			}

			return _lastWasCharging = false;
		}

		private static TimeSpan? impl_GetBatteryTime()
		{
			if (Interop.WinApi.GetSystemPowerStatus(out var status))
			{
				// A negative lifetime means the remaining time is unknown.
				if (status.BatteryLifeTime < 0)
					return null;

				return TimeSpan.FromSeconds(status.BatteryLifeTime);
			}
			return null;
		}

		private static void impl_StartPowerSettingsChange()
		{
			if (_powerSettingsChangeWindow == null)
				_powerSettingsChangeWindow = new PowerSettingsChangeWindow();
		}

		private static void impl_StopPowerSettingsChange()
		{
			if (_powerSettingsChangeWindow != null)
			{
				_powerSettingsChangeWindow.Dispose();
				_powerSettingsChangeWindow = null;
			}
		}


		private static bool impl_IsRemoteSession()
		{
			if (Interop.WinApi.GetSystemMetrics(Interop.WinApi.SM_REMOTESESSION) != 0)
				return true;

			if (Interop.WinApi.RegOpenKeyEx(Interop.WinApi.HKEY_LOCAL_MACHINE, @"SYSTEM\CurrentControlSet\Control\Terminal Server\", 0,
				0x20019, // STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY,
				out var regKey) == 0)
			{
				try
				{
					unsafe
					{
						uint glassSessionId;
						int cb = 4;
						int type;
						// When a GlassSessionId is present and differs from this process's
						// session, the session is treated as remote even if SM_REMOTESESSION
						// reported zero.
						if (Interop.WinApi.RegQueryValueEx(regKey, "GlassSessionId", 0, out type, (nuint)(&glassSessionId), ref cb) == 0)
						{
							if (Interop.WinApi.ProcessIdToSessionId(Interop.WinApi.GetCurrentProcessId(), out uint currentSessionId))
							{
								return glassSessionId != currentSessionId;
							}
						}
					}
				}
				finally
				{
					Interop.WinApi.RegCloseKey(regKey);
				}
			}

			return false;
		}
	}
}
