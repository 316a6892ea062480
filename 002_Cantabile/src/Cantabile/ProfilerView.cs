/*
 * Displays profiler data in two linked views: a tree table of named timing ranges showing each
 * range's maximum and average time as a percentage of an audio cycle, and a horizontally scrolling
 * bar graph of the interval history. ProfilerContentView mirrors each Range and its subRanges as a
 * TreeItem tree and flattens the rows that are currently visible into _itemMap, which the virtual
 * list reads by row index. Setting a new Interval either merges it into the existing tree, keeping
 * expansion state, or rebuilds the tree. Expanding or collapsing splices a contiguous block of
 * rows into or out of the map and then notifies the list. ProfilerGraphView listens to its
 * provider so the graph follows the newest interval, and sends bar clicks and drags to the
 * ProfilerWindow through SetCurrentInterval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Cantabile.Core;
using static Topten.GuiKit.VirtualList;

namespace Cantabile
{
    /// <summary>
    /// A flat table that behaves as a tree: the virtual list only sees row indexes, and _itemMap
    /// turns each index into a TreeItem.
    /// </summary>
    class ProfilerContentView : TableViewUngrouped
    {
        /// <summary>
        /// The interval currently shown; it is handed to every row so that percentages use its
        /// sampleRate and bufferSize.
        /// </summary>
        Profiler.Interval _interval;
        /// <summary>
        /// A hidden root whose SubItems are the top-level rows; it never appears in _itemMap, and
        /// ExpandItem ignores it.
        /// </summary>
        TreeItem _rootItem = new TreeItem(null);
        /// <summary>
        /// Visible rows in depth-first order: every sub-item whose ancestors below the root are all
        /// expanded. A list index is the same as a row number.
        /// </summary>
        List<TreeItem> _itemMap = new List<TreeItem>();


        public ProfilerContentView() : base(CreateColumnDefinitions())
        {
            // The root is marked expanded so that CanMergeTreeItem compares the top-level children
            // instead of accepting any interval with the same name.
            _rootItem.Expanded = true;
            VirtualList.HighlightSingleSelection = true;
        }

        /// <summary>
        /// Read each time a row is initialized, to get the timeFactorNum and timeFactorDen used in
        /// the percentage formula.
        /// </summary>
        public IProfileProvider ProfileProvider
        {
            get;
            set;
        }

        public Profiler.Interval Interval
        {
            get => _interval;
            set
            {
                // Assigning the same reference again does nothing at all, not even a row refresh.
                if (_interval == value)
                    return;

                // Clearing Range as well as the children makes the next CanMergeTreeItem call
                // fail, so the next non-null interval always gets a full rebuild.
                if (value == null)
                {
                    _interval = null;
                    _rootItem.SubItems.Clear();
                    _rootItem.Range = null;
                    RebuildItemMap();
                    VirtualList.ReloadData();
                    return;
                }

                _interval = value;

                // On the merge path the TreeItem objects and their Expanded flags survive, so
                // _itemMap keeps the same rows in the same order. Only the views now on screen
                // need new text.
                if (CanMergeTreeItem(_rootItem, _interval))
                {
                    MergeTreeItem(_rootItem, _interval);
                    foreach (var visibleItem in VirtualList.GetActiveViews())
                    {
                        ((RowView)visibleItem.View).Init(_itemMap[visibleItem.Index], _interval, ProfileProvider);
                    }
                }
                else
                {
                    // The rebuild path starts with every node collapsed, so any expansion the user
                    // made is lost.
                    _rootItem = BuildHeirarchy(_interval);
                    _rootItem.Expanded = true;
                    RebuildItemMap();
                    VirtualList.ReloadItems();
                }
            }
        }

        /// <summary>
        /// Returns true when r can replace ti.Range without changing the visible row layout: the
        /// names match, and along every expanded path the child counts match too. For example, an
        /// expanded node with children A and B does not match a new range with A, B and C, so the
        /// whole tree is rebuilt.
        /// </summary>
        bool CanMergeTreeItem(TreeItem ti, Profiler.Range r)
        {
            // Within aggregate root this'll be null - the intervals are different each time
            if (ti.Range == null)
                return false;

            // Name must be same
            if (ti.Range.name != r.name)
                return false;

            // Don't need to check children if not expanded
            if (!ti.Expanded)
                return true;

            // Both nodes have no children?
            if (ti.Range.subRanges == null && r.subRanges == null)
                return true;

            // Same number of children?
            if (ti.Range.subRanges == null || r.subRanges == null)
                return false;

            if (ti.Range.subRanges.Count != r.subRanges.Count)
                return false;

            // SubItems[i] was built from subRanges[i], so the two lists are compared pairwise by
            // position.
            for (int i=0; i<ti.Range.subRanges.Count; i++)
            {
                if (!CanMergeTreeItem(ti.SubItems[i], r.subRanges[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Precondition: CanMergeTreeItem(ti, r) is true. The method replaces the Range references
        /// throughout the tree and keeps each node's identity and Expanded flag.
        /// </summary>
        void MergeTreeItem(TreeItem ti, Profiler.Range r)
        {
            // From here on ti.Range is r, so the later null test on the two subRanges depends only
            // on r.
            ti.Range = r;

            // A collapsed node's children are not in _itemMap, so they can be rebuilt from scratch
            // without affecting any row indexes.
            if (!ti.Expanded)
            {
                ti.SubItems.Clear();
                if (r.subRanges != null)
                {
                    foreach (var sr in r.subRanges)
                    {
                        ti.SubItems.Add(BuildHeirarchy(sr));
                    }
                }

                return;
            }

            if (ti.Range.subRanges == null && r.subRanges == null)
                return;

            // Because of the precondition, SubItems.Count equals r.subRanges.Count, so the indexes
            // line up.
            for (int i = 0; i < ti.SubItems.Count; i++)
            {
                Debug.Assert(CanMergeTreeItem(ti.SubItems[i], r.subRanges[i]));
                MergeTreeItem(ti.SubItems[i], r.subRanges[i]);
            }
        }

        /// <summary>
        /// Builds a new subtree with every node collapsed. Adding each child to SubItems sets its
        /// Owner through the list hook in TreeItem.
        /// </summary>
        TreeItem BuildHeirarchy(Profiler.Range r)
        {
            var ti = new TreeItem(r);

            if (r.subRanges != null)
            {
                foreach (var sr in r.subRanges)
                {
                    ti.SubItems.Add(BuildHeirarchy(sr));
                }
            }

            return ti;
        }

        /// <summary>
        /// Must run after any change to _rootItem that is not done through ExpandItem; otherwise
        /// row indexes point at stale items.
        /// </summary>
        void RebuildItemMap()
        {
            _itemMap.Clear();
            BuildItemMap(_rootItem);
        }

        /// <summary>
        /// Pre-order walk that only goes into expanded children. For example, a root with A
        /// (expanded, holding A1 and A2) and B gives [A, A1, A2, B].
        /// </summary>
        void BuildItemMap(TreeItem item)
        {
            foreach (var i in item.SubItems)
            {
                _itemMap.Add(i);

                if (i.Expanded)
                {
                    BuildItemMap(i);
                }
            }
        }
        
        /// <summary>
        /// The Key values name the columns; the time columns are right-aligned to match the
        /// right-aligned TextValue cells in RowView.
        /// </summary>
        static Column[] CreateColumnDefinitions()
        {
            return new Column[]
            {
                new Column(){ Key = "name", Title = Translation.T("Object/Action"), Width = 300 },
                new Column(){ Key = "maxTime", Title = Translation.T("Maximum"), Width = 90, TextAlignment = Gravity.CenterRight },
                new Column(){ Key = "avgTime", Title = Translation.T("Average"), Width = 90, TextAlignment =Gravity.CenterRight },
            };
        }

        public override int GetItemCount()
        {
            return _itemMap.Count;
        }

        /// <summary>
        /// A fixed height of 24 matches the Height of each TextValue in RowView.
        /// </summary>
        public override Topten.GuiKit.Size GetItemSize(int row)
        {
            return new Topten.GuiKit.Size(0, 24);
        }

        /// <summary>
        /// Recycled views carry another row's data, so Init must overwrite every displayed field.
        /// </summary>
        public override View GetItemView(int row)
        {
            // See if there is a view we can re-cycle
            var v = VirtualList.GetReusableView<RowView>();
            if (v == null)
                v = new RowView(); 

            // Initialize the row
            v.Init(_itemMap[row], _interval, ProfileProvider);

            // Return it
            return v;
        }

        /// <summary>
        /// Inserts the subtree's visible rows starting at pos and advances pos past each one. When
        /// it returns, pos is one past the last inserted row, which tells the caller how many rows
        /// were added. Grandchildren keep their Expanded flag while their parent is collapsed, so
        /// they reappear as they were.
        /// </summary>
        void InsertSubItems(TreeItem parentItem, ref int pos)
        {
            for (int i = 0; i < parentItem.SubItems.Count; i++)
            {
                var si = parentItem.SubItems[i];
                _itemMap.Insert(pos++, si);
                if (si.CanExpand && si.Expanded)
                {
                    InsertSubItems(si, ref pos);
                }
            }
        }

        /// <summary>
        /// Always removes at the same pos, because each RemoveAt moves the following rows up and a
        /// node's descendants sit right after it. For example, a node at row 3 with child X
        /// (expanded, two children) and child Y removes four rows at index 4 and returns 4.
        /// </summary>
        int RemoveSubItems(TreeItem parentItem, int pos)
        {
            int count = 0;
            for (int i = 0; i < parentItem.SubItems.Count; i++)
            {
                var si = parentItem.SubItems[i];
                _itemMap.RemoveAt(pos);
                count++;
                if (si.CanExpand && si.Expanded)
                {
                    count += RemoveSubItems(si, pos);
                }
            }
            return count;
        }

        /// <summary>
        /// Keeps _itemMap, the TreeItem state and the virtual list in step. The map is changed
        /// first, then the list is told about the same rows inside one Start/EndUpdates batch.
        /// </summary>
        void ExpandItem(TreeItem item, bool expand)
        {
            // Bail if toplevel node
            if (item == _rootItem)
                return;

            // Skip if it's already in that state or has nothing to expand
            if (item.Expanded == expand || !item.CanExpand)
                return;

            // Calculate the row index of the item being expanded/collapsed
            int row = _itemMap.IndexOf(item);

            // Change state
            item.Expanded = expand;

            // Update the view
            var itemView = VirtualList.FindActiveItem<RowView>(row);
            // The row view only exists if the row is realized on screen; otherwise the button
            // state is picked up by Init when the row is next created.
            if (itemView != null)
            {
                itemView.Expanded = item.Expanded;
            }

            // Toggle expansion
            if (expand)
            {
                // Add all sub items into the map
                int pos = row + 1;
                // The new rows take indexes row+1 up to pos-1.
                InsertSubItems(item, ref pos);

                // Tell list a bunch of items was added
                VirtualList.StartUpdates();
                for (int i=row + 1; i< pos; i++)
                {
                    VirtualList.InsertItem(i);
                }
                VirtualList.EndUpdates();
            }
            else
            {
                // Remove all sub items from item map and notify list a
                // bunch of items was removed
                var itemsRemoved = RemoveSubItems(item, row + 1);
                VirtualList.StartUpdates();
                // Each DeleteItem at row+1 moves the next removed row into that slot, in the same
                // way as RemoveSubItems.
                for (int i = 0; i< itemsRemoved; i++)
                {
                    VirtualList.DeleteItem(row + 1);
                }
                VirtualList.EndUpdates();
            }
        }

        /// <summary>
        /// Handles only Ctrl/Cmd combined with left or right, and only when Provider is non-null
        /// and the current row is valid; all other keys go to the base class.
        /// </summary>
        protected override void OnKey(Key key)
        {
            if (key.IsPress && key.Modifiers.HasFlag(KeyModifier.CtrlOrCmd) && Provider != null)
            {
                int itemIndex = VirtualList.CurrentItem;
                if (itemIndex >=0 && itemIndex < _itemMap.Count)
                {
                    var item = _itemMap[itemIndex];

                    switch (key.KeyCode)
                    {
                        // Left arrow - collapse node or move to parent
                        case 37:
                            // On a leaf or a collapsed node, Left collapses the parent and moves
                            // selection to it. On an expanded node it only collapses that node.
                            if (item.SubItems == null || item.SubItems.Count == 0 || !item.Expanded)
                            {
                                var parent = item.Owner;
                                if (parent != null)
                                {
                                    ExpandItem(parent, false);
                                    VirtualList.MoveCurrentItem(_itemMap.IndexOf(parent), SelectMode.Single, true, true);
                                }
                            }
                            else
                            {
                                ExpandItem(item, false);
                            }
                            return;

                        // Right arrow - expand node
                        case 39:
                            ExpandItem(item, true);
                            return;
                    }
                }
            }

            base.OnKey(key);
        }

        /// <summary>
        /// One node of the display tree. Range may be replaced on merge while the node, and so its
        /// row identity, stays the same.
        /// </summary>
        class TreeItem
        {
            public TreeItem(Profiler.Range range)
            {
                Range = range;
                // The list hooks keep Owner in step with membership, so Depth and the Left-key
                // parent lookup follow the current tree.
                SubItems.onItemAdding = (pos, item) => item.Owner = this;
                SubItems.onItemRemoved = (pos, item) => item.Owner = null;
            }

            public Profiler.Range Range;
            public bool Expanded;

            public ObservableList<TreeItem> SubItems = new ObservableList<TreeItem>();
            public TreeItem Owner;

            /// <summary>
            /// The root has no Owner and gets -1, so top-level rows have depth 0. A child of a
            /// top-level row has depth 1 and is indented 20 units.
            /// </summary>
            public int Depth => Owner == null ? -1 : Owner.Depth + 1;
            /// <summary>
            /// Used to hide the expand button on leaves and to ignore expand requests on them.
            /// </summary>
            public bool CanExpand => SubItems != null && SubItems.Count > 0;
        }

        class RowView : TableRow
        {
            TreeItem _ti;
            int _indent;
            LinearLayout _nameContainer;
            TextView _name;
            TextView _avgTime;
            TextView _maxTime;
            ExpandButton _expandButton;

            public RowView() : base("TableRow_TopLevelItem")
            {
                InitSubViews = new View[]
                {
                    _nameContainer = new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.TopLeft,
                        ShouldClip = true,

                        InitSubViews = new View[]
                        {
                            _expandButton = new ExpandButton()
                            {
                                Click = OnExpandCollapse,
                            },
                            _name = new TextValue(),
                        }
                    },
                    _maxTime = new TextValue()
                    {
                        Gravity = Gravity.CenterRight,
                    },
                    _avgTime = new TextValue()
                    {
                        Gravity = Gravity.CenterRight,
                    },
                };
            }

            /// <summary>
            /// Goes through the enclosing view instead of changing _ti directly, so the item map
            /// and the list are updated together.
            /// </summary>
            void OnExpandCollapse()
            {
                SuperviewOfType<ProfilerContentView>().ExpandItem(_ti, !_ti.Expanded);
            }

            public override string OnGetClassName()
            {
                return "MetricRow";
            }

            /// <summary>
            /// Each depth level shifts the name cell 20 units to the right.
            /// </summary>
            public int Indent
            {
                get => _indent;
                set
                {
                    _indent = value;
                    _nameContainer.MarginLeft = value * 20;
                }
            }

            public bool Expanded
            {
                get => _expandButton.StateChecked;
                set => _expandButton.StateChecked = value;
            }

            public bool CanExpand
            {
                get => _expandButton.Visible;
                set => _expandButton.Visible = value;
            }

            /// <summary>
            /// Scales time by timeFactorNum/timeFactorDen, then multiplies by
            /// sampleRate/bufferSize. For example, time 500, factors 1/1000000, sampleRate 48000
            /// and bufferSize 512 give 24,000,000/512,000,000 = 0.046875, shown as "4.7%". Values
            /// below 0.001 show "-".
            /// </summary>
            public string FormatPercentageOfCycle(uint time, Profiler.Interval interval, IProfileProvider provider)
            {
                double percentageOfCycle = (double)time * provider.timeFactorNum * interval.sampleRate / (provider.timeFactorDen * interval.bufferSize);
                if (percentageOfCycle < 0.001)
                    return "-";

                return string.Format("{0:0.0}%", percentageOfCycle * 100);
            }

            /// <summary>
            /// Sets every displayed field because views are recycled between rows.
            /// </summary>
            public void Init(TreeItem ti, Profiler.Interval interval, IProfileProvider provider)
            {
                _ti = ti;
                Expanded = ti.Expanded;
                Indent = ti.Depth;
                CanExpand = ti.CanExpand;
                _name.Text = ti.Range.name;
                _avgTime.Text = FormatPercentageOfCycle(ti.Range.avgTime, interval, provider);
                _maxTime.Text = FormatPercentageOfCycle(ti.Range.maxTime, interval, provider);
            }
        }

        /// <summary>
        /// A single-line cell whose height matches the 24-unit row height from GetItemSize.
        /// </summary>
        class TextValue : TextView
        {
            public TextValue() : base("X")
            {
                Width = -1;
                Height = 24;
                this.MaxLines = 1;
            }
        }
    }


    /// <summary>
    /// Scroll container for the history graph; it links the provider's events to the graph and
    /// reports selection to the window.
    /// </summary>
    class ProfilerGraphView : ScrollView
    {
        /// <summary>
        /// Each interval takes 10 units across; the bar is 8 wide and drawn 1 unit in, leaving a
        /// gap between bars.
        /// </summary>
        const double BarSeparation = 10;
        const double BarWidth = 8;

        GraphView _graph;
        IProfileProvider _provider;

        public ProfilerGraphView()
        {
            Width = -1;
            Height = 140;
            this.ContentView = _graph = new GraphView();
        }

        public IProfileProvider Provider
        {
            get => _provider;

            // The old provider's handlers are removed before the field is replaced, so events from
            // a previous provider stop reaching this view.
            set
            {
                // Unhook old provider
                if (_provider != null)
                {
                    _provider.IntervalAvailable -= OnIntervalAvailableHandler;
                    if (_provider is PauseableProfileProvider oldPauseable)
                        oldPauseable.PausedChanged -= OnPausedChangedHandler;
                }

                // Store new provider
                _provider = value;
                _graph.Provider = value;

                // Hook new provider
                if (_provider!=null)
                {
                    _provider.IntervalAvailable += OnIntervalAvailableHandler;
                    if (_provider is PauseableProfileProvider newPauseable)
                        newPauseable.PausedChanged += OnPausedChangedHandler;
                }

                OnUpdateToLatest();
            }
        }

        /// <summary>
        /// Runs only when the provider is pauseable and now unpaused, so resuming jumps to the
        /// newest interval.
        /// </summary>
        void OnPausedChangedHandler()
        {
            if ((_provider as PauseableProfileProvider)?.IsPaused == false)
            {
                OnUpdateToLatest();
            }
        }

        /// <summary>
        /// Selection is passed up to the window; this method does not change the graph's
        /// SelectedItem itself.
        /// </summary>
        void OnSelectedItemChanged(int item)
        {
            var pw = SuperviewOfType<ProfilerWindow>();
            pw.SetCurrentInterval(item, false, true);
        }

        /// <summary>
        /// Content width is the history count times 10, and the last bar is selected. For example,
        /// 50 intervals give a width of 500 with item 49 selected. An empty history selects -1,
        /// which EnsureSelectedItemVisible ignores.
        /// </summary>
        void OnUpdateToLatest()
        {
            _graph.ContentSize = new Topten.GuiKit.Size((_provider?.IntervalHistory?.Count ?? 0) * BarSeparation, 0);
            _graph.SelectedItem = (_provider?.IntervalHistory?.Count ?? 0)-1;
            _graph.EnsureSelectedItemVisible();
            _graph.Invalidate();
        }

        void OnIntervalAvailableHandler(Profiler.Interval interval)
        {
            OnUpdateToLatest();
        }

        public void ScrollSelectedItemVisible()
        {
            _graph.EnsureSelectedItemVisible();
        }

        public int IntervalIndex
        {
            get => _graph.SelectedItem;
            set => _graph.SelectedItem = value;
        }

        class GraphView : View
        {
            public GraphView()
            {
                ThemeClass = ".Histogram";
                RenderMode = RenderMode.Direct;
            }

            public IProfileProvider Provider;

            int _selectedItem;
            Gesture _gesture;
            ThemeData _themeData;

            /// <summary>
            /// Redraws only when the value actually changes.
            /// </summary>
            public int SelectedItem
            {
                get => _selectedItem;
                set
                {
                    if (_selectedItem != value)
                    {
                        _selectedItem = value;
                        Invalidate();
                    }
                }
            }

            /// <summary>
            /// Scrolls horizontally to the selected bar's column, keeping the current vertical
            /// range.
            /// </summary>
            public void EnsureSelectedItemVisible()
            {
                if (_selectedItem < 0)
                    return;

                EnsureVisible(new Rectangle(_selectedItem * BarSeparation, VisibleBounds.Top, BarSeparation, VisibleBounds.Height));
            }

            /// <summary>
            /// The top 20 units hold time labels; bars and gridlines are scaled into the remaining
            /// height, where full height means one whole cycle.
            /// </summary>
            protected override void OnDraw(DrawingContext ctx)
            {
                base.OnDraw(ctx);

                if (Provider == null)
                    return;

                // Work out first bar index
                int i = (int)System.Math.Floor(-ContentOffset.X / BarSeparation);
                if (i < 0)
                    i = 0;

                
                // Work out first bar with a multiple of 10 seconds (for label purposes)
                while (i>0 && Provider.IntervalHistory[i].systemTime.Second % 10 !=0)
                {
                    i--;
                }


                // Draw gridlines
                double bottom = VisibleBounds.Height;

                // Gridlines are drawn at 50% and 100% of a cycle in the major color, and at 25%
                // and 75% in the minor color.
                double y = bottom - (bottom - 20) * 0.5;
                ctx.FillRectangle(new Rectangle(VisibleBounds.Left, y, VisibleBounds.Right, 1).Snap(DpiContent), _themeData.MajorGridlineColor);

                y = bottom - (bottom - 20) * 0.25;
                ctx.FillRectangle(new Rectangle(VisibleBounds.Left, y, VisibleBounds.Right, 1).Snap(DpiContent), _themeData.MinorGridlineColor);

                y = bottom - (bottom - 20) * 0.75;
                ctx.FillRectangle(new Rectangle(VisibleBounds.Left, y, VisibleBounds.Right, 1).Snap(DpiContent), _themeData.MinorGridlineColor);

                y = bottom - (bottom - 20) * 1;
                ctx.FillRectangle(new Rectangle(VisibleBounds.Left, y, VisibleBounds.Right, 1).Snap(DpiContent), _themeData.MajorGridlineColor);




                // Draw the bars
                for (; i < Provider.IntervalHistory.Count; i++)
                {
                    // Get x loc for bar start and end
                    double xbar = BarSeparation * i;

                    // Skip if after visible x
                    if (xbar > VisibleBounds.Right)
                        break;

                    // Get the interval
                    var interval = Provider.IntervalHistory[i];

                    // Draw a gap?
                    if (interval.bufferSize == 0)
                    {
                        // An interval with bufferSize 0 marks a gap; it gets the gap fill and no
                        // bar.
                        ctx.DrawDrawable(_themeData.GapFill,  new Rectangle(xbar, 20, BarSeparation, bottom).Snap(DpiContent));
                    }

                    // Line between sessions / states
                    if (i > 0)
                    {
                        var prev = Provider.IntervalHistory[i - 1];
                        // A vertical separator is drawn wherever the song or state name changes
                        // from the previous interval.
                        if ((prev.songName != interval.songName) || (prev.stateName != interval.stateName))
                        {
                            ctx.FillRectangle(new Rectangle(xbar, 19, 1, bottom).Snap(DpiContent), _themeData.MajorGridlineColor);
                        }
                    }

                    // Work out how much of the cycle the time calcualtions consumed
                    double percentageOfCycle = (double)interval.maxTime * Provider.timeFactorNum * interval.sampleRate / (Provider.timeFactorDen * interval.bufferSize);
                    ControlState state = ControlState.None;
                    if (percentageOfCycle > 1)
                    {
                        percentageOfCycle = 1;
                        state |= ControlState.Invalid;
                    }

                    // Work out y location
                    if (i == _selectedItem)
                        state |= ControlState.Selected;
                    // A value of 0.5 puts the bar top halfway between the label strip and the
                    // bottom.
                    double ybar = bottom - (bottom - 20) * percentageOfCycle;
                    if (interval.bufferSize != 0)
                        ctx.DrawDrawable(_themeData.Bar, new Rectangle(xbar + 1, ybar, BarWidth, bottom - ybar), state);

                    // Selected?
                    if (i == _selectedItem)
                    {
                        ctx.DrawDrawable(_themeData.SelectionHighlight, new Rectangle(xbar, 20, BarSeparation, bottom).Snap(DpiContent));
                    }
                }

                // Draw the text
                var xText = -100000.0;
                for (i = 0; i < Provider.IntervalHistory.Count; i++)
                {
                    // Get x loc for bar start and end
                    double xbar = BarSeparation * i;

                    // Skip if after visible x
                    if (xbar > VisibleBounds.Right)
                        break;

                    // Get the interval
                    var interval = Provider.IntervalHistory[i];

                    // Draw time tick?
                    if ((interval.systemTime.Second % 10 == 0) && ((xbar - xText) > 80))
                    {
                        ctx.FillRectangle(new Rectangle(xbar, 0, 1, 20).Snap(DpiContent), _themeData.LabelTickColor);
                        ctx.DrawText(string.Format("{0:T}", interval.systemTime), new Vector(xbar + 3, 3), _themeData.LabelFont, _themeData.LabelTextColor);
                        xText = xbar;
                    }
                }
            }

            /// <summary>
            /// Starts a drag on a new primary touch. Both the start and every move map the x
            /// position to a bar index, and Finished clears the gesture so the next touch creates a
            /// new one. Pen input does not take capture.
            /// </summary>
            protected override void OnTouch(Touch touch)
            {
                if (_gesture == null && touch.IsPrimary && touch.State == TouchState.Began && Provider != null)
                {
                    _gesture = new GestureDrag(this)
                    {
                        TakeCapture = touch.Kind != TouchKind.Pen,
                        StartDrag = t => FireSelectItem((int)System.Math.Floor(t.ViewPoint(this).X / BarSeparation)),
                        ContinueDrag = t => FireSelectItem((int)System.Math.Floor(t.ViewPoint(this).X / BarSeparation)),
                        Finished = t => _gesture = null
                    };
                }


                _gesture?.Update(touch);
                base.OnTouch(touch);
            }

            /// <summary>
            /// Ignores indexes outside the history and the already-selected index, so dragging
            /// across one bar fires at most once.
            /// </summary>
            void FireSelectItem(int index)
            {
                if (index < 0 || index>=Provider.IntervalHistory.Count)
                    return;

                if (index == _selectedItem)
                    return;

                SuperviewOfType<ProfilerGraphView>().OnSelectedItemChanged(index);
            }


            /// <summary>
            /// Theme values are reloaded here, and OnDraw reads _themeData for every color and
            /// drawable.
            /// </summary>
            protected override void OnLoadTheme()
            {
                base.OnLoadTheme();
                _themeData = GetThemeClass<ThemeData>();
                
                Background = _themeData.Background;
            }

            /// <summary>
            /// The field initializers give each color and drawable a starting value.
            /// </summary>
            class ThemeData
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
        }
    }
}
