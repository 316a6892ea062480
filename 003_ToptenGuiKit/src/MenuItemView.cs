using Topten.GuiKit.Translation;

namespace Topten.GuiKit
{
    internal class MenuItemView : View
    {
        private class ThemeData
        {
            /// <summary>
            /// Theme values for the ".Item" class. Spacing is the gap between the item text and the
            /// shortcut column.
            /// </summary>
            public Font Font = SystemMetrics.DefaultFont;
            public IColor TextColor;
			public IDrawable Background;
			public IDrawable Image;
			public IDrawable SubMenuArrow;

			public EdgeInsets Padding;
			public Gravity Gravity= Gravity.Left | Gravity.CenterY;
			public double Spacing = 10;
		}

		/// <summary>
		/// Links the model item to this view. Hidden, checked and enabled state are read only once,
		/// at creation; a submenu with no items is left out unless it is kept even if empty.
		/// </summary>
		public MenuItemView(MenuBase item)
        {
			ThemeClass = ".Item";

			item.View = this;
            _menuItem = item;

			if( item is MenuItem mi)
			{
				Gone = mi.Hidden || (mi is Menu m && m.Items.Count == 0 && !m.KeepEvenIfEmpty);
				StateChecked = mi.Checked;
				StateInactive = !mi.Enabled;
			}
        }


        MenuBase _menuItem;
        /// <summary>
        /// The menu item being displaye
        /// </summary>
        public MenuBase MenuItem => _menuItem;


        #region Invalidate
        public void InvalidateText()
        {
            // Drops the cached text sizes so the next measure recomputes them.
            _sizesValid = false;
            Invalidate();
            InvalidateMeasure();
        }

        /// <summary>
        /// Width of the left-hand text; the popup takes the widest of these as its shortcut column
        /// offset.
        /// </summary>
        public double MeasureAlignment()
        {
			var sz= _themeData.Font.MeasureString(LHSText);
			return sz.Width;
		}
		#endregion

		PopupWindow _popup;
		ThemeData _themeData;
		Gesture _gesture;

		#region Event Handlers
		protected override void OnSuperviewChanged()
		{
			base.OnSuperviewChanged();

			// Make sure size corresponds to view hierarchy
			Height = AutoSize.WrapContent;
			Width = InMenuBar ? -2 : -1;
		}

		// Check if we're in the menu bar or menu popup
		bool InMenuBar=> Superview is MenuBarView;

		/// <summary>
		/// Called by the popup's hover timer: a submenu opens, while a plain item brings tracking
		/// back to its own popup, closing deeper submenus.
		/// </summary>
		public void OnTimeOut()
        {
			if ( _menuItem is Menu)
            {
                ShowPopupMenu(PointerKind.Mouse, false);
            }
            else if( ContainingWindow is PopupWindow pw)
            {
                PopupTracking.Instance.Track(pw);
            }
		}

		#endregion

		#region Invocation

		public void Invoke()
        {
			Invoke(PointerKind.None);
		}

		void Invoke(PointerKind pointerKind)
		{
			// Disabled items do nothing. Submenus (a Menu is a MenuItem too) open in place instead
			// of invoking.
			if (_menuItem is MenuItem mi && !(mi is Menu))
			{
				if (mi.Enabled)
				{
					// Leaving this menu item can sometimes lead to re-entrancy
					// issues with the menu item invoke (eg: for Quit item,
					// closing any existing popups causes double free). So defer
					// the action until the next message pump.
					PostedCallback.Invoke(() =>
					{
						// Closes every popup before raising the click, so the handler runs with no
						// menus open.
						PopupWindow.EndTrackAll();
						mi.RaiseClick();
					});
				}
			}
			else
			{
				// Show popup menu
				ShowPopupMenu(pointerKind, true);
			}
		}
		#endregion

		/// <summary>
		/// Returns null when the item is not a Menu. Reuses an open popup instead of creating a
		/// second one.
		/// </summary>
		public PopupWindow ShowPopupMenu(PointerKind pointerKind, bool selectFirstItem)
        {
            Menu menu = _menuItem as Menu;
			if (menu==null)
				return null;

			// Create tracker and work out alignment
			ITrackablePopupWindow parentPopup = null;
            // From the menu bar, tracking starts with the bar as parent and this item becomes its
            // selection.
            if (Superview is MenuBarView parentMenuBar)
            {
				// If we're in the menu bar then establish a tracker as the
				// parent popup and set this item as the selected item in the parent menu bar
                parentPopup = parentMenuBar.StartTracking();
				parentMenuBar.SetSelectedItem(_menuItem, pointerKind);
            }


            // Show the popup
            if (_popup == null)
            {
				// Create the popup to track
                _popup =  menu.TrackPopup(parentPopup, ContainingWindow, 
											ToHost(VisibleBounds).Inflate(InMenuBar ? 0 : -2, InMenuBar ? 0 : 2), 
											InMenuBar ? (Gravity.Left | Gravity.Bottom) : (Gravity.Right | Gravity.Top),
											pointerKind);
				// Clearing the field when the popup closes lets the next call create a new popup.
				_popup.PopupClosed = () => { _popup = null; };
            }
            else
            {
				// Make sure the popup is tracked at root
                PopupTracking.Instance.Track(_popup);
			}

			// If the user has navigated to a submenu and then escaped to a root menu item
			// we need to make sure the first item in the submenu is the selected item
			if (selectFirstItem && (_popup.Content as ScrollView)?.ContentView is MenuViewBase mvb)
			{
				mvb.SelectFirstItem();
			}

            // Done
            return _popup;
        }

		protected override void OnTouch(Touch touch)
		{
			// Cancel edge scrolling
			touch.Flags |= TouchFlags.NoEdgeScroll;

			if (touch.Kind==TouchKind.Touch)
			{
				// Touch input

				// On touch downs, arm a gesture
				if (touch.State == TouchState.Down)
				{
					// Don't show context menu if touching a menu item
					touch.Flags |= TouchFlags.NoContextMenu;

					// Try to look like a timeout safe version of GestureTap
					_gesture = new GestureTap(this)
					{
						IsPressedChanged = () =>
						{
							// Process changes to the pressed state of the button
							bool bPressed = ((GestureTap)_gesture).IsPressed;

							// Select/unselect this item
							(Superview as MenuViewBase).SetSelectedItem(bPressed ? _menuItem: null, touch.PointerKind);
						},
						Click = t =>
						{
							Invoke(touch.PointerKind);
						}
					};
				}
			}
			else
			{
				// Pointer input

				// Mouse enter (and move the cursor to another item
				if (!InMenuBar && touch.State != TouchState.Cancelled)
				{
					(Superview as MenuViewBase).SetSelectedItem(_menuItem, touch.PointerKind);
				}

				// Show popup menu
				if (touch.IsPrimary)
				{
					switch (touch.State)
					{
						case TouchState.Down:
							{
								// Cancel the touch so that it doesn't then
								// show as mouse up on the new menu after 
								// removing this one
								touch.Update(TouchState.Cancelled);

								// Show the popup
								ShowPopupMenu(touch.PointerKind, false);
							}
							break;
						case TouchState.Up:
							// If it's a menu item (not a nested menu) select it
							if (_menuItem is MenuItem)
							{
								Invoke();
							}
							break;
					}
				}
			}

			// Update any gesture
			_gesture?.Update(touch);

			// Default processing
			base.OnTouch(touch);
		}

		#region Measure and Draw
		protected override void OnControlStateChanged(ControlState oldState)
        {
            base.OnControlStateChanged(oldState);

            if (_themeData!=null)
            {
                // Redraws only when the background or text colour varies between the old and new
                // states.
                if (_themeData.Background.DoesNeedRedraw(oldState, ControlState))
                {
                    Invalidate();
                }
                else if( _themeData.TextColor.DoesNeedRedraw(oldState, ControlState))
                {
                    Invalidate();
                }
            }
        }

        // Assume menu items with a shortcut don't contain a tab as they're displayed
        // with tab right aligned
        private string LHSText
        {
            get
            {
				// With a shortcut, the whole title is the left text; otherwise a tab splits the
				// title into left and right parts.
				if ( _menuItem is MenuItem mi && mi.Shortcut != null)
				{
					return mi.Title;
				}

                int rhsAlignmentIndex = _menuItem.Title.IndexOf('\t');
                if (rhsAlignmentIndex >= 0)
				{
					return _menuItem.Title.Substring(0, rhsAlignmentIndex);
				}

                return _menuItem.Title;
			}
        }

        /// <summary>
        /// Right-hand text is the shortcut's display key, else the text after the first tab, else
        /// null.
        /// </summary>
        private string RHSText
		{ 
            get
			{
				if (_menuItem is MenuItem mi && !(mi is Menu))
				{
					if (mi.Shortcut != null)
					{
						return mi.Shortcut.DisplayKey;
					}
				}

                int rhsAlignmentIndex = _menuItem.Title.IndexOf('\t');
                if (rhsAlignmentIndex >= 0)
                {
                    return _menuItem.Title.Substring(rhsAlignmentIndex + 1);
                }

                return null;
            }
        }

		protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

			var visibleBounds = VisibleBounds;

			// Draw highlight background
			ctx.DrawDrawable(_themeData.Background, visibleBounds, ControlState);

			// Draw check or icon
			ctx.DrawDrawable(_themeData.Image, visibleBounds, ControlState);

			// Draw sub-menu indicator arrow
			if (_menuItem is Menu mnu)
            {
				ctx.DrawDrawable(_themeData.SubMenuArrow, visibleBounds, ControlState);
			}

			// Draw overlay
			var color =_themeData.TextColor.Resolve(ControlState);
			// Mnemonic underlines appear only when the shared state asks for them; otherwise the
			// marker is removed from the text.
			var mnemonicStyle = StateShowMnemonics ? MnemonicTextStyle.Shown : MnemonicTextStyle.Hidden;
			var inner = visibleBounds.ApplyInsets(_themeData.Padding);
            ctx.DrawText(LHSText, inner, _themeData.Font, color, _themeData.Gravity, 1, mnemonicStyle);

			// Draw RHS text
			var rhsText = RHSText;
			if (Superview is MenuPopupView mpv && !string.IsNullOrEmpty(rhsText))
			{
				var inner2 = visibleBounds.ApplyInsets(_themeData.Padding);
				// Shortcut column starts at the popup's shared alignment plus Spacing, so
				// shortcuts line up across items.
				inner2.SetLeft(inner2.Left + mpv.MenuItemAlignment + _themeData.Spacing);

				ctx.DrawText(rhsText, inner2, _themeData.Font, color, Gravity.Left | Gravity.CenterY, 1, MnemonicTextStyle.None);
			}
		}

		private bool _sizesValid;
        private double _dpiMeasured;
        Size _sizeMenuText;
        Size _sizeShortcutText;

		protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            // Invalidate on DPI change
            if ((ScaleFactor)_dpiMeasured != dpi)
            {
                _sizesValid = false;
                _dpiMeasured = (double)dpi;
            }

            // Measure sizes
            if (!_sizesValid)
            {
                // Work out LHS and RHS text sizes
                _sizeMenuText = _themeData.Font.MeasureString(LHSText);

                var rhs = RHSText;
                if (!string.IsNullOrEmpty(rhs))
                {
                    _sizeShortcutText = _themeData.Font.MeasureString(rhs);
                }
                else
                {
                    _sizeShortcutText = Size.Empty;
                }

                _sizesValid = true;
            }

            if (Superview is MenuPopupView mpv)
            {
                // In a popup menu, add space for the shortcut text
                double spaceForShortcut = 0;
                if (!string.IsNullOrEmpty(RHSText))
                {
                    // Example: Spacing 10 and a shortcut 40 wide give 51 extra.
                    spaceForShortcut = _themeData.Spacing + _sizeShortcutText.Width + 1; // 1 for safety margin
                }

                // Menu item width and height matched muli popup
                return dpi.ToPixels(new Size(
                    mpv.MenuItemAlignment + spaceForShortcut,
                    _sizeMenuText.Height
                ) + _themeData.Padding.Size);
            }

            // In a menu bar, size to the text plus padding
            return dpi.ToPixels(_sizeMenuText + _themeData.Padding.Size);
        }

		/// <inheritdoc />
		public override char GetMnemonic()
		{
			return Mnemonic.FromText(_menuItem.Title);
		}

		public override void EnsureVisible()
		{
			// Keeps a 3-point margin visible around the item when scrolled into view.
			EnsureVisible(VisibleBounds.Inflate(3, 3));
		}
		#endregion

		protected override void OnLoadTheme()
        {
            base.OnLoadTheme();

            // A theme change can change the font, so the cached sizes are dropped.
            _sizesValid = false;
			_themeData = GetThemeClass<ThemeData>();
		}

        protected override AutomationPeerView OnCreateAutomationPeer()
        {
			return new AutomationMenuItem(this);
		}

        /// <inheritdoc/>
		public override string OnGetClassName() => "MenuItem";

		/// <summary/>
		public class AutomationMenuItem : AutomationPeerView<MenuItemView>, IAutomationPatternInvoke, IAutomationPatternExpandCollapse
        {
            /// <summary/>
            public AutomationMenuItem(MenuItemView owner) : base(owner) { }

            /// <summary/>
            protected override AutomationControlType GetControlType()
            {
                return AutomationControlType.MenuItem;
            }

            /// <summary/>
            protected override string GetName()
            {
                // Don't call the Owner.GetMnemonic as we don't want to call back onto the main thread
                // Also want to avoid modifications to the main window layout whilst an automation call is
                // in progress.
                return Owner==null ?  null : Mnemonic.CleanText(Owner.LHSText);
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

            /// <summary/>
            protected override bool GetIsEnabled()
            {
                return Owner?.StateInactive != true;
            }

            /// <summary/>
            protected override string GetAutomationId()
            {
                return Owner.MenuItem.Id ?? base.GetAutomationId(); ;
            }

            /// <summary/>
            protected override string GetAccessKey()
            {
                var owner = Owner;
                if (owner != null)
                {
                    var m = Mnemonic.FromText(owner.MenuItem.Title);
                    if (m != 0)
                    {
                        // Items in the menu bar need Alt with the mnemonic; popup items need only
                        // the letter.
                        if (owner.SuperviewOfType<MenuBarView>() != null)
                        {
                            return string.Format("Alt+{0}".T(), m);
                        }

                        return new string(m, 1);
                    }
                }
                return base.GetAccessKey();
            }

            /// <summary/>
            public override AutomationPeer GetPattern(System.Type itf)
            {
                // Only submenus offer expand and collapse.
                if( itf == typeof(IAutomationPatternExpandCollapse))
                {
                    if (!(Owner?.MenuItem is Menu))
                        return null;
                }

                return base.GetPattern(itf);
            }

            void IAutomationPatternExpandCollapse.Expand()
            {
                var owner = Owner;
                if (owner == null)
                    return;
                if (owner._popup != null)
                    return;
                owner.ShowPopupMenu(PointerKind.None, false);
            }

            void IAutomationPatternExpandCollapse.Collapse()
            {
                var owner = Owner;
                if (owner == null)
                    return;
                if (owner._popup == null)
                    return;
                owner._popup.EndTrack();
            }

            bool IAutomationPatternExpandCollapse.GetIsExpanded()
            {
                return Owner?._popup != null;
            }

            string IAutomationPatternInvoke.GetAcceleratorKey()
            {
                var owner = Owner;
                if (owner != null)
                {
                    if (owner._menuItem is MenuItem mi)
                    {
                        return mi.Shortcut?.Key;
                    }
                }
                return null;
            }

            void IAutomationPatternInvoke.Invoke()
            {
                var owner = Owner;
                if (owner != null)
                {
                    if (owner._menuItem is MenuItem mi)
                    {
                        owner.Invoke(PointerKind.None);
                    }
                }
            }
        }


	}
}
