/*
 * Draws a ruler in three horizontal bands above a timeline: markers on top, labelled ranges in the
 * middle and time ticks at the bottom. The owning TimelineView2 supplies pixel/time conversion,
 * markers, regions and the tempo map, and the chosen TimeFormat picks bar/beat ticks or clock
 * ticks. The setters for format, marker and range invalidate only on change, and selecting a
 * marker clears the range selection and vice versa. Hit tests walk markers and ranges from last to
 * first, so the item drawn last wins, and a primary press on a marker moves the timeline to it.
 * The theme must be loaded before drawing or hit testing, since both measure text with its fonts.
 */
using Cantabile;
using Topten.GuiKit;

internal sealed class TimeRuler : View {
    /// <summary>
    /// Filled by GetThemeClass in OnLoadTheme; the colours start as white, but the drawables, fonts
    /// and IColor fields stay null until a theme is loaded.
    /// </summary>
    private class ThemeData {
        public Color MinorTickColor = Color.White;
        public Color MinorTickTextColor = Color.White;
        public Color MajorTickColor = Color.White;
        public Color MajorTickTextColor = Color.White;
        public IDrawable Background;
        public Font MinorTickFont;
        public Font MajorTickFont;
        public IDrawable SelectedLabelBackground;
        public Font LabelFont;
        public IColor LabelTickColor;
        public IColor LabelTextColor;
    }
    private ThemeData _theme;
    private TimelineView2 _timeline;
    private TimeFormat _timeFormat;
    /// <summary>
    /// Each setter clears the other field, so at most one of the selected marker and selected range
    /// is set at a time.
    /// </summary>
    private TimeMarker _selectedMarker;
    private ItemInfo _selectedRange;
    public TimeRuler(TimelineView2 timeline) {
        MarginTop = 1;
        _timeline = timeline;
        ThemeClass = "LabelTicks";
        Height = 45;
        Width = AutoSize.FillParent;
        TakesFocus = false;
        RenderMode = RenderMode.Rasterized;
    }
    public TimeFormat GetTimeFormat() {
        return _timeFormat;
    }
    public void SetTimeFormat(TimeFormat format) {
        if (_timeFormat != format) {
            _timeFormat = format;
            Invalidate();
        }
    }
    public TimeMarker GetSelectedMarker() {
        return _selectedMarker;
    }
    public void SetSelectedMarker(TimeMarker marker) {
        if (_selectedMarker != marker) {
            _selectedMarker = marker;
            _selectedRange = null;
            Invalidate();
        }
    }
    /// <summary>
    /// A marker's hit box starts at its pixel position and extends right by the label width plus 2,
    /// over the full marker band; this matches the label box OnDraw paints.
    /// </summary>
    public TimeMarker MarkerAt(Vector point) {
        var markers = SuperviewOfType<TimelineView2>().GetMarkers();
        var area = MarkerBounds(VisibleBounds);
        // Iterating backwards returns the marker drawn last when labels overlap, because OnDraw
        // paints them in forward order.
        for (int i = markers.Count - 1; i >= 0; i--) {
            var marker = markers[i];
            double x = _timeline.TimeToPixel(marker.Position);
            var size = _theme.LabelFont.MeasureString(marker.Label);
            var rect = new Rectangle(x, area.Top, size.Width + 2, area.Height);
            if (rect.Contains(point)) {
                return marker;
            }
        }
        return null;
    }
    public ItemInfo GetSelectedRange() {
        return _selectedRange;
    }
    public void SetSelectedRange(ItemInfo range) {
        if (_selectedRange != range) {
            _selectedRange = range;
            _selectedMarker = null;
            Invalidate();
        }
    }
    /// <summary>
    /// A range's hit box runs from the pixel of its Start to the pixel of its End across the middle
    /// band, searched last to first like MarkerAt.
    /// </summary>
    public ItemInfo RangeAt(Vector point) {
        var regions = SuperviewOfType<TimelineView2>().GetRegions();
        var area = RangeBounds(VisibleBounds);
        for (int i = regions.Count - 1; i >= 0; i--) {
            var region = regions[i];
            double x1 = _timeline.TimeToPixel(region.Start);
            double x2 = _timeline.TimeToPixel(region.End);
            var rect = new Rectangle(x1, area.Top, x2 - x1, area.Height);
            if (rect.Contains(point)) {
                return region;
            }
        }
        return null;
    }
    protected override void OnTouch(Touch touch) {
        // Only a primary press that lands on a marker is consumed: the timeline jumps to it, the
        // touch is set to Up, and the base handler is skipped; every other touch falls through.
        if (touch.IsPrimary && touch.State == TouchState.Down) {
            var marker = MarkerAt(touch.ViewPoint(this));
            if (marker != null) {
                _timeline.GoToMarker(marker);
                touch.Update(TouchState.Up);
                return;
            }
        }
        base.OnTouch(touch);
    }
    protected override void OnDraw(DrawingContext ctx) {
        base.OnDraw(ctx);
        // Without a tempo map only the background is drawn, because both tick modes convert
        // positions through it.
        if (_timeline.GetTempoMap() == null) {
            return;
        }
        if (_timeFormat == TimeFormat.Musical) {
            DrawMusicalTicks(ctx);
        } else {
            DrawTimeTicks(ctx);
        }
        var regions = _timeline.GetRegions();
        var regionBounds = RangeBounds(VisibleBounds);
        foreach (var region in regions) {
            double x1 = _timeline.TimeToPixel(region.Start);
            double x2 = _timeline.TimeToPixel(region.End);
            // Unselected ranges use the faded colour indexed by the region's Color value; the
            // selected range uses the theme's selected background.
            var background = GetSelectedRange() != region ? ColorScheme.fadedColors[(int)region.Color] : _theme.SelectedLabelBackground;
            string text = region.Label;
            var size = _theme.LabelFont.MeasureString(text);
            // Falls back to the shorter number text when the label leaves less than 20 px of
            // slack; e.g. a 100 px range keeps only text narrower than 80 px.
            if (size.Width >= x2 - x1 - 20) {
                text = region.NumberText;
                size = _theme.LabelFont.MeasureString(text);
            }
            // Fitting text is centred with 3 px padding and the bar is drawn in two pieces on
            // either side, inset 5 px top and bottom; e.g. x1 100, x2 300 and 40 px text give a
            // label box from 177 to 223 and bars 100–177 and 223–300.
            if (size.Width < x2 - x1 - 20) {
                var labelRect = regionBounds;
                labelRect.Left = (x1 + x2) / 2 - size.Width / 2 - 3;
                labelRect.Width = size.Width + 6;
                var state = (GetSelectedRange() == region ? ControlState.Focused : ControlState.Normal);
                ctx.DrawText(text, labelRect, _theme.LabelFont, _theme.LabelTextColor.Resolve(state), Gravity.Center, 1, MnemonicTextStyle.None);
                ctx.DrawDrawable(background, new Rectangle(x1, regionBounds.Top + 5, labelRect.Left - x1, regionBounds.Height - 10));
                ctx.DrawDrawable(background, new Rectangle(labelRect.Right, regionBounds.Top + 5, x2 - labelRect.Right, regionBounds.Height - 10));
            } else {
                ctx.DrawDrawable(background, new Rectangle(x1, regionBounds.Top + 5, x2 - x1, regionBounds.Height - 10));
            }
        }
        var markers = _timeline.GetMarkers();
        var markerBounds = MarkerBounds(VisibleBounds);
        foreach (var marker in markers) {
            double x = _timeline.TimeToPixel(marker.Position);
            var size = _theme.LabelFont.MeasureString(marker.Label);
            // The label box starts at the marker's position and extends right, so the tick sits on
            // its left edge.
            Rectangle labelRect = new Rectangle(x, markerBounds.Top, size.Width + 2, markerBounds.Height);
            var state = (GetSelectedMarker() == marker ? ControlState.Focused : ControlState.Normal);
            ctx.DrawDrawable((GetSelectedMarker() != marker ? ColorScheme.fadedColors[(int)marker.Color] : _theme.SelectedLabelBackground), labelRect);
            ctx.DrawText(marker.Label, labelRect, _theme.LabelFont, _theme.LabelTextColor.Resolve(state), Gravity.Center, 1, MnemonicTextStyle.None);
            // The tick is twice the marker band height, so it runs down through the range band to
            // the top of the tick band.
            ctx.FillRectangle(new Rectangle(x, markerBounds.Top, 1, markerBounds.Height * 2).Snap(DpiContent), _theme.LabelTickColor.Resolve(state));
        }
    }
    protected override void OnLoadTheme() {
        base.OnLoadTheme();
        // The values come from the "LabelTicks" theme class set in the constructor.
        _theme = GetThemeClass<ThemeData>();
        Background = _theme.Background;
        Invalidate();
    }
    /// <summary>
    /// The three bands split the height into thirds, each 1 px taller so neighbours overlap; at a
    /// height of 45 the markers span 0–16, ranges 15–31 and ticks 30–46.
    /// </summary>
    private Rectangle MarkerBounds(Rectangle rect) {
        return new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height / 3 + 1);
    }
    private Rectangle RangeBounds(Rectangle rect) {
        return new Rectangle(rect.Left, rect.Top + rect.Height / 3, rect.Width, rect.Height / 3 + 1);
    }
    private Rectangle TickBounds(Rectangle rect) {
        return new Rectangle(rect.Left, rect.Top + rect.Height * 2 / 3, rect.Width, rect.Height / 3 + 1);
    }
    /// <summary>
    /// Converts the visible pixel edges to positions and then to bar/column cells, finds the
    /// shortest bar among the time signature changes, and chooses a bar step wide enough that bar
    /// labels don't collide.
    /// </summary>
    private void DrawMusicalTicks(DrawingContext ctx) {
        int divs;
        Rectangle bounds;
        var song = _timeline.GetTempoMap();
        bounds = TickBounds(VisibleBounds);
        long from_time = _timeline.PixelToTime(bounds.Left);
        long to_time = _timeline.PixelToTime(bounds.Right);
        CellPosition from_pos = song.PositionToMusicalTime(from_time);
        CellPosition to_pos = song.PositionToMusicalTime(to_time);
        // Zeroing the column snaps to bar starts, and the extra row includes the bar cut off at
        // the right edge.
        from_pos.Column = 0;
        to_pos.Column = 0;
        to_pos.Row++;
        song.MusicalTimeToPosition(from_pos);
        song.MusicalTimeToPosition(to_pos);
        double zero = _timeline.TimeToPixel(0);
        // Label width is estimated from the last visible row number and is the spacing each major
        // label needs.
        double max_tick_width = _theme.MajorTickFont.MeasureString(to_pos.Row.ToString()).Width;
        long min_time_per_div = long.MaxValue;
        foreach (var time in song.GetTimeSignatureChanges()) {
            song.GetTimeSignatureAt(time);
            var tr = song.PositionToMusicalTime(time);
            // The time to the same column one row later is one bar, so min_time_per_div ends up as
            // the shortest bar length among the signature changes.
            long time_to_next = song.MusicalTimeToPosition(new CellPosition(tr.Row + 1, tr.Column)) - time;
            if (min_time_per_div > time_to_next) {
                min_time_per_div = time_to_next;
            }
        }
        {
            divs = 1;
            const double minDistBetweenMajorTicks = 10;
            int ivl = 0;
            int div_skip = 0;
            // Grows divs through 1, 2, 5, 10, 20, 50, 100… until divs shortest bars span more than
            // a label plus 10 px. div_skip becomes the minor step: the previous divs on a ×2 step,
            // half of it on a ×2.5 step, or 0 if that step is narrower than a label. E.g. 12 px
            // bars and a 30 px label go 1→2→5 (60 px > 40), leaving div_skip 1, which is then
            // zeroed because 12 < 30.
            while (_timeline.TimeToPixel(min_time_per_div * divs) - zero <= max_tick_width + minDistBetweenMajorTicks) {
                ivl++;
                switch (ivl) {
                case 1: 
                    div_skip = divs;
                    divs *= 2;
                    break;
                case 2: 
                    div_skip = divs / 2;
                    divs = divs * 5 / 2;
                    break;
                case 3: 
                    div_skip = divs;
                    ivl = 0;
                    divs *= 2;
                    break;
                }
                if (_timeline.TimeToPixel(min_time_per_div * div_skip) - zero < max_tick_width) {
                    div_skip = 0;
                }
            }
            int bar_from = from_pos.Row;
            if (divs != 0) {
                // Aligning the first label to a multiple of divs keeps labels on the same bars
                // while scrolling; the start is then clamped at bar 0.
                bar_from -= bar_from % divs;
            }
            if (bar_from < 0) {
                bar_from = 0;
            }
            if (div_skip != 0) {
                // Minor bar ticks every div_skip bars, 10 px shorter from the top than major
                // ticks.
                for (int i = bar_from; i < to_pos.Row; i += div_skip) {
                    long t0 = song.MusicalTimeToPosition(new CellPosition(i, 0));
                    double x0 = _timeline.TimeToPixel(t0);
                    ctx.FillRectangle(new Rectangle(x0, bounds.Top + 10, 1, bounds.Height - 10).Snap(DpiContent), _theme.MinorTickColor);
                }
            }
            for (int bar = bar_from; bar < to_pos.Row; bar += divs) {
                long time = song.MusicalTimeToPosition(new CellPosition(bar, 0));
                long time_per_beat = song.MusicalTimeToPosition(new CellPosition(bar, 1)) - time;
                bool labelBeats = false;
                // At one bar per label, beats are added: half-beat ticks once half a beat exceeds
                // 15 px, beat ticks once a beat exceeds 15 px, and bar.beat labels once a beat
                // exceeds 80 px. Beat length comes from the bar's first beat, and sig.Level is
                // used as the number of beats.
                if (divs == 1) {
                    var sig = song.GetTimeSignatureAt(time);
                    var space_required = _timeline.TimeToPixel(time_per_beat) - zero;
                    labelBeats = space_required > 80;
                    if (_timeline.TimeToPixel(time_per_beat / 2) - zero > 15) {
                        for (int i = 0; i < sig.Level; i++) {
                            double x1 = _timeline.TimeToPixel(time + (time_per_beat * i + time_per_beat / 2));
                            ctx.FillRectangle(new Rectangle(x1, bounds.Top + 15, 1, bounds.Height - 15).Snap(DpiContent), _theme.MinorTickColor);
                        }
                    }
                    if (space_required > 15) {
                        for (int i = 1; i < sig.Level; i++) {
                            double x1 = _timeline.TimeToPixel(time + time_per_beat * i);
                            ctx.FillRectangle(new Rectangle(x1, bounds.Top + 10, 1, bounds.Height - 10).Snap(DpiContent), _theme.MinorTickColor);
                            if (labelBeats) {
                                string ct1 = string.Format("{0}.{1}", bar + 1, i + 1);
                                var w1 = _theme.MinorTickFont.MeasureString(ct1).Width;
                                ctx.DrawText(ct1, new Rectangle(x1, bounds.Top - 2, w1 + 4, bounds.Height), _theme.MinorTickFont, _theme.MinorTickTextColor, Gravity.Center, 0, MnemonicTextStyle.None);
                            }
                        }
                    }
                }
                double x = _timeline.TimeToPixel(time);
                // Bars are shown 1-based: row 0 is labelled "1", or "1.1" when beats are labelled.
                string ct = string.Format(labelBeats ? "{0}.1" : "{0}", bar + 1);
                var w0 = _theme.MajorTickFont.MeasureString(ct).Width;
                ctx.DrawText(ct, new Rectangle(x, bounds.Top - 2, w0 + 4, bounds.Height), _theme.MajorTickFont, _theme.MajorTickTextColor, Gravity.Center, 0, MnemonicTextStyle.None);
                ctx.FillRectangle(new Rectangle(x, bounds.Top, 1, bounds.Height).Snap(DpiContent), _theme.MajorTickColor);
            }
        }
    }
    /// <summary>
    /// Converts the visible edges to microseconds through the tempo map, then measures the widest
    /// expected label to find how many labels fit with 20 px gaps.
    /// </summary>
    private void DrawTimeTicks(DrawingContext ctx) {
        Rectangle bounds;
        var song = _timeline.GetTempoMap();
        bounds = TickBounds(VisibleBounds);
        var from_time = _timeline.PixelToTime(bounds.Left);
        var to_time = _timeline.PixelToTime(bounds.Right);
        long from_us = song.PositionToMicroseconds(from_time);
        long to_us = song.PositionToMicroseconds(to_time);
        var range_us = to_us - from_us;
        var fmt = "mm";
        // 3600000000 µs is one hour, so hours are added to the format once the right edge passes
        // that point.
        if (to_us > 3600000000) {
            fmt = "hh:" + fmt;
        }
        string baseFmt = fmt;
        // These fractions only size the measuring string; fmt is reset to baseFmt afterwards and
        // chosen again from the tick interval.
        if (range_us < 1000000) {
            fmt += @":ss\.fff";
        } else if (range_us < 5000000) {
            fmt += @":ss\.ff";
        } else if (range_us < 60000000) {
            fmt += @":ss\.f";
        }
        var max_size_check = global::System.TimeSpan.FromMilliseconds(to_us / 1000).ToString(fmt);
        var max_tick_width = _theme.MajorTickFont.MeasureString(max_size_check).Width;
        var max_ticks_on_screen = (int)(bounds.Width / (max_tick_width + /*minimum gap*/20));
        if (max_ticks_on_screen < 1) {
            max_ticks_on_screen = 1;
        }
        fmt = baseFmt;
        // Rounds the raw spacing up to the next step in the table, and steps under one second add
        // fractional seconds to the label; e.g. a 4 s span with 10 labels fitting gives 400000 µs,
        // which becomes 0.5 s major and 0.1 s minor ticks labelled with tenths.
        long major_interval = range_us / max_ticks_on_screen;
        long minor_interval = 0;
        if (major_interval <= 5000) {
            fmt = baseFmt + @":ss\.fff";
            major_interval = 5000;
            minor_interval = 1000;
        } else if (major_interval <= 10000) {
            fmt = baseFmt + @":ss\.ff";
            major_interval = 10000;
            minor_interval = 5000;
        } else if (major_interval <= 50000) {
            fmt = baseFmt + @":ss\.f";
            major_interval = 50000;
            minor_interval = 10000;
        } else if (major_interval <= 100000) {
            fmt = baseFmt + @":ss\.f";
            major_interval = 100000;
            minor_interval = 50000;
        } else if (major_interval <= 500000) {
            fmt = baseFmt + @":ss\.f";
            major_interval = 500000;
            minor_interval = 100000;
        } else if (major_interval <= 1000000) {
            major_interval = 1000000;
            minor_interval = 500000;
        } else if (major_interval <= 5000000) {
            major_interval = 5000000;
            minor_interval = 1000000;
        } else if (major_interval < 10000000) {
            major_interval = 10000000;
            minor_interval = 5000000;
        } else if (major_interval < 15000000) {
            major_interval = 15000000;
            minor_interval = 5000000;
        } else if (major_interval <= 30000000) {
            major_interval = 30000000;
            minor_interval = 10000000;
        } else if (major_interval <= 60000000) {
            major_interval = 60000000;
            minor_interval = 15000000;
        } else if (major_interval <= 300000000) {
            major_interval = 300000000;
            minor_interval = 10000000;
        } else if (major_interval <= 900000000) {
            major_interval = 900000000;
            minor_interval = 300000000;
        } else if (major_interval <= 1800000000) {
            major_interval = 1800000000;
            minor_interval = 600000000;
        } else if (major_interval <= 3600000000) {
            major_interval = 3600000000;
            minor_interval = 900000000;
        } else {
            // Beyond an hour the step doubles from one hour until it covers the required spacing,
            // keeping minor ticks at a quarter of the step.
            long required_interval = major_interval;
            major_interval = 3600000000;
            minor_interval = 900000000;
            while (required_interval > major_interval) {
                major_interval *= 2;
                minor_interval *= 2;
            }
        }
        // Starts at the major multiple at or below the left edge, so ticks stay at fixed times
        // while scrolling.
        long tick = (from_us / major_interval) * major_interval;
        double last_tick = -10000;
        while (tick < to_us) {
            var time = song.MicrosecondsToPosition(tick);
            var x = _timeline.TimeToPixel(time);
            // A label is drawn only if it starts past the previous label's end plus 10 px, and the
            // initial -10000 lets the first one through; skipped major ticks still get their minor
            // ticks.
            if (x >= last_tick) {
                // Integer division drops sub-millisecond parts before the value is formatted.
                var span = global::System.TimeSpan.FromMilliseconds(tick / 1000);
                var label = span.ToString(fmt);
                var text_size = _theme.MajorTickFont.MeasureString(label).Width;
                ctx.DrawText(label, new Rectangle(x, bounds.Top - 2, text_size + 4, bounds.Height), _theme.MajorTickFont, _theme.MajorTickTextColor, Gravity.Center, 0, MnemonicTextStyle.None);
                ctx.FillRectangle(new Rectangle(x, bounds.Top, 1, bounds.Height).Snap(DpiContent), _theme.MajorTickColor);
                last_tick = x + text_size + 4 + 10;
            }
            // Minor ticks fill the gap after this major tick and stop before the next one.
            long minor_time = tick + minor_interval;
            while (minor_time < tick + major_interval) {
                time = song.MicrosecondsToPosition(minor_time);
                x = _timeline.TimeToPixel(time);
                ctx.FillRectangle(new Rectangle(x, bounds.Top + 10, 1, bounds.Height - 10).Snap(DpiContent), _theme.MinorTickColor);
                minor_time += minor_interval;
            }
            tick += major_interval;
        }
    }
}
