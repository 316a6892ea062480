/*
 * Gives the timeline strip its position handles: the hover caret, the play head and the two loop
 * end points. Each handle stores a timeline position and places its frame through the owning
 * TimelineView2's TimeToPixel. Keyboard steps go through AdjustPosTime, and drags go through
 * PixelToTime and SnapPosition. After a move, play head changes seek the listener, while loop end
 * changes go through SanitizeLiveEditRegions, which puts the range back in order. The caret is
 * never hit, dragged or focusable, and a locked play head refuses new input.
 */
using System;
using System.Linq;
using Topten.GuiKit;

partial class TimelineView2
{
    // A position handle on the timeline (hover caret, play head or loop end points)
    sealed class TimelineHandle : View
    {
        public TimelineHandle(HandleKind kind)
        {
            RenderMode = RenderMode.Composited;
            // Handles start hidden; the owning view shows them once a tempo map is set.
            Gone = true;

            _kind = kind;
            switch (kind)
            {
                case HandleKind.Caret:
                {
                    ThemeClass = "Cantabile.TimelineView.LiveEditRegion.Caret";
                    break;
                }

                case HandleKind.PlayHead:
                {
                    ThemeClass = "Cantabile.TimelineView.LiveEditRegion.SelectionStart";
                    break;
                }

                case HandleKind.LoopStart:
                {
                    ThemeClass = "Cantabile.TimelineView.LiveEditRegion.SelectionEnd";
                    break;
                }

                case HandleKind.LoopEnd:
                {
                    ThemeClass = "Cantabile.TimelineView.LiveEditRegion.Loop";
                    break;
                }
            }

            // The caret only follows the mouse, so it never takes the focus away from the real
            // handles.
            TakesFocus = kind != HandleKind.Caret;
        }

        // Kind and position
        public HandleKind GetKind()
        {
            return _kind;
        }

        public long GetPosition()
        {
            return _timePos;
        }

        // Set pos - negative positions are clamped to zero
        public void SetPosition(long pos)
        {
            // Only the lower bound is clamped here; callers such as AdjustPosTime clamp the upper
            // end to the total length.
            if (pos < 0)
                pos = 0;
            _timePos = pos;
            UpdateFrame();
        }

        // Reposition
        public void UpdateFrame()
        {
            double x = SuperviewOfType<TimelineView2>().TimeToPixel(GetPosition());
            // Centres a strip _offset pixels wide on the position. For example, with x = 100 and
            // _offset = 21 the frame spans 90 to 111. _offset stays 0 until OnLoadTheme runs, so
            // the frame has no width before then.
            Frame = new Rectangle(x - _offset / 2 + 0.5, 0, _offset, Superview.Frame.Height);
        }

        protected override bool OnEnsureVisible(View target, Rectangle subFrame)
        {
            // Don't scroll for handles
            return true;
        }

        // Custom hit test so only the top or bottom end of the handle can be grabbed
        public override View HitTest(PointerKind kind, VectorI pt, bool clipToVisibleBounds)
        {
            // Ignore if caret or locked
            if (GetKind() == HandleKind.Caret || IsDisabled)
                return null;

            // Only one end of the handle is grabbable: the top 25 DIPs for the play head and the
            // bottom 25 for the loop ends, so the two kinds don't fight over the same spot.
            RectangleI hitTestRect = RectangleI.Empty;
            switch (GetKind())
            {
                case HandleKind.PlayHead:
                {
                    hitTestRect = FramePixels.IntrudeTop(DpiContent.ToPixels(25));
                    break;
                }
                case HandleKind.LoopStart:
                case HandleKind.LoopEnd:
                {
                    hitTestRect = FramePixels.IntrudeBottom(DpiContent.ToPixels(25));
                    break;
                }
            }

            // A pen is harder to aim than a mouse, so the grab area is grown by half its width and
            // its full height before testing.
            if (kind == PointerKind.Pen)
            {
                // Enlarge the hit region
                hitTestRect = hitTestRect.Inflate(hitTestRect.Width/2, hitTestRect.Height);
            }

            if (hitTestRect.Contains(pt))
                return this;

            return null;
        }

        // Load theme
        protected override void OnLoadTheme()
        {
            // _offset is set after the base theme load, so the next UpdateFrame picks up the
            // 21-pixel width.
            base.OnLoadTheme();

            var themeData = GetThemeClass<ThemeData>();
            Background = themeData.Background;
            _offset = 21;
        }

        protected override void OnSetCursor(Vector pt)
        {
            SetCursor(CursorKind.ResizeLeftRight);
        }

        // True if this is the play head and the play head is locked
        bool IsDisabled
        {
            get
            {
                if (GetKind() == HandleKind.PlayHead)
                    return SuperviewOfType<TimelineView2>()?.IsCursorLocked() ?? false;
                return false;
            }
        }

        // Move
        void Move(int offset, StepUnit unit)
        {
            // Moves keep the owner in sync: loop ends are reordered and the total length is
            // refreshed, while the play head makes the listener seek. Both paths end by reporting
            // the focused position, which skips the call when the position didn't change.
            var tl = SuperviewOfType<TimelineView2>();

            // Move position
            SetPosition(tl.AdjustPosTime(GetPosition(), unit, offset));

            // Finish move
            if (GetKind() == HandleKind.LoopStart || GetKind() == HandleKind.LoopEnd)
            {
                // Fix the loop range
                tl.SanitizeLiveEditRegions();
            }
            else
            {
                tl.NotifyPlayPositionChanged();
            }

            tl.NotifyFocusedPositionChanged();
        }

        // Key handling
        protected override void OnKey(Key k)
        {
            // A locked play head passes every key on unchanged, so the owner can still handle
            // navigation.
            if (IsDisabled)
            {
                base.OnKey(k);
                return;
            }

            if (k.IsPress)
            {
                switch (k.KeyCode)
                {
                    case VK_LEFT: 
                    {
                        // Holding Shift swaps the normal step for the fine one.
                        Move(-1, Keyboard.IsKeyPressed(VK_SHIFT) ? StepUnit.Fine : StepUnit.Normal);
                        break;
                    }
 
                    case VK_RIGHT: 
                    {
                        Move(1, Keyboard.IsKeyPressed(VK_SHIFT) ? StepUnit.Fine : StepUnit.Normal);
                        break;
                    }

                    case VK_PRIOR: 
                    {
                        Move(-1, StepUnit.Coarse);
                        break;
                    }

                    case VK_NEXT: 
                    {
                        Move(1, StepUnit.Coarse);
                        break;
                    }

                    case VK_HOME: 
                    {
                        // Absolute steps jump to 0 or to the total length, whichever way the
                        // direction points.
                        Move(-1, StepUnit.Absolute);
                        break;
                    }

                    case VK_END: 
                    {
                        Move(1, StepUnit.Absolute);
                        break;
                    }

                    default:
                    {
                        // Unhandled keys return here, so they don't scroll the view.
                        base.OnKey(k);
                        return;
                    }
                }

                // Keep it in view
                SuperviewOfType<TimelineView2>().ScrollIntoView(GetPosition());
            }
        }

        // Touch handling 
        protected override void OnTouch(Touch t)
        {
            base.OnTouch(t);

            // A locked play head ignores new touches, but a drag already under way keeps getting
            // updates until it finishes.
            if (GetKind() == HandleKind.Caret || (IsDisabled && _totalGesture == null))
                return;

            // Only a primary finger going down with no drag in progress starts a new gesture; the
            // Down touch itself is then fed to it below.
            if (t.State == TouchState.Down && t.IsPrimary && _totalGesture == null)
            {
                TakeFocus(true);
                _totalGesture = CreateTotalGesture(t);
            }

            _totalGesture?.Update(t);
        }

        // Create the gesture that drags this handle
        Gesture CreateTotalGesture(Touch t)
        {
            var tl = SuperviewOfType<TimelineView2>();

            // Offset between the touch point and the handle position
            long grabOffset = GetPosition() - tl.PixelToTime(t.ViewPoint(tl).X);

            // Let the listener know the play head is being dragged
            if (GetKind() == HandleKind.PlayHead)
                tl._listener.StepForward();

            return new GestureDrag(this)
            {
                TakeCapture = true,
                ContinueDrag = (t2) =>
                {
                    // Move pos
                    SetPosition(tl.SnapPosition(tl.PixelToTime(t2.ViewPoint(tl).X) + grabOffset));

                    switch (GetKind())
                    {
                        case HandleKind.PlayHead:
                        {
                            tl.NotifyPlayPositionChanged();
                            tl.NotifyFocusedPositionChanged();
                            break;
                        }

                        case HandleKind.LoopStart:
                        case HandleKind.LoopEnd:
                        {
                            // Loop ends may cross each other during a drag; the range is only put
                            // back in order when the drag finishes.
                            tl.NotifyFocusedPositionChanged();
                            break;
                        }
                    }
                },
                Finished = (t2) =>
                {
                    // Clearing this lets the next touch down start a fresh gesture.
                    _totalGesture = null;

                    if (GetKind() == HandleKind.PlayHead)
                    {
                        tl._listener.StepBack();
                        return;
                    }

                    tl.SanitizeLiveEditRegions();
                }
            };
        }

        protected override void OnControlStateChanged(ControlState oldState)
        {
            base.OnControlStateChanged(oldState);
        }

        // Variables
        readonly HandleKind _kind;
        /// <summary>
        /// Handle width in pixels, loaded from the theme.
        /// </summary>
        double _offset;
        long _timePos;
        /// <summary>
        /// Non-null only while a drag is in progress.
        /// </summary>
        Gesture _totalGesture;

        // Themeable properties
        class ThemeData
        {
            public IDrawable Background;
        }
    }
}
