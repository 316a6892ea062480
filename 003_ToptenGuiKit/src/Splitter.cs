/*
 * Lays out the non-gone subviews in one row or column, with a gap one device-independent unit
 * thick between neighbours, and lets the user drag a gap to resize a neighbouring view. FillParent
 * views share the space left after fixed sizes and gaps are taken out, and the last visible view
 * stretches to the far edge. Pointer handling works in two steps: DetermineViewToResize picks a
 * view next to the grabbed edge, and ResolveHiddenViews then moves that choice past gone views, or
 * onto one when Shift is held. A drag writes a new Width or Height back to that view, or marks it
 * gone, and then re-layouts. The same chosen view decides the cursor shape.
 */
using System;
using System.Linq;

namespace Topten.GuiKit;

public class Splitter : View
{
    private Orientation _orientation;
    /// <summary>
    /// Non-null only while a drag is in progress: OnTouch starts a drag only when this is null, and
    /// the gesture's Finished callback clears it.
    /// </summary>
    private GestureDrag _currentGesture;

    /// <summary>
    /// By default views sit side by side (horizontal), and the splitter fills its parent in both
    /// directions.
    /// </summary>
    public Splitter(Orientation orientation = Orientation.Horizontal)
    {
        _orientation = orientation;
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;
        ThemeClass = "Splitter";
    }

    public Orientation Orientation
    {
        get => _orientation;
        set
        {
            // Layout is invalidated only when the value actually changes.
            if (_orientation == value)
                return;
            _orientation = value;
            InvalidateLayout();
        }
    }

    /// <summary>
    /// When true, dragging a view below its MinWidth or MinHeight (30 when none is set) marks it
    /// gone instead of clamping it.
    /// </summary>
    public bool CanHideResizableView { get; set; }

    protected override bool OnShouldUseThemeClassAsOuterClass()
    {
        return false;
    }

    protected override void OnLayoutContentChanged()
    {
        InvalidateLayout();
        Invalidate();
    }

    protected override void OnLayoutSubviews()
    {
        // The parent is repainted on every layout pass.
        Superview?.Invalidate();

        // Gone views are left out of the layout, including the divider count, so they take no
        // space and leave no gap.
        var visibleSubViews = SubViews.Where(x => !x.Gone).ToList();

        // A single visible view gets the whole bounds with no divider.
        if (visibleSubViews.Count == 1)
        {
            visibleSubViews[0].FramePixels = VisibleBoundsPixels;
            return;
        }
        if (visibleSubViews.Count == 0)
        {
            return;
        }

        var boundsPixels = VisibleBoundsPixels;
        // While the splitter has no area, layout is skipped and the previous frames stay in place.
        if (boundsPixels.Height == 0 || boundsPixels.Width == 0)
            return;

        // Each divider is one unit converted for the current DPI, so at 2x scale it is 2 pixels
        // thick.
        var dividerThicknessPixels = DpiContent.ToPixels(1);

        int dividerCountPixels = (visibleSubViews.Count - 1) * dividerThicknessPixels;

        // pos is a running rectangle whose leading edge moves past each placed view plus one
        // divider.
        var pos = VisibleBoundsPixels;

        if (_orientation == Orientation.Vertical)
        {
            // Example: 300 px tall with 1 px dividers and heights 100, FillParent and 50 gives
            // fixed 150 and dividers 2, so yMax is 148 and the views land at 0–100, 101–249 and
            // 250–300.
            var fixedHeightPixels = visibleSubViews.Where(x => x.Height != AutoSize.FillParent).Sum(x => DpiContent.ToPixels(x.Height));
            int yMax = VisibleBoundsPixels.Height - fixedHeightPixels - dividerCountPixels;
            // If fixed sizes exceed the bounds, fill views get zero rather than a negative height.
            if (yMax < 0) yMax = 0;

            for (int i = 0; i < visibleSubViews.Count; i++)
            {
                var v = visibleSubViews[i];

                if (i == visibleSubViews.Count - 1) /* Last one, make sure it gets the remaining space */
                {
                    pos.Bottom = VisibleBoundsPixels.Bottom;
                }
                else if (v.Height == AutoSize.FillParent)
                {
                    /* Self sizing */
                    pos.Height = yMax;
                }
                else
                {
                    pos.Height = DpiContent.ToPixels(v.Height);
                }

                // Oversized fixed views are cut off at the splitter's edge, and any views after
                // them collapse at that edge.
                if (pos.Bottom > boundsPixels.Bottom)
                    pos.Bottom = boundsPixels.Bottom;

                v.FramePixels = pos;

                // The next view starts one divider below this one, and this gap is the area that
                // HitTest and the cursor logic respond to.
                pos.Top = pos.Bottom + dividerThicknessPixels;
                if (pos.Top > boundsPixels.Bottom)
                    pos.Top = boundsPixels.Bottom;
            }
        }
        else
        {
            // Same arithmetic as the vertical branch, applied along X with widths.
            var fixedWidthPixels = visibleSubViews.Where(x => x.Width != AutoSize.FillParent).Sum(x => DpiContent.ToPixels(x.Width));
            int xMax = VisibleBoundsPixels.Width - fixedWidthPixels - dividerCountPixels;
            if (xMax < 0) xMax = 0;

            for (int i = 0; i < visibleSubViews.Count; i++)
            {
                var v = visibleSubViews[i];

                if (i == visibleSubViews.Count - 1) /* Last one, make sure it gets the remaining space */
                {
                    pos.Right = VisibleBoundsPixels.Right;
                }
                else if (v.Width == AutoSize.FillParent)
                {
                    /* Self sizing */
                    pos.Width = xMax;
                }
                else
                {
                    pos.Width = DpiContent.ToPixels(v.Width);
                }

                if (pos.Right > boundsPixels.Right)
                    pos.Right = boundsPixels.Right;

                v.FramePixels = pos;

                pos.Left = pos.Right + dividerThicknessPixels;
                if (pos.Left > boundsPixels.Right)
                    pos.Left = boundsPixels.Right;
            }
        }
    }

    public override View HitTest(PointerKind pk, VectorI point, bool excludeDisabled)
    {
        // A hidden splitter, or a point outside its frame, hits nothing.
        if (Visibility != Visibility.Visible)
            return null;

        if (!FramePixels.Contains(point))
            return null;

        // Divider gaps are claimed by the splitter itself, so it gets the pointer events that
        // start a drag; any other point falls through to the normal subview hit test.
        if (IsOnDivider(pk, point - FramePixels.TopLeft))
            return this;

        return base.HitTest(pk, point, excludeDisabled);
    }

    protected override void OnSetCursor(Vector pt)
    {
        // The point is in view units. With no divider nearby, the default cursor applies.
        var v = DetermineViewToResize(PointerKind.Mouse, pt, out bool resizingBeforeFillContent);
        if (v == null)
        {
            base.OnSetCursor(pt);
            return;
        }

        v = ResolveHiddenViews(v, resizingBeforeFillContent);

        if (_orientation == Orientation.Vertical)
        {
            // The hidden-row cursor appears when the view that would be resized is gone or has
            // zero height, for example when Shift picked a hidden view.
            SetCursor((v.Height == 0 || v.Gone) ? CursorKind.ResizeHiddenRow : CursorKind.ResizeRow);
        }
        else
        {
            SetCursor((v.Width == 0 || v.Gone) ?  CursorKind.ResizeHiddenColumn : CursorKind.ResizeColumn);
        }
    }

    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        InvalidateLayout();
        base.OnGeometryChanged(flags);
    }

    protected override void OnTouch(Touch touch)
    {
        // A drag starts only on the primary pointer's down event when no drag is running. Every
        // touch still reaches the gesture and the base handler below.
        if (_currentGesture == null && touch.IsPrimary && touch.State == TouchState.Down)
        {
            var v = DetermineViewToResize(touch.PointerKind, touch.ViewPoint(this), out bool resizingBeforeFillContent);
            if (v != null)
            {
                v = ResolveHiddenViews(v, resizingBeforeFillContent);

                // A gone view starts from 0, so dragging grows it from nothing. originalPanelSize
                // keeps its frame size so it can be restored if the view is hidden again.
                double originalSize = _orientation == Orientation.Horizontal ? v.Frame.Width : v.Frame.Height;
                double originalPanelSize = originalSize;   // Original nominal width when not in gone state
                if (v.Gone)
                {
                    originalSize = 0;
                }

                _currentGesture = new GestureDrag(this)
                {
                    StartDrag = t =>
                    {

                    },
                    ContinueDrag = t =>
                    {
                        var point = t.ViewPoint(this);

                        var view = v;
                        if (_orientation == Orientation.Horizontal)
                        {
                            // The sign flips for views after the fill view, because their grabbed
                            // edge is their leading one. With originalSize 200 and the pointer
                            // moving from X 500 to 450, a view before the fill becomes 150 and a
                            // view after it becomes 250.
                            var newWidth = originalSize + (point.X - _currentGesture.StartViewPoint.X) * (resizingBeforeFillContent ? 1 : -1);

                            // Below the threshold the view is hidden, when hiding is allowed. Its
                            // Width is reset to the pre-drag size, so it reappears at that size.
                            if (newWidth < (view.MinWidth ?? 30) && CanHideResizableView)
                            {
                                view.Gone = true;
                                view.Width = originalPanelSize;
                            }
                            else
                            {
                                if (view.MinWidth != null)
                                {
                                    if (newWidth < view.MinWidth.Value)
                                        newWidth = view.MinWidth.Value;
                                }
                                if (view.MaxWidth != null)
                                {
                                    if (newWidth > view.MaxWidth.Value)
                                        newWidth = view.MaxWidth.Value;
                                }
                                // Clamps run min, then max, then zero, so a MaxWidth below
                                // MinWidth wins and a negative result never reaches Width.
                                if (newWidth < 0)
                                    newWidth = 0;

                                view.Width = newWidth;
                                // Dragging back above the threshold un-hides a view that was
                                // collapsed earlier.
                                view.Gone = false;
                            }
                        }
                        else
                        {
                            // Vertical counterpart of the width logic above, using Y, heights and
                            // the same sign rule.
                            var newHeight = originalSize + (point.Y - _currentGesture.StartViewPoint.Y) * (resizingBeforeFillContent ? 1 : -1);

                            if (newHeight < (view.MinHeight ?? 30) && CanHideResizableView)
                            {
                                view.Gone = true;
                                view.Height = originalPanelSize;
                            }
                            else
                            {

                                if (view.MinHeight != null)
                                {
                                    if (newHeight < view.MinHeight.Value)
                                        newHeight = view.MinHeight.Value;
                                }
                                if (view.MaxHeight != null)
                                {
                                    if (newHeight > view.MaxHeight.Value)
                                        newHeight = view.MaxHeight.Value;
                                }
                                if (newHeight < 0)
                                    newHeight = 0;

                                view.Height = newHeight;
                                view.Gone = false;
                            }
                        }

                        // Only sizes change here; OnLayoutSubviews recomputes the frames.
                        InvalidateLayout();
                    },
                    Finished = t =>
                    {
                        // Clearing the field lets the next primary down start a new drag.
                        _currentGesture = null;
                    }
                };
            }
        }
        // The touch that created the gesture is fed to it too, so the gesture receives the down
        // event as well as later moves.
        _currentGesture?.Update(touch);
        base.OnTouch(touch);
    }

    private bool IsOnDivider(PointerKind pk, VectorI ptClient)
    {
        // The threshold is 10 for touch and 4 otherwise, converted to pixels and compared against
        // pixel frames.
        var threshold = HostDpiScale.ToPixels(pk == PointerKind.Touch ? 10 : 4);
        var visibleSubViews = SubViews.Where(x => !x.Gone).ToList();
        // With fewer than two visible views there is no divider to grab.
        if (visibleSubViews.Count < 2)
            return false;

        // A point is on a divider when it lies within the threshold of a visible view's leading
        // edge (except the first view) or of its trailing edge.
        for (int i = 0; i < visibleSubViews.Count; i++)
        {
            var v = visibleSubViews[i];

            if (i > 0)
            {
                if (_orientation == Orientation.Vertical)
                {
                    if (Math.Abs(ptClient.Y - v.FramePixels.Top) < threshold)
                        return true;
                }
                else
                {
                    if (Math.Abs(ptClient.X - v.FramePixels.Left) < threshold)
                        return true;
                }
            }
            if (i < SubViews.Count - 1)
            {
                if (_orientation == Orientation.Vertical)
                {
                    if (Math.Abs(ptClient.Y - v.FramePixels.Bottom) < threshold)
                        return true;
                }
                else
                {
                    if (Math.Abs(ptClient.X - v.FramePixels.Right) < threshold)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the view a drag at ptClient should resize, or null when no edge is near.
    /// beforeFillContent reports whether that view comes before the first FillParent view, and this
    /// sets the drag sign. Example, horizontal [A fixed, B fill, C fixed]: A's right edge returns A
    /// with true, and C's left edge returns C with false. The returned neighbour at i-1 or i+1 may
    /// be gone; ResolveHiddenViews deals with that.
    /// </summary>
    private View DetermineViewToResize(PointerKind pk, Vector ptClient, out bool beforeFillContent)
    {
        var threshold = 4d;
        if (pk == PointerKind.Touch)
            threshold = 10;

        // Starts true and becomes false once a FillParent view has been passed.
        beforeFillContent = true;
        for (int i = 0; i < SubViews.Count; i++)
        {
            var v = SubViews[i];
            if (v.Gone)
                continue;

            if (i > 0)
            {
                if (_orientation == Orientation.Vertical)
                {
                    if (Math.Abs(ptClient.Y - v.Frame.Top) < threshold)
                    {
                        if (v.Height == AutoSize.FillParent || beforeFillContent)
                            return SubViews[i - 1];
                        else
                            return v;
                    }
                }
                else
                {
                    if (Math.Abs(ptClient.X - v.Frame.Left) < threshold)
                    {
                        if (v.Width == AutoSize.FillParent || beforeFillContent)
                            return SubViews[i - 1];
                        else
                            return v;
                    }
                }
            }

            if (i < SubViews.Count - 1)
            {
                if (_orientation == Orientation.Vertical)
                {
                    if (Math.Abs(ptClient.Y - v.Frame.Bottom) < threshold)
                    {
                        // At the trailing edge of a fill view, or of any view after one, the next
                        // view is chosen and the flag turns false, which reverses the drag sign.
                        if (v.Height == AutoSize.FillParent || !beforeFillContent)
                        {
                            beforeFillContent = false;
                            return SubViews[i + 1];
                        }
                        else
                            return v;
                    }
                }
                else
                {
                    if (Math.Abs(ptClient.X - v.Frame.Right) < threshold)
                    {
                        if (v.Width == AutoSize.FillParent || !beforeFillContent)
                        {
                            beforeFillContent = false;
                            return SubViews[i + 1];
                        }
                        else
                            return v;
                    }
                }
            }


            // The flag is updated after both edge checks, so a fill view's own edges are tested
            // while it still reads "before".
            if (_orientation == Orientation.Vertical)
            {
                if (v.Height == AutoSize.FillParent)
                    beforeFillContent = false;
            }
            else
            {
                if (v.Width == AutoSize.FillParent)
                    beforeFillContent = false;
            }
        }

        return null;
    }

    /// <summary>
    /// Size along the layout axis, used to compare against the FillParent value.
    /// </summary>
    private double ViewSize(View view)
    {
        if (_orientation == Orientation.Vertical)
            return view.Height;
        else
            return view.Width;
    }

    /// <summary>
    /// Turns the view chosen by DetermineViewToResize into the one actually resized when gone views
    /// sit at that edge. Before the fill view it walks back to the nearest non-gone view (or index
    /// 0), and after it the search goes forward. Holding Shift picks the adjacent gone view
    /// instead, so it can be dragged open. Example [A, B gone, C fill], grabbing C's left edge: B
    /// is passed in, this returns A, or B with Shift.
    /// </summary>
    private View ResolveHiddenViews(View view, bool beforeFillContent)
    {
        int i = SubViews.IndexOf(view);
        int previous = i;
        bool shift = Keyboard.IsKeyPressed(KeyCode.Shift);

        if (beforeFillContent)
        {
            // Skip back to include hidden views
            while (i > 0 && SubViews[i].Gone)
            {
                i--;
            }

            // With shift held, step forward onto the following hidden
            // view if it isn't content-sizing
            if (shift && i + 1 < SubViews.Count && SubViews[i + 1].Gone && ViewSize(SubViews[i + 1]) != AutoSize.FillParent)
                i++;

        }
        else
        {
            // Skip forward to include hiden views
            while (i + 1 < SubViews.Count && SubViews[i].Gone)
            {
                i++;
            }

            // Steps back onto the last gone view skipped, and only if at least one was skipped.
            if (shift && i > previous)
                i--;
        }

        return SubViews[i];
    }

    /// <summary>
    /// True only when both limits are set and the minimum is below the maximum, so the 9999
    /// fallback never decides the result.
    /// </summary>
    private bool IsViewResizable(View v)
    {
        if (_orientation == Orientation.Horizontal)
        {
            return (v.MinWidth ?? 0) < (v.MaxWidth ?? 9999) && v.MinWidth != null && v.MaxWidth != null;
        }
        else
        {
            return (v.MinHeight ?? 0) < (v.MaxHeight ?? 9999) && v.MinHeight != null && v.MaxHeight != null;
        }
    }

    class ThemeData
    {
        public IDrawable Background;
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();

        var theme = this.GetThemeClass<ThemeData>();
        // The background comes from the theme class.
        Background = theme.Background;
    }

    protected override AutomationPeerView OnCreateAutomationPeer()
    {
        return new AutomationSplitter(this);
    }

    public class AutomationSplitter : AutomationPeerView<Splitter>
    {
        public AutomationSplitter(Splitter owner) : base(owner)
        {
        }

        protected override AutomationControlType GetControlType()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetName()
        {
            // Without a Name, automation gets a label based on orientation.
            if (Owner.Name == null)
            {
                if (Owner._orientation == Orientation.Vertical)
                    return "Vertical Splitter";

                return "Horizontal Splitter";
            }

            return Owner.Name;
        }

        protected override string GetClassName()
        {
            return "Splitter";
        }
    }
}
