using System;

namespace Topten.GuiKit
{
	/// <summary>
	/// A view that presents a larger "content" view, and shows a sliding "window" over the
	/// content, helping the user to see the content views as a whole.  
	/// </summary>
	/// <remarks>
	/// The typical arrangement is that the ScrollView is constrained to a certain
	/// set of dimensions, but the content view is able to be larger than those dimensions.
	/// For example, a web page may be displayed in a scroll view - the web page itself
	/// could be much larger than the available screen space, with the ScrollView showing
	/// only a certain number of pixels at any one time.  In this scenario the content
	/// view would have native dimensions larger than that of the ScrollView.
	/// </remarks>
	/// <seealso cref="ContentView"/>
	public class ScrollView : View
	{
		/// <summary>
		/// If true, the minimum available size of the scrolview is passed as the
		/// available size to the content view's measure method - effectively
		/// constraining the content view to fill the scrollview at all times.
		/// </summary>
		/// <remarks>It is valid for the scroll view's content to return a larger minimum
		/// size than content view's minimum size - in which case scrolling occurs
		/// as per normal.</remarks>
		public bool UseMinSizeAsContentSize;

		/// <summary>
		/// If true, a vertical-only mouse wheel movement scrolls
		/// the content horizontally.
		/// </summary>
		public bool HorizontalMouseWheel;

		/// <summary>
		/// The key that enables panning the scroll view by dragging with the mouse.
		/// </summary>
		public int MousePanKey { get; set; } = -1;

		/// <summary>
		/// The minimum zoom level as a percentage (eg: 0.2 = 20% zoom)
		/// </summary>
		/// <remarks>Zooming only works if the ScrollView's content view implements IScrollContentView</remarks>
		public double MinZoom { get; set; } = 0.2;

		/// <summary>
		/// The maximum zoom level as a percentage (eg: 5.0 = 500% zoom)
		/// </summary>
		/// <remarks>Zooming only works if the ScrollView's content view implements IScrollContentView</remarks>
		public double MaxZoom { get; set; } = 5;

		/// <summary>
		/// The steps between zoom levels as a percentage (eg: 0.1 = 10% zoom)
		/// </summary>
		/// <remarks>Zooming only works if the ScrollView's content view implements IScrollContentView</remarks>
		public double ZoomStep { get; set; } = 0.1;

		/// <summary>
		/// If true, the scrollview is allowed to zoom the content view.
		/// </summary>
		/// <remarks>Zooming only works if the ScrollView's content view implements IScrollContentView</remarks>
		public bool EnableZoom { get; set; }

		/// <summary>
		/// When a sub view gains focus, EnsureVisible is called.  If KeepFocusVisible
		/// is true this will effectively scroll the ScrollView to display the newly
		/// focused sub view.
		/// </summary>
		public bool KeepFocusVisible { get; set; } = true;

		/// <summary>
		/// Called when either a horizontal or vertical scroll bar has
		/// been shown, hidden or removed.
		/// </summary>
		public Action OnScrollbarsChanged;

		private Scrollbar _verticalScrollbar = new Scrollbar(Orientation.Vertical) { Gone = true };
		private Scrollbar _horizontalScrollbar = new Scrollbar(Orientation.Horizontal) { Gone = true };
		private ScrollBarStyle _horizontalScrollBarStyle = ScrollBarStyle.Automatic;
		private ScrollBarStyle _verticalScrollBarStyle = ScrollBarStyle.Automatic;
		private ScrollCorner _scrollCorner = new ScrollCorner();

		int _disableAutoScroll = 0;
		double _previousContentScale;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScrollView"/> class.
		/// </summary>
		public ScrollView()
		{
			ThemeClass = "ScrollView";
			Width = AutoSize.FillParent;
			Height = AutoSize.FillParent;

			// Scrollview is generally not AP visible, technically its a part of the
			// real content's AP tree.
			AutomationVisibility = AutomationVisibility.Collapsed;

			SubViews.Add(_contentView = new View());

			SubViews.Add(_verticalScrollbar);
			SubViews.Add(_horizontalScrollbar);
			SubViews.Add(_scrollCorner);

			_verticalScrollbar.PositionChanged = PositionContentFromScrollbars;
			_horizontalScrollbar.PositionChanged = PositionContentFromScrollbars;

			_verticalScrollbar.ScrollStarted = ScrollBarStartHandler;
			_verticalScrollbar.ScrollFinished = ScrollBarEndHandler;
			_horizontalScrollbar.ScrollStarted = ScrollBarStartHandler;
			_horizontalScrollbar.ScrollFinished = ScrollBarEndHandler;
		}

		/// <summary>
		/// Gets the vertical scrollbar.
		/// </summary>
		public Scrollbar VerticalScrollbar
		{
			get
			{
				return _verticalScrollbar;
			}
		}

		/// <summary>
		/// Gets the horizontal scrollbar.
		/// </summary>
		public Scrollbar HorizontalScrollbar
		{
			get
			{
				return _horizontalScrollbar;
			}
		}

		Button _panelScrollButtonUp;
		Button _panelScrollButtonDown;
		Button _panelScrollButtonLeft;
		Button _panelScrollButtonRight;

		/// <summary>
		/// Gets/sets the display mode of the vertical scrolling 
		/// scroll bar.
		/// </summary>
		/// <value>The vertical scroll bar style.</value>
		public ScrollBarStyle VerticalScrollBarStyle
		{
			get
			{
				return _verticalScrollBarStyle;
			}
			set
			{
				if (_verticalScrollBarStyle != value)
				{
					_verticalScrollBarStyle = value;
					if (value == ScrollBarStyle.PanelButtons)
					{
						// Add buttons
						SubViews.Add(_panelScrollButtonUp = new Button("")
						{
							ThemeClass = ThemeClass + ".PanelScrollUp",
							Visible = false,
							AutoRepeat = true,
							TakesFocus = false,
							Click = () =>
							{
								_verticalScrollbar.InvokeScrollAction(Scrollbar.Action.LineUp);
							}
						});
						SubViews.Add(_panelScrollButtonDown = new Button("")
						{
							ThemeClass = ThemeClass + ".PanelScrollDown",
							Visible = false,
							AutoRepeat = true,
							TakesFocus = false,
							Click = () =>
							{
								_verticalScrollbar.InvokeScrollAction(Scrollbar.Action.LineDown);
							}
						});
					}
					else
					{
						// Remove buttons
						if (_panelScrollButtonUp != null)
						{
							_panelScrollButtonUp.RemoveFromSuperview();
							_panelScrollButtonUp = null;
							// The buttons are created and removed as a pair, so the partner is
							// non-null whenever the first one is.
							_panelScrollButtonDown.RemoveFromSuperview();
							_panelScrollButtonDown = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets/sets the display mode of the horizontal scrolling 
		/// scroll bar.
		/// </summary>
		public ScrollBarStyle HorizontalScrollBarStyle
		{
			get
			{
				return _horizontalScrollBarStyle;
			}
			set
			{
				if (_horizontalScrollBarStyle != value)
				{
					_horizontalScrollBarStyle = value;

					if (value == ScrollBarStyle.PanelButtons)
					{
						// Add buttons
						SubViews.Add(_panelScrollButtonLeft = new Button("")
						{
							ThemeClass = ThemeClass + ".PanelScrollLeft",
							Visible = false,
							AutoRepeat = true,
							TakesFocus = false,
							Click = () =>
							{
								_horizontalScrollbar.InvokeScrollAction(Scrollbar.Action.LineUp);
							}
						});
						SubViews.Add(_panelScrollButtonRight = new Button("")
						{
							ThemeClass = ThemeClass + ".PanelScrollRight",
							Visible = false,
							AutoRepeat = true,
							TakesFocus = false,
							Click = () =>
							{
								_horizontalScrollbar.InvokeScrollAction(Scrollbar.Action.LineDown);
							}
						});
					}
					else
					{
						// Remove buttons
						if (_panelScrollButtonLeft != null)
						{
							_panelScrollButtonLeft.RemoveFromSuperview();
							_panelScrollButtonLeft = null;
							_panelScrollButtonRight.RemoveFromSuperview();
							_panelScrollButtonRight = null;
						}
					}
				}
			}
		}

		View _contentView;

		/// <summary>
		/// Gets/sets the view displayed by the scroll view
		/// </summary>
		/// <value>The view.</value>
		/// <remarks>The ScrollView inspects the content view to determine its nativate size.  If 
		/// the content view is larger than its own dimensions it will display scroll bars to
		/// allow the user to see the content view as a whole.</remarks>
		public View ContentView
		{
			get
			{
				return _contentView;
			}
			set
			{
				if (value == _contentView)
					return;
				// The old content view is removed first; null is replaced with an empty View so
				// _contentView is never null.
				_contentView.RemoveFromSuperview();
				if (value == null)
					value = new View();
				_contentView = value;
				// Inserted at index 0 so the content stays below the scrollbars, corner and panel
				// buttons.
				SubViews.Insert(0, _contentView);
				_previousContentScale = _contentView.ContentScale;
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Gets whether the scrollview is currently scrolling.
		/// </summary>
		public bool IsScrolling
		{
			get
			{
				return _isScrolling > 0;
			}
		}

		protected override bool OnShouldUseThemeClassAsOuterClass()
		{
			return false;
		}

		protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
		{
			return ContentView.Measure(dpi, measureKind, parentWidth, parentHeight);
		}

		void SetContentOffset(Vector vec)
		{
			// This function is the recommended way to update _contentView.ContentOffset 
			// when scrolling. (It works around the scrollview being notified that the content 
			// geometry was changed and doubling up on some relayout)
			_settingContentGeometry = true;
			_contentView.ContentOffset = vec;
			_settingContentGeometry = false;
		}

        /// <summary>
        /// 設置滾動位置
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
		public void ScrollTo(double x, double y)
		{
			_horizontalScrollbar.Position = x;
			_verticalScrollbar.Position = y;
			PositionContentFromScrollbars();
		}

		/// <summary>
		/// Zooms in or out by one zoom step 
		/// </summary>
		/// <param name="In">Whether to zoom in or out</param>
		public void ZoomInOut(bool In)
		{
			// Snaps to a multiple of ZoomStep, not just adds it. With scale 1.23 and step 0.1,
			// zooming in gives round(13.3)*0.1 = 1.3, so a drifting scale is pulled back onto the
			// step grid.
			var newScale = Math.Round((_contentView.ContentScale + (In ? 1 : -1) * ZoomStep)/ZoomStep) * ZoomStep;
			if (newScale < MinZoom)
				newScale = MinZoom;
			if (newScale > MaxZoom)
				newScale = MaxZoom;
			// Only touches the content when the clamped scale actually differs, so repeated
			// zoom-in at MaxZoom causes no relayout or re-constrain.
			if (newScale != _contentView.ContentScale)
			{
				_contentView.ContentScale = newScale;
				// A new scale changes the content's extent, so the old offset can now lie past the
				// end and must be clamped back inside.
				ConstrainScrollPosition();
			}
		}

		/// <summary>
		/// Stop any active scroll animations
		/// </summary>
		/// <remarks>Call this before to perform any action that would otherwise disrupt the
		/// active scrolling animation.</remarks>
		public void CancelScrollAnimations()
		{
			if (_verticalAnimator != null)
			{
				_verticalAnimator.Dispose();
				_verticalAnimator = null;
				DidFinishScrolling(false);
			}

			if (_horizontalAnimator != null)
			{
				_horizontalAnimator.Dispose();
				_horizontalAnimator = null;
				DidFinishScrolling(false);
			}
		}

        /// <summary>
        /// 動畫滾動到指定位置
        /// </summary>
        /// <param name="contentOffset"></param>
		public void AnimatedScrollTo(Vector contentOffset)
		{
			// Programmatic animated scrolling is ignored while the user is driving a scroll, so it
			// cannot fight the user's input.
			if (_isUserScrolling != 0)
				return;

			CancelScrollAnimations();

			// Content offsets are the negative of scrollbar positions; an axis already at its
			// target starts no animation.
			if (-contentOffset.X != _horizontalScrollbar.Position)
			{
				var anim = new OverscrollAnimation();
				anim.Init(_horizontalScrollbar.Position * _contentView.DpiContent, -contentOffset.X * _contentView.DpiContent);
				StartHorizontalAnimation(anim);
			}

			if (-contentOffset.Y != _verticalScrollbar.Position)
			{
				var anim = new OverscrollAnimation();
				anim.Init(_verticalScrollbar.Position * _contentView.DpiContent, -contentOffset.Y * _contentView.DpiContent);
				StartVerticalAnimation(anim);
			}
		}

		/// <summary>
		/// Called when the content has been scrolled
		/// </summary>
		public Action Scrolled;

		/// <summary>
		/// Called when a scroll action starts or ends
		/// </summary>
		public Action ScrollStarted;
		public Action ScrollFinished;

		[NonSerialized] int _isScrolling;
		[NonSerialized] int _isUserScrolling;

		/// <summary>
		/// Override this method and do something when the content is scrolled.
		/// </summary>
		protected virtual void OnScrolled()
		{
			Scrolled?.Invoke();
		}

		/// <summary>
		/// Called when a scroll action is about to begin
		/// </summary>
		protected virtual void OnScrollStarted()
		{
			(ContentView as IScrollContentView)?.OnScrollStarted();
			ScrollStarted?.Invoke();
		}

		/// <summary>
		/// Called when a scroll action has completed
		/// </summary>
		protected virtual void OnScrollFinished()
		{
			(ContentView as IScrollContentView)?.OnScrollFinished();
			ScrollFinished?.Invoke();
		}

		/// <summary>
		/// Called when a user scroll action (keyboard, mouse, gesture) is about to begin
		/// </summary>
		protected virtual void OnUserScrollStarted()
		{
		}

		/// <summary>
		/// Called when a user scroll action has completed
		/// </summary>
		protected virtual void OnUserScrollFinished()
		{
		}

		OverscrollAnimation _verticalAnimator;
		OverscrollAnimation _horizontalAnimator;

		GestureEdgeScroll _gestureEdgeScroll;

		void StartVerticalAnimation(OverscrollAnimation a)
		{
			_verticalAnimator?.Dispose();
			_verticalAnimator = a;
			_verticalAnimator.Update += () =>
			{
				// Each frame pushes the animated value through the scrollbar so its position
				// limits apply before the content moves.
				_verticalScrollbar.Position = (ScaleFactor)_verticalAnimator.Value / _contentView.DpiContent;
				PositionContentFromScrollbars();
				// The animator removes itself once it stops running and balances the
				// WillStartScrolling from when it started.
				if (_verticalAnimator.State != AnimationState.Running)
				{
					_verticalAnimator.Dispose();
					_verticalAnimator = null;
					DidFinishScrolling(false);
				}
			};
			// Every started animation adds one to the scrolling count; its end, or
			// CancelScrollAnimations, must call DidFinishScrolling exactly once to match.
			WillStartScrolling(false);
		}

		void StartHorizontalAnimation(OverscrollAnimation a)
		{
			_horizontalAnimator?.Dispose();
			_horizontalAnimator = a;
			_horizontalAnimator.Update += () =>
		   {
			   _horizontalScrollbar.Position = (ScaleFactor)_horizontalAnimator.Value / _contentView.DpiContent;
			   PositionContentFromScrollbars();
			   if (_horizontalAnimator.State != AnimationState.Running)
			   {
				   _horizontalAnimator.Dispose();
				   _horizontalAnimator = null;
				   DidFinishScrolling(false);
			   }
		   };
			WillStartScrolling(false);
		}

		void FinishTouchPanZoom(VectorI pixelVelocity)
		{
			// Animate to final point
			if (_verticalScrollbar.Required)
			{
				// Animates when overscrolled, to spring back, or when the flick is faster than 2
				// pixels; slower releases inside range just stop where they are.
				if (_verticalScrollbar.IsOverscrolled || Math.Abs(pixelVelocity.Y) > 2)
				{
					var anim = new OverscrollAnimation();
					// Positions go to pixels before starting the animation; the update handlers
					// divide by DpiContent again to get back to scroll positions.
					anim.Init(_verticalScrollbar.Position*_contentView.DpiContent, -pixelVelocity.Y, 0, _verticalScrollbar.MaxPosition * _contentView.DpiContent);
					StartVerticalAnimation(anim);
				}
			}

			if (_horizontalScrollbar.Required)
			{
				if (_horizontalScrollbar.IsOverscrolled || Math.Abs(pixelVelocity.X) > 2)
				{
					var anim = new OverscrollAnimation();
					anim.Init(_horizontalScrollbar.Position * _contentView.DpiContent, -pixelVelocity.X, 0, _horizontalScrollbar.MaxPosition * _contentView.DpiContent);
					StartHorizontalAnimation(anim);
				}
			}
		}

		void ScrollBarStartHandler(PointerKind pk)
		{
			CancelScrollAnimations();
			WillStartScrolling(true);
		}

		void ScrollBarEndHandler(PointerKind pk)
		{
			DidFinishScrolling(true);
		}

		GesturePanZoom _gesturePanZoom;

		/// <summary>
		/// Nested start/finish calls are counted; scroll-started fires only on the 0-to-1 change
		/// and scroll-finished only on the return to 0.
		/// </summary>
		void WillStartScrolling(bool user)
		{
			bool wasScrolling = _isScrolling != 0;
			_isScrolling++;

			if (user)
			{
				_isUserScrolling++;
				// A user scroll cancels running animations; each animator cancelled here takes
				// back its own count through DidFinishScrolling.
				CancelScrollAnimations();
				if (_isUserScrolling != 0)
				{
					OnUserScrollStarted();
				}
			}

			if (!wasScrolling)
			{
				// Overscroll is allowed only on axes that can scroll, and only for the length of a
				// scroll; DidFinishScrolling switches it off again when the count reaches zero.
				_horizontalScrollbar.AllowOverscroll = _horizontalScrollbar.Required;
				_verticalScrollbar.AllowOverscroll = _verticalScrollbar.Required;
				OnScrollStarted();
			}
		}

		void DidFinishScrolling(bool user)
		{ 
			// Must be paired with WillStartScrolling with the same user flag, or the counters
			// become unbalanced and the started/finished notifications stop firing.
			_isScrolling--;
			if (user)
				_isUserScrolling--;

			if (_isScrolling == 0)
			{
				_verticalScrollbar.AllowOverscroll = false;
				_horizontalScrollbar.AllowOverscroll = false;
				OnScrollFinished();
			}

			if (user && _isUserScrolling == 0)
			{
				OnUserScrollFinished();
			}
		}

		void TouchPan(GesturePanZoom.TouchInfo pt)
		{
			if (_contentView == null)
				return;

			var ptNowDips = _contentView.FromHostPixels(pt.HostPixels);

			var ptStart = pt.ViewPoint;
			var ptNow = ptNowDips;

			// Offset moves by how far the touch has travelled from the content point it went down
			// on, so the content tracks the finger.
			var newOffset = _contentView.ContentOffset + (ptNow - ptStart);

			if (!_horizontalScrollbar.Required)
				newOffset.X = 0;
			if (!_verticalScrollbar.Required)
				newOffset.Y = 0;

			// Both the clamped and unclamped offsets go to pixels so the overscroll resistance
			// below works in device pixels, then the result returns to dips.
			var clippedOffset = ConstrainContentOffset(newOffset);
			newOffset *= _contentView.DpiContent;
			clippedOffset *= _contentView.DpiContent;

			var result = new Vector(
				OverscrollAnimation.Resist(clippedOffset.X, newOffset.X, 250),
				OverscrollAnimation.Resist(clippedOffset.Y, newOffset.Y, 250)
				);
			result /= _contentView.DpiContent;

			// Assigned directly, not through SetContentOffset, so the geometry notification still
			// runs and the scrollbars follow the dragged content.
			_contentView.ContentOffset = result;
			OnScrolled();
		}

		void TouchZoom(GesturePanZoom.TouchInfo ptA, GesturePanZoom.TouchInfo ptB)
		{
			if (_contentView == null)
				return;

			OnTouchZoom(ptA, ptB);
		}

        /// <summary>
        /// 觸摸縮放，自定義輸出
        /// </summary>
        /// <param name="ptA"></param>
        /// <param name="ptB"></param>
		protected virtual void OnTouchZoom(GesturePanZoom.TouchInfo ptA, GesturePanZoom.TouchInfo ptB)
		{
			var customZoom = ContentView as IViewWithCustomZoom;
			if (customZoom != null)
			{
				customZoom.OnTouchZoom(ptA, ptB);
				return;
			}

			var currentDistance = Vector.Distance(_contentView.FromHostPixels(ptA.HostPixels), _contentView.FromHostPixels(ptB.HostPixels));
			var initialDistance = Vector.Distance(ptA.ViewPoint, ptB.ViewPoint);
			// Guards the ratio against a near-zero starting distance between the two touches,
			// which would blow the scale up; in that case only the pan below is applied.
			if (initialDistance > 0.001)
			{
				// Scale follows the pinch ratio: touches that started 100 dips apart and are now
				// 150 apart multiply the current scale by 1.5, then clamp to the zoom limits.
				var newScale = _contentView.ContentScale * (currentDistance / initialDistance);
				if (newScale < MinZoom)
					newScale = MinZoom;
				if (newScale > MaxZoom)
					newScale = MaxZoom;
				_contentView.ContentScale = newScale;
			}
			// Panning by the first touch after scaling keeps that finger's content point under it
			// during a pinch.
			TouchPan(ptA);
		}

        /// <summary>
        /// 滾輪縮放
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="direction"></param>
		protected virtual void OnWheelZoom(Vector pt, double direction)
		{
			var customZoom = ContentView as IViewWithCustomZoom;
			if (customZoom != null)
			{
				customZoom.OnWheelZoom(ConvertCoordsTo(ContentView, pt), direction);
				return;
			}

			var ptStart = ConvertCoordsTo(_contentView, pt);

			// Same step-grid snapping as ZoomInOut; only the sign of the wheel delta counts, so a
			// large wheel delta still moves a single step.
			var newScale = Math.Round((_contentView.ContentScale + Math.Sign(direction) * ZoomStep)/ZoomStep) * ZoomStep;
			if (newScale < MinZoom)
				newScale = MinZoom;
			if (newScale > MaxZoom)
				newScale = MaxZoom;
			if (newScale != _contentView.ContentScale)
			{
				_contentView.ContentScale = newScale;

				// Re-reads where the pointer lands after the scale change; shifting the offset by
				// the difference keeps the content point under the pointer fixed while zooming.
				var ptNow = ConvertCoordsTo(_contentView, pt);
				SetContentOffset(_contentView.ContentOffset - (ptStart - ptNow));
				ConstrainScrollPosition();
			}
		}

        /// <summary>
        /// 滾輪
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="delta"></param>
		protected override void OnWheel(Vector pt, Vector delta)
		{
			if (EnableZoom && Keyboard.IsKeyPressed(KeyCode.Control))
			{
				OnWheelZoom(pt, delta.Y);
				return;
			}

			// Vertical wheel movement scrolls horizontally
			if (HorizontalMouseWheel && delta.X == 0)
			{
				delta.X = delta.Y;
				delta.Y = 0;
			}

			var newOffset = _contentView.ContentOffset + delta * 70 / (_contentView.DpiContent * HostDpiScale);

			_horizontalScrollbar.Position = -newOffset.X;
			_verticalScrollbar.Position = -newOffset.Y;

			CancelScrollAnimations();
			WillStartScrolling(true);
			PositionContentFromScrollbars();
			DidFinishScrolling(true);
		}

		void PositionContentFromScrollbars()
		{
			var old = _contentView.ContentOffset;
			SetContentOffset(new Vector(-_horizontalScrollbar.Position, -_verticalScrollbar.Position));
			// Scrolled fires only when the offset really changed; the start/finish pair around it
			// wraps the single step as one scroll.
			if (_contentView.ContentOffset != old)
			{
				WillStartScrolling(false);
				OnScrolled();
				DidFinishScrolling(false);
			}

			// The content offset may have got modified after applying to the
			// _contentView, so always read the content offsets back
			_horizontalScrollbar.Position = -_contentView.ContentOffset.X;
			_verticalScrollbar.Position = -_contentView.ContentOffset.Y;

			UpdatePanelScrollButtonVisibility();
		}

		void PositionScrollbarsFromContent()
		{
			// Skipping when already in sync stops the notification loop between content and
			// scrollbars.
			if (_horizontalScrollbar.Position == -_contentView.ContentOffset.X && _verticalScrollbar.Position == -_contentView.ContentOffset.Y)
				return;

			// Make sure scroll bars represent the current content offset
			_horizontalScrollbar.Position = -_contentView.ContentOffset.X;
			_verticalScrollbar.Position = -_contentView.ContentOffset.Y;

			// The content offset may have got modified after applying to the
			// scrollbars, so update the content offset to apply any scrollbar upper/lower
			// constraints
			if (_horizontalScrollbar.Position != -_contentView.ContentOffset.X || _verticalScrollbar.Position != -_contentView.ContentOffset.Y)
			{
				PositionContentFromScrollbars();
			}

			WillStartScrolling(false);
			OnScrolled();
			DidFinishScrolling(false);

			UpdatePanelScrollButtonVisibility();
		}

		Vector ConstrainContentOffset(Vector pt)
		{
			// Axes without a required bar are pinned at 0 so content that fits cannot be shifted
			// at all.
			if (!_horizontalScrollbar.Required)
				pt.X = 0;
			if (!_verticalScrollbar.Required)
				pt.Y = 0;

			return new Vector(-_horizontalScrollbar.ConstrainPosition(-pt.X), -_verticalScrollbar.ConstrainPosition(-pt.Y));
		}


		void ConstrainScrollPosition()
		{
			var pt = _contentView.ContentOffset;

			// Constrain so content view always visible
			if (pt.Y > 0)
				pt.Y = 0;
			else if (pt.Y < -_verticalScrollbar.MaxPosition)
				pt.Y = -_verticalScrollbar.MaxPosition;

			if (pt.X > 0)
				pt.X = 0;
			else if (pt.X < -_horizontalScrollbar.MaxPosition)
				pt.X = -_horizontalScrollbar.MaxPosition;

			SetContentOffset(pt);
		}

		void DetermineRequiredBars(SizeI sizeContent, ref SizeI sizeAvailablePixels, out bool vertical, out bool horizontal)
		{
			horizontal = false;
			vertical = false;
			var measuredHorz = _horizontalScrollbar.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue);
			var measuredVert = _verticalScrollbar.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue);
			// Show always reserves the bar's height; Automatic reserves it only when the content
			// is at least one pixel wider than the room left.
			if (HorizontalScrollBarStyle == ScrollBarStyle.Show ||
				(HorizontalScrollBarStyle == ScrollBarStyle.Automatic && (sizeContent.Width - sizeAvailablePixels.Width >= 1)))
			{
				horizontal = true;
				sizeAvailablePixels.Height -= measuredHorz.Height;
			}

			if (VerticalScrollBarStyle == ScrollBarStyle.Show ||
				(VerticalScrollBarStyle == ScrollBarStyle.Automatic && (sizeContent.Height - sizeAvailablePixels.Height) >= 1))
			{
				vertical = true;
				sizeAvailablePixels.Width -= measuredVert.Width;
			}

			// If horizontal enabled now, but not before, recheck vertical scroll bar requirements
			if (HorizontalScrollBarStyle == ScrollBarStyle.Automatic && !horizontal && (sizeContent.Width - sizeAvailablePixels.Width >= 1))
			{
				horizontal = true;
				sizeAvailablePixels.Height -= measuredHorz.Height;
			}
		}

		bool _settingContentGeometry;
		bool _contentSizeChangedDuringLayout;

		void LayoutSubviewsHelper()
		{
			// Get the content size
			var sizeContent = _contentView.ContentSize + _contentView.ContentInsets.Size;
			var sizeContentPixels = _contentView.DpiContent.ToPixels(sizeContent);

			if (UseMinSizeAsContentSize)
			{
				// Replace with minimum size measurement
				sizeContentPixels = _contentView.MeasureContent(DpiContent, MeasureKind.Minimum, VisibleBoundsPixels.Width, VisibleBoundsPixels.Height);
				sizeContent = DpiContent.ToPoints(sizeContentPixels);
			}
			else
			{
				// Get the content size
				sizeContent = _contentView.ContentSize + _contentView.ContentInsets.Size;
				sizeContentPixels = _contentView.DpiContent.ToPixels(sizeContent);
			}
			_horizontalScrollbar.Range = sizeContent.Width;
			_verticalScrollbar.Range = sizeContent.Height;

			// Keep scroll bar positions synchronized with content
			_horizontalScrollbar.Position = -_contentView.ContentOffset.X;
			_verticalScrollbar.Position = -_contentView.ContentOffset.Y;

			// Get the entire area we have available to us in pixels
			var sizeAvailablePixelsTotal = VisibleBoundsPixels.Size;
			var sizeAvailablePixels = VisibleBoundsPixels.Size;

			// Work out which bars are required
			DetermineRequiredBars(sizeContentPixels, ref sizeAvailablePixels, out var verticalBarRequired, out var horizontalBarRequired);

			// Position the main content
			_settingContentGeometry = true;
			_contentView.Layout(new RectangleI(VectorI.Zero, sizeAvailablePixels), Gravity.TopLeft);
			_settingContentGeometry = false;

			// The page size is what remains once the bars have taken their space, in points, so
			// the thumb size and max position reflect the area actually visible.
			_horizontalScrollbar.PageSize = _contentView.DpiContent.ToPoints(sizeAvailablePixels.Width);
			_verticalScrollbar.PageSize = _contentView.DpiContent.ToPoints(sizeAvailablePixels.Height);

			// Position vertical scrollbar
			_verticalScrollbar.Gone = !verticalBarRequired;
			_verticalScrollbar.Layout(new RectangleI(
				sizeAvailablePixels.Width,
				0,
				sizeAvailablePixelsTotal.Width - sizeAvailablePixels.Width,
				sizeAvailablePixels.Height),
				Gravity.TopLeft);

			_horizontalScrollbar.Gone = !horizontalBarRequired;
			_horizontalScrollbar.Layout(new RectangleI(
				0,
				sizeAvailablePixels.Height,
				sizeAvailablePixels.Width,
				sizeAvailablePixelsTotal.Height - sizeAvailablePixels.Height),
				Gravity.TopLeft);

			// Position the corner
			_scrollCorner.Gone = !(horizontalBarRequired && verticalBarRequired);
			_scrollCorner.Layout(new RectangleI(
					sizeAvailablePixels.Width,
					sizeAvailablePixels.Height,
					sizeAvailablePixelsTotal.Width - sizeAvailablePixels.Width,
					sizeAvailablePixelsTotal.Height - sizeAvailablePixels.Height),
					Gravity.TopLeft);

			// Pulls the now-limited scrollbar positions back into the content, since the new range
			// may put the old offset past the end.
			PositionContentFromScrollbars();
			UpdatePanelScrollButtonVisibility();

			// Panel buttons are bands 13 points deep along each edge, laid over the content rather
			// than taking space from it.
			if (_panelScrollButtonUp != null)
				_panelScrollButtonUp.Layout(VisibleBoundsPixels.IntrudeTop(DpiContent.ToPixels(13)), Gravity.TopLeft);
			if (_panelScrollButtonDown != null)
				_panelScrollButtonDown.Layout(VisibleBoundsPixels.IntrudeBottom(DpiContent.ToPixels(13)), Gravity.TopLeft);
			if (_panelScrollButtonLeft != null)
				_panelScrollButtonLeft.Layout(VisibleBoundsPixels.IntrudeLeft(DpiContent.ToPixels(13)), Gravity.TopLeft);
			if (_panelScrollButtonRight != null)
				_panelScrollButtonRight.Layout(VisibleBoundsPixels.IntrudeRight(DpiContent.ToPixels(13)), Gravity.TopLeft);


		}

		void UpdatePanelScrollButtonVisibility()
		{
			// Both buttons of a pair exist whenever the style is PanelButtons, since the style
			// setter creates them together.
			if (VerticalScrollBarStyle == ScrollBarStyle.PanelButtons)
			{
				// Each button shows only while there is room to scroll toward its edge.
				_panelScrollButtonUp.Visible = _verticalScrollbar.Position > 0;
				_panelScrollButtonDown.Visible = _verticalScrollbar.Position < _verticalScrollbar.MaxPosition;
			}

			if (HorizontalScrollBarStyle == ScrollBarStyle.PanelButtons)
			{
				_panelScrollButtonLeft.Visible = _horizontalScrollbar.Position > 0;
				_panelScrollButtonRight.Visible = _horizontalScrollbar.Position < _horizontalScrollbar.MaxPosition;
			}
		}

		protected override void OnLayoutSubviews()
		{
			// A zero-sized view cannot lay anything out, and the bar decisions would be wrong.
			if (VisibleBoundsPixels.Width == 0 || VisibleBoundsPixels.Height == 0)
				return;

			// Remember scroll bars
			var oldVertical = _verticalScrollbar.Gone;
			var oldHorizontal = _horizontalScrollbar.Gone;

			// Layout approx as best as we can without content size changes
			_contentSizeChangedDuringLayout = false;
			LayoutSubviewsHelper();

			// If content size changed, layout again (only once) to pick up new changes
			if (_contentSizeChangedDuringLayout)
				LayoutSubviewsHelper();

			// If scroll bars added or removed, call delegate
			if (oldHorizontal != _horizontalScrollbar.Gone || oldVertical != _verticalScrollbar.Gone)
			{
				OnScrollbarsChanged?.Invoke();
			}
		}

		protected override void OnGeometryChanged(GeometryFlag flags)
		{
			InvalidateLayout();
			base.OnGeometryChanged(flags);
		}

		protected override void OnSubViewGeometryChanged(View subview, GeometryFlag flags)
		{
			if (!_settingContentGeometry)
			{
				if (subview == _contentView)
				{
					// A change to the offset alone only resyncs the scrollbars; any other content
					// geometry change needs a full layout.
					if (flags == GeometryFlag.ContentOffset)
					{
						PositionScrollbarsFromContent();
					}
					else
					{
						InvalidateLayout();
					}
				}
			}
			else
			{
				// With UseMinSizeAsContentSize the content's own size is not used, so its changes
				// do not trigger the second pass.
				if (!UseMinSizeAsContentSize && flags.HasFlag(GeometryFlag.ContentSize))
					_contentSizeChangedDuringLayout = true;
			}
			base.OnSubViewGeometryChanged(subview, flags);
		}

		protected override void OnLayoutContentChanged()
		{
			// The content is laid out at its measured size, so a new measure needs a new layout
			InvalidateLayout();
			if (UseMinSizeAsContentSize)
			{
				InvalidateMeasure();
				_contentSizeChangedDuringLayout = true;
			}
			base.OnLayoutContentChanged();
		}

		protected override void OnTouch(Touch touch)
		{
			// Any touch-down stops a fling or animated scroll straight away so the new touch takes
			// over.
			if (touch.State == TouchState.Down)
			{
				CancelScrollAnimations();
			}

			// Edge scrolling is created only on a primary touch-down and drops itself when its
			// gesture finishes.
			if (touch.IsPrimary && touch.State == TouchState.Down && !touch.Flags.HasFlag(TouchFlags.NoEdgeScroll))
			{
				if (_gestureEdgeScroll == null)
				{
					_gestureEdgeScroll = new GestureEdgeScroll(this);
					_gestureEdgeScroll.Scroll = (dx, dy) =>
					{
						if (_horizontalScrollbar.Required)
							_horizontalScrollbar.Position += dx;
						if (_verticalScrollbar.Required)
							_verticalScrollbar.Position += dy;
						PositionContentFromScrollbars();
					};
					_gestureEdgeScroll.Finished = t =>
					{
						_gestureEdgeScroll = null;
					};
				}
			}
			_gestureEdgeScroll?.Update(touch);

			if (_gesturePanZoom == null)
			{
				_gesturePanZoom = new GesturePanZoom(this);
				_gesturePanZoom.Started = () =>
				{
				};
				// The pan/zoom gesture counts as a user scroll only once detected; Flick calls the
				// matching DidFinishScrolling.
				_gesturePanZoom.Detected = () =>
				{
					WillStartScrolling(true);
				};

				_gesturePanZoom.Pan = (a) =>
				{
					TouchPan(a);
				};
				_gesturePanZoom.Zoom = (a, b) =>
				{
					TouchZoom(a, b);
				};
				_gesturePanZoom.Flick = (vel) =>
				{
					FinishTouchPanZoom(vel);
					DidFinishScrolling(true);
				};
				_gesturePanZoom.GetViewPoint = (Touch t) =>
				{
					return t.ViewPoint(_contentView);
				};
			}
			if (_gesturePanZoom != null)
			{
				// Settings are copied on every touch so changes to EnableZoom or MousePanKey apply
				// to the next touch.
				_gesturePanZoom.EnableZoom = EnableZoom;
				_gesturePanZoom.MousePanKey = MousePanKey;
				_gesturePanZoom.Update(touch);
			}

			base.OnTouch(touch);
		}

		public void DisableAutoScroll(bool disable)
		{
			if (disable)
			{
				_disableAutoScroll++;
			}
			else
			{
				// Calls must be paired; releasing more times than disabling throws rather than
				// letting the count go below zero.
				if (_disableAutoScroll == 0)
					throw new InvalidOperationException();
				_disableAutoScroll--;
			}
		}

		protected override bool OnEnsureVisible(View view, Rectangle r)
		{
			// While a gesture or an auto-scroll disable is in effect the request is swallowed, so
			// focus changes cannot move the content under the user's finger.
			if (_gestureEdgeScroll != null && _gestureEdgeScroll.IsActive)
				return true;

			if (_gesturePanZoom != null && _gesturePanZoom.IsDetected)
				return true;

			if (_disableAutoScroll != 0)
				return true;

			ContentView.AdjustContentOffsetToShowRect(view.ConvertCoordsTo(ContentView, r));
			return true;
		}


        /// <summary>
        /// 子視圖獲得焦點
        /// </summary>
        /// <param name="view"></param>
		protected override void OnChildFocus(View view)
		{
			// Focus on the content view itself never scrolls; only its descendants are brought
			// into view.
			if (view != _contentView && KeepFocusVisible)
			{
				view.EnsureVisible();
			}
			base.OnChildFocus(view);
		}

		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new AutomationScrollView(this);
		}

		class AutomationScrollView : AutomationPeerView<ScrollView>, IAutomationPatternScroll
		{
			public AutomationScrollView(ScrollView owner) : base(owner)
			{
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.Custom;
			}

			protected override bool GetIsContent()
			{
				return false;
			}

			protected override bool GetIsControl()
			{
				return true;
			}

			IAutomationPatternScrollbar IAutomationPatternScroll.GetHorizontalScroller()
			{
				return Owner?.HorizontalScrollbar.AutomationPeer as IAutomationPatternScrollbar;
			}

			IAutomationPatternScrollbar IAutomationPatternScroll.GetVerticalScroller()
			{
				return Owner?.VerticalScrollbar.AutomationPeer as IAutomationPatternScrollbar;
			}
		}

		public override string OnGetClassName()
		{
			return "ScrollView";
		}

	}   // class ScrollView


	/// <summary>
	/// A temporary disabling of ScrollView's automatic EnsureVisible on
	/// keyboard based focus change.
	/// </summary>
	class DisableAutoScroll : IDisposable
	{
		ScrollView _scrollView;
		public DisableAutoScroll(View view)
		{
			// Attaches to the nearest ScrollView above the view; if there is none, both
			// construction and Dispose do nothing.
			_scrollView = view.SuperviewOfType<ScrollView>();
			if (_scrollView != null)
			{
				_scrollView.DisableAutoScroll(true);
			}
		}
		public void Dispose()
		{
			if (_scrollView != null)
			{
				_scrollView.DisableAutoScroll(false);
			}
		}
	}
}
