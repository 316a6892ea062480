using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
	public partial class IpcChannel
	{
		IpcWindow _window;

		private void impl_Create()
		{
			_window = new IpcWindow(this);
		}

		private void impl_Dispose()
		{
			_window?.Dispose();
		}

		private static unsafe bool impl_Post(string channelName, string message, bool allowActivate = true)
		{
			// Find the window - wait up to 5s - noop if the GUI server isn't running
			var timeout = DateTime.UtcNow + TimeSpan.FromSeconds(5);
			var hwnd = IntPtr.Zero;

			// Wait for the server to start in progressively larger increments (starting at 25ms, up to 250ms)
			var waitIncrement = 25;
			while (DateTime.UtcNow < timeout)
			{
				// Try find it the GUI window
				hwnd = WinApi.FindWindow(IpcWindow._wndClass.lpszClassName, channelName);
				// The window title is the channel name, so a match means a process called Create
				// with this exact name.
				if (hwnd != IntPtr.Zero)
					break;

				// Worth trying again
				Thread.Sleep(waitIncrement);
				// Doubling from 25ms gives waits of 25, 50, 100, 200, then 250ms for every later
				// try until the 5s deadline passes.
				waitIncrement = Math.Min(waitIncrement * 2, 250);
			}

			if (hwnd == IntPtr.Zero)
				return false;

			if (allowActivate)
			{
				// Allow the primary instance to activate but dont actually activate it yet.
				// This causes the message loop to continue to run, giving the instance the chance to
				// close if requested in the message.
				WinApi.GetWindowThreadProcessId(hwnd, out uint primaryInstancePID);
				// This only grants the receiving process permission to take the foreground; it
				// does not activate that process.
				WinApi.AllowSetForegroundWindow(primaryInstancePID);
			}

			// Convert the string to a fixed buffer in unmanaged memory
			var bytes = Encoding.UTF8.GetBytes(message);
			// The buffer holds raw UTF-8 bytes with no terminator, so the receiver must read
			// exactly cbData bytes.
			var buf = Marshal.AllocHGlobal(bytes.Length);
			try
			{
				Marshal.Copy(bytes, 0, buf, bytes.Length);

				// Setup message for going to IpcWindow when posted
				var copyData = new WinApi.COPYDATASTRUCT();
				copyData.dwData = IpcWindow.IPC_MESSAGE_ID;
				copyData.cbData = bytes.Length;
				copyData.lpData = buf;

				// Post it
				return IntPtr.Zero != WinApi.SendMessage(hwnd, WinApi.WM_COPYDATA, IntPtr.Zero, (IntPtr)(void*)&copyData);
			}
			finally
			{
				// This runs after SendMessage has returned, so the receiver has already finished
				// reading the buffer.
				Marshal.FreeHGlobal(buf);
			}
		}

		class IpcWindow : NativeWindow
		{
			private IpcChannel _owner;
			public static WinApi.WNDCLASS _wndClass;
			/// <summary>
			/// This value tags WM_COPYDATA as coming from this channel, so the receiver can ignore
			/// WM_COPYDATA sent by anyone else.
			/// </summary>
			public static IntPtr IPC_MESSAGE_ID = new IntPtr(0x4D435948);

			public IpcWindow(IpcChannel owner)
			{
				_owner = owner;

				// The window is zero-sized and never shown. It exists only so FindWindow can
				// locate it by class and title.
				Attach(WinApi.CreateWindowEx(0,
						  _wndClass.lpszClassName,
						  owner.Name,
						  WindowStyles.WS_OVERLAPPEDWINDOW,
						  0, 0, 0, 0,
						  WinApi.GetDesktopWindow(),
						  IntPtr.Zero,
						  IntPtr.Zero,
						  IntPtr.Zero));

				// For UAC
				WinApi.ChangeWindowMessageFilterEx(Handle, WinApi.WM_COPYDATA, 1, IntPtr.Zero);
				// Lets a lower-integrity sender reach this window when the receiving process runs
				// elevated.
				WinApi.ChangeWindowMessageFilterEx(Handle, WinApi.WM_COPYGLOBALDATA, 1, IntPtr.Zero);
			}

			/// <summary>
			/// The class is registered once per process, before any IpcWindow is created, so
			/// CreateWindowEx and FindWindow can both use the class name.
			/// </summary>
			static IpcWindow()
			{
				// Register the window class
				_wndClass = new WinApi.WNDCLASS();
				_wndClass.style = WinApi.CS_DBLCLKS | WinApi.CS_VREDRAW | WinApi.CS_HREDRAW;
				_wndClass.lpfnWndProc = WinApi.DefWindowProc;
				_wndClass.lpszClassName = "GuiKit.IpcChannel";
				_wndClass.hbrBackground = IntPtr.Zero;
				_wndClass.hCursor = WinApi.LoadCursor(IntPtr.Zero, 32512);
				WinApi.RegisterClass(ref _wndClass);
			}

			public override IntPtr WndProc(uint message, IntPtr wParam, IntPtr lParam)
			{
				switch (message)
				{
				case WinApi.WM_COPYDATA:
					var cds = Marshal.PtrToStructure<WinApi.COPYDATASTRUCT>(lParam);
					// Returning zero here makes the sender's Post return false.
					if (cds.dwData.ToInt64() != IPC_MESSAGE_ID)
						return 0;

					// A zero-length or null payload arrives as an empty string rather than null.
					var message_str = (cds.cbData > 0 && cds.lpData != IntPtr.Zero) ? Marshal.PtrToStringUTF8(cds.lpData, cds.cbData) : string.Empty;
					_owner.OnMessageReceived(message_str);
					// A non-zero return is what the sender's Post reports as success.
					return 1;
				}
				return base.WndProc(message, wParam, lParam);
			}
		}
	}
}
