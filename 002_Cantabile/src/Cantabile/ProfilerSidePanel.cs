/*
 * Shows the figures of one profiler interval as rows of a label and a value in a side panel. Once
 * the panel is attached to a host, BuildMetricsList fills _metrics with a title and a formatting
 * closure for each figure. The closures read _interval and ProfileProvider each time they run, so
 * a row's text always reflects the current values. The VirtualList gets its rows through the
 * IVirtualListProvider members, and each MetricView asks its metric's closure for text. Setting
 * Interval either reloads the whole list, when switching between null and non-null, or refreshes
 * only the visible rows.
 */
using System;
using Cantabile.Core;
using System.IO;
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.RichTextKit;
using Topten.GuiKit.Styles;

namespace Cantabile
{
    class ProfilerSidePanel : LinearLayout, IVirtualListProvider
    {
        /// <summary>
        /// The interval being displayed; while it is null GetItemCount reports no rows, so no
        /// closure runs against a null interval.
        /// </summary>
        Cantabile.Core.Profiler.Interval _interval;
        VirtualList _list;
        /// <summary>
        /// Built once per host attach; the order of adds is the order of rows on screen.
        /// </summary>
        List<Metric> _metrics;

        public ProfilerSidePanel() : base(Orientation.Vertical)
        {
            _metrics = new List<Metric>();
            base.ThemeClass = ".SidePanel";
            Id = "ProfilerSidePanel";
            Background = Color.Red;


            Height = -1;
            Height = 220;
            MinHeight = 20;
            // The panel starts 220 high and can be resized between 20 and 400.
            MaxHeight = 400;

            InitSubViews = new View[]
            {
                new ScrollView()
                {
                    ContentView = _list = new VirtualList()
                    {
                        Width = -1,
                        Height = -1,
                        MultiSelect = true,

                    }
                }
            };


            _list.Provider = this;
            // Every row has the same 22-unit height.
            _list.ListLayout.As<VirtualListVerticalLayout>().FixedItemHeight = 22;
        }

        /// <summary>
        /// One row's definition: a fixed title plus a closure that computes the value text from the
        /// panel's current state when called.
        /// </summary>
        class Metric
        {
            public string Title;
            public Func<string> Format;

            public Metric(string title, Func<string> format)
            {
                Title = title;
                Format = format;
            }
        }

        /// <summary>
        /// The Time Load and Profiler Queue closures read this, so it needs to be set before an
        /// interval is shown.
        /// </summary>
        public IProfileProvider ProfileProvider { get; set; }


        /// <summary>
        /// Treats the value as bytes and shows megabytes with one decimal, e.g. 1,572,864 gives
        /// "1.5" followed by the translated " MB"; zero shows "-".
        /// </summary>
        string FormatMemory(ulong val)
        {
            if (val == 0) {
                return "-";
            } else {
                return (val / (1024.0 * 1024.0)).ToString("F1") + Translation.T(" MB");
            }
        }

        /// <summary>
        /// Does nothing until a host is attached; clearing first keeps a repeated call from
        /// duplicating rows, and ReloadData makes the list pick up the new rows.
        /// </summary>
        void BuildMetricsList()
        {
            if (!IsHostAttached)
                return;

            _metrics.Clear();
            // A zero buffer size shows "-"; a blank song name shows the NewSong text, otherwise
            // the path's file name without extension.
            _metrics.Add(new Metric(Translation.T("Song"), () => _interval.bufferSize == 0 ? "-" : string.IsNullOrWhiteSpace(_interval.songName) ? Translation.T("NewSong") : Path.GetFileNameWithoutExtension(_interval.songName)));
            _metrics.Add(new Metric(Translation.T("State"), () => string.IsNullOrWhiteSpace(_interval.stateName) ? "-" : _interval.stateName));
            _metrics.Add(new Metric(Translation.T("Time Load"), () =>
            {
                if (_interval.bufferSize == 0)
                    return "-";

                // Compares the worst time (maxTime scaled by timeFactorNum / timeFactorDen) with
                // the buffer period bufferSize / sampleRate; e.g. a scaled 0.005 at 48000 Hz with
                // 512 samples gives 0.005 * 48000 / 512 = 0.469, shown as "46.9%". The double cast
                // makes the whole expression floating point.
                var timeLoad = (double)_interval.maxTime * ProfileProvider.timeFactorNum * _interval.sampleRate / (ProfileProvider.timeFactorDen * _interval.bufferSize);
                return string.Format("{0:0.0}%", timeLoad * 100);
            })); ;
            _metrics.Add(new Metric(Translation.T("CPU Load (Cantabile)"), () => _interval.bufferSize == 0 ? "-" : string.Format("{0:0.0}%", _interval.cpuTimes.ProcessCpuLoad)));
            _metrics.Add(new Metric(Translation.T("CPU Load (System)"), () => _interval.bufferSize == 0 ? "-" : string.Format("{0:0.0}%", _interval.cpuTimes.SystemCpuLoad)));
            _metrics.Add(new Metric(Translation.T("Memory"), () => FormatMemory(_interval.memoryCounters.MemoryUsage)));
            _metrics.Add(new Metric(Translation.T("Working Set"), () => FormatMemory(_interval.memoryCounters.WorkingSetSize)));
            _metrics.Add(new Metric(Translation.T("Page Faults"), () => _interval.pageFaultDelta==0 ? "-" : _interval.pageFaultDelta.ToString()));
            _metrics.Add(new Metric(Translation.T("Running/Loaded Racks"), () => $"{_interval.runningRackCount} / {_interval.loadedRackCount}"));
            _metrics.Add(new Metric(Translation.T("Objects/Locked Zombies"), () => $"{_interval.coreObjectCount} / {_interval.lockedZombieCount}"));
            // Usage as a percentage of the queue size, e.g. 256 of 1024 gives "25.0%"; the zero
            // checks keep the division from running with a zero size.
            _metrics.Add(new Metric(Translation.T("Profiler Queue"), () => (ProfileProvider.profilerQueueSize==0 || _interval.profilerQueueUsage==0) ? "-" : string.Format("{0:F1}%", _interval.profilerQueueUsage*100.0/ProfileProvider.profilerQueueSize)));
            _metrics.Add(new Metric(Translation.T("Buffer Size"), () => _interval.bufferSize == 0 ? "-" : _interval.bufferSize.ToString() + Translation.T(" samples")));
            _metrics.Add(new Metric(Translation.T("Sample Rate"), () => _interval.sampleRate == 0 ? "-" : _interval.sampleRate.ToString("#,##0") + Translation.T("Hz")));
            // A buffer count of zero shows Single, any other value Double.
            _metrics.Add(new Metric(Translation.T("Buffer Mode"), () => _interval.bufferSize == 0 ? "-" : _interval.bufferCount == 0 ? Translation.T("Single") : Translation.T("Double")));
            _list.ReloadData();
        }

        /// <summary>
        /// The metrics are built here because BuildMetricsList returns early while no host is
        /// attached.
        /// </summary>
        protected override void OnHostAttached()
        {
            base.OnHostAttached();
            BuildMetricsList();
        }

        public Core.Profiler.Interval Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                // A full reload is needed only when nullness changes, since that is what switches
                // GetItemCount between 0 and the metric count.
                var rebuild = (_interval==null)!=(value==null);

                _interval = value;

                if (rebuild)
                {
                    // Need to rebuild the whole list
                    _list.ReloadData();
                }
                else
                {
                    if (_interval==null)
                        return;
                    
                    // Otherwise just update the values
                    foreach (var i in _list.GetActiveViews())
                    {
                        // Only views currently in use are refreshed; views created later take
                        // fresh values in Init.
                        i.View.As<MetricView>().UpdateValue();
                    }

                }
            }
        }

        void IVirtualListProvider.SetList(VirtualList list)
        {
        }

        int IVirtualListProvider.GetItemCount()
        {
            if (_interval==null)
                return 0;

            return _metrics.Count;
        }

        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            return false;
        }

        View IVirtualListProvider.GetItemView(int row)
        {
            // Reuses a row view the list hands back when there is one, and creates a new one
            // otherwise.
            var view = _list.GetReusableView<MetricView>();
            if (view == null)
            {
                view = new MetricView();
            }
            view.Init(_metrics[row]);
            return view;
        }

        Size IVirtualListProvider.GetItemSize(int row)
        {
            return default(Size);
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }


        /// <summary>
        /// A single row: the title in a fixed 150-wide label on the left and the value
        /// right-aligned in the remaining width.
        /// </summary>
        class MetricView : LinearLayout
        {
            Metric _metric;
            TextView _labelName;
            TextView _labelValue;

            public MetricView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".MetricRow";
                Gravity = Topten.GuiKit.Gravity.VCenter | Topten.GuiKit.Gravity.Left;
                InitSubViews = new View[]
                {
                    _labelName = new TextView()
                    {
                        ThemeClass = ".Text",
                        Text = "",
                        Width = 150,
                        Height = -2,
                        MaxLines = 1,
                        MarginLeft = 5,
                    },
                    _labelValue = new TextView()
                    {
                        ThemeClass = ".Value",
                        Width = -1,
                        Gravity = Topten.GuiKit.Gravity.VCenter|Topten.GuiKit.Gravity.Right,
                        MarginRight = 5,
                        MaxLines = 1,
                    },
                };
            }

            /// <summary>
            /// Must run before UpdateValue, since _metric stays null until a metric is bound here.
            /// </summary>
            public void Init(Metric m)
            {
                _metric = m;
                _labelName.Text = m.Title;
                _labelValue.Text = m.Format();
            }

            public void UpdateValue()
            {
                _labelValue.Text = _metric.Format();
            }
        }
    }
}
