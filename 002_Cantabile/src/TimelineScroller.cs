/*
 * Shows a horizontally scrolling strip with one 10-unit bar per item of an IEventSequence, time
 * labels above the bars, and a selection. TimelineScroller owns the source subscriptions. When
 * items arrive, or when a SnapshotCollection reports that it is not started, it resizes the inner
 * BarView and selects and reveals the newest bar. BarView draws the bars and turns clicks and
 * drags into bar indexes, which it passes up to the enclosing ProfilerHost rather than selecting
 * them itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Topten.GuiKit;

[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
internal sealed class TimelineScroller : Topten.GuiKit.ScrollView
{
    public TimelineScroller()
    {
        Width = AutoSize.FillParent;
        Height = 140;
        ContentView = _timingBar = new BarView();
    }

    BarView _timingBar;
    IEventSequence _data;

    public IEventSequence GetSource()
    {
        return _data;
    }

    public void SetSource(IEventSequence value)
    {
        // OnItemAdded is detached from the old source before the new one is stored, so a replaced
        // source no longer drives UpdateSizes.
        if (_data != null)
        {
            _data.Unsubscribe(OnItemAdded);
            if (_data is SnapshotCollection oldSnapshots)
                oldSnapshots.OnStopped(OnRecordingChanged);
        }
        _data = value;
        _timingBar.items = value;
        if (_data != null)
        {
            _data.Subscribe(OnItemAdded);
            if (_data is SnapshotCollection newSnapshots)
                newSnapshots.OnStarted(OnRecordingChanged);
        }
        UpdateSizes();
    }

    void OnRecordingChanged()
    {
        // The view is resized only once the collection reports it is not started; while it is
        // started, nothing changes here.
        if (_data is SnapshotCollection snapshots && !snapshots.IsStarted())
        {
            UpdateSizes();
        }
    }

    // Select a bar position in the host
    void SelectPos(int pos)
    {
        var container = SuperviewOfType<ProfilerHost>();
        container.ShowInterval(pos, false, true);
    }

    // Update widths of the timeline view
    void UpdateSizes()
    {
        // Get number
        var n = _data?.GetItems()?.Count ?? 0;

        // Each item takes 10 units, so 25 items give a content width of 250 and select index 24.
        // With no items the index becomes -1, which EnsureSelectedVisible ignores.
        _timingBar.ContentSize = new Size(n * 10, 0);
        _timingBar.SetSelectedIndex(n - 1);
        EnsureSelectedVisible();

        _timingBar.Invalidate();
    }

    void OnItemAdded(ItemTree item)
    {
        UpdateSizes();
    }

    // Scroll the selection into view
    public void EnsureSelectedVisible()
    {
        _timingBar.EnsureSelectedVisible();
    }

    // Get the selected bar index
    public int GetSelectedIndex()
    {
        return _timingBar.GetSelectedIndex();
    }

    // Set the selected bar index
    public void SetSelectedIndex(int value)
    {
        _timingBar.SetSelectedIndex(value);
    }

    sealed class BarView : Topten.GuiKit.View
    {
        public IEventSequence items;

        int _selectedIndex;
        Gesture _currentGesture;
        ThemeData Theme;

        public BarView()
        {
            ThemeClass = "timeline.timingbar";
            RenderMode = RenderMode.Composited;
        }

        public int GetSelectedIndex()
        {
            return _selectedIndex;
        }

        public void SetSelectedIndex(int value)
        {
            if (_selectedIndex != value)
            {
                _selectedIndex = value;
                Invalidate();
            }
        }

        public void EnsureSelectedVisible()
        {
            // A negative index means nothing is selected. Otherwise the bar's 10-unit slot is
            // scrolled into view at the current vertical extent; for example, index 24 covers x
            // 240 to 250.
            if (_selectedIndex < 0)
                return;

            // Scroll the selected item into view
            Rectangle rect = new Rectangle(_selectedIndex * 10, VisibleBounds.Top, 10, VisibleBounds.Height);
            EnsureVisible(rect);
        }

        protected override void OnDraw(DrawingContext dc)
        {
            // Check we have data
            base.OnDraw(dc);
            if (items == null)
                return;

            // Find the first visible bar, backing up to a labelled one
            int first = (int)Math.Floor(-ContentOffset.X / 10.0);
            // When scrolled right ContentOffset.X is negative, so an offset of -235 gives bar 23.
            // The loop then backs up to a bar whose timestamp second is a multiple of 10, so that
            // a label starting left of the view is still drawn.
            if (first < 0)
                first = 0;
            while (first > 0 && items.GetItems()[first].Timestamp.Second % 10 != 0)
                first--;

            double h = VisibleBounds.Height;
            double spacer;
            // The top 20 units hold labels and the bars fill from 20 down to h. Each gridline sits
            // at h - (h - 20) * fraction, so with h = 140 the half line is at 80, the quarter
            // lines at 110 and 50, and full scale at 20.
            spacer = h - (h - 20) * 0.5;
            dc.FillRectangle(new Rectangle(VisibleBounds.Left, spacer, VisibleBounds.Right, 1).Snap(DpiContent), Theme.MajorGridlineColor);
            spacer = h - (h - 20) * 0.25;
            dc.FillRectangle(new Rectangle(VisibleBounds.Left, spacer, VisibleBounds.Right, 1).Snap(DpiContent), Theme.MinorGridlineColor);
            spacer = h - (h - 20) * 0.75;
            dc.FillRectangle(new Rectangle(VisibleBounds.Left, spacer, VisibleBounds.Right, 1).Snap(DpiContent), Theme.MinorGridlineColor);
            spacer = h - (h - 20) * 1;
            dc.FillRectangle(new Rectangle(VisibleBounds.Left, spacer, VisibleBounds.Right, 1).Snap(DpiContent), Theme.MajorGridlineColor);

            for (int i = first; i < items.GetItems().Count; i++)
            {
                // Get frame position
                var tx = 10 * i;
                if (tx > VisibleBounds.Right)
                    break;

                ItemTree e = items.GetItems()[i];
                // A zero Index2 is drawn as a gap. It is also the divisor in the height formula
                // below, which then yields infinity or NaN, so no bar is drawn for it.
                if (e.Index2 == 0)
                {
                    dc.DrawDrawable(Theme.GapFill, new Rectangle(tx, 20, 10, h).Snap(DpiContent));
                }

                if (i > 0)
                {
                    var prev = items.GetItems()[i - 1];
                    // A 1-unit line starting at y 19 marks each place where Name or Title changes
                    // from the previous item.
                    if (prev.Name != e.Name || prev.Title != e.Title)
                    {
                        dc.FillRectangle(new Rectangle(tx, 19, 1, h).Snap(DpiContent), Theme.MajorGridlineColor);
                    }
                }

                // Calculate bar height
                double f = e.MaxTime * (double)items.GetStartTicks() * e.Level / (items.GetEndTicks() * e.Index2);
                // Worked example: MaxTime 2, start ticks 100, Level 3, end ticks 1000 and Index2 1
                // give 600 / 1000 = 0.6. The double cast keeps the division in floating point.
                var fh = ControlState.None;
                // Heights above full scale are capped at the top and drawn in the error state.
                if (f > 1)
                {
                    f = 1;
                    fh |= ControlState.Error;
                }

                // Draw bar
                if (i == _selectedIndex)
                    fh |= ControlState.Hover;

                // wd is the bar's top edge: with h = 140 and f = 0.6 it is 68, so the bar spans 68
                // to 140 and is inset 1 unit on each side of its slot.
                double wd = h - (h - 20) * f;
                if (e.Index2 != 0)
                    dc.DrawDrawable(Theme.Bar, new Rectangle(tx + 1, wd, 8, h - wd), fh);

                if (i == _selectedIndex)
                    dc.DrawDrawable(Theme.SelectionHighlight, new Rectangle(tx, 20, 10, h).Snap(DpiContent));
            }

            // Starting far to the left lets the first eligible label always pass the spacing test.
            double lx = -100000;
            for (int i = first; i < items.GetItems().Count; i++)
            {
                double tx = 10 * i;
                if (tx > VisibleBounds.Right)
                    break;

                ItemTree e = items.GetItems()[i];
                if (e.Timestamp.Second % 10 == 0)
                {
                    // Labels go only on bars whose timestamp second is a multiple of 10, and only
                    // when more than 80 units follow the previous label, so labels end up at least
                    // 90 units apart.
                    if (tx - lx > 80)
                    {
                        dc.FillRectangle(new Rectangle(tx, 0, 1, 20).Snap(DpiContent), Theme.LabelTickColor);
                        dc.DrawText(string.Format("{0:s}", e.Timestamp), new Vector(tx + 3, 3), Theme.LabelFont, Theme.LabelTextColor);
                        lx = tx;
                    }
                }
            }
        }

        protected override void OnTouch(Touch t)
        {
            // A drag starts only on a primary touch-down when there is data and no gesture is in
            // progress. Pointer capture is taken for every kind of touch except the left mouse
            // button.
            if (_currentGesture == null && t.IsPrimary && t.State == TouchState.Down && items != null)
            {
                _currentGesture = new GestureDrag(this)
                {
                    TakeCapture = t.Kind != TouchKind.LeftMouse,
                    StartDrag = (te) => SelectViewPoint(te.ViewPoint(this)),
                    ContinueDrag = (te) => SelectViewPoint(te.ViewPoint(this)),
                    Finished = (te) => _currentGesture = null,
                };
            }

            // Every touch, including the one that created the gesture, is fed to the active
            // gesture; Finished clears it so the next touch-down can start a new one.
            _currentGesture?.Update(t);
            base.OnTouch(t);
        }

        void SelectPos(int pos)
        {
            // Out-of-range and already selected positions are ignored. The selection itself is
            // left to the host, which is reached through the enclosing TimelineScroller.
            if (pos < 0 || pos >= items.GetItems().Count)
                return;

            if (pos == _selectedIndex)
                return;

            SuperviewOfType<TimelineScroller>().SelectPos(pos);
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            // OnDraw reads its colors and drawables from Theme, so it depends on this having run
            // first.
            Theme = GetThemeClass<ThemeData>();
            Background = Theme.Background;
        }

        private class ThemeData
        {
            public IDrawable Background;
            public Color MajorGridlineColor = Color.Black;
            public Color MinorGridlineColor = Color.Black;
            public IDrawable GapFill = Color.Black;
            public IDrawable SelectionHighlight = Color.White;
            public IDrawable Bar = Color.White;
            public Color LabelTextColor = Color.Black;
            public Color LabelTickColor = Color.Black;
            public Font LabelFont = SystemMetrics.DefaultFont;
        }

        void SelectViewPoint(Vector vp)
        {
            // Flooring maps x 37 to bar 3, while a negative x gives -1, which SelectPos rejects.
            SelectPos((int)Math.Floor(vp.X / 10));
        }
    }
}
