/*
 * Builds one activation context from a resource in this assembly's own file, and hands out
 * disposable scopes that activate it while common controls are created. The first call to
 * EnableVisualStyles also registers the common control classes. Callers must dispose the returned
 * object to deactivate the context again.
 */
using System;
using System.Reflection;

namespace Topten.GuiKit
{
	class VisualStyles
	{
		static IntPtr hActCtxCommonControls;

		static VisualStyles()
		{
			var actCtx=new Topten.GuiKit.Interop.WinApi.ACTCTX();
			actCtx.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Topten.GuiKit.Interop.WinApi.ACTCTX));
			actCtx.lpSource = Assembly.GetExecutingAssembly().Location;
			actCtx.dwFlags = Topten.GuiKit.Interop.WinApi.ACTCTX_FLAG_RESOURCE_NAME_VALID;
			actCtx.lpResourceName = 2;
			hActCtxCommonControls = Topten.GuiKit.Interop.WinApi.CreateActCtx(ref actCtx);
		}

		class ActiveContext : IDisposable
		{
			IntPtr _cookie;
			public ActiveContext(IntPtr hActCtx)
			{
				// A zero handle, which is what a false bEnable passes, leaves the cookie zero, so
				// Dispose then does nothing.
				if (hActCtx != IntPtr.Zero)
				{
					Topten.GuiKit.Interop.WinApi.ActivateActCtx(hActCtx, out _cookie);
				}
			}

			public void Dispose()
			{
				if (_cookie != IntPtr.Zero)
				{
					Topten.GuiKit.Interop.WinApi.DeactivateActCtx(0, _cookie);
				}
			}
		}

		static bool Initialized = false;

		public static IDisposable EnableVisualStyles(bool bEnable)
		{
			// Activate
			var active = new ActiveContext(bEnable ? hActCtxCommonControls : IntPtr.Zero);

			// This runs after activation, so on a first call with bEnable true the classes are
			// registered while the context is active.
			if (!Initialized)
			{
	            var icex = new Topten.GuiKit.Interop.WinApi.INITCOMMONCONTROLSEX();
				icex.dwSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Topten.GuiKit.Interop.WinApi.INITCOMMONCONTROLSEX));
				icex.dwICC = 0x000000FF;	// ICC_WIN95_CLASSES
				Topten.GuiKit.Interop.WinApi.InitCommonControlsEx(ref icex);
				Initialized = true;
			}

			return active;
		}
	}
}
