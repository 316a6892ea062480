/*
 * Forwards notification messages a parent window receives to the child window they concern. Each
 * one is resent with a shifted message number so the child can handle it itself. The target child
 * is taken from lParam, a control ID or a structure at lParam, depending on the message type. A
 * single static hook, once registered, measures items itself instead of forwarding.
 * ReflectMessages tells the caller whether to treat the message as handled.
 */
using System;

namespace Topten.GuiKit.Interop
{
    internal class MessageReflection
    {
        public static object MarshalStruct { get; private set; }

        private static IMeasureItemHook _measureItemHook;

        /// <summary>
        /// Only one hook is kept: a later call replaces it, and passing null brings back forwarding
        /// of measure messages to the child.
        /// </summary>
        public static void RegisterMeasureItemHook(IMeasureItemHook callback)
        {
            _measureItemHook = callback;
        }

        // Handle the reflecting of window messages.  Returns true if the
        // reflected message was handled.
        public static bool ReflectMessages(nint hwnd, uint message, nint wParam, nint lParam, ref nint retv)
        {
            // Work out the target
            IntPtr hWndTarget = IntPtr.Zero;
            // Decides whether a forwarded message counts as handled; only the control-colour group
            // clears it.
            bool reflectAlways = true;
            switch (message)
            {
                case WinApi.WM_COMMAND:
                case WinApi.WM_HSCROLL:
                case WinApi.WM_VSCROLL:
                    // For these messages lParam carries the sending control's handle; a zero
                    // lParam means there is no control and nothing is forwarded.
                    hWndTarget = lParam;
                    break;

                case WinApi.WM_MEASUREITEM:
                    {
                        if (_measureItemHook != null)
                        {
                            // The structure is copied out of lParam, changed by the hook, and
                            // written back so the sender sees the new measurements.
                            var s = Topten.GuiKit.MarshalStruct.FromPointer<WinApi.MEASUREITEMSTRUCT>(lParam);
                            _measureItemHook.OnMeasureItem(ref s);
                            Topten.GuiKit.MarshalStruct.ToPointer<WinApi.MEASUREITEMSTRUCT>(s, lParam, true);
                            return true;
                        }

                        // Without a hook, the control is looked up by the identifier in wParam; if
                        // there is no such child the handle is zero and nothing is forwarded.
                        hWndTarget = WinApi.GetDlgItem(hwnd, wParam.ToInt32());
                        break;
                    }

                case WinApi.WM_DRAWITEM:
                    {
                        var s = Topten.GuiKit.MarshalStruct.FromPointer<WinApi.DRAWITEMSTRUCT>(lParam);
                        // The target child is read from the structure that lParam points to.
                        hWndTarget = s.hwndItem;
                        break;
                    }

                case WinApi.WM_NOTIFY:
                    {
                        var s = Topten.GuiKit.MarshalStruct.FromPointer<WinApi.NMHDR>(lParam);
                        hWndTarget = s.hwndFrom;
                        break;
                    }
                case WinApi.WM_CTLCOLORMSGBOX:
                case WinApi.WM_CTLCOLOREDIT:
                case WinApi.WM_CTLCOLORLISTBOX:
                case WinApi.WM_CTLCOLORBTN:
                case WinApi.WM_CTLCOLORDLG:
                case WinApi.WM_CTLCOLORSCROLLBAR:
                case WinApi.WM_CTLCOLORSTATIC:
                    {
                        hWndTarget = lParam;
                        // The child's result still lands in retv, but the method returns false, so
                        // the caller treats these colour messages as not handled.
                        reflectAlways = false;
                        break;
                    }
            }

            // Reflect the message?
            if (hWndTarget != IntPtr.Zero)
            {
                // The reflected message number is the original plus WM_USER + 0x1C00 (0x2000),
                // which keeps it apart from the original message.
                retv = WinApi.SendMessage(hWndTarget, 0x2000u + message, wParam, lParam);

                // Handled?
                if (reflectAlways)
                    return true;
            }

            // Not handled
            return false;
        }
    }
}
