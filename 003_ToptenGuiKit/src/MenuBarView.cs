using System.Linq;
using Topten.GuiKit.Translation;

namespace Topten.GuiKit
{
    /// <summary>
    /// Represents a menu bar that displays the main menu.
    /// </summary>
    public class MenuBarView : MenuViewBase, ITrackablePopupWindow
    {
        /// <summary>
        /// Theme values loaded for the "MenuBar" theme class; used to draw the optional title.
        /// </summary>
        private class ThemeData
        {
            public Font TitleFont;
            public Color TitleColor = Color.Black;
        }

		/// <summary>
		/// The menu bar is always the root of popup tracking, so it has no owner popup.
		/// </summary>
		ITrackablePopupWindow ITrackablePopupWindow.Owner => null;
		/// <summary>
		/// Set when Show had to make a hidden menu bar visible, so Hide knows to hide it again.
		/// </summary>
		bool _didAutoShow;
		bool _isTracking;
		bool _isActive;
		/// <summary>
		/// Kept so the keyboard filter can be revoked from the same host it was registered on,
		/// whatever Host is at detach time.
		/// </summary>
		ViewHost _attachedHost;
		ThemeData _themeData;

        /// <summary>
        /// Initializes a new MenuBarView instance
        /// </summary>
		public MenuBarView() : base(Orientation.Horizontal)
		{
			ThemeClass = "MenuBar";
			RenderMode = RenderMode.Rasterized;
		}

        private string _title;
        /// <summary>
        /// Gets/sets the app title displayed on in the menu bar
        /// </summary>
        public string Title
        {
            get => _title;

            set
            {
                if (_title != value)
                {
                    _title = value;
                    Invalidate();
                }
            }
		}

		protected override void OnHostAttached()
		{
			_attachedHost = Host;
			// Registers a global key filter so Alt and Alt+mnemonic work while focus is elsewhere
			// in the window.
			Host.RegisterKeyboardFilter(OnKeyFilter, false, -100);
			base.OnHostAttached();
		}

		protected override void OnHostDetached()
		{
			_attachedHost.RevokeKeyboardFilter(OnKeyFilter);
			base.OnHostDetached();
		}

		private protected override void AttachMenu()
        {
			base.AttachMenu();

			if (Menu != null)
			{
				// Routes menu updates and clicks through the window's command target, looked up at
				// call time so a change of target is followed.
				Menu.ContainedMenuOpening = m => ResolveCommandTarget()?.UpdateMenu(m, true);
				Menu.ContainedItemClicked = i => ResolveCommandTarget()?.ExecuteCommand(i.Id, i.Param);
			}
		}

        private protected override void DetachMenu()
        {
			// Clears the callbacks before the base detach so a menu that is no longer shown cannot
			// reach this window's command target.
			if (Menu != null)
			{
				Menu.ContainedMenuOpening = null;
				Menu.ContainedItemClicked = null;
			}

			base.DetachMenu();
        }

		ICommandTarget ResolveCommandTarget()
		{
			return ContainingWindow is Window w ? w.GetCommandTarget() : null;
        }

		private bool _altKeyPressed;

		/// <summary>
		/// Bare Alt press then release enters the menu; any other modifier pressed in between
		/// cancels it, and Alt with another key is tried as a mnemonic.
		/// </summary>
		private void OnKeyFilter(Key key)
		{
			if (key.IsPress && key.KeyCode == KeyCode.Alt)
			{
				// Alt is only armed when no Control, Shift or Command modifier is held.
				if ((Keyboard.CurrentModifiers & (KeyModifier.Control | KeyModifier.Shift | KeyModifier.Command)) == 0)
				{
					_altKeyPressed = true;
				}
				return;
			}

			if (_altKeyPressed && key.IsPress)
			{
				// Another modifier key press cancels menu enter
				if (key.KeyCode == KeyCode.Control || key.KeyCode == KeyCode.Shift || key.KeyCode== KeyCode.LWin || key.KeyCode== KeyCode.RWin)
				{
					_altKeyPressed = false;
					return;
				}

				// Any other key pressed while Alt is held also cancels menu enter
				_altKeyPressed = false;
			}
			
			// On release of an armed Alt, start tracking, select the first item and swallow the
			// key so it goes no further.
			if (key.IsRelease && key.KeyCode == KeyCode.Alt && _altKeyPressed)
			{
				_altKeyPressed = false;
				StartTracking();
				Navigate(1);
				key.Cancel();
				return;
			}

			if (key.Modifiers.HasFlag(KeyModifier.Alt))
			{
				HandleMnemonicKey(key);
			}
		}

		/// <inheritdoc />
		public ITrackablePopupWindow StartTracking()
		{
			// Registering with PopupTracking again while already tracking is skipped, so the
			// mnemonic state set below is kept.
			if (!_isTracking)
			{
				PopupTracking.Instance.Track(this);

				// If the Alt key was down before the menu item appeared,
				// then we're opening as a result of a single alt key press
				// which means we should hide mnemonics initially.
				// Set this latter as the host state so it can be used by internal menu bar
				Host.SetSharedControlState((Host.GetSharedControlState() & ~ControlState.Custom2) | (Keyboard.IsKeyPressed(KeyCode.Alt) ? ControlState.Custom2 : 0));
			}

			return this;
		}

		/// <inheritdoc />
		public void EndTracking()
        {
			// Passing null ends all tracking, and Hide then clears the menu bar state.
			PopupTracking.Instance.Track(null);
        }

		/// <summary>
		/// Override to show popup menu when navigating left/right
		/// </summary>
		protected override void OnSelectedItemChanged(PointerKind pointerKind)
        {
			// Check if need to auto-show menu
			if (!_isActive && _isTracking && SelectedItem?.View is MenuItemView miv)
			{
				// While tracking but inactive, moving the selection opens that item's popup;
				// keyboard moves (pointer None) also select its first entry.
				miv.ShowPopupMenu(pointerKind, pointerKind==PointerKind.None);
			}

			base.OnSelectedItemChanged(pointerKind);
        }

		protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
			// Records the content size in points as well as returning the pixel size.
			var s= base.OnMeasureContent(dpi, measureKind, parentWidth, parentHeight);
			ContentSize = dpi.ToPoints(s);
			return s;
        }

        protected override void OnDraw(DrawingContext ctx)
        {
			base.OnDraw(ctx);

			if (!string.IsNullOrWhiteSpace(_title))
			{
				// The title starts at least 10 points to the right of the last menu item. Assumes
				// at least one subview when a title is set.
				double lhsMargin = SubViews[SubViews.Count-1].Frame.Right + 10;

				// Measure the text
				var sz = _themeData.TitleFont.MeasureString(_title);

				// Work out left arg
				var left = (VisibleBounds.Width - sz.Width) / 2;
				// For example, with a width of 800, a title 100 wide and items ending at 300, left
				// is 350; with items ending at 400 the margin of 410 wins.
				if (left < lhsMargin)
					left = lhsMargin;

				// Draw the text
				var inner = VisibleBounds;
				inner.SetLeft(left);
				ctx.DrawText(_title, inner, _themeData.TitleFont, _themeData.TitleColor, Gravity.Left | Gravity.CenterY, 1, MnemonicTextStyle.None);
			}
		}

		protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
			_themeData = GetThemeClass<ThemeData>();
        }


        protected override AutomationPeerView OnCreateAutomationPeer()
        {
			return new AutomationMenuBar(this);
        }

        /// <inheritdoc/>
		public override string OnGetClassName() => "MenuBar";

        /// <summary/>
        public class AutomationMenuBar : AutomationPeerView<MenuBarView>
        {
            /// <summary/>
            public AutomationMenuBar(MenuBarView owner) : base(owner) { }

            /// <summary/>
            public override AutomationPeer GetPattern(System.Type itf)
            {
                return base.GetPattern(itf);
            }

            /// <summary/>
            protected override AutomationControlType GetControlType()
            {
                return AutomationControlType.MenuBar;
            }

            /// <summary/>
            protected override string GetName()
            {
                return Owner.Name ?? "Menu Bar".T();
            }

            /// <summary/>
            protected override string GetClassName()
            {
                return "MenuBarView";
            }

            /// <summary/>
            protected override bool GetIsContent()
            {
                return true;
            }

            /// <summary/>
            protected override bool GetIsControl()
            {
                return true;
            }
        }

        #region ITrackablePopupWindow

        /// <summary>
        /// The hit area covers only the items, from the left of the bar to the right edge of the
        /// last item, not the title area or empty space.
        /// </summary>
        bool ITrackablePopupWindow.Contains(ScreenCoord coord)
        {
            if (SubViews.Count == 0)
                return false;

            // Work out the total menu bar bounds
            Rectangle r = VisibleBounds;
            r.Right = SubViews[SubViews.Count - 1].Frame.Right;

            // Contained?
            return r.Contains(FromHost(coord.Get(ViewHost)));
        }

        bool ITrackablePopupWindow.IsInAnchorRect(ScreenCoord coord)
        {
            return false;
        }

        void ITrackablePopupWindow.CancelMode()
        {
        }

		/// <summary>
		/// Tracking starts here, whether it came from the keyboard or from opening an item's popup.
		/// </summary>
		void ITrackablePopupWindow.Show()
		{
			// Clear any previous selection. The previously
			// selected items don't exist anymore.
			foreach (var i in SubViews)
			{
				i.ControlState &= ~ControlState.Selected;
			}

			_isTracking = true;
			_didAutoShow = false;


			// Auto show the parent menubarview if hidden
			View menuBarView = ViewHost.MenuBarView;
			// Only acts when this view is inside the host's menu bar view; ExcludeFromLayout shows
			// the bar without reflowing the window.
			if (menuBarView.IsSuperviewOrSame(this) && menuBarView.Visibility == Visibility.Gone)
			{
				menuBarView.Visibility = Visibility.ExcludeFromLayout;
				_didAutoShow = true;
			}
		}

		void ITrackablePopupWindow.Hide()
		{
			// Hide resets every tracking flag, including an armed Alt and the shared mnemonic-hide
			// state, so the next entry starts clean.
			SetSelectedItem(null, PointerKind.None);
			_isTracking = false;
			_altKeyPressed = false;
			Host.SetSharedControlState(Host.GetSharedControlState() & ~ControlState.Custom2);

			if (_didAutoShow)
			{
				// Auto hide the parent menubar if shown
				View menuBarView = ViewHost.MenuBarView;
				// Hides the bar again only if it is still in the state this view gave it.
				if (menuBarView.IsSuperviewOrSame(this) && menuBarView.Visibility == Visibility.ExcludeFromLayout)
				{
					menuBarView.Visibility = Visibility.Gone;
				}
			}
		}

		void ITrackablePopupWindow.OnDeactivate()
		{
			_isActive = false;
		}

		void ITrackablePopupWindow.OnActivate()
		{
			_isActive = true;
		}

        void ITrackablePopupWindow.OnKey(Key key)
        {
			// Alt key press?
            if (key.IsPress && key.KeyCode == KeyCode.Alt)
            {
                // A second Alt press leaves menu mode.
                EndTracking();
                return;
            }

            // Check for mnemonic char match
            HandleMnemonicKey(key);

            if (key.IsPress)
            {
                switch (key.KeyCode)
                {
                    case KeyCode.Left:
                        Navigate(-1);
                        break;

                    case KeyCode.Right:
                        Navigate(1);
                        break;

                    case KeyCode.Tab:
                        Navigate(key.Modifiers.HasFlag(KeyModifier.Shift) ? -1 : 1);
                        break;

                    case KeyCode.Up:
                    case KeyCode.Down:
                        // Navigating "down" show the popup menu
                        if (_isActive && SelectedItem?.View is MenuItemView miv)
                        {
                            ((ITrackablePopupWindow)miv.ShowPopupMenu(PointerKind.None, false)).OnKey(key);
                        }
                        break;

                    case KeyCode.Return:
                        // Navigating "down" show the popup menu
                        if (_isActive && SelectedItem?.View is MenuItemView miv2)
                        {
							miv2.ShowPopupMenu(PointerKind.None, true);
						}
						break;
                }
            }
        }

        void ITrackablePopupWindow.OnPointer(PointerEvent pev, int pointerId, ScreenCoord coord)
        {
            switch (pev)
            {
                // Only moves and primary presses change the selection; releases and cancels are
                // ignored here.
                case PointerEvent.AltDown:
                case PointerEvent.AltUp:
                case PointerEvent.PrimaryUp:
                case PointerEvent.Cancel:
                    return;
            }

            // Check it's in us
            var viewCoord = Superview.DpiContent.ToPixels(Superview.FromHost(coord.Get(ViewHost)));

            // Find the view under the cursor
            var uvr = HitTest(PointerKind.None, viewCoord, true);

            // Special case handling for mouse moves
            if (viewCoord == _lastMouseCoord && pev != PointerEvent.PrimaryDown )
            {
                return;
            }
            _lastMouseCoord = viewCoord;

            // If menu bar is in active state and the user clicks the selected item
            // switch to passive state
            if ( uvr == SelectedItem?.View && pev == PointerEvent.PrimaryDown && !_isActive)
            {
                EndTracking();
                return;
            }

            // Select a new item
            if (uvr is MenuItemView miv)
            {
                // Select an item
                SetSelectedItem(miv.MenuItem, PointerId.GetPointerKind(pointerId));

                // On mouse down, switch to active state
                if (pev == PointerEvent.PrimaryDown && _isActive)
                {
                    (SelectedItem.View as MenuItemView)?.ShowPopupMenu(PointerId.GetPointerKind(pointerId), false);
                }
            }
        }
		VectorI _lastMouseCoord;

		void ITrackablePopupWindow.OnWheel(ScreenCoord coord, Vector wheel)
        {
        }

        void ITrackablePopupWindow.OnMouseEnterLeave(bool enter)
        {
        }
        #endregion
    }
}
