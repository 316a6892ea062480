/*
 * Shows a fixed set of load and environment readouts in a panel, with a title row above a
 * scrolling virtual list. The panel acts as the list's own provider. BuildMetricsList fills
 * _metrics and reloads the list, and the list then asks the panel for counts, sizes and row views.
 * Each row is a reusable MetricView bound to one metric. The metrics are built once in the
 * constructor and again whenever the app's persisted-state-loaded action runs, so values read at
 * build time, such as the audio driver name, are read again then.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// Panel that displays load and environment information
    /// </summary>
    public class LoadMonitorPanel : LinearLayout, IVirtualListProvider
    {
        DropdownRow _title;
        VirtualList _list;
        /// <summary>
        /// Rows in display order; each entry's title feeds the left label and its optional format
        /// feeds the right label.
        /// </summary>
        List<Metric> _metrics;

        public LoadMonitorPanel() : base(Orientation.Vertical)
        {
            _metrics = new List<Metric>();
            Id = "LoadMonitorPanel";
            ThemeClass = "LoadMonitorPanel";
            Width = AutoSize.FillParent;
            Height = AutoSize.FillParent;
            Height = 242;
            MinHeight = 20;
            MaxHeight = 400;

            // Init controls
            InitSubViews = new View[] 
            {
                _title = new DropdownRow
                { 
                    StateAlternate=true,
                },

                new ScrollView() 
                {     
                    ThemeClass = null,
                    ContentView= _list = new VirtualList()
                    {
                        Width = AutoSize.FillParent,
                        Height = AutoSize.FillParent,
                        MultiSelect=true
                    } 
                }
            };

            _title.SetLabelText(Translation.T("Load && Info"));
            _title.SetDropdownVisible(false);

            _list.Provider = this;
            ((VirtualListVerticalLayout)_list.ListLayout).FixedItemHeight = 22;

            // Registered so the list is rebuilt after persisted state loads; the direct call below
            // fills it right away so the panel is never empty before that.
            CantabileApp.Instance.persistedStateLoaded.AddAction(BuildMetricsList, 0);
            BuildMetricsList();
        }

        void BuildMetricsList()
        {
            _metrics.Clear();
            _metrics.Add(new StringMetric(Translation.T("Time Load"), "$(Load)%"));
            _metrics.Add(new StringMetric(Translation.T("CPU Load (Cantabile)"), "$(ProcessCpuLoad)%"));
            _metrics.Add(new StringMetric(Translation.T("CPU Load (System)"), "$(SystemCpuLoad)%"));
            _metrics.Add(new StringMetric(Translation.T("Page Faults"), "$(MemoryPageFaults)"));
            _metrics.Add(new StringMetric(Translation.T("Memory"), "$(MemoryUsage) MB"));
            _metrics.Add(new StringMetric(Translation.T("Working Set"), "$(MemoryWorkingSet) MB"));
            _metrics.Add(new StringMetric(Translation.T("Running/Loaded Racks"), "$(RunningRackCount) / $(LoadedRackCount)"));
            // Rows with a null format show only their title, as the driver, buffer and app info
            // rows do; with no driver, a fixed placeholder row takes the driver name's place.
            if (CantabileApp.Instance.GetAudioDriver() != null)
                _metrics.Add(new StringMetric(CantabileApp.Instance.GetAudioDriver().GetDisplayName(), null));
            else
                _metrics.Add(new StringMetric(Translation.T("No audio driver"), null));
            // The $(...) tokens here sit in the title itself, which MetricView.Init hands to the
            // name label's FormatString, just as formats go to the value label.
            _metrics.Add(new StringMetric(Translation.T("$(bufferSize) samples @ $(sampleRate)Hz $(DoubleBuffered)"), null));
            _metrics.Add(new StringMetric(CantabileApp.Instance.BuildAppInfo(), null));

            // ReloadData makes the list query the provider again, so it must follow every change
            // to _metrics.
            _list.ReloadData();
        }

        void IVirtualListProvider.SetList(VirtualList list)
        {
        }

        int IVirtualListProvider.GetItemCount()
        {
            return _metrics.Count;
        }

        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            return false;
        }

        View IVirtualListProvider.GetItemView(int row)
        {
            var m = _list.CreateReusableView<MetricView>();
            m.Init(_metrics[row]);
            return m;
        }

        /// <summary>
        /// Keep this in step with the FixedItemHeight of 22 set on the list layout in the
        /// constructor.
        /// </summary>
        Size IVirtualListProvider.GetItemSize(int row)
        {
            return new Size(0, 22);
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }

        /// <summary>
        /// Base for one row: Title feeds the name label and Value the value label, and a null Value
        /// hides the value label entirely.
        /// </summary>
        abstract class Metric
        {
            public abstract string Title { get; }

            public virtual string Value
            {
                get
                {
                    return null;
                }
            }
        }

        class StringMetric : Metric
        {
            /// <summary>
            /// The first argument becomes Title and the second, the format, becomes Value; when the
            /// format is omitted the row is title-only.
            /// </summary>
            public StringMetric(string value, string format = null)
            {
                _value = value;
                _format = format;
            }

            string _value;
            string _format;
            public override string Title
            {
                get
                {
                    return _value;
                }
            }

            public override string Value
            {
                get
                {
                    return _format;
                }
            }
        }

        /// <summary>
        /// One list row: a name label that fills the free width and a right-aligned value label at
        /// most 100 wide, both single-line DynamicLabels driven by format strings.
        /// </summary>
        class MetricView : LinearLayout
        {
            Metric _metric;

            public MetricView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".Item";
                Gravity = Gravity.Left | Gravity.CenterVertical;
                InitSubViews = new View[]
                {
                    _labelName = new DynamicLabel(null)
                    {
                        ThemeClass = ".Text",
                        MinWidth = 0,
                        Width = AutoSize.FillParent,
                        Height = AutoSize.WrapContent,
                        MaxLines = 1,
                        MarginLeft = 5,
                    },

                    _labelValue = new DynamicLabel(null)
                    {
                        ThemeClass = ".Value",
                        Width = AutoSize.FillParent,
                        MaxWidth=100,
                        Gravity = Gravity.Right | Gravity.CenterVertical,
                        MarginRight = 5,
                        MaxLines = 1,
                    },
                };
            }

            /// <summary>
            /// Views are reused by the list, so every property, including Gone, is set on each call
            /// rather than only when needed.
            /// </summary>
            public void Init(Metric m)
            {
                _metric = m;
                _labelName.FormatString = m.Title;
                _labelValue.FormatString = m.Value;
                _labelValue.Gone = _labelValue.FormatString == null;
            }

            DynamicLabel _labelName;
            DynamicLabel _labelValue;

            
        }
    }
}
