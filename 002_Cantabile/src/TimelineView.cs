/*
 * Draws a timeline through a replaceable draw session, clipped at the tempo map's end. Arrow,
 * page, Home and End keys scroll the enclosing TimelineView2. Pointer drags select a time range,
 * converting X through the host and snapping it. A touch long-press drag opens a menu, an Alt-drag
 * sets the loop and a Z-drag sets the visible range. A translucent overlay shows the range while
 * dragging.
 */
using System;
using Topten.GuiKit;

internal sealed class TimelineView : View
{
	/// <summary>
	/// Binds a touch to the view so a finished drag can route its range to the menu, the loop or
	/// the visible range.
	/// </summary>
	private sealed class TouchContext
	{
		public TimelineView owner;

		public Touch touch;

		internal void HandleLongTap(long startTime, long endTime)
		{
			owner.ShowRangeMenu(touch, startTime, endTime);
		}

		internal void HandleAltDrag(long startTime, long endTime)
		{
			owner.host.SetLoopRange(startTime, endTime, true);
		}

		internal void HandleZDrag(long startTime, long endTime)
		{
			owner.host.SetVisibleRange(startTime, endTime, true);
		}
	}

	private sealed class SelectionOverlay : View
	{
		public SelectionOverlay()
		{
			base.Background = Color.Green.WithAlpha(0.3f);
			base.RenderMode = RenderMode.Composited;
		}

		/// <summary>
		/// Returning null lets pointer input pass through the overlay to the timeline.
		/// </summary>
		public override View HitTest(PointerKind pk, VectorI vector, bool full_test)
		{
			return null;
		}
	}

	/// <summary>
	/// Holds the snapped start and current times of one drag plus the callback that receives the
	/// final range.
	/// </summary>
	private sealed class DragContext
	{
		public TimelineView owner;

		public Touch touch;

		public long currentValue;

		public long startValue;

		public Action<long, long> onRangeSelected;

		internal void OnDragStart(Touch t)
		{
			if (t.Kind == TouchKind.Touch)
			{
				owner.ViewHost.ShowTapOverlay(touch);
			}
		}

		internal void OnDragContinue(Touch _)
		{
			// Converts the pointer's X to a snapped time and redraws the overlay. Once the range
			// is non-empty the tap overlay is hidden.
			currentValue = owner.host.SnapPosition(owner.host.PixelToTime(touch.ViewPoint(owner).X));
			owner.UpdateSelection(startValue, currentValue);
			if (startValue != currentValue)
			{
				owner.ViewHost.ShowTapOverlay(null);
			}
		}

		internal void OnDragRelease(Touch _)
		{
			// Zero-length ranges are not reported, and the callback always gets the smaller time
			// first. For example, starting at 480 and dragging back to 120 reports (120, 480).
			if (startValue != currentValue)
			{
				onRangeSelected.Invoke(Math.Min(startValue, currentValue), Math.Max(startValue, currentValue));
			}
		}

		internal void OnDragFinished(Touch _)
		{
			// Clearing the gesture lets the next primary press start a new one; equal times remove
			// the overlay.
			owner.gesture = null;
			owner.UpdateSelection(0L, 0L);
		}
	}

	private class ThemeData
	{
		public IColor Color = Topten.GuiKit.Color.FromARGB(267386880u);
	}

	private IDrawSession drawSession;

	private TimelineView2 host;

	private Gesture gesture;

	private View selectionOverlay;

	private ThemeData theme;

	public TimelineView(TimelineView2 hostView)
	{
		host = hostView;
		base.ThemeClass = StringDecoder.GetString(1409906007);
		Height = AutoSize.FillParent;
		Width = AutoSize.FillParent;
		base.TakesFocus = true;
		base.RenderMode = RenderMode.Rasterized;
	}

	public IDrawSession GetLayer()
	{
		return drawSession;
	}

	/// <summary>
	/// The old session gets Invalidate through RunInBackground before it is disposed. The new one
	/// gets it through RunInContext, and the view then redraws.
	/// </summary>
	public void SetLayer(IDrawSession value)
	{
		if (drawSession != null)
		{
			drawSession.RunInBackground(base.Invalidate);
			drawSession.Dispose();
		}
		drawSession = value;
		if (drawSession != null)
		{
			drawSession.RunInContext(base.Invalidate);
		}
		Invalidate();
	}

	protected override void OnDraw(DrawingContext dc)
	{
		base.OnDraw(dc);
		if (drawSession == null)
		{
			return;
		}
		// Drawing stops at the pixel where the tempo map ends. For example, with the end at 800
		// px, visible 600–1000 draws 600–800 and visible 900–1200 draws nothing. The time range
		// passed is taken from the clipped bounds.
		long totalLength = host.GetTempoMap().GetTotalLength();
		double endPixel = host.TimeToPixel(totalLength);
		Rectangle visibleBounds = base.VisibleBounds;
		if (!(visibleBounds.Left > endPixel))
		{
			if (visibleBounds.Right > endPixel)
			{
				visibleBounds.Right = endPixel;
			}
			drawSession.Draw(dc, theme.Color, visibleBounds, host.PixelToTime(visibleBounds.Left), host.PixelToTime(visibleBounds.Right), base.StateFocused);
		}
	}

	protected override void OnFocusPresenceChanged()
	{
		base.OnFocusPresenceChanged();
		Invalidate();
	}

	protected override void OnKey(Key key)
	{
		if (key.IsPress)
		{
			// Arrows scroll a tenth of the visible width, or a fiftieth with Shift; Page keys
			// scroll a full width. Every key still reaches base.OnKey.
			switch (key.KeyCode)
			{
			case KeyCode.Left:
				if (Topten.GuiKit.Keyboard.IsKeyPressed(KeyCode.Shift))
				{
					ScrollBy((0.0 - base.VisibleBounds.Width) / 50.0);
				}
				else
				{
					ScrollBy((0.0 - base.VisibleBounds.Width) / 10.0);
				}
				break;
			case KeyCode.Right:
				if (Topten.GuiKit.Keyboard.IsKeyPressed(KeyCode.Shift))
				{
					ScrollBy(base.VisibleBounds.Width / 50.0);
				}
				else
				{
					ScrollBy(base.VisibleBounds.Width / 10.0);
				}
				break;
			case KeyCode.PageUp:
				ScrollBy(0.0 - base.VisibleBounds.Width);
				break;
			case KeyCode.PageDown:
				ScrollBy(base.VisibleBounds.Width);
				break;
			case KeyCode.Home:
				ScrollTo(0.0);
				break;
			case KeyCode.End:
				// Content width plus insets minus visible width is the position at which the right
				// edge is in view.
				ScrollTo(base.ContentSize.Width + base.ContentInsets.Width - base.VisibleBounds.Width);
				break;
			}
		}
		base.OnKey(key);
	}

	protected override bool OnEnsureVisible(View viewChild, Rectangle visibleRect)
	{
		return true;
	}

	protected override void OnTouch(Touch touch)
	{
		TouchContext context = new TouchContext();
		context.owner = this;
		context.touch = touch;
		base.OnTouch(context.touch);
		// Only a primary press with no gesture in progress can start one; other touches just feed
		// the current gesture.
		if (context.touch.State == TouchState.Down && context.touch.IsPrimary && gesture == null)
		{
			if (context.touch.Kind == TouchKind.Touch)
			{
				gesture = CreateDragGesture(context.touch, context.HandleLongTap);
			}
			else if (Topten.GuiKit.Keyboard.IsKeyPressed(KeyCode.Alt))
			{
				gesture = CreateDragGesture(context.touch, context.HandleAltDrag);
			}
			else if (Topten.GuiKit.Keyboard.IsKeyPressed('Z'))
			{
				gesture = CreateDragGesture(context.touch, context.HandleZDrag);
			}
			else
			{
				// A press without a modifier commits the host's hover position and ends the touch
				// at once, so no drag starts.
				host.CommitHoverPosition();
				context.touch.Update(TouchState.Up);
				TakeFocus(true);
			}
		}
		// The creating press is passed to the new gesture too, so it sees the start of the drag.
		gesture?.Update(context.touch);
	}

	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		theme = GetThemeClass<ThemeData>();
	}

	/// <summary>
	/// The offset is the negative of the scroll position: with X at -100, a delta of 50 gives -150.
	/// </summary>
	private void ScrollBy(double delta)
	{
		TimelineView2 timeline = SuperviewOfType<TimelineView2>();
		timeline.ContentOffset = new Vector(timeline.ContentOffset.X - delta, timeline.ContentOffset.Y);
	}

	private void ScrollTo(double x)
	{
		TimelineView2 timeline = SuperviewOfType<TimelineView2>();
		timeline.ContentOffset = new Vector(0.0 - x, timeline.ContentOffset.Y);
	}

	private GestureDrag CreateDragGesture(Touch touch, Action<long, long> updateRange)
	{
		DragContext context = new DragContext();
		context.owner = this;
		context.touch = touch;
		context.onRangeSelected = updateRange;
		TakeFocus(true);
		// The start time is snapped the same way as later positions, so equal positions mean an
		// empty range.
		context.startValue = host.SnapPosition(host.PixelToTime(context.touch.ViewPoint(this).X));
		context.currentValue = context.startValue;
		if (context.touch.Kind != TouchKind.Touch)
		{
			SetCursor(CursorKind.ResizeLeftRight);
		}
		GestureDrag gestureDrag = new GestureDrag(this);
		// Touch drags begin only after a long tap and take capture; mouse drags begin at once with
		// a resize cursor.
		gestureDrag.StartOnLongTap = context.touch.Kind == TouchKind.Touch;
		gestureDrag.TakeCapture = context.touch.Kind == TouchKind.Touch;
		gestureDrag.StartDrag = context.OnDragStart;
		gestureDrag.ContinueDrag = context.OnDragContinue;
		gestureDrag.ReleaseDrag = context.OnDragRelease;
		gestureDrag.Finished = context.OnDragFinished;
		return gestureDrag;
	}

	private void ShowRangeMenu(Touch touch, long startTime, long endTime)
	{
		// Copies taken for the menu delegates, which run after this method returns.
		long capturedStartTime = startTime;
		long capturedEndTime = endTime;
		Menu curMenu = new Menu(null)
		{
			InitItems = new MenuItem[2]
			{
				new MenuItem(StringDecoder.GetString(1409977455))
				{
					Clicked = delegate
					{
						host.SetVisibleRange(capturedStartTime, capturedEndTime, true);
					}
				},
				new MenuItem(StringDecoder.GetString(1409906016))
				{
					Clicked = delegate
					{
						host.SetLoopRange(capturedStartTime, capturedEndTime, true);
					}
				}
			}
		};
		TrackPopupMenu(curMenu, touch.ViewPoint(this), touch.PointerKind);
	}

	private void UpdateSelection(long startTime, long endTime)
	{
		// Equal times remove the overlay. Otherwise it is created once at the front of SubViews,
		// ordered so start is smaller, and sized to the full visible height.
		if (startTime == endTime)
		{
			if (selectionOverlay != null)
			{
				selectionOverlay.RemoveFromSuperview();
				selectionOverlay = null;
			}
			return;
		}
		if (selectionOverlay == null)
		{
			selectionOverlay = new SelectionOverlay();
			base.SubViews.Insert(0, selectionOverlay);
		}
		if (endTime < startTime)
		{
			long oldStartTime = startTime;
			startTime = endTime;
			endTime = oldStartTime;
		}
		selectionOverlay.Frame = Rectangle.FromCoords(host.TimeToPixel(startTime), base.VisibleBounds.Top, host.TimeToPixel(endTime), base.VisibleBounds.Bottom);
	}
}
