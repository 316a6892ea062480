/*
 * Implements a themed scroll bar that maps a position within a range onto a track and a
 * proportional thumb, in either orientation. Range and requested page size go through
 * CheckAndInvalidate, which caps the effective page size at the range and clamps the position
 * before repainting. Pointer presses are hit-tested into page or thumb actions. Paging runs an
 * auto-repeating tap gesture, and thumb dragging runs a drag gesture that turns pixel offsets back
 * into positions; both clear the single active gesture when they finish. SetScrollPosition clamps,
 * stores and fires PositionChanged, and an automation peer exposes the same state through
 * range-value and scroll bar patterns.
 */
using Topten.GuiKit.Translation;

namespace Topten.GuiKit
{
    public class Scrollbar : View
    {
        /// <summary>
        /// Buttons on the scroll bar
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// None is what hit testing returns for points beyond the bar's cross-axis edges;
            /// WheelUp and WheelDown are never produced by hit testing here and arrive only through
            /// InvokeScrollAction.
            /// </summary>
            None,
            Thumb,
            PageUp,
            LineUp,
            PageDown,
            LineDown,
            WheelUp,
            WheelDown
        }

        /// <summary>
        /// Starts with the built-in defaults so drawing has drawables before OnLoadTheme replaces
        /// this with the theme's values.
        /// </summary>
        ThemeData _themeData = new ThemeData();

        public Scrollbar(Orientation orientation)
        {
            ThemeClass = "ScrollBar";
            RenderMode = RenderMode.Direct;
            Width = DimMath.FillWidth;
            Height = DimMath.FillWidth;

            _orientation = orientation;
            // With range, page size and position all zero, Required is false, so only the track is
            // drawn and presses are ignored until a range larger than the page size arrives.
            _range = 0;
            _pageSize = 0;
            _position = 0;
        }

        /// <summary>
        /// Gets the orientation of the scroll bar
        /// </summary>
        public Orientation Orientation => _orientation;

        /// <summary>
        /// Get or sets the current scroll position
        /// </summary>
        public double Position
        {
            get => _position;
            set
            {
                // This setter only repaints; unlike SetScrollPosition it does not fire
                // PositionChanged, so listeners are not told about changes made here.
                if (_position != value)
                {
                    _position = value;
                    // With overscroll allowed the value is stored unclamped, so IsOverscrolled can
                    // become true; a later Range or PageSize change still runs CheckAndInvalidate,
                    // which pulls the position back into range.
                    if (AllowOverscroll)
                        Invalidate();
                    else
                        CheckAndInvalidate();
                }
            }
        }

        /// <summary>
        /// True to allow scrolling outside the range 
        /// </summary>
        public bool AllowOverscroll { get; set; }

        /// <summary>
        /// Gets a bool that indicates if current scroll position is outside the range
        /// </summary>
        public bool IsOverscrolled => _position < 0 || _position > MaxPosition;

        /// <summary>
        /// Get or sets the scroll range
        /// </summary>
        public double Range
        {
            get => _range;

            set
            {
                if (_range != value)
                {
                    _range = value;
                    CheckAndInvalidate();
                }
            }
        }

        /// <summary>
        /// Get or sets the viewable page size
        /// </summary>
        public double PageSize
        {
            get => _pageSize;

            set
            {
                // The comparison is against the requested size, not the effective one the getter
                // returns: with a range of 100, setting 150 stores 150 as requested while PageSize
                // reads back 100, and setting 150 again does nothing.
                if (_requestedPageSize != value)
                {
                    _requestedPageSize = value;
                    CheckAndInvalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount to scroll when clicking on the scroll bar
        /// up/down/left/right buttons.
        /// </summary>
        public double LineSize
        {
            get
            {
                // Zero means no explicit line size, so one twentieth of the effective page size is
                // used; a page of 400 gives 20.
                if (_lineSize != 0)
                    return _lineSize;
                return _pageSize / 20;
            }
            set => _lineSize = value;
        }

        /// <summary>
        /// Sets the range and page size together.
        /// </summary>
        public void SetRangeAndPageSize(double range, double pageSize)
        {
            // Applying both before one clamp avoids losing the position to an intermediate state:
            // with range 1000, page 100 and position 800, setting a page of 1500 first caps it at
            // 1000 and drops the position to 0, while setting range 2000 and page 1500 together
            // clamps the position only to 500.
            if (_range != range || _requestedPageSize != pageSize)
            {
                _range = range;
                _requestedPageSize = pageSize;
                CheckAndInvalidate();
            }
        }

        /// <summary>
        /// Returns if the scroll bar is required (ie: is the page size less than the
        /// range, meaning we need to scroll to see the entire range)
        /// </summary>
        public bool Required => _pageSize < _range;

        /// <summary>
        /// True to use a continuous scroller
        /// </summary>
        public bool InfiniteScroll { get; set; }

        /// <summary>
        /// Constrains a dimension of the scroll position
        /// </summary>
        public double ConstrainPosition(double position)
        {
            // For a range of 1000 and a page of 200, a position of 900 becomes 800 and -5 becomes
            // 0; InfiniteScroll skips only the upper limit, and the lower limit is applied last so
            // it wins if the range is smaller than the page.
            if (!InfiniteScroll && position >= _range - _pageSize)
                position = _range - _pageSize;
            if (position < 0)
                position = 0;
            return position;
        }

        /// <summary>
        /// Returns the maximum allowable scroll position
        /// </summary>
        public double MaxPosition
        {
            get
            {
                // Once CheckAndInvalidate has capped the page size at the range this is zero or
                // more, and it is zero when everything fits.
                return _range-_pageSize;
            }
        }

        /// <summary>
        /// Sets the scroll position and fires the PositionChanged event if it changed
        /// </summary>
        /// <param name="value">The new position</param>
        /// <param name="fire">Currently ignored</param>
        public void SetScrollPosition(double value, bool fire = true)
        {
            // Make sure allowed
            if (value < 0)
                value = 0;
            // Unlike ConstrainPosition, this upper clamp applies regardless of InfiniteScroll and
            // AllowOverscroll, so scrolling by clicks, drags and automation never goes past
            // MaxPosition.
            if (value >= _range - _pageSize)
                value = _range - _pageSize;

            // Save
            if (_position == value)
                return;

            _position = value;

            // Mark dirty and notify controls of change
            Invalidate();
            // The repaint is requested before listeners run, and both are skipped when clamping
            // leaves the value unchanged, such as a line-up action already at 0.
            OnPositionChanged();
        }

        /// <summary>
        /// Invokes a button action as if the user clicked the scroll bar
        /// </summary>
        public void InvokeScrollAction(Action action)
        {
            // Goes through the same dispatch as pointer presses, and is the only route in this
            // class for wheel actions.
            OnScrollButton(action);
        }

        /// <summary>
        /// Called to notify listeners that the current position has changed.
        /// </summary>
        protected virtual void OnPositionChanged()
        {
            PositionChanged?.Invoke();
        }

        /// <summary>
        /// Called to notify listeners that the position is changing due to a user action (eg: dragging the thumb)
        /// </summary>
        protected virtual void OnScrollStarted(PointerKind pointerKind)
        {
            ScrollStarted?.Invoke(pointerKind);
        }

        /// <summary>
        /// Called to notify listeners that a scroll operation is finished
        /// </summary>
        protected virtual void OnScrollFinished(PointerKind pointerKind)
        {
            ScrollFinished?.Invoke(pointerKind);
        }

        /// <summary>
        /// An event that's fired after the scrollers position has changed
        /// </summary>
        public System.Action PositionChanged;

        /// <summary>
        /// An event that's fired when the user starts changing the scroll position (eg: by dragging the thumb).
        /// </summary>
        public System.Action<PointerKind> ScrollStarted;

        /// <summary>
        /// An event that's fired after the user has release the thumb after changing scroll position.
        /// </summary>
        public System.Action<PointerKind> ScrollFinished;

        protected override void OnDraw(DrawingContext ctx)
        {
            if (_orientation == Orientation.Vertical)
            {
                // The track fills the whole visible bounds; the thumb is drawn only when the page
                // is smaller than the range.
                ctx.DrawDrawable(_themeData.VerticalTrack, VisibleBounds);
                if (Required)
                    ctx.DrawDrawable(_themeData.VerticalThumb, new Rectangle(VisibleBounds.Left, ThumbTop, VisibleBounds.Width, ThumbHeight));
            }
            else
            {
                ctx.DrawDrawable(_themeData.HorizontalTrack, VisibleBounds);
                if (Required)
                    ctx.DrawDrawable(_themeData.HorizontalThumb, new Rectangle(ThumbLeft, VisibleBounds.Top, ThumbWidth, VisibleBounds.Height));
            }
        }

        private double TrackTop => 0;
        private double TrackBottom => VisibleBounds.Height;

        private void CalculateVerticalThumb(out double top, out double height)
        {
            // The thumb length is the track length scaled by the visible fraction: a 300 pixel
            // track with range 1000 and page 200 gives 60.
            height = (TrackBottom - TrackTop) * _pageSize / _range;
            double minThumbSize = _minThumbSize;
            if (height < minThumbSize)
                height = minThumbSize;

            // When range and page are within 0.01 there is nothing to scroll, so the thumb fills
            // the track, which also avoids dividing by a near-zero span below.
            if (_range - _pageSize < 0.01)
            {
                top = TrackTop;
                height = TrackBottom - TrackTop;
            }
            else
            {
                // The thumb travels over the track length minus its own length: continuing the
                // example, position 400 of a maximum of 800 gives a top of 240 * 400 / 800 = 120.
                top = TrackTop + (TrackBottom - TrackTop - height) * _position / (_range - _pageSize);

                // A negative overscrolled position shrinks the thumb rather than moving it off the
                // track: position -100 gives a top of -30, so the thumb is cut to 30 and placed at
                // the top, then raised back to the minimum if needed.
                if (top < TrackTop)
                {
                    height -= (TrackTop - top);
                    top = TrackTop;
                    if (height < minThumbSize)
                        height = minThumbSize;
                }

                // Overscroll past the end shortens the thumb the same way; if that would go below
                // the minimum, the minimum-length thumb is pinned against the bottom edge.
                if (top + height > TrackBottom)
                {
                    height -= (top + height - TrackBottom);
                    if (height < minThumbSize)
                    {
                        height = minThumbSize;
                        top = TrackBottom - height;
                    }
                }
            }
        }

        private double ThumbTop
        {
            get
            {
                double top, height;
                // ThumbTop and ThumbHeight each rerun the whole calculation, so a caller using
                // both computes it twice.
                CalculateVerticalThumb(out top, out height);
                return top;
            }
        }

        private double ThumbHeight
        {
            get
            {
                double top, height;
                CalculateVerticalThumb(out top, out height);
                return height;
            }
        }

        private double TrackLeft => 0;
        private double TrackRight => VisibleBounds.Width;

        private void CalculateHorizontalThumb(out double left, out double width)
        {
            // Mirrors the vertical calculation along the X axis, with the same minimum-size,
            // full-track and overscroll rules.
            width = (TrackRight - TrackLeft) * _pageSize / _range;
            double minThumbSize = _minThumbSize;
            if (width < minThumbSize)
                width = minThumbSize;

            if (_range - _pageSize < 0.01)
            {
                left = TrackLeft;
                width = TrackRight - TrackLeft;
            }
            else
            {
                left = TrackLeft + (TrackRight - TrackLeft - width) * _position / (_range - _pageSize);

                if (left < TrackLeft)
                {
                    width -= (TrackLeft - left);
                    left = TrackLeft;
                    if (width < minThumbSize)
                        width = minThumbSize;
                }

                if (left + width > TrackRight)
                {
                    width -= (left + width - TrackRight);
                    if (width < minThumbSize)
                    {
                        width = minThumbSize;
                        left = TrackRight - width;
                    }
                }
            }
        }

        private double ThumbLeft
        {
            get
            {
                double left, width;
                CalculateHorizontalThumb(out left, out width);
                return left;
            }
        }

        private double ThumbWidth
        {
            get
            {
                double left, width;
                CalculateHorizontalThumb(out left, out width);
                return width;
            }
        }


        /// <summary>
        /// Only one gesture runs at a time, and only a primary press from a non-touch pointer
        /// starts one; HitTest also keeps touch pointers from targeting this view.
        /// </summary>
        protected override void OnTouch(Touch touch)
        {
            // Not required?
            if (!Required)
                return;

            // Already pressed??
            if (_currentGesture!=null)
                return;

            // Not touch
            if (touch.State != TouchState.Down || touch.IsPrimary == false || touch.Kind == TouchKind.Touch)
            {
                return;
            }

            // The press point is converted into this view's coordinates so it can be compared
            // against the track and thumb extents.
            var buttonPressed = HitTestButton(touch.ViewPoint(this));

            // Light it?
            SetPressedButton(buttonPressed);

            // Repeating button?
            if (buttonPressed!=Action.None && buttonPressed!=Action.Thumb)
            {
                // Page and line presses repeat while held; each repeat re-tests the pointer, so
                // paging stops once the thumb has moved past the pointer or the pointer leaves
                // that area.
                _currentGesture = new GestureTap(this)
                {
                    AutoRepeat = true,
                    Click = t =>
                    {
                        if (HitTestButton(t.ViewPoint(this)) == buttonPressed)
                            OnScrollButton(buttonPressed);
                    },
                    Finished = t =>
                    {
                        // Clearing the gesture here is what lets the next press start a new one.
                        SetPressedButton(Action.None);
                        _currentGesture = null;
                    }
                };
            }

            // Drag the thumb!
            if (buttonPressed == Action.Thumb)
            {
                _currentGesture = new GestureDrag(this)
                {
                    TakeCapture = true,
                    StartDrag = t =>
                    {
                        OnScrollStarted(t.PointerKind);
                        // Records the thumb's leading edge at drag start, so later moves are
                        // applied as offsets from where the thumb was rather than snapping its
                        // edge to the pointer.
                        _thumbPosClick = _orientation == Orientation.Vertical ? ThumbTop : ThumbLeft;
                    },
                    ContinueDrag = t =>
                    {
                        // The gesture may already have been cleared or replaced, in which case the
                        // move is ignored.
                        var g = _currentGesture as GestureDrag;
                        if (g == null)
                            return;

                        // The pixel offset is scaled by the ratio of scroll span to free track:
                        // with the thumb at 120 on a 300 pixel track, a 60 pixel thumb and a
                        // maximum of 800, dragging 60 pixels down gives (120 + 60) * 800 / 240 =
                        // 600.
                        if (_orientation == Orientation.Vertical)
                        {
                            // Get thumb info
                            CalculateVerticalThumb(out var top, out var height);

                            // Calculate new position
                            var pos = (_thumbPosClick + t.ViewPoint(this).Y - g.StartViewPoint.Y - TrackTop) * (_range - _pageSize) / (TrackBottom - TrackTop - height);

                            // Adjust
                            SetScrollPosition(pos, true);
                        }
                        else
                        {
                            // Get thumb info
                            CalculateHorizontalThumb(out var left, out var width);

                            // Calculate new position
                            var pos = (_thumbPosClick + t.ViewPoint(this).X - g.StartViewPoint.X - TrackLeft) * (_range - _pageSize) / (TrackRight - TrackLeft - width);

                            // Adjust
                            SetScrollPosition(pos, true);
                        }
                    },
                    Finished = t =>
                    {
                        // Ends the drag by clearing the pressed state, notifying ScrollFinished
                        // and freeing the gesture slot for the next press.
                        SetPressedButton(Action.None);
                        OnScrollFinished(t.PointerKind);
                        _currentGesture = null;
                    }
                };
            }
            // Feeds the initial press to the newly created gesture; a None hit creates no gesture,
            // so nothing happens.
            _currentGesture?.Update(touch);
        }

        public override View HitTest(PointerKind pointerKind, VectorI point, bool excludeDisabled)
        {
            // Touch pointers never hit this view, which matches OnTouch ignoring touch presses.
            if (pointerKind == PointerKind.Touch)
                return null;
            return base.HitTest(pointerKind, point, excludeDisabled);
        }




        void CheckAndInvalidate()
        {
            // Recomputes the effective page size from the requested one each time, capped at the
            // range, then clamps the position; a range of 100 with a requested page of 150 yields
            // a page of 100 and a maximum position of 0.
            _pageSize = _requestedPageSize;
            if (_pageSize >= _range)
                _pageSize = _range;
            _position = ConstrainPosition(_position);
            Invalidate();
        }


        /// <summary>
        /// For a vertical bar with the thumb spanning 120 to 180, a point at Y 50 is PageUp, 150 is
        /// Thumb and 200 is PageDown; since the track spans the full view, LineUp and LineDown come
        /// only from points beyond its ends.
        /// </summary>
        private Action HitTestButton(Vector pt)
        {
            if (_orientation == Orientation.Vertical)
            {
                if (pt.X < 0 || pt.X > VisibleBounds.Width)
                    return Action.None;
                if (pt.Y < TrackTop)
                    return Action.LineUp;
                if (pt.Y > TrackBottom)
                    return Action.LineDown;
                if (pt.Y < ThumbTop)
                    return Action.PageUp;
                if (pt.Y >= ThumbTop + ThumbHeight)
                    return Action.PageDown;
                return Action.Thumb;
            }
            else
            {
                if (pt.Y < 0 || pt.Y > VisibleBounds.Height)
                    return Action.None;
                if (pt.X < TrackLeft)
                    return Action.LineUp;
                if (pt.X > TrackRight)
                    return Action.LineDown;
                if (pt.X < ThumbLeft)
                    return Action.PageUp;
                if (pt.X >= ThumbLeft + ThumbWidth)
                    return Action.PageDown;
                return Action.Thumb;
            }
        }


        private void SetPressedButton(Action button)
        {
            if (_pressedButton == button)
                return;

            // A repaint is requested only when the old or new state is a line button; switching
            // between other states just records it.
            if (_pressedButton == Action.LineUp || _pressedButton == Action.LineDown ||
                 button == Action.LineUp || button == Action.LineDown)
            {
                _pressedButton = button;
                Invalidate();
            }
            else
                _pressedButton = button;
        }

        /// <summary>
        /// None and Thumb have no effect here; every other action moves through SetScrollPosition,
        /// so results are clamped and PositionChanged fires.
        /// </summary>
        private void OnScrollButton(Action button)
        {
            switch (button)
            {
                case Action.LineUp:
                    SetScrollPosition(_position - LineSize);
                    break;

                case Action.LineDown:
                    SetScrollPosition(_position + LineSize);
                    break;

                case Action.WheelUp:
                case Action.WheelDown:
                    {
                        // To match windows 7 behaviour
                        int tickCount = System.Environment.TickCount;
                        // Faster wheel ticks scroll further: the gap since the last tick is
                        // clamped to 15 to 300 milliseconds and 1200 is divided by it, so 100 ms
                        // gives 12, 15 ms gives 80 and 300 ms gives 4.
                        int timeSinceLast = tickCount - _tickLastWheel;
                        _tickLastWheel = tickCount;
                        if (timeSinceLast < 15)
                            timeSinceLast = 15;
                        if (timeSinceLast > 300)
                            timeSinceLast = 300;
                        int nNumlines = 1200 / timeSinceLast;

                        // The computed count is added straight to the position in scroll units,
                        // without being multiplied by LineSize.
                        SetScrollPosition(_position + (nNumlines * (button == Action.WheelUp ? -1 : 1)));
                        break;
                    }

                case Action.PageUp:
                    // Paging moves by the effective page size, so a page of 200 from position 700
                    // with a maximum of 800 lands at 800.
                    SetScrollPosition(_position - _pageSize);
                    break;

                case Action.PageDown:
                    SetScrollPosition(_position + _pageSize);
                    break;
            }

        }

        protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            // Only the cross-axis thickness is measured, converted to pixels for the current
            // scale; the main axis reports int.MaxValue.
            if (Orientation == Orientation.Vertical)
                return new SizeI(dpi.ToPixels(_trackThickness), int.MaxValue);
            else
                return new SizeI(int.MaxValue, dpi.ToPixels(_trackThickness));

        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();

            _themeData = GetThemeClass<ThemeData>();

            // Get pixel sizes for settings set to zero
            if (_themeData.TrackThickness == 0)
            {
                // A theme thickness of zero means take it from the track drawable's point size
                // across the bar, or 15 when the drawable has no size.
                if (_orientation == Orientation.Vertical)
                    _trackThickness = _themeData.VerticalTrack?.PointSize?.Width ?? 15;
                else
                    _trackThickness = _themeData.HorizontalTrack?.PointSize?.Height ?? 15;
            }
            else
            {
                _trackThickness = _themeData.TrackThickness;
            }

            // The minimum thumb length follows the same rule, using the thumb drawable's size
            // along the bar.
            if (_themeData.MinThumbSize == 0)
            {
                if (_orientation == Orientation.Vertical)
                    _minThumbSize = _themeData.VerticalThumb?.PointSize?.Height ?? 15;
                else
                    _minThumbSize = _themeData.HorizontalThumb?.PointSize?.Width ?? 15;
            }
            else
            {
                _minThumbSize = _themeData.MinThumbSize;
            }
        }




        class ThemeData
        {
            public IDrawable VerticalTrack = Color.Black;
            public IDrawable VerticalThumb = Color.Gray;
            public IDrawable HorizontalTrack = Color.Black;
            public IDrawable HorizontalThumb = Color.Gray;
            public double TrackThickness = 13;
            public double MinThumbSize = 13;
        }



        private Orientation _orientation;
        private double _position;
        private double _range;
        private double _lineSize;
        /// <summary>
        /// This is the effective page size, capped at the range, which CheckAndInvalidate derives
        /// from _requestedPageSize.
        /// </summary>
        private double _pageSize;
        private double _requestedPageSize;
        private double _trackThickness;
        private double _minThumbSize;
        private Action _pressedButton;
        /// <summary>
        /// Tick count of the previous wheel action, used to measure the gap between wheel ticks.
        /// </summary>
        private int _tickLastWheel = 0;
        private double _thumbPosClick;
        /// <summary>
        /// The one active pointer gesture, null when no press is in progress; OnTouch ignores new
        /// presses while it is set.
        /// </summary>
        private Gesture _currentGesture;

        class AutomationScrollBar : AutomationPeerView<Scrollbar>, IAutomationPatternRangeValue, IAutomationPatternScrollbar
        {
            public AutomationScrollBar(Scrollbar owner) : base(owner)
            {
            }

            protected override AutomationControlType GetControlType()
            {
                return AutomationControlType.ScrollBar;
            }

            protected override string GetName()
            {
                // Falls back to an untranslated orientation word when no name is set.
                return Owner.Name ?? (Owner?.Orientation == Orientation.Vertical ? "Vertical" : "Horizontal");
            }

            protected override bool GetIsContent()
            {
                return false;
            }

            protected override bool GetIsControl()
            {
                return true;
            }

            bool IAutomationPatternRangeValue.GetIsReadOnly()
            {
                return false;
            }

            double IAutomationPatternRangeValue.GetLargeChange()
            {
                // Large and small changes report the effective page size and the line size.
                return Owner?.PageSize ?? 0;
            }

            double IAutomationPatternRangeValue.GetSmallChange()
            {
                return Owner?.LineSize ?? 0;
            }

            double IAutomationPatternRangeValue.GetMaximum()
            {
                // The reported maximum is MaxPosition, the furthest position SetScrollPosition
                // allows, rather than the range.
                return Owner?.MaxPosition ?? 0;
            }

            double IAutomationPatternRangeValue.GetMinimum()
            {
                return 0;
            }

            double IAutomationPatternRangeValue.GetValue()
            {
                return Owner?.Position ?? 0;
            }

            void IAutomationPatternRangeValue.SetValue(double value)
            {
                // Automation writes go through SetScrollPosition, so they are clamped and fire
                // PositionChanged, and they are ignored when the control is not interactive.
                if (Owner.IsInteractive)
                    Owner.SetScrollPosition(value);
            }

            double IAutomationPatternScrollbar.GetPosition()
            {
                return Owner?.Position ?? 0;
            }
            void IAutomationPatternScrollbar.SetPosition(double value)
            {
                if (Owner.IsInteractive)
                    Owner.SetScrollPosition(value);
            }
            double IAutomationPatternScrollbar.GetRange()
            {
                return Owner?.Range ?? 0;
            }
            double IAutomationPatternScrollbar.GetPageSize()
            {
                return Owner?.PageSize ?? 0;
            }
            double IAutomationPatternScrollbar.GetLineSize()
            {
                return Owner?.LineSize ?? 0;
            }
        }

        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationScrollBar(this);
        }

        public override string OnGetClassName() => "ScrollBar";
    }
}
