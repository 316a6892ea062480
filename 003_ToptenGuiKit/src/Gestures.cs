using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Provides the base class for a gesture detected from one or more touches
    /// </summary>
    public abstract class Gesture
    {
        /// <summary>
        /// Counts nested Update calls, e.g. from a handler that updates the touch again, so
        /// Finished fires once at the outermost level.
        /// </summary>
        int _reentrancyDepth;

        /// <summary>
        /// Instantiates the gesture
        /// </summary>
        /// <param name="view"></param>
        public Gesture(View view)
        {
            View = view;
        }

        /// <summary>
        /// The view that the gesture is defined on
        /// </summary>
        public View View { get; private set; }

        List<Touch> _touches = new List<Touch>();

        /// <summary>
        /// Called on touch down
        /// </summary>
        protected virtual void OnDown(Touch touch)
        {
        }

        /// <summary>
        /// Called on touch move
        /// </summary>
        protected virtual void OnMove(Touch touch)
        {
        }

        /// <summary>
        /// Called on touch up
        /// </summary>
        protected virtual void OnUp(Touch touch)
        {
        }

        /// <summary>
        /// Called on touch enter (for mouse and touch guesture types)
        /// </summary>
        protected virtual void OnEnter(Touch touch) => OnDown(touch);

        /// <summary>
        /// Called on touch leave (for mouse and touch guesture types)
        /// </summary>
        protected virtual void OnLeave(Touch touch) => OnCancel(touch);

        /// <summary>
        /// Called to cancel any tracking for a gesture
        /// </summary>
        protected virtual void OnCancel(Touch touch)
        {
        }

        /// <summary>
        /// Called to workout if a cancel should be converted into a drag operation when
        /// a capturing gesture exists.  That is, if another gesture has captured touch the
        /// move/up events - should this gesture cancel processing on the remainder of the
        /// sequence or keep going as if the capture didn't happen
        /// </summary>
        /// <param name="touch"></param>
        /// <param name="capturingGesture"></param>
        /// <returns></returns>
        public virtual bool OnShouldCancelWhenCaptured(Touch touch, Gesture capturingGesture) => true;
        
        /// <summary>
        /// Called by the framework to update a gesture for a touch event
        /// </summary>
        /// <param name="touch"></param>
        public virtual void Update(Touch touch)
        {
            _reentrancyDepth++;
            // Finished fires only if this gesture tracked touches before the update began.
            int oldCount = _touches.Count;

            try
            {
                // Update the gesture
                switch (touch.State)
                {
                    case TouchState.Down: OnDown(touch); break;
                    case TouchState.Up: OnUp(touch); break;
                    case TouchState.Move: OnMove(touch); break;
                    case TouchState.Cancelled: OnCancel(touch); break;
                    case TouchState.Enter: OnEnter(touch); break;
                    case TouchState.Leave: OnLeave(touch); break;
                }

                // On cancel or last up then we're done
                // This must be called *after* we let the gesture process the touch state above so
                // the for the Up state, the FirstTouch will be valid
                if (touch.State == TouchState.Up || touch.State == TouchState.Cancelled)
                {
                    // Removed only after the handler runs, so OnUp still sees this touch as
                    // FirstTouch.
                    _touches.Remove(touch);
                    return;
                }

                // Track/untrack touch objects
                if (IsTrackingOrCaptured(touch))
                {
                    // Membership follows the touch's own tracking or capture state after the
                    // handler, so Track or Untrack calls inside a handler take effect here.
                    if (!_touches.Contains(touch))
                        _touches.Add(touch);
                }
                else
                {
                    _touches.Remove(touch);
                }
            }
            finally
            {
                _reentrancyDepth--;

                // If we actually got some touches and all touches were released after the update
                // finished, then fire the finished event.
                if (_reentrancyDepth == 0 &&
                    oldCount != 0 &&
                    _touches.Count == 0)
                {
                    // Raised once all touches are gone; Finished can only add handlers, never
                    // remove them.
                    _finishedEvent?.Invoke(touch);
                }
            }
        }

        /// <summary>
        /// Occurs when the gesture has stopped tracking any touches
        /// </summary>
        public System.Action<Touch> Finished
        {
            // Write-only: each assignment adds a handler rather than replacing earlier ones.
            set { _finishedEvent += value; }
        }

        event System.Action<Touch> _finishedEvent;



        /// <summary>
        /// Returns true of a touch object is being tracked by this gesture
        /// </summary>
        /// <param name="touch">The touch object</param>
        /// <returns>True if the touch is being tracked</returns>
        public bool IsTracking(Touch touch) => touch.IsTracking(this);

        /// <summary>
        /// Returns true of a touch object is captured by this gesture
        /// </summary>
        /// <param name="touch">The touch object</param>
        /// <returns>True if the touch is being tracked</returns>
        public bool IsCaptured(Touch touch) => touch.CapturedBy == this;

        /// <summary>
        /// Returns true of a touch object is either tracked or captured by this gesture
        /// </summary>
        /// <param name="touch">The touch object</param>
        /// <returns>True if the touch is being tracked</returns>
        public bool IsTrackingOrCaptured(Touch touch) => IsTracking(touch) || IsCaptured(touch);

        /// <summary>
        /// For gestures that supported multiple touches - gets the first touch being tracked this gesture
        /// </summary>
        public Touch FirstTouch
        {
            get
            {
                if (_touches.Count > 0)
                    return _touches[0];
                return null;
            }
        }

        /// <summary>
        /// For gestures that supported multiple touches - gets the second touch being tracked this gesture
        /// </summary>
        public Touch SecondTouch
        {
            get
            {
                if (_touches.Count > 1)
                    return _touches[1];
                return null;
            }
        }

        /// <summary>
        /// For gestures that support multiple touches - gets a list of all the touches being tracked by this gesture
        /// </summary>
        public IReadOnlyList<Touch> Touches => _touches;
    }

    /// <summary>
    /// Implements a gesture object used to detect dragging
    /// </summary>
    public class GestureDrag : Gesture
    {
        /// <summary>
        /// Creates a drag gesture
        /// </summary>
        /// <param name="view">The view the gesture belongs to</param>
        public GestureDrag(View view) : base(view)
        {
        }

        /// <summary>
        /// A callback used to report the start of a drag sequence
        /// </summary>
        public System.Action<Touch> StartDrag;

        /// <summary>
        /// A callback used to report dragging
        /// </summary>
        public System.Action<Touch> ContinueDrag;

        /// <summary>
        /// A callback used to report that dragging has finished
        /// </summary>
        public System.Action<Touch> ReleaseDrag;

        /// <summary>
        /// Optional a callback reporting that a started drag operation has ended, either by
        /// release or by cancellation
        /// </summary>
        public System.Action<Touch> FinishDrag;

        /// <summary>
        /// Optional a callback reporting that the user tapped - eg: release without movement when <see cref="DetectMovement"/>
        /// is true.
        /// </summary>
        public System.Action<Touch> Tap;

        /// <summary>
        /// Set this to true to capture the touch when dragging starts, preventing other gestures from also tracking
        /// this touch event.
        /// </summary>
        public bool TakeCapture { get; set; }

        /// <summary>
        /// Set this to true to record the initial movement and only start the drag operation once movement has been detected.
        /// </summary>
        public bool DetectMovement { get; set; }

        /// <summary>
        /// If true, detected by checking for a long tap.  This implies <see cref="DetectMovement"/>
        /// == true
        /// </summary>
        public bool StartOnLongTap { get; set; }

        VectorI _startHostPixels;
        Vector _startViewPoint;

        bool _started;
        Timer _longTapTimer;

        /// <summary>
        /// Gets the host pixels of the start of the drag
        /// </summary>
        public VectorI StartHostPixels => _startHostPixels;

        /// <summary>
        /// Gets the location of the start of the drag relative to the view
        /// </summary>
        public Vector StartViewPoint => _startViewPoint;

        /// <summary>
        /// Called when the mouse or touch is pressed
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnDown(Touch touch)
        {
            // Handles one touch at a time; later touches are ignored until the first ends.
            if (FirstTouch != null)
                return;

            if (touch.IsPrimary == false)
                return;

            _startHostPixels = touch.HostPixels;
            _startViewPoint = touch.ViewPoint(View);

            if (StartOnLongTap)
            {
                // Blocks the context menu, which would otherwise use the same long press.
                touch.Flags |= TouchFlags.NoContextMenu;

                _started = false;
                // When the timer fires, the drag starts with no movement needed.
                _longTapTimer = new Timer(SystemMetrics.LongTapTime, () =>
                {
                    if (TakeCapture)
                        touch.Capture(this);

                    // Stopped so the long tap fires only once.
                    _longTapTimer.Stop();
                    _started = true;
                    StartDrag?.Invoke(touch);
                }, true);

                // Tracked during the wait so a move or up reaches this gesture.
                touch.Track(this);
                return;
            }

            if (DetectMovement)
            {
                touch.Track(this);
                _started = false;
            }
            else
            {

                // Start now
                if (TakeCapture)
                    touch.Capture(this);
                else
                    touch.Track(this);
                // Without movement detection, the drag starts on the down event itself.
                _started = true;
                StartDrag?.Invoke(touch);
            }
        }

        /// <summary>
        /// Called on touch movements.  If <see cref="DetectMovement"/> is true the initial
        /// movement is recorded, these events are ignored.  Once the drag threshold is exceeded,
        /// then the drag operation is started.
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnMove(Touch touch)
        {
            // Not set to handle monitored events
            if (FirstTouch != touch)
                return;

            // Not started yet?
            if (_started == false)
            {
                if (StartOnLongTap)
                {
                    // Any movement before the long tap elapses abandons the drag.
                    if (touch.HasMoved)
                    {
                        OnCancel(touch);
                        touch.Untrack(this);
                    }
                    return;
                }

                if (DetectMovement == true)
                {
                    // Have we dragged far enough to start?
                    int dragAreaPixels = (int)((touch.Kind == TouchKind.Touch ? SystemMetrics.TouchDragArea : SystemMetrics.DragArea) * View.ContainingWindow.DpiScale);
                    int dx = Math.Abs(touch.HostPixels.X - _startHostPixels.X);
                    int dy = Math.Abs(touch.HostPixels.Y - _startHostPixels.Y);
                    // Compared per axis, not by distance, so only one axis must pass the
                    // threshold.
                    if (dx > dragAreaPixels || dy > dragAreaPixels)
                    {
                        // Start the drag
                        if (TakeCapture)
                            touch.Capture(this);
                        _started = true;
                        StartDrag?.Invoke(touch);
                    }
                    else
                    {
                        // Not yet far enough to start a drag
                        return;
                    }
                }
            }

            // Drag it
            ContinueDrag?.Invoke(touch);
        }

        /// <summary>
        /// Called on touch up.  If this gesture never started the <see cref="Tap"/> event is called,
        /// otherwise the <see cref="ReleaseDrag"/> event is called.  The gesture is then cancelled.
        /// </summary>
        /// <param name="touch"></param>
        protected override void OnUp(Touch touch)
        {
            // Finish dragging
            if (!_started)
            {
                // Also fires when a long-tap drag is released before the timer elapses.
                Tap?.Invoke(touch);
            }
            else
            {
                ReleaseDrag?.Invoke(touch);
            }

            // Shared cleanup, so FinishDrag follows ReleaseDrag on a normal release.
            OnCancel(touch);
        }

        /// <summary>
        /// Called to cancel the drag operation - eg: touch.Cancel
        /// </summary>
        /// <param name="touch"></param>
        protected override void OnCancel(Touch touch)
        {
            // If dragging had started, report the end of the drag
            if (_started)
                FinishDrag?.Invoke(touch);

            // Disposed so a timer pending after release or cancel never starts a late drag.
            if (_longTapTimer!=null)
            {
                _longTapTimer.Dispose();
                _longTapTimer = null;
            }
        }

    }

    /// <summary>
    /// A gesture used to detect mouse and touch events
    /// </summary>
    public class GestureDragDetect : Gesture
    {
        /// <summary>
        /// A callback used to report that a drag operation may have started
        /// </summary>
        public System.Action<Touch> DragDetect;

        /// <summary>
        /// Creates the drag detect gesture
        /// </summary>
        /// <param name="view">The view the gesture belongs to</param>
        public GestureDragDetect(View view) : base(view)
        {
        }

        VectorI _ptStart;
        int _dragAreaPixels;

        /// <summary>
        /// Called when the mouse or touch is pressed
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnDown(Touch touch)
        {
            if (FirstTouch != null)
                return;

            if (touch.IsPrimary == false)
                return;

            _ptStart = touch.HostPixels;
            // Computed once at the down event, so a DPI change mid-drag doesn't alter the
            // threshold.
            int dragArea = touch.Kind == TouchKind.Touch ? SystemMetrics.TouchDragArea : SystemMetrics.DragArea;
            _dragAreaPixels = (int)(dragArea * View.ContainingWindow.DpiScale);
            touch.Track(this);
        }

        /// <summary>
        /// Called on touch movements
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnMove(Touch touch)
        {
            // Not set to handle monitored events
            if (FirstTouch != touch)
                return;

            // Dragged within threshold
            int dx = Math.Abs(touch.HostPixels.X - _ptStart.X);
            int dy = Math.Abs(touch.HostPixels.Y - _ptStart.Y);
            if (dx > _dragAreaPixels || dy > _dragAreaPixels)
            {
                // Untracked before raising DragDetect, so detection fires once per press.
                touch.Untrack(this);
                DragDetect?.Invoke(touch);
            }
        }
    }

    /// <summary>
    /// A gesture used to detect us dragging a drag operation to the edge of the view.
    /// </summary>
    public class GestureEdgeScroll : Gesture
    {
        /// <summary>
        /// Creates the gesture
        /// </summary>
        /// <param name="view">The view the gesture belongs to</param>
        public GestureEdgeScroll(View view) : base(view)
        {
        }

        /// <summary>
        /// A callback reporting the scrolling amount in the X and Y directions
        /// </summary>
        public System.Action<double, double> Scroll;
        Rectangle _bounds;
        Vector _point;
        bool _active;


        /// <summary>
        /// Determines if the drag has moved to the edge region and the scrolling action needs to be invoked
        /// </summary>
        public bool IsActive => _active;

        /// <summary>
        /// Called when the mouse or touch is pressed
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnDown(Touch touch)
        {
            if (FirstTouch != null)
                return;

            touch.Track(this);
        }

        /// <summary>
        /// Called when the mouse or touch moves
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnMove(Touch touch)
        {
            // Not set to handle monitored events
            if (FirstTouch != touch)
                return;

            _point = touch.ViewPoint(View);
            // Unlike the other gestures, this one uses PointerKind and does not scale the edge
            // band by DPI.
            var dragArea = touch.PointerKind == PointerKind.Touch ? SystemMetrics.TouchDragArea : SystemMetrics.DragArea;
            // Shrinks the visible area by the drag area on each side; points outside this inner
            // rectangle trigger scrolling.
            _bounds = View.VisibleBounds.Inflate(-dragArea, -dragArea);
            if (_bounds.Contains(_point))
            {
                // We're dragging within the view, stop any auto scrolling that might be occuring
                Stop();
                return;
            }
            else
            {
                // We've dragged outside of the view, auto-scroll in the direction of the drag
                Start();
            }
        }

        /// <summary>
        /// Called when the mouse or touch is released
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnUp(Touch touch)
        {
            OnCancel(touch);
        }

        /// <summary>
        /// Called when the touch has been taken by another gesture
        /// </summary>
        /// <param name="touch"></param>
        protected override void OnCancel(Touch touch)
        {
            Stop();
        }

        /// <summary>
        /// Called to determine if we're captured by the gesture can keep going and call the drag method on the other gesture
        /// anyway
        /// </summary>
        /// <param name="touch"></param>
        /// <param name="capturingGesture"></param>
        /// <returns></returns>
        public override bool OnShouldCancelWhenCaptured(Touch touch, Gesture capturingGesture)
        {
            // If the other gesture is a scrollable, don't cancel us.  This prevents
            // dragging out of the view from automatically scrolling us up/down.
            if (capturingGesture is IWantsEdgeScrolling w)
                return !w.WantsEdgeScrolling;

            return base.OnShouldCancelWhenCaptured(touch, capturingGesture);
        }



        /// <summary>
        /// The active flag keeps the animation timer from being registered twice.
        /// </summary>
        void Start()
        {
            if (!_active)
            {
                AnimationTimer.Register(OnTimer);
                _active = true;
            }
        }

        void Stop()
        {
            if (_active)
            {
                AnimationTimer.Revoke(OnTimer);
                _active = false;
            }
        }

        void OnTimer()
        {
            double dy = 0;
            if (_point.Y < _bounds.Top)
                dy = (_point.Y - _bounds.Top) / 3;
            else if (_point.Y >= _bounds.Bottom)
                dy = (_point.Y - _bounds.Bottom) / 3;

            double dx = 0;
            if (_point.X < _bounds.Left)
                dx = (_point.X - _bounds.Left) / 3;
            else if (_point.X >= _bounds.Right)
                dx = (_point.X - _bounds.Right) / 3;

            // Steps under one unit are skipped so a point just at the edge doesn't jitter.
            if (Math.Abs(dx) >= 1 || Math.Abs(dy) >= 1)
            {
                Scroll?.Invoke(dx, dy);

                // DAMN HACK!!!
                // Windows doesn't send mouse-move events if the mouse
                // doesn't actually move - but we're calling Scroll above
                // which causes us to scroll anyway - but without another
                // mouse-move event (and no mouse move from the user because
                // they're doing a drag operation) so need to simulate a mouse
                // move event at this point
                if (FirstTouch.State == TouchState.Move)
                {
                    // Replays a move so other gestures see the new content position under a still
                    // pointer.
                    FirstTouch?.Update(TouchState.Move);
                }

            }
        }
    }

    /// <summary>
    /// Provides a gesture for detected long tap events
    /// </summary>
    public class GestureLongTap : Gesture
    {
        /// <summary>
        /// Creates the gesture
        /// </summary>
        /// <param name="view">The view the gesture belongs to</param>
        public GestureLongTap(View view) : base(view)
        {
        }

        Timer _timer;
        bool _detected;

        /// <summary>
        /// Gets or sets if the gesture should capture the touch once he long tap is detected
        /// </summary>
        /// <remarks>
        /// Only applies to touch events, is ignored for mouse events.
        /// </remarks>
        public bool TakeCapture { get; set; } = true;

        /// <summary>
        /// A callback reporting that the detected state of the gesture has changed.
        /// </summary>
        /// <remarks>
        /// When this reports IsDetected=true, the gesture has been detected.  If this then resets false,
        /// it means the detection expired, so monitor touch up events too.  </remarks>
        public System.Action<Touch> IsDetectedChanged;

        /// <summary>
        /// A callback reporting a detected long tap gesture.
        /// </summary>
        /// <remarks>
        /// When detected, this gesture should capture the touch object on Touch Up to prevent
        /// further mouse events going to other gestures.
        /// </remarks>
        public System.Action<Touch> LongTap;

        /// <summary>
        /// Gets if the long tap gesture has been detected.
        /// </summary>
        /// <remarks>
        /// While this property is set to true, this gesture doesn't expire if the touch is held
        /// down.  This gesture only expires when the property reverts to false again.
        /// </remarks>
        public bool IsDetected
        {
            get => _detected;
            set
            {
                if (_detected != value)
                {
                    _detected = value;
                    IsDetectedChanged?.Invoke(FirstTouch);
                }
            }
        }

        /// <summary>
        /// Called on touch down
        /// </summary>
        protected override void OnDown(Touch touch)
        {
            if (FirstTouch != null)
                return;

            // Only finger touches start a long tap; mouse presses are ignored.
            if (touch.Kind != TouchKind.Touch)
                return;

            _timer = new Timer(SystemMetrics.LongTapTime, () =>
            {
                // A touch flagged LongTapShouldNotCapture still gets detection but is not
                // captured.
                if (TakeCapture && !touch.Flags.HasFlag(TouchFlags.LongTapShouldNotCapture))
                    FirstTouch.Capture(this);
                IsDetected = true;
            }, true);
            touch.Track(this);
        }

        /// <summary>
        /// Called on touch move
        /// </summary>
        protected override void OnMove(Touch touch)
        {
            if (touch != FirstTouch)
                return;

            // Any movement cancels detection, even after the long tap was reported.
            if (touch.HasMoved)
            {
                OnCancel(touch);
                touch.Untrack(this);
            }
        }

        /// <summary>
        /// Called on touch up
        /// </summary>
        protected override void OnUp(Touch touch)
        {
            // If not the primary touch, ignore it
            if (touch != FirstTouch)
                return;

            // Read before OnCancel, which resets IsDetected to false.
            bool wasDetected = IsDetected;
            OnCancel(touch);

            if (wasDetected)
                LongTap?.Invoke(touch);
        }

        /// <summary>
        /// Called to cancel any tracking for a gesture
        /// </summary>
        protected override void OnCancel(Touch touch)
        {
            IsDetected = false;
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Updates the long tap gesture from a touch event, allowing capture of the touch
        /// when the long tap is detected
        /// </summary>
        /// <param name="touch"></param>
        public override void Update(Touch touch)
        {
            // If detected, capture the touch
            if (touch.State == TouchState.PreUp && _detected)
                touch.Capture(this);

            // Do the default update
            base.Update(touch);
        }
    }

    /// <summary>
    /// Implements a gesture for supporting panning and zooming
    /// </summary>
    public class GesturePanZoom : Gesture
    {
        /// <summary>
        /// Creates the pan/zoom gesture
        /// </summary>
        /// <param name="view">The view the gesture belongs to</param>
        public GesturePanZoom(View view) : base(view)
        {
        }

        /// <summary>
        /// The key that must be held down to pan with the left mouse button (-1 by default).
        /// </summary>
        public int MousePanKey { get; set; } = -1;

        /// <summary>
        /// A callback to report the first time any two contact points move enough to
        /// have to consider this a gesture operation.  This only applies when mouse or touch
        /// events are being monitored.
        /// </summary>
        public System.Action Started;

        /// <summary>
        /// A callback to report once the gesture movement threshold has been exceeded.
        /// This is called only once and should be used during a zooming or dragging operation
        /// to start the operation.
        /// </summary>
        public System.Action Detected;

        /// <summary>
        /// A callback informing that the contact points have moved and the position of the view
        /// must be adjusted (usually by calling ScrollPosition)
        /// </summary>
        public System.Action<TouchInfo> Pan;

        /// <summary>
        /// A callback informing that the contact points have moved and the zoom size must change.
        /// </summary>
        public System.Action<TouchInfo,TouchInfo> Zoom;

        /// <summary>
        /// A callback reporting a flick gesture - used to adjust the position of the view after
        /// the touches are no longer in detection.
        /// </summary>
        /// <remarks>
        /// This is typically only set on scrolling views that need to support flick detection, and
        /// is only called when one finger is being tracked.
        /// </remarks>
        public System.Action<VectorI> Flick;

        /// <summary>
        /// A external callback invoked to get a view point from the touch coordinate
        /// </summary>
        public Func<Touch, Vector> GetViewPoint;

        /// <summary>
        /// Touch information
        /// </summary>
        /// <remarks>
        /// Stores the touch information monitored by this gesture
        /// </remarks>
        public class TouchInfo
        {
            /// <summary>
            /// The touch
            /// </summary>
            public Touch Touch;
            /// <summary>
            /// The original cursor position
            /// </summary>
            public VectorI OriginalHostPixels;
            /// <summary>
            /// The view point of the touch relative to the view.
            /// </summary>
            public Vector ViewPoint;
            /// <summary>
            /// The host pixel position
            /// </summary>
            public VectorI HostPixels => Touch.HostPixels;
            /// <summary>
            /// User data
            /// </summary>
            public object User;
            /// <summary>
            /// The velocity calculator for the touch
            /// </summary>
            public VelocityCalculator Velocity = new VelocityCalculator();
        }

        private bool _isDetected;
        /// <summary>
        /// Gets whether or not the gesture has been detected since it became active.
        /// </summary>
        /// <remarks>A gesture becomes active by moving once a touch (down) event has been detected.</remarks>
        public bool IsDetected => _isDetected;

        Dictionary<Touch, TouchInfo> _touches = new Dictionary<Touch, TouchInfo>();

        /// <summary>
        /// Gets or sets if the gesture should support two contact point zooming.
        /// </summary>
        public bool EnableZoom { get; set; }

        void OnDetected()
        {
            if (_isDetected)
                return;

            // Take manual capture
            _isDetected = true;
            // After detection, every tracked touch is captured so other gestures stop receiving
            // it.
            foreach (var t in _touches.Keys)
            {
                t.Capture(this);
            }

            // Notify gesture has been detected
            Detected?.Invoke();
        }

        /// <inheritdoc/>
        protected override void OnDown(Touch touch)
        {
            // Ignore these ourselves
            if (touch.Flags.HasFlag(TouchFlags.DragHandle))
                return;

            // Touch scrolling disabled for this touch?
            if (touch.Kind == TouchKind.Touch && touch.Flags.HasFlag(TouchFlags.NoTouchScroll))
                return;

            // Check the kind of touch
            switch (touch.Kind)
            {
                case TouchKind.LeftMouse:
                    // Only accept left mouse events for gestures if the pan key is held down
                    if (!Keyboard.IsKeyPressed(MousePanKey))
                        return;
                    break;

                case TouchKind.Touch:
                    // Unless already detected, ignore multi-tap touches
                    if (!_isDetected && touch.TapCount > 1)
                        return;
                    break;
                default:
                    return;
            }

            // Do we already have max touches?
            if (_touches.Count == (EnableZoom ? 2 : 1))
                return;

            // Track it
            TouchInfo info = new TouchInfo()
            {
                Touch = touch,
                ViewPoint = GetViewPoint(touch),
                OriginalHostPixels = touch.HostPixels,
            };
            _touches.Add(touch, info);
            touch.Track(this);

            if (_touches.Count != 0)
                Started?.Invoke();

            // Detected yet?
            if (_touches.Count == 2)
                OnDetected();
            if (_isDetected)
                touch.Capture(this);

            // Do base update
            base.OnDown(touch);
        }

        /// <inheritdoc/>
        protected override void OnMove(Touch touch)
        {
            // Check this touch object is being tracked
            if (!_touches.TryGetValue(touch, out var info))
                return;

            // Update velocity calculator
            info.Velocity.Update(touch.HostPixels.AsVector());

            // Detect if the user has dragged enough to start a gesture
            if (!_isDetected)
            {
                double dragArea = touch.PointerKind == PointerKind.Touch ? SystemMetrics.TouchDragArea : SystemMetrics.DragArea;
                var kpixels = dragArea * View.ContainingWindow.DpiScale;
                var threshold = (int)kpixels;
                var offset = new VectorI(
                    Math.Abs(info.OriginalHostPixels.X - touch.HostPixels.X),
                    Math.Abs(info.OriginalHostPixels.Y - touch.HostPixels.Y));
                // Per-axis test, with the same threshold scaling as the drag gestures.
                if (offset.X > threshold || offset.Y > threshold)
                {
                    OnDetected();
                }
            }

            if (!_isDetected)
                return;

            if (_touches.Count == 2)
            {
                // Zoom and Pan are invoked without a null check, so they must be set once
                // detection can occur.
                Zoom(_touches[FirstTouch], _touches[SecondTouch]);
            }
            else
            {
                Pan(_touches[FirstTouch]);
            }

            base.OnMove(touch);
        }

        /// <inheritdoc/>
        protected override void OnUp(Touch touch)
        {
            OnCancel(touch);
        }

        /// <inheritdoc/>
        protected override void OnCancel(Touch touch)
        {
            // Remove the touch
            if (_touches.TryGetValue(touch, out var info))
            {
                _touches.Remove(touch);
                // Flick fires only after the last touch lifts, and only when the gesture was
                // detected. The velocity comes from that last touch.
                if (_touches.Count == 0)
                {
                    if (_isDetected)
                    {
                        _isDetected = false;

                        // Velocity is in host pixels per second and is zero if the touch paused
                        // more than 100 ms before release.
                        Flick?.Invoke(new VectorI(
                            (int)Math.Round(info.Velocity.HorizontalVelocity),
                            (int)Math.Round(info.Velocity.VerticalVelocity)));
                    }
                }
            }

            base.OnCancel(touch);
        }
    }

    /// <summary>
    /// Implements a gesture tracker for mouse and tap events
    /// </summary>
    public class GestureTap : Gesture
    {
        /// <summary>
        /// Create the tap gesture
        /// </summary>
        /// <param name="view">The view the gesture belongs to</param>
        public GestureTap(View view) : base(view)
        {
        }

        private bool _isPressed;

        /// <summary>
        /// Tests if the gesture has been activated
        /// </summary>
        public bool IsPressed
        {
            get => _isPressed;
            private set
            {
                if (_isPressed != value)
                {
                    _isPressed = value;
                    IsPressedChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// A call back invoked when the pressed state changes
        /// </summary>
        public System.Action IsPressedChanged;

        /// <summary>
        /// A callback that can be used to let the caller experimentally handle the mouse-down before
        /// a click event is detected.  For example, used to show a popup menu.
        /// </summary>
        /// <remarks>
        /// If the callback function returns true, the tap gesture is cancelled without
        /// calling the Click event handler.
        /// -
        /// If the callback is called for a touch event the return value is ignored.
        /// </remarks>
        public System.Func<Touch,bool> TrackPopup;

        /// <summary>
        /// A callback invoked when the gesture is detected.
        /// </summary>
        public System.Action<Touch> Click;

        /// <summary>
        /// Configures the the gesture as an autorepeat gesture - eg: a scroll bar click
        /// behaviour.
        /// </summary>
        public bool AutoRepeat { get; set; }

        /// <summary>
        /// A callback used to determine if the tap gesture is within the bounds of the view.
        /// </summary>
        public Func<Touch, bool> IsInBounds;

        /// <summary>
        /// Called on the touch event
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnDown(Touch touch)
        {
            // Not if already tracking something
            if (FirstTouch != null)
                return;

            // Ignore ancillary touches
            if (touch.IsPrimary == false)
                return;

            // Auto repeat must suppress the context menu
            if (AutoRepeat)
                touch.Flags |= TouchFlags.NoContextMenu;

            // Set before TrackPopup so the pressed state shows while a popup is open.
            IsPressed = true;

            // Let the caller process the mouse down
            if (touch.Kind != TouchKind.Touch && TrackPopup != null)
            {
                // A true result cancels the touch so no click follows.
                if (TrackPopup(touch))
                {
                    // Stop processing
                    IsPressed = false;
                    touch.Update(TouchState.Cancelled);
                    return;
                }

                // Stop processing if the click aborted the tap gesture
                if (touch.State == TouchState.Cancelled)
                {
                    IsPressed = false;
                    return;
                }
            }

            // Capture mouse events if this is an auto repeat gesture
            if (AutoRepeat)
            {
                // The first click fires immediately, the next after the repeat delay, then at the
                // repeat interval.
                _autoRepeatTimer = new Timer(SystemMetrics.KeyboardAutoRepeatDelay, () =>
                {
                    Click?.Invoke(touch);
                    _autoRepeatTimer.Period = SystemMetrics.KeyboardAutoRepeatInterval;
                }, true);

                Click?.Invoke(touch);
            }

            // Auto-repeat captures so other gestures don't act on the held press.
            if (AutoRepeat)
                touch.Capture(this);
            else
            {
                if (touch.State != TouchState.Cancelled)
                    touch.Track(this);
            }
        }

        bool _inUpHandler;
        Timer _autoRepeatTimer;

        bool InViewBounds(Touch t) => View.VisibleBounds.Contains(t.ViewPoint(View));

        /// <summary>
        /// Called on mouse or touch movement
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnMove(Touch touch)
        {
            // Dragging off the view clears the pressed state and releasing there gives no click;
            // returning restores it.
            if (touch == FirstTouch)
                IsPressed = IsInBounds?.Invoke(touch) ?? InViewBounds(touch);
        }

        /// <summary>
        /// Called on touch release
        /// </summary>
        /// <param name="touch">The touch object</param>
        protected override void OnUp(Touch touch)
        {
            // Ignore if already cancelled
            if (FirstTouch != touch)
                return;

            // Saved first because cancelling the touch below would otherwise clear it.
            bool wasPressed = IsPressed;

            // Release the capture
            _inUpHandler = true;
            touch.Update(TouchState.Cancelled);
            _inUpHandler = false;

            // Send click
            if (wasPressed && !AutoRepeat)
            {
                // For touch input the popup hook runs on release, and its return value is ignored.
                if (TrackPopup != null && touch.Kind == TouchKind.Touch)
                {
                    TrackPopup(touch);
                }
                IsPressed = false;
                Click?.Invoke(touch);
            }
            else
            {
                IsPressed = false;
            }
        }

        /// <summary>
        /// Called when the gesture has been cancelled
        /// </summary>
        /// <param name="touch">The touch object</param>
        /// <remarks>
        /// Several conditions can cause the touch to be canceled.  For example, when the
        /// user drags with a pen on a digitizer, the first few movements appear to the OS
        /// as touch events until the drag rectangle is exceeded (typically) at which point the
        /// OS sends a touch-cancel event and forgets about the pen movements entirely.  We must
        /// therefore cancel any event processing so the drag operation can occur via the mouse
        /// events the OS sends.
        /// </remarks>
        protected override void OnCancel(Touch touch)
        {
            // Disposing stops further repeat clicks once the touch ends.
            if (_autoRepeatTimer != null)
            {
                _autoRepeatTimer.Dispose();
                _autoRepeatTimer = null;
            }

            if (!_inUpHandler)
                IsPressed = false;
        }
    }
}
