using System.Linq;

namespace Topten.GuiKit
{
    // To save creating a view for the popup menu contents we'll make the contents
    // of the popup window a MenuBar that's rotated through 90 degrees
    internal class MenuPopupView : MenuViewBase
    {
        public MenuPopupView() : base(Orientation.Vertical)
        {
            ThemeClass = "Menu";
            Padding = new EdgeInsets(2);
            TakesFocus = true;
        }

        public double MenuItemAlignment
        {
            get
            {
                // Allow 1 for safety margin to avoid rounding errors
                if (_menuItemAlignment < 0)
                { 
                    // Max throws if the popup has no MenuItemView; a popup holding only separators
                    // would fail here.
                    _menuItemAlignment = SubViews.OfType<MenuItemView>().Max(x => x.MeasureAlignment());

                    // Add 0.5 because MeasureAlignment is in floating point so 1.99 and 1.00001
                    // would round to 1 and 2 when rounding to the DPI
                    _menuItemAlignment = System.Math.Round(_menuItemAlignment + 0.5);

                }
                return _menuItemAlignment;
            }
        }

		protected override void OnSelectedItemChanged(PointerKind pointerKind)
		{
			// Keyboard and unknown pointer changes open nothing; mouse and touch hover start the
			// delayed timeout.
			switch ( pointerKind )
			{
				case PointerKind.None:
				case PointerKind.Other:
					break;

				default:
					SharedMenuTimer.Register(() =>
					{
						// The popup may have closed before the timer fires.
						if (IsHostAttached)
						{
							(SelectedItem?.View as MenuItemView)?.OnTimeOut();
						}
					});
					break;
			}
			base.OnSelectedItemChanged(pointerKind);
		}

        protected override void OnLayoutContentChanged()
		{
			// Clear cached alignment on layout change
			_menuItemAlignment = -1;
		}

        protected override void OnKey(Key key)
        {
            // Check for mnemonic char match
            HandleMnemonicKey(key);

            if (key.IsPress)
            {
                switch (key.KeyCode)
                {
                    case KeyCode.Alt:
                        PopupWindow.EndTrackAll();
                        return;

                    case KeyCode.Up:
                        Navigate(-1);
                        return;

                    case KeyCode.Down:
                        Navigate(1);
                        return;

                    case KeyCode.Tab:
                        Navigate(key.Modifiers.HasFlag(KeyModifier.Shift) ? -1 : 1);
                        return;

                    case KeyCode.Right:
                        // Navigating right into a submenu
                        if (SelectedItem is Menu)
                        {
                            (SelectedItem.View as MenuItemView).ShowPopupMenu(PointerKind.None, true);
                            return;
                        }

						// Navigating right on a non-submenu
						if (SelectedItem == null)
						{
							Navigate(1);
						}
						else
						{
							ParentMenuBar?.OnKey(key);
						}
						return;

					case KeyCode.Left:
                        // Navigating out of a sub-menu
                        var parent = ParentPopup;
                        if (parent != null)
                        {
                            // Can we end the group safely?
                            PopupTracking.Instance.Track(parent);
                        }
						else
						{
							ParentMenuBar?.OnKey(key);
						}
						return;

					case KeyCode.Return:
						// Invoke the selected item
						SelectedItemView?.Invoke();
						return;
                }
            }

            base.OnKey(key);
        }

        protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
			var s= base.OnMeasureContent(dpi, measureKind, parentWidth, parentHeight);
			ContentSize = dpi.ToPoints(s);
			return s;
        }

        protected override void OnMousePresenceChanged()
        {
			// Mouse has entered or left this menu
            SetSelectedItem(null, PointerKind.None);
            // Stops any pending hover timeout when the pointer enters or leaves.
            SharedMenuTimer.Register(null);
            base.OnMousePresenceChanged();
        }

		double _menuItemAlignment = -1;

        /// <summary>
        /// One timer shared by all popups: a new registration replaces the pending callback and
        /// restarts the 0.3 second delay.
        /// </summary>
        static class SharedMenuTimer
        {
            public static void Register(System.Action callback)
            {
                _callback = callback;
                if (_callback != null)
                {
                    if (_timer == null)
                    {
                        _timer = new Topten.GuiKit.Timer(0.3, () =>
                        {
                            // One-shot: the timer is stopped before the callback runs.
                            _timer.Stop();
                            _callback();
                        }, false);
                    }
                    _timer.Restart();
                }
                else
                {
                    _timer?.Stop();
                }
            }

            private static System.Action _callback;
            private static Timer _timer;
        }
    }
}
