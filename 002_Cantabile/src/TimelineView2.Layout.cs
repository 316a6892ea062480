using Topten.GuiKit;

partial class TimelineView2
{
    protected override void OnLayoutView(View view, RectangleI bounds, Gravity defaultGravity)
    {
        // Take default
        base.OnLayoutView(view, bounds, defaultGravity);

        // Update child content insets etc...
        view.ContentInsets = ContentInsets;
        // Each child shares this view's content geometry, so all of them scroll and zoom together.
        view.ContentOffset = ContentOffset;
        view.ContentSize = ContentSize;

        // Handle frames depend on the timeline's height and on the content width, so they are
        // rebuilt after it lays out.
        if (view == _timeline)
        {
            _caret.UpdateFrame();
            _playHead.UpdateFrame();
            _loopStart.UpdateFrame();
            _loopEnd.UpdateFrame();
        }
    }

    protected override void OnChildFocus(View child)
    {
        base.OnChildFocus(child);
        // The focused handle changed, so listeners may need the new focused position. The caret
        // hides while a handle has focus.
        NotifyFocusedPositionChanged();
        UpdateShowHideCaret();
    }

    protected override void OnFocusPresenceChanged()
    {
        base.OnFocusPresenceChanged();
        UpdateShowHideCaret();
    }

    protected override void OnMousePresenceChanged()
    {
        base.OnMousePresenceChanged();
        UpdateShowHideCaret();
    }
    
    protected override void OnGeometryChanged(GeometryFlag geometry)
    {
        base.OnGeometryChanged(geometry);

        // Re layout handles
        if ((geometry & (GeometryFlag.ContentScale | GeometryFlag.ContentOffset | GeometryFlag.FrameSize | GeometryFlag.FrameScale)) != 0)
        {
            InvalidateLayout();
        }

        // Rescale when width changed
        if (_tempoMap != null)
        {
            // While fully zoomed out, a width change refits, so the whole song stays visible.
            if (Frame.Width != _lastWidth && _wasFullyZoomedOut)
            {
                FitToWidth();
            }

            // Work out if fully zoomed out
            if ((geometry & (GeometryFlag.ContentScale | GeometryFlag.ContentOffset | GeometryFlag.FrameSize | GeometryFlag.FrameScale)) != 0)
            {
                NotifyScroll();

                // Recorded after scrolling, for the next width change to use.
                _wasFullyZoomedOut = GetVisibleStart() == 0 && GetVisibleEnd() == _totalLength;
            }
        }

        // Updated on every geometry change, including when there is no tempo map.
        _lastWidth = Frame.Width;
    }

    // ------------------------------------------------------------------------------------------

    protected override View FindViewToTakeFocus()
    {
        var view = base.FindViewToTakeFocus();
        // Keeps focus on a child, so keyboard input reaches either a handle or the timeline.
        if (view == this || view == null)
        {
            // If no other child views can take the focus, set it on the timeline
            return _timeline;
        }

        return view;
    }

    // Convert between timeline position (model space) and display (view space)

    /// <summary>
    /// Converts a timeline position to an x-coordinate - ignores scrolling offset
    /// </summary>
    public double TimeToPixel(long t)
    {
        // For example, with a total length of 1000 and a content width of 500, t = 200 gives x =
        // 100. _totalLength must not be zero.
        return t * ContentSize.Width / _totalLength;
    }

    /// <summary>
    /// Converts an x-coordinate to a timeline position
    /// </summary>
    public long PixelToTime(double x)
    {
        // Truncates toward zero, so it is not an exact inverse. With the same numbers, x = 101
        // gives 202.
        return (long)(x * _totalLength / ContentSize.Width);
    }
}
