using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;

/// <summary>
/// Zoomable timeline showing the play position, loop range, markers and regions
/// </summary>
internal sealed partial class TimelineView2 : LinearLayout, IViewWithCustomZoom
{
    // Constructor
    public TimelineView2()
        : base(Orientation.Vertical)
    {
        // Setup look
        ThemeClass = "Cantabile.TimelineView";

        // The layout stacks the ruler above the timeline.
        Height = FillParent;
        Width = FillParent;
        TakesFocus = true;
        TabStop = true;

        // Focus moves among the handles and the timeline inside this view.
        IsLocalFocusContainer = true;

        // Create the sub views
        SubViews.Add(_checkpointIndicator = new TimeRuler(this));

        // Child views
        SubViews.Add(_timeline = new TimelineView(this)
        {
            Width = FillParent,
            Height = FillParent,
        });

        // Starting geometry for before any tempo map is set. The 10 pixel left and right insets
        // keep the end handles off the edges.
        ContentSize = new Size(640, 100);
        ContentInsets = new EdgeInsets(10, 0, 10, 0);

        // Added in this order, so the caret is drawn on top, then the play head, then the loop
        // handles.
        _timeline.SubViews.Add(_loopStart);
        _timeline.SubViews.Add(_loopEnd);
        _timeline.SubViews.Add(_playHead);
        _timeline.SubViews.Add(_caret);

        _annotations.onLeaveBatch = _annotations_onLeaveBatch;
        _events.onLeaveBatch = _events_onLeaveBatch;

        // Put something in the event list so people know what it's for
        _events.Add(new ItemInfo
        {
            Start = 1000000,
            End = 2000000,
            Color = BasicColor.Red,
            Label = Strings.TimelineView_MidiEvents,
        });
    }

    /// <summary>
    /// Snap step sizes, scanned in rising order by LoopSnapToNear. The values are in the units
    /// SnapPosition passes, which are its time divided by 1000.
    /// </summary>
    static long[] _loopSnapSizes =
    {
        1,
        5,
        10,
        50,
        100,
        500,
        1000,
        5000,
        10000,
        15 * 1000,
        30 * 1000,
        60 * 1000,
        5 * 60 * 1000,
        10 * 60 * 1000,
        15 * 60 * 1000,
        30 * 60 * 1000,
        60 * 60 * 1000,
        5 * 60 * 60 * 1000,
        10 * 60 * 60 * 1000,
        15 * 60 * 60 * 1000,
        30 * 60 * 60 * 1000,
        60 * 60 * 60 * 1000
    };

    /// <summary>
    /// Gets the listener notified of position and range changes
    /// </summary>
    public ITransportControl GetListener()
    {
        return _listener;
    }

    /// <summary>
    /// Sets the listener notified of position and range changes
    /// </summary>
    public void SetListener(ITransportControl listener)
    {
        _listener = listener;
    }

    /// <summary>
    /// Gets the tempo map being displayed
    /// </summary>
    public TempoMap GetTempoMap()
    {
        return _tempoMap;
    }

    /// <summary>
    /// Sets the tempo map being displayed
    /// </summary>
    public void SetTempoMap(TempoMap value)
    {
        // Store it
        _tempoMap = value;

        // Update total length
        _totalLength = value != null ? value.GetTotalLength() : 100;

        // Reset handles
        _loopStart.SetPosition(0);
        // Resets the loop to the whole song. Without a tempo map it is 0 .. 100.
        _loopEnd.SetPosition(_totalLength);
        _caret.SetPosition(0);
        // Resets the play head from the tempo map's own play position.
        _playHead.SetPosition(_tempoMap?.GetPosition() ?? 0);

        // Hide everything when there's nothing to show
        _caret.Gone = _tempoMap == null;
        _loopStart.Gone = _tempoMap == null;
        _loopEnd.Gone = _tempoMap == null;
        _playHead.Gone = _tempoMap == null;
        _timeline.Gone = _tempoMap == null;

        // Update bits
        _checkpointIndicator.Invalidate();

        // Layout
        FitToWidth();
        // FitToWidth runs after the length is updated, so the scale fits the new length.
        InvalidateLayout();
    }

    // Recalculate the total length so it covers the loop range, keeping the current scale
    void UpdateTotalLength()
    {
        if (_tempoMap == null)
        {
            _totalLength = 100;
            return;
        }

        double width = ContentSize.Width;
        // For example, a length of 1000 across 500 pixels gives a scale of 2. A new length of 1200
        // then gives a width of 600.
        double scale = _totalLength / width;
        long oldLength = _totalLength;

        _totalLength = _tempoMap.GetTotalLength();
        if (GetLoopStart() > _totalLength)
            _totalLength = GetLoopStart();
        if (GetLoopEnd() > _totalLength)
            _totalLength = GetLoopEnd();

        // The content size is only rewritten when the length changed, to avoid needless layout.
        if (_totalLength != oldLength)
        {
            ContentSize = new Size(_totalLength / scale, 0);
        }
    }

    /// <summary>
    /// Gets the grid settings of the timeline
    /// </summary>
    public IDrawSession GetGridSettings()
    {
        return _timeline.GetLayer();
    }

    /// <summary>
    /// Sets the grid settings of the timeline
    /// </summary>
    public void SetGridSettings(IDrawSession value)
    {
        _timeline.SetLayer(value);
    }

    /// <summary>
    /// Gets the format used to display timecodes
    /// </summary>
    public TimeFormat GetTimeFormat()
    {
        return _checkpointIndicator.GetTimeFormat();
    }

    /// <summary>
    /// Sets the format used to display timecodes
    /// </summary>
    public void SetTimeFormat(TimeFormat value)
    {
        _checkpointIndicator.SetTimeFormat(value);
    }

    /// <summary>
    /// Gets whether snapping is enabled
    /// </summary>
    public bool IsSnapEnabled()
    {
        return _snapEnabled;
    }

    /// <summary>
    /// Sets whether snapping is enabled
    /// </summary>
    public void SetSnapEnabled(bool value)
    {
        _snapEnabled = value;
    }

    /// <summary>
    /// Scales and scrolls the timeline so that it fits into the view nicely
    /// </summary>
    public void FitToWidth()
    {
        // The content width equals the visible width less the insets, and the view is scrolled to
        // the start.
        SetContentGeometry(null, new Size(VisibleBounds.Width - ContentInsets.Width, 0), new Vector(0, ContentOffset.Y), null);
        _wasFullyZoomedOut = true;
    }

    /// <summary>
    /// Sets the content width to the total length, a single unit per pixel
    /// </summary>
    public void ApplyContentWidth()
    {
        // One pixel per position unit.
        SetContentGeometry(null, new Size(_totalLength, 0), new Vector(0, ContentOffset.Y), null);
    }

    /// <summary>
    /// Zooms to show the loop range
    /// </summary>
    public void ZoomToLoop()
    {
        SetVisibleRange(GetLoopStart(), GetLoopEnd(), true);
    }

    /// <summary>
    /// Zooms by a factor, keeping the x-coordinate passed in place
    /// </summary>
    public void ZoomAt(double factor, double x)
    {
        if (_tempoMap == null)
            return;

        double oldWidth = ContentSize.Width;
        double newWidth = oldWidth * factor;
        // The content can't be narrower than the view, nor wider than one pixel per position unit.
        if (newWidth < VisibleBounds.Width - ContentInsets.Width)
            newWidth = VisibleBounds.Width - ContentInsets.Width;
        if (newWidth > _totalLength)
            newWidth = _totalLength;

        // Shifts the offset so the point at x stays in place. For example, going from 1000 to 1100
        // pixels wide with x = 200 moves the offset left by 20.
        double scale = newWidth / oldWidth;
        var size = new Size(newWidth, ContentSize.Height);
        ContentSize = size;
        SetContentGeometry(null, size, new Vector(ContentOffset.X - (x * scale - x), 0), null);
    }

    /// <summary>
    /// Zooms in by 10%
    /// </summary>
    public void ZoomIn()
    {
        ZoomAt(1.1, VisibleBounds.Center.X);
    }

    /// <summary>
    /// Zooms out by 10%
    /// </summary>
    public void ZoomOut()
    {
        ZoomAt(0.9, VisibleBounds.Center.X);
    }

    /// <summary>
    /// Zooms to a fixed span starting just before the play head
    /// </summary>
    public void ZoomAroundPlayhead()
    {
        if (_tempoMap == null)
            return;

        // Expand just a bit
        long start = _tempoMap.PositionToMicroseconds(GetPlayPosition()) - 1000;
        if (start < 0)
            start = 0;

        long newDuration = 15 * 1000000L;
        long end = start + newDuration;

        var snap = _tempoMap.MicrosecondsToPosition(start);
        var snapEnd = _tempoMap.MicrosecondsToPosition(end);
        // If that span covers the whole song, the view fits instead of zooming past it.
        if (snapEnd - snap >= _totalLength)
        {
            FitToWidth();
            return;
        }

        SetVisibleRange(snap, snapEnd, true);
    }

    /// <summary>
    /// Scales and scrolls the timeline so the range passed fills the view
    /// </summary>
    public void SetVisibleRange(long start, long end, bool notify)
    {
        if (_tempoMap == null)
            return;

        // An empty or reversed range means everything from start to the end of the song.
        if (end <= start)
            end = _totalLength;

        // Setting the geometry must not notify the listener. Notifying is up to the caller through
        // notify.
        _suppressNotify = true;
        // For example, with a length of 1000, 500 visible pixels and a range of 200 .. 400, the
        // width is 2500 and the offset is 500.
        double width = _totalLength * ((VisibleBounds.Width - ContentInsets.Width) / (end - start));
        double offset = start * width / _totalLength;
        SetContentGeometry(null, new Size(width, 0), new Vector(-offset, 0), null);
        _suppressNotify = false;

        if (notify)
            NotifyScroll();
    }

    /// <summary>
    /// If the position passed is not currently displayed in the visible part of the view
    /// then scroll so it appears near the nearest edge of the visible area.
    /// </summary>
    public void ScrollIntoView(long pos)
    {
        if (_tempoMap == null)
            return;

        if (pos < 0)
            pos = 0;

        // Leaves a 50 pixel margin between the position and the edge it scrolls toward.
        if (pos < GetVisibleStart())
            ContentOffset = new Vector(-(TimeToPixel(pos) - 50), 0);
        else if (pos > GetVisibleEnd())
            ContentOffset = new Vector(-(TimeToPixel(pos) - VisibleBounds.Width + 50), 0);
    }

    /// <summary>
    /// Gets the position currently displayed at the left edge of the view, taking the 
    /// visible bounds inset region into consideration.
    /// </summary>
    public long GetVisibleStart()
    {
        // The inset regions at each end count as off screen.
        return PixelToTime(VisibleBounds.Left + ContentInsets.Left);
    }

    /// <summary>
    /// Gets the position currently displayed at the right edge of the view, taking the
    /// visible bounds inset region into consideration.
    /// </summary>
    public long GetVisibleEnd()
    {
        return PixelToTime(VisibleBounds.Right - ContentInsets.Right);
    }

    /// <summary>
    /// Gets the loop start position
    /// </summary>
    public long GetLoopStart()
    {
        return _loopStart.GetPosition();
    }

    /// <summary>
    /// Sets the loop start position
    /// </summary>
    public void SetLoopStart(long value)
    {
        _loopStart.SetPosition(value);
        // The loop may now run past the song, so the length is recalculated.
        UpdateTotalLength();
    }

    /// <summary>
    /// Gets the loop end position
    /// </summary>
    public long GetLoopEnd()
    {
        return _loopEnd.GetPosition();
    }

    /// <summary>
    /// Sets the loop end position (-1 for the end of the tempo map)
    /// </summary>
    public void SetLoopEnd(long value)
    {
        // -1 only stands for the song end when a tempo map is set. Otherwise it clamps to 0.
        if (value == -1 && _tempoMap != null)
            value = _tempoMap.GetTotalLength();

        _loopEnd.SetPosition(value);
        UpdateTotalLength();
    }

    /// <summary>
    /// Gets the play position
    /// </summary>
    public long GetPlayPosition()
    {
        return _playHead.GetPosition();
    }

    /// <summary>
    /// Sets the play position
    /// </summary>
    public void SetPlayPosition(long value)
    {
        _playHead.SetPosition(value);
    }

    /// <summary>
    /// Moves the play head, optionally scrolling to follow it and notifying the listener
    /// </summary>
    public void MovePlayhead(long position, bool autoScroll, bool notify)
    {
        // Don't scroll when inside a fully visible loop
        if (position >= GetLoopStart() && position <= GetLoopEnd()
            && GetLoopStart() >= GetVisibleStart() && GetLoopStart() < GetVisibleEnd()
            && GetLoopEnd() >= GetVisibleStart() && GetLoopEnd() < GetVisibleEnd())
        {
            autoScroll = false;
        }

        if (autoScroll)
        {
            // Scrolls when the play head moves into the outer 5% band at either edge. The new view
            // puts it 5% in from the left. For example, a span of 1000 starting at 0 gives edges
            // at 50 and 950.
            long span = GetVisibleEnd() - GetVisibleStart();
            long leftEdge = GetVisibleStart() + span * 5 / 100;
            long rightEdge = GetVisibleStart() + span * 95 / 100;
            if ((GetPlayPosition() > GetVisibleStart() && position <= leftEdge) || (GetPlayPosition() < GetVisibleEnd() && position >= rightEdge))
            {
                long start = position - span * 5 / 100;
                if (start < 0)
                    start = 0;
                SetVisibleRange(start, start + span, true);
            }
        }

        // The old play position is read above, so the play head moves only after the scroll check.
        _playHead.SetPosition(position);

        if (notify)
        {
            NotifyPlayPositionChanged();
            NotifyFocusedPositionChanged();
        }
    }

    /// <summary>
    /// Gets the position of the focused handle, or the play position
    /// </summary>
    public long GetFocusedPosition()
    {
        if (_tempoMap == null)
            return 0;

        // The caret never takes focus, so this can only be the play head or a loop handle.
        if (LocalFocus is TimelineHandle handle)
            return handle.GetPosition();

        return _playHead.GetPosition();
    }

    /// <summary>
    /// Moves the focus to a handle
    /// </summary>
    public void FocusHandle(HandleKind kind)
    {
        // The play head can't take the focus while locked
        if (kind == HandleKind.PlayHead && _cursorLocked)
            kind = HandleKind.Timeline;

        switch (kind)
        {
            case HandleKind.PlayHead:
            case HandleKind.LoopStart:
            case HandleKind.LoopEnd:
            {
                var focus = (from v in AllSubViews(false) where (v is TimelineHandle x) && x.GetKind() == kind select v).FirstOrDefault();
                focus.TakeFocus(true);
                break;
            }

            case HandleKind.Timeline:
            {
                _timeline.TakeFocus(true);
                break;
            }
        }
    }

    /// <summary>
    /// Moves the play head to a marker
    /// </summary>
    public void GoToMarker(TimeMarker marker)
    {
        // The play head stays put while locked, but focus still moves to the timeline.
        if (!_cursorLocked)
            MovePlayhead(marker.Position, false, true);

        _timeline.TakeFocus(true);
    }

    /// <summary>
    /// Gets whether the play head is locked
    /// </summary>
    public bool IsCursorLocked()
    {
        return _cursorLocked;
    }

    /// <summary>
    /// Sets whether the play head is locked
    /// </summary>
    public void SetCursorLocked(bool value)
    {
        if (_cursorLocked == value)
            return;

        _cursorLocked = value;

        if (value)
        {
            // Check focus
            if (LocalFocus is TimelineHandle handle && handle.GetKind() == HandleKind.PlayHead)
            {
                _timeline.TakeFocus(true);
            }
        }
    }

    /// <summary>
    /// Sets the loop range
    /// </summary>
    public void SetLoopRange(long start, long end, bool notify)
    {
        // Stored as given. The order is not fixed here.
        _loopStart.SetPosition(start);
        _loopEnd.SetPosition(end);
        UpdateTotalLength();

        if (notify)
        {
            // Restarts the listener for the new range.
            _listener.Stop();
            _listener.Play();
        }
    }

    /// <summary>
    /// Gets the markers for the timeline
    /// </summary>
    public IList<TimeMarker> GetMarkers()
    {
        return _annotations;
    }

    /// <summary>
    /// Redraws the ruler
    /// </summary>
    public void InvalidateRuler()
    {
        _checkpointIndicator.Invalidate();
    }

    /// <summary>
    /// Given a view space coordinate, return the associated marker
    /// </summary>
    public TimeMarker MarkerAt(Vector vs)
    {
        var localSpace = ConvertCoordsTo(_checkpointIndicator, vs);
        return _checkpointIndicator.MarkerAt(localSpace);
    }

    /// <summary>
    /// Gets the selected marker
    /// </summary>
    public TimeMarker GetSelectedMarker()
    {
        return _checkpointIndicator.GetSelectedMarker();
    }

    /// <summary>
    /// Sets the selected marker
    /// </summary>
    public void SetSelectedMarker(TimeMarker value)
    {
        _checkpointIndicator.SetSelectedMarker(value);
    }

    /// <summary>
    /// Gets the regions for the timeline
    /// </summary>
    public IList<ItemInfo> GetRegions()
    {
        return _events;
    }

    /// <summary>
    /// Redraws the regions
    /// </summary>
    public void RedrawRegions()
    {
        _checkpointIndicator.Invalidate();
    }

    /// <summary>
    /// Given a view space coordinate, return the associated region
    /// </summary>
    public ItemInfo RegionAt(Vector vs)
    {
        var localSpace = ConvertCoordsTo(_checkpointIndicator, vs);
        return _checkpointIndicator.RangeAt(localSpace);
    }

    /// <summary>
    /// Gets the selected region
    /// </summary>
    public ItemInfo GetSelectedRegion()
    {
        return _checkpointIndicator.GetSelectedRange();
    }

    /// <summary>
    /// Sets the selected region
    /// </summary>
    public void SetSelectedRegion(ItemInfo value)
    {
        _checkpointIndicator.SetSelectedRange(value);
    }

    /// <summary>
    /// Snaps a position to the nearest beat, bar or time step
    /// </summary>
    /// <param name="position"></param>
    public long SnapPosition(long position)
    {
        // Returns 0 without a tempo map.
        if (_tempoMap == null)
            return 0;

        bool snap = IsSnapEnabled();

        // Shift inverts the snap setting.
        if (Keyboard.IsKeyPressed(VK_SHIFT))
            snap = !snap;

        if (!snap)
            return position;

        // What kind of calc is it - bars and beats or time
        if (GetTimeFormat() == TimeFormat.Musical)
        {
            var barBeat = _tempoMap.PositionToMusicalTime(position);
            long barStart = _tempoMap.MusicalTimeToPosition(new CellPosition(barBeat.Row, 0));
            double barX = TimeToPixel(barStart);
            double beatWidth = TimeToPixel(_tempoMap.MusicalTimeToPosition(new CellPosition(barBeat.Row, 1))) - barX;
            // When beats are under 15 pixels apart, snapping goes to the nearest bar start. A tie
            // goes to the bar start.
            if (beatWidth < 15)
            {
                // Beats too close together, snap to whole bars
                long nextBar = _tempoMap.MusicalTimeToPosition(new CellPosition(barBeat.Row + 1, 0));
                if (Math.Abs(position - nextBar) < Math.Abs(position - barStart))
                {
                    return nextBar;
                }
                return barStart;
            }

            // Snap to beats
            int divisions = 1;
            var trybelow = new CellPosition(barBeat.Row, (double)(int)(barBeat.Column * divisions) / divisions);
            var tryabove = new CellPosition(barBeat.Row, trybelow.Column + 1.0 / divisions);

            long nearTime = _tempoMap.MusicalTimeToPosition(trybelow);
            long farTime = _tempoMap.MusicalTimeToPosition(tryabove);

            if (Math.Abs(position - farTime) < Math.Abs(position - nearTime))
            {
                return farTime;
            }
            return nearTime;
        }
        else
        {
            long pos = _tempoMap.PositionToMicroseconds(position);
            // Takes the time spanned by 10 pixels at this zoom. LoopSnapToNear rounds it up to a
            // step from the table, in whole thousands of time units.
            long pixelSize = _tempoMap.PositionToMicroseconds(PixelToTime(110)) - _tempoMap.PositionToMicroseconds(PixelToTime(100));
            // In case we're too close, pick something big enough
            pixelSize = LoopSnapToNear(pixelSize / 1000) * 1000;
            // For example, pos 12345 with a step of 10000 tries 10000 and 20000 and picks 10000. A
            // tie goes to the later step.
            long tryNear = pos / pixelSize * pixelSize;
            long tryNext = tryNear + pixelSize;
            if (Math.Abs(pos - tryNear) < Math.Abs(pos - tryNext))
            {
                pos = tryNear;
            }
            else
            {
                pos = tryNext;
            }
            return _tempoMap.MicrosecondsToPosition(pos);
        }
    }

    // Step a position by a unit in the current time format
    long AdjustPosTime(long pos, StepUnit unit, int direction)
    {
        if (unit == StepUnit.Absolute)
        {
            if (direction < 0)
                pos = 0;
            else
                pos = _totalLength;
        }
        else if (GetTimeFormat() == TimeFormat.Realtime)
        {
            long time = _tempoMap.PositionToMicroseconds(pos);
            switch (unit)
            {
                case StepUnit.Fine:
                    time += direction * 100000;
                    break;

                case StepUnit.Normal:
                    time += direction * 500000;
                    break;

                case StepUnit.Coarse:
                    time += direction * 5000000;
                    break;
            }
            pos = _tempoMap.MicrosecondsToPosition(time);
        }
        else
        {
            var barBeat = _tempoMap.PositionToMusicalTime(pos);
            switch (unit)
            {
                case StepUnit.Fine:
                    // Stepping back from a bar's first beat goes to the last beat of the previous
                    // bar. From bar 1 it goes to the start of bar 0.
                    if (barBeat.Column == 0 && direction < 0)
                    {
                        // Back to the last beat of the previous bar
                        barBeat.Row--;
                        barBeat.Column = 0;
                        if (barBeat.Row > 0)
                        {
                            barBeat.Column = _tempoMap.GetTimeSignatureAt(_tempoMap.MusicalTimeToPosition(barBeat)).Level - 1;
                        }
                    }
                    else
                    {
                        // The +0.5 rounds a fractional beat to the nearest whole beat after the
                        // step. For example, 1.3 + 1 gives 2.
                        barBeat.Column = (int)(barBeat.Column + direction + 0.5);
                    }
                    break;

                case StepUnit.Normal:
                    // Stepping back mid-bar goes first to the start of the current bar.
                    if (direction < 0 && barBeat.Column != 0)
                    {
                        barBeat.Column = 0;
                    }
                    else
                    {
                        barBeat.Row += direction;
                        barBeat.Column = 0;
                    }
                    break;

                case StepUnit.Coarse:
                    barBeat.Row += direction * 8;
                    barBeat.Column = 0;
                    if (barBeat.Row < 0)
                        barBeat.Row = 0;
                    break;
            }

            if (barBeat.Row < 0)
                barBeat.Row = 0;

            pos = _tempoMap.MusicalTimeToPosition(barBeat);
        }

        if (pos < 0)
            pos = 0;
        if (pos > _totalLength)
            pos = _totalLength;
        return pos;
    }

    // Notify the listener when the focused position changes
    void NotifyFocusedPositionChanged()
    {
        long pos = GetFocusedPosition();
        // The listener hears only real changes, not repeats of the same position.
        if (pos == _lastFocusedPosition)
            return;

        _lastFocusedPosition = pos;

        if (_listener != null && !_suppressNotify)
            _listener.Play();
    }

    // Notify the listener when the view scrolls or zooms
    void NotifyScroll()
    {
        if (_listener != null && !_suppressNotify)
            _listener.Pause();
    }

    // Make sure the loop range is the right way round and notify the listener
    void SanitizeLiveEditRegions()
    {
        // The handles may have crossed, so start and end are swapped. The length is updated after
        // each set.
        if (GetLoopStart() > GetLoopEnd())
        {
            long start = GetLoopStart();
            long end = GetLoopEnd();
            SetLoopEnd(start);
            SetLoopStart(end);
        }

        UpdateTotalLength();

        if (_listener != null && !_suppressNotify)
            _listener.Stop();
    }

    // Notify the listener when the play position changes
    void NotifyPlayPositionChanged()
    {
        if (_listener != null && !_suppressNotify)
            _listener.Seek(_playHead.GetPosition());
    }

    static long LoopSnapToNear(long ticks)
    {
        // Returns the first size strictly greater than ticks, so 5 gives 10. Anything at or above
        // the last entry gives the largest size.
        foreach (var snap in _loopSnapSizes)
        {
            if (ticks < snap)
                return snap;
        }

        return _loopSnapSizes[_loopSnapSizes.Length - 1];
    }

    protected override RectangleI OnGetLayoutBounds()
    {
        return VisibleBoundsPixels;
    }

    // Track the mouse with the hover caret
    protected override void OnTouch(Touch t)
    {
        // Only plain mouse moves move the caret. Touches fall through to the base handling.
        if (t.IsMouseMove)
        {
            var pt = t.ViewPoint(this);
            _caret.SetPosition(SnapPosition(PixelToTime(pt.X)));
            UpdateShowHideCaret();
        }

        base.OnTouch(t);
    }

    // Load theme
    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        _themeData = GetThemeClass<ThemeData>();
        Background = _themeData.Background;
    }

    // Custom zoom

    void IViewWithCustomZoom.OnWheelZoom(Vector pt, double amount)
    {
        ZoomAt(1 + amount * 0.05, pt.X);
    }

    void IViewWithCustomZoom.OnTouchZoom(GesturePanZoom.TouchInfo touch1, GesturePanZoom.TouchInfo touch2)
    {
        // Each finger's time at the start of the pinch is stored on its touch, so the same times
        // stay under the fingers as the zoom changes.
        if (!(touch1.User is ZoomTouchState distFromLeft1))
            touch1.User = distFromLeft1 = new ZoomTouchState { DistanceAtStartOfPinch = PixelToTime(touch1.ViewPoint.X) };
        if (!(touch2.User is ZoomTouchState distFromLeft2))
            touch2.User = distFromLeft2 = new ZoomTouchState { DistanceAtStartOfPinch = PixelToTime(touch2.ViewPoint.X) };

        // Scale factor
        var offset1 = TimeToPixel(distFromLeft1.DistanceAtStartOfPinch);
        var offset2 = TimeToPixel(distFromLeft2.DistanceAtStartOfPinch);
        var hostW1 = ToHostPixels(new Vector(offset1, 0)).X;
        var hostW2 = ToHostPixels(new Vector(offset2, 0)).X;
        // The ratio of the fingers' current spread to the spread of their stored times at the
        // current scale.
        var factor = (double)Math.Abs(touch1.HostPixels.X - touch2.HostPixels.X) / Math.Abs(hostW1 - hostW2);

        // New content size
        var newContentSize = ContentSize.Width * factor;
        // The same limits as ZoomAt, except that the insets are not subtracted here.
        if (newContentSize < VisibleBounds.Width)
            newContentSize = VisibleBounds.Width;
        if (newContentSize > _totalLength)
            newContentSize = _totalLength;
        ContentSize = new Size(newContentSize, ContentSize.Height);

        // Update anchor
        var pixel = FromHostPixels(touch1.HostPixels).X;
        var visibleOffset = TimeToPixel(distFromLeft1.DistanceAtStartOfPinch);
        // Scrolls so that the first finger's stored time lies under that finger again.
        ContentOffset = new Vector(ContentOffset.X - (visibleOffset - pixel), ContentOffset.Y);

        // Update current pos
        touch1.ViewPoint = touch1.Touch.ViewPoint(this);
        touch2.ViewPoint = touch2.Touch.ViewPoint(this);
    }

    /// <summary>
    /// Moves the play head to the hover caret position
    /// </summary>
    public void CommitHoverPosition()
    {
        if (_cursorLocked)
            return;

        // Only commits while the caret is shown. StepForward and StepBack wrap the move, as they do
        // for a play head drag.
        if (_caret.Visible)
        {
            _listener.StepForward();
            MovePlayhead(_caret.GetPosition(), false, true);
            _listener.StepBack();
        }
    }

    // Update the visibility of the hover caret - called whenever something 
    // that might indicate the caret shouldn't show
    void UpdateShowHideCaret()
    {
        // The caret hides while a handle has focus, with no tempo map, when the mouse is away, or
        // when the view has no active focus.
        _caret.Gone = LocalFocus is TimelineHandle || _tempoMap == null || MousePresence == Presence.Absent || ActiveFocusPresence == Presence.Absent;
    }

    // Targeted invalidation

    // Called when the list of markers changes
    void _annotations_onLeaveBatch()
    {
        // Redraw the ruler
        _checkpointIndicator.Invalidate();
    }

    // Called when the list of regions changes
    void _events_onLeaveBatch()
    {
        // Redraw the ruler
        _checkpointIndicator.Invalidate();
    }

    // Time under a finger at the start of a pinch
    /// <summary>
    /// How far a handle moves by keyboard: a fine or normal step, a coarse page, or to either end.
    /// </summary>
    public enum StepUnit
    {
        Fine,
        Normal,
        Coarse,
        Absolute,
    }

    /// <summary>
    /// The focusable parts of the timeline: the hover caret, the play head, the loop's two ends and
    /// the timeline strip itself.
    /// </summary>
    public enum HandleKind
    {
        Caret,
        PlayHead,
        LoopStart,
        LoopEnd,
        Timeline,
    }

    sealed class ZoomTouchState
    {
        public long DistanceAtStartOfPinch;
    }

    // Themeable properties
    class ThemeData
    {
        public IDrawable Background;
    }

    // Layout size that fills the parent
    const double FillParent = -1;

    // Virtual key codes
    const int VK_SHIFT = 16;
    const int VK_PRIOR = 33;
    const int VK_NEXT = 34;
    const int VK_END = 35;
    const int VK_HOME = 36;
    const int VK_LEFT = 37;
    const int VK_RIGHT = 39;

    // Variables
    bool _snapEnabled;
    bool _cursorLocked;
    ITransportControl _listener;
    TempoMap _tempoMap;
    ThemeData _themeData;
    TimeRuler _checkpointIndicator;
    TimelineView _timeline;
    long _lastFocusedPosition;
    bool _suppressNotify;
    bool _wasFullyZoomedOut;
    double _lastWidth;
    ObservableList<TimeMarker> _annotations = new ObservableList<TimeMarker>();
    ObservableList<ItemInfo> _events = new ObservableList<ItemInfo>();
    /// <summary>
    /// This default is replaced by SetTempoMap.
    /// </summary>
    long _totalLength = 1000;
    TimelineHandle _caret = new TimelineHandle(HandleKind.Caret);
    TimelineHandle _playHead = new TimelineHandle(HandleKind.PlayHead);
    TimelineHandle _loopStart = new TimelineHandle(HandleKind.LoopStart);
    TimelineHandle _loopEnd = new TimelineHandle(HandleKind.LoopEnd);
}
