using System;

namespace Topten.GuiKit
{
	/// <summary>
	/// Provides basic implementation of a combo box with a popup
	/// </summary>
	public abstract class ComboCore : BorderFrame
	{
		/// <summary>
		/// Construct an instance of ComboCore
		/// </summary>
		public ComboCore()
		{
			// Subclasses inherit the "ComboBox" theme class unless they set their own.
			ThemeClass = "ComboBox";
			TakesFocus = true;
		}

		/// <summary>
		/// Called when the popup is about to open
		/// </summary>
		protected virtual void OnPopupWillOpen()
		{
			TakeFocus(true);

			// Fire callback
			PopupWillOpen?.Invoke();
		}

		/// <summary>
		/// Called when the popup has opened
		/// </summary>
		protected virtual void OnPopupDidOpen()
		{
			// Fire callback
			PopupDidOpen?.Invoke();
		}

		/// <summary>
		/// Called when the popup has cioused
		/// </summary>
		protected virtual void OnPopupDidClose()
		{
			// Fire callback
			PopupDidClose?.Invoke();
		}

		/// <summary>
		/// Called when the popup is about to close
		/// </summary>
		protected virtual void OnPopupWillClose()
		{
			// Fire callback
			PopupWillClose?.Invoke();
		}

		/// <summary>
		/// Event fires when then popup is about to open
		/// </summary>
		public Action PopupWillOpen;

		/// <summary>
		/// Event fires when then popup has opened
		/// </summary>
		public Action PopupDidOpen;

		/// <summary>
		/// Event fires when then popup has closed
		/// </summary>
		public Action PopupDidClose;

		/// <summary>
		/// Event fires when then popup is about to close
		/// </summary>
		public Action PopupWillClose;

		/// <summary>
		/// Accessor for the content view
		/// </summary>
		protected View ContentView
		{
			// Setting a new view removes the old one from the view tree and adds the new one, so
			// there is at most one content subview.
			get
			{
				return _contentView;
			}
			set
			{
				if (_contentView == value)
					return;

				if (_contentView!=null)
				{
					_contentView.RemoveFromSuperview();
				}

				_contentView = value;
				
				if (_contentView!=null)
				{
					SubViews.Add(_contentView);
					InvalidateLayout();
				}

			}
		}
		private View _contentView;

		/// <summary>
		/// Define the popup object used by combo
		/// </summary>
		private class ComboPopupWindow : PopupWindow
		{
			public ComboPopupWindow(ComboCore owner) : base(false)
			{
				_owningCombo = owner;
			}

			protected override void OnWillOpen()
			{
				_owningCombo.OnPopupWillOpen();
				base.OnWillOpen();
			}

			protected override void OnDidOpen()
			{
				_owningCombo.OnPopupDidOpen();
				base.OnDidOpen();
			}

			protected override void OnWillClose()
			{
				_owningCombo.OnPopupWillClose();
				base.OnWillClose();
			}

			protected override void OnDidClose()
			{
				_owningCombo.OnPopupDidClose();
				base.OnDidClose();
			}

			ComboCore _owningCombo;
		}

		/// <summary>
		/// Abstract method to be implemented by combo subclasses
		/// to provide the popup content.
		/// </summary>
		/// <returns>The popup view content</returns>
		protected abstract View OnProvidePopupContent();

		/// <summary>
		/// Layout the child views
		/// </summary>
		protected override void OnLayoutSubviews()
		{
			// Base implementation
			base.OnLayoutSubviews();

			// Layout the content view
			if (_contentView != null)
			{
				var contentRect = DpiContent.ToPixels(GetContentRect());

				_contentView.Layout(contentRect, Gravity.Fill);
			}
		}

		/// <summary>
		/// Open the popup
		/// </summary>
		protected virtual void OnOpenPopup()
		{
			// Set popup button state
			SetDropButtonState(_dropButtonState | ControlState.Pressed);

			// Create the popup content
			var content = OnProvidePopupContent();

			// Make sure content is at least as wide as my current width
			if (content.Width < VisibleBounds.Width)
			{
				content.Width = VisibleBounds.Width;
			}

			// Create the popup
			var popup = new ComboPopupWindow(this);
			popup.ThemeScope = "ComboPopup";
			popup.Content = new PopupBackgroundView
			{
				ContentView = content,
			};

			popup.AnchorToView(this, Gravity.BottomLeft);
			popup.PopupPoint = Gravity.TopLeft;
			popup.Transparent = true;
			// The popup is anchored below-left and flips above the combo when it does not fit
			// below.
			popup.PlacementStrategy = PopupPlacementStrategy.FlipTopBottom;
			(popup.Client as ViewHost).AutomationParent = AutomationPeer;

			// Clean up when popup closing
			popup.PopupClosed = () =>
			{
				// The content is reused on the next open, so it must be detached from this popup's
				// background view.
				content.RemoveFromSuperview();
				SetDropButtonState(_dropButtonState & ~ControlState.Pressed);
			};

			// Start a gesture loop
			if (_dropButtonState.HasFlag(ControlState.Pressed))
			{
				// Track runs the popup's gesture loop.
				popup.Track();
			}
		}

		/// <summary>
		/// Request that the popup closes
		/// </summary>
		protected virtual void OnClosePopup()
		{
			// Ending all tracking also ends the popup's loop, and clearing Pressed marks it closed
			// even before PopupClosed runs.
			if (_dropButtonState.HasFlag(ControlState.Pressed))
			{
				// Terminate the popups tracking loop
				Topten.GuiKit.PopupWindow.EndTrackAll();

				// Make sure the popup closes
				SetDropButtonState(_dropButtonState & ~ControlState.Pressed);
			}
		}

		/// <summary>
		/// Implementation of the IView interface method
		/// </summary>
		protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
		{
			var size = base.OnMeasureContent(dpi, measureKind, parentWidth, parentHeight);
			// The height follows the font with 6 points of padding: a 13 point X gives 19 points,
			// converted to pixels for the DPI.
			size.Height = dpi.ToPixels(_themeData.Font.MeasureString("X").Height + 6);
			return size;
		}

		/// <summary>
		/// Geometry Changed
		/// </summary>
		/// <param name="flags">Which geometry things changed</param>
		protected override void OnGeometryChanged(GeometryFlag flags)
		{
			// Always update drop button rect
			InvalidateLayout();

			// Dispatch to base
			base.OnGeometryChanged(flags);
		}

		/// <summary>
		/// Draw the button
		/// </summary>
		/// <param name="ctx"></param>
		protected override void OnDraw(DrawingContext ctx)
		{
			// Base draw
			base.OnDraw(ctx);

			// Merge our button state with children
			var state = ControlState & ~ControlState.Hover | _dropButtonState;

			// Get the button rect, inset a little
			var rect = GetDropButtonRect();

			// Draw the drop down widget
			ctx.DrawDrawable(_themeData.DropButton, rect, state);
		}

		private Rectangle GetContentRect()
		{
			// Get the rect of my content view (ie: the rect of the client area
			// without the drop button
			var clientRect = GetClientRect();
			// The content area excludes the button width, which is snapped to whole pixels so the
			// two rectangles meet exactly.
			var dropButtonWidth = _themeData.DropButtonWidth.Snap(DpiContent);
			return new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width - dropButtonWidth, clientRect.Height);
		}

		private Rectangle GetDropButtonRect()
		{
			// Get the drop down button rectangle
			var clientRect = GetClientRect();
			var dropButtonWidth = _themeData.DropButtonWidth.Snap(DpiContent);
			return new Rectangle(clientRect.Right - dropButtonWidth, clientRect.Top, dropButtonWidth, clientRect.Height);
		}

		private void SetDropButtonState(ControlState state)
		{
			if (_dropButtonState!=state)
			{
				_dropButtonState = state;
				Invalidate();
			}
		}

		protected override void OnControlStateChanged(ControlState oldState)
		{
			if (_themeData.DropButton.DoesNeedRedraw(oldState, ControlState))
				Invalidate();
			base.OnControlStateChanged(oldState);
		}

		protected override void OnLoadTheme()
		{
			// Base implementation
			base.OnLoadTheme();

			// Get theme data
			_themeData = GetThemeClass<ThemeData>();
		}

		protected override void OnMousePresenceChanged()
		{
			// Clear hover flag
			if (MousePresence == Presence.Absent)
			{
				SetDropButtonState(_dropButtonState & ~ControlState.Hover);
			}

			// Base implementation
			base.OnMousePresenceChanged();
		}

		protected override void OnKey(Key key)
		{
			// Check for alt+up or alt+down to open popup
			if (key.IsPress && key.Modifiers == KeyModifier.Alt)
			{
				if (key.KeyCode == KeyCode.Up || key.KeyCode == KeyCode.Down)
				{
					TogglePopup();
					return;
				}
			}

			// Base key handling
			base.OnKey(key);
		}

		private class ThemeData
		{
			public IDrawable DropButton;
			public Font Font = SystemMetrics.DefaultFont;
			/// <summary>
			/// This fallback applies when the theme supplies no width.
			/// </summary>
			public double DropButtonWidth = 5;
		}

		/// <summary>
		/// Touch handling
		/// </summary>
		/// <param name="touch">The touch</param>
		protected override void OnTouch(Touch touch)
		{
			// Handle mouse move
			if (touch.IsMouseMove)
			{
				// Track hover state of drop button
				ControlState state = _dropButtonState & ~ControlState.Hover;
				if (GetDropButtonRect().Contains(touch.ViewPoint(this)))
				{
					state |= ControlState.Hover;
				}
				SetDropButtonState(state);
				return;
			}

			// Handle press down
			else
			{
				if (touch.IsPrimary && touch.State == TouchState.Down)
				{
					TakeFocus(true);
					// A primary press is cancelled before toggling, so the base class does not
					// also start a gesture from it.
					touch.Update(TouchState.Cancelled);
					TogglePopup();
				}
			}

			// Base touch implementarion
			base.OnTouch(touch);
		}

		/// <summary>
		/// Open the popup
		/// </summary>
		public void OpenPopup()
		{
			if (!IsPopupOpen)
			{
				OnOpenPopup();
			}
		}

		public void ClosePopup()
		{
			if (IsPopupOpen)
			{
				OnClosePopup();
			}
		}

		/// <summary>
		/// Toggle the open closed state of the popup
		/// </summary>
		public void TogglePopup()
		{
			if (IsPopupOpen)
				OnClosePopup();
			else
				OnOpenPopup();
		}

		/// <summary>
		/// Is the popup open?
		/// </summary>
		public bool IsPopupOpen
		{
			get
			{
				return _dropButtonState.HasFlag(ControlState.Pressed);
			}
		}

		private ThemeData _themeData = new ThemeData();
		private ControlState _dropButtonState;
	}
}
