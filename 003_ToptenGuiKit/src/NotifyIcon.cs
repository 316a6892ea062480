/*
 * Manages taskbar notification-area icons through Shell_NotifyIcon. Each instance keeps a
 * NOTIFYICONDATA whose callback window is the shared parking-station window and whose ID is unique
 * within the process; setting Icon or Tooltip marks the changed fields in uFlags, and Update then
 * adds, modifies or removes the icon. Messages for the parking window are passed to the static
 * OnMessage, which finds the instance by ID and raises Interact with a pointer event and cursor
 * position, or re-adds every icon when the taskbar is recreated.
 */
using System;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    public class NotifyIcon : IDisposable
    {
        /// <summary>
        /// Every live instance is kept here so OnMessage can find one by ID and so all can be
        /// re-added when the taskbar restarts.
        /// </summary>
        private static WeakList<NotifyIcon> _instances = new WeakList<NotifyIcon>();
        /// <summary>
        /// Registered by name, so the value is the same across the process and does not clash with
        /// fixed window messages.
        /// </summary>
        internal static uint WM_NOTIFYICON = WinApi.RegisterWindowMessage("GuiKit_WM_NOTIFYICON");
        /// <summary>
        /// The shell broadcasts this registered message when the taskbar is created again;
        /// OnMessage answers it by re-adding every icon.
        /// </summary>
        internal static uint WM_TASKBARCREATED = WinApi.RegisterWindowMessage("TaskbarCreated");

        const int SM_CYSMICON = 50;

        /// <summary>
        /// Persistent native record: its uFlags holds NIF_SHOWTIP permanently plus the pending
        /// ICON, TIP and MESSAGE bits until Update clears them.
        /// </summary>
        WinApi.NOTIFYICONDATA _nid;
        bool _added;
        /// <summary>
        /// IDs start at 1 and grow by one per instance, so each icon on the shared callback window
        /// has its own ID.
        /// </summary>
        static uint _nextID = 1;

        private void impl_NotifyIcon()
        {
            // The shell reads cbSize to tell which structure layout it was given.
            _nid.cbSize = Marshal.SizeOf(_nid);
            // All icons report to the parking-station window, so clicks arrive there rather than
            // at any visible window.
            _nid.hWnd = ParkedWindow.GetParkingStation(true).Handle;
            _nid.uID = _nextID++;
            _nid.uFlags = (uint)NotifyIconMessageFlags.NIF_SHOWTIP;
            _nid.uCallbackMessage = WM_NOTIFYICON;
            _instances.Add(this);
        }

        private void impl_Dispose()
        {
            // Only an icon that was actually added is deleted, so disposing one with no icon set
            // makes no shell call.
            if (_added)
            {
                WinApi.Shell_NotifyIcon((uint)NotifyIconMessage.NIM_DELETE, ref _nid);
                _added = false;
            }
        }

        // Find instance from uID
        static NotifyIcon FindInstance(uint nID)
        {
            foreach (var el in _instances)
            {
                if (el.ID == nID)
                    return el;
            }
            // No match yields null, which OnMessage treats as a message to ignore.
            return null;
        }

        internal uint ID
        {
            get { return _nid.uID; }
        }

        /// <summary>
        /// This gets called when Windows restarts the shell/explorer and we need to recreate the icon
        /// </summary>
        internal void Recreate()
        {
            // Clearing the flag makes Update re-add rather than modify; with no icon set, Update
            // does nothing.
            _added = false;
            Update();
        }

        /// <summary>
        /// Update the notify icon in response to property changes
        /// </summary>
        private void Update()
        {
            // A zero icon means the icon should not be shown, so an added icon is removed and
            // nothing is added.
            if (_nid.hIcon == 0)
            {
                if (_added)
                {
                    WinApi.Shell_NotifyIcon((uint)NotifyIconMessage.NIM_DELETE, ref _nid);
                    _added = false;
                }

                return;
            }

            if (!_added)
            {
                // On the first add, every field that has a value is flagged, so fields set before
                // the icon existed are sent too.
                if (_nid.hIcon != 0)
                    _nid.uFlags |= (uint)NotifyIconMessageFlags.NIF_ICON;

                if (!string.IsNullOrEmpty(_nid.szTip))
                    _nid.uFlags |= (uint)NotifyIconMessageFlags.NIF_TIP;

                _nid.uFlags |= (uint)NotifyIconMessageFlags.NIF_MESSAGE;

                WinApi.Shell_NotifyIcon((uint)NotifyIconMessage.NIM_ADD, ref _nid);
                _added = true;
            }
            else
            {
                WinApi.Shell_NotifyIcon((uint)NotifyIconMessage.NIM_MODIFY, ref _nid);
            }

            // Clear NIF_MESSAGE, NIF_ICON and NIF_TIP
            _nid.uFlags = _nid.uFlags & ~7u;
        }

        /// <summary>
        /// A null image clears the handle, and Update then deletes the icon. The image is taken at
        /// the small-icon height from the system metrics.
        /// </summary>
        private void impl_SetNotifyIcon(Image icon)
        {
            if (icon == null)
            {
                _nid.hIcon = 0;
            }
            else
            {
                _nid.hIcon = icon.AsHIcon(WinApi.GetSystemMetrics(SM_CYSMICON));
            }
            // NIF_ICON is set even for null so the pending-change flags match the handle.
            _nid.uFlags |= (uint)NotifyIconMessageFlags.NIF_ICON;
            Update();
        }

        private void impl_SetNotifyTooltip(string value)
        {
            _nid.szTip = value;
            _nid.uFlags |= (uint)NotifyIconMessageFlags.NIF_TIP;
            Update();
        }

        private void impl_OnWillTrackPopup()
        {
            // Make sure our parking station window has activated
            WinApi.SetForegroundWindow(ParkedWindow.GetParkingStation(true).Handle);
        }

        internal static void OnMessage(uint message, nint wParam, nint lParam)
        {
            if (message == WM_NOTIFYICON)
            {
                // wParam carries the uID of the icon that was clicked, and the low word of lParam
                // carries the mouse message.
                var instance = FindInstance((uint)wParam);
                if (instance == null)
                    return;

                var ev = (uint)WinApi.LoWordFromIntPtr(lParam);
                WinApi.GetCursorPos(out WinApi.POINT cursorPos);
                var hWnd = ParkedWindow.GetParkingStation(true).Handle;
                // The cursor is read at handling time and converted to the parking window's client
                // coordinates, so the ScreenCoord is tied to that window.
                WinApi.ScreenToClient(hWnd, ref cursorPos);
                var pos = new ScreenCoord(hWnd, cursorPos);
                switch (ev)
                {
                    case (uint)WindowMessages.WM_LBUTTONDOWN:
                        instance.OnInteract(PointerEvent.PrimaryDown, pos);
                        break;

                    case (uint)WindowMessages.WM_LBUTTONDBLCLK:
                        instance.OnInteract(PointerEvent.PrimaryDouble, pos);
                        break;

                    case (uint)WindowMessages.WM_LBUTTONUP:
                        instance.OnInteract(PointerEvent.PrimaryUp, pos);
                        break;

                    case (uint)WindowMessages.WM_RBUTTONDOWN:
                        instance.OnInteract(PointerEvent.AltDown, pos);
                        break;

                    case (uint)WindowMessages.WM_RBUTTONDBLCLK:
                        instance.OnInteract(PointerEvent.AltDouble, pos);
                        break;

                    case (uint)WindowMessages.WM_RBUTTONUP:
                        instance.OnInteract(PointerEvent.AltUp, pos);
                        break;
                }
            }

            // Checked separately from WM_NOTIFYICON, so all icons are re-added after an explorer
            // restart.
            if (message == WM_TASKBARCREATED)
            {
                foreach (var el in _instances)
                {
                    el.Recreate();
                }
            }
        }



        /// <summary>
        /// Create a new tray icon
        /// </summary>
        public NotifyIcon()
        {
            impl_NotifyIcon();
        }

        /// <summary>
        /// Cleanup the instance
        /// </summary>
        public void Dispose()
        {
            impl_Dispose();
        }

        public Image Icon
        {
            get { return _icon; }
            set
            {
                // Reference comparison: assigning the same Image object again does not rebuild the
                // icon.
                if (value != _icon)
                {
                    _icon = value;
                    impl_SetNotifyIcon(value);
                }
            }
        }
        Image _icon;

        public string Tooltip
        {
            get { return _tooltip; }
            set
            {
                // String comparison is by value, so setting equal text sends nothing to the shell.
                if (_tooltip != value)
                {
                    _tooltip = value;
                    impl_SetNotifyTooltip(value);
                }
            }
        }

        string _tooltip;

        /// <summary>
        /// Tell Windows the app is about to activate a context menu for this 
        /// NOTIFYICON.  This is required to correctly make the context menu
        /// dismiss correctly (see https://learn.microsoft.com/en-us/previous-versions/windows/desktop/legacy/bb776409(v=vs.85) )
        /// </summary>
        public void TrackPopupMenu(Menu menu, ScreenCoord position, PointerKind pointerKind)
        {
            // The parking window is brought to the foreground first so the menu can be dismissed
            // normally.
            impl_OnWillTrackPopup();


            position.Get(out var anchorContainer, out var anchorPos);

            // A zero-sized rectangle anchors the menu at the point, opening toward the south-east.
            menu.TrackPopup(null, anchorContainer, new Rectangle(anchorPos, Size.Empty), Gravity.South | Gravity.East, pointerKind);
        }

        /// <summary>
        /// Called when the user interacts with this instance
        /// </summary>
        /// <param name="ev">The click/tap action being performed</param>
        /// <param name="position">The mouse/pointer position</param>
        protected virtual void OnInteract(PointerEvent ev, ScreenCoord position)
        {
            // Does nothing when no handler is assigned; subclasses can override to handle clicks
            // without the field.
            Interact?.Invoke(ev, position);
        }

        /// <summary>
        /// Single delegate field, not an event: assigning it replaces any previous handler.
        /// </summary>
        public Action<PointerEvent, ScreenCoord> Interact;
    }
}
