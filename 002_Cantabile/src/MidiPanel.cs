/*
 * Shows a monitor list with one row per enabled audio port that is marked for the monitor,
 * followed by one header row per name shared by enabled MIDI ports that are marked for the
 * monitor. The list rows are rebuilt from the host whenever ports are activated or deactivated,
 * and stored in Data in display order. The VirtualList then asks this panel, as its provider, for
 * row counts, sizes and reusable views. Audio rows bind a gain slider to their port, and MIDI
 * header rows bind state indicators and a colour menu to their input/output pair. ChannelSelector
 * is a separate text field that shows a gain value in decibels.
 */
using Cantabile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Topten.RichTextKit;

public sealed class MidiPanel : LinearLayout, IVirtualListProvider, IProvideCommandTarget
{
    ThemeData Theme;
    VirtualList Monitor;

    /// <summary>
    /// Rows in display order, so the list index passed by the VirtualList indexes straight into
    /// this list. It is cleared and refilled on every port change.
    /// </summary>
    List<ListEntry> Data = new List<ListEntry>();

    private sealed class ListEntry
    {
        public string Label;
        public bool IsHeader;
        public IndicatorDefinition InputItem;
        public IndicatorDefinition OutputItem;
    }

    private class ThemeData
    {
        public IDrawable Selection;
    }


    public MidiPanel() : base(Orientation.Vertical)
    {
        Id = "MonitorView";
        ThemeClass = "MonitorView";
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;

        var header = new DropdownRow()
        {
            StateAlternate = true,
        };
        header.SetLabelText(Localizer.Translate(StringDecoder.GetString(1409928980), null));
        header.SetDropdownVisible(false);

        InitSubViews = new View[] {
                header,
                new ScrollView() {
                    ThemeClass = null,
                    ContentView = Monitor = new VirtualList() {
                            Width = AutoSize.FillParent,
                            Height = AutoSize.FillParent,
                            MultiSelect = false,
                        }
                }
            };

        // The provider is set before the first refresh below, because that refresh calls
        // ReloadData, which queries this panel.
        Monitor.Provider = this;

        AppHost.GetInstance().PortsActivated.AddAction(ThisMonitoringDevicesChanged, 0);
        AppHost.GetInstance().PortsDeactivated.AddAction(ThisMonitoringDevicesChanged, 0);
        // Runs once here so the list is filled before any port event fires.
        ThisMonitoringDevicesChanged();
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        // Fetched only after the base theme has loaded; the selection drawable is then handed to
        // the list.
        Theme = base.Theme.GetClass<ThemeData>("MonitorView");
        Monitor.CombinedSelectionPostDrawable = Theme.Selection;

    }

    void ThisMonitoringDevicesChanged()
    {
        Data.Clear();

        foreach (var d in AppHost.GetInstance().GetAudioPorts().Where(a => a.Enabled && a.ShowInMonitor))
        {
            var entry = new ListEntry();
            entry.Label = d.GetName();

            // The count covers every enabled audio port with this name, including ports hidden
            // from the monitor. A direction suffix is added only when the name is shared, so an
            // input and an output both named "A" show as "A (To)" and "A (From)".
            if (AppHost.GetInstance().GetAudioPorts().Where(a => a.Enabled && a.GetName() == d.GetName()).Count() > 1)
            {
                entry.Label += d.IsInput() ? Localizer.Translate(" (To)", null) : Localizer.Translate(" (From)", null);
            }

            if (d.IsInput())
            {
                entry.InputItem = d;
            }
            else
            {
                entry.OutputItem = d;
            }

            Data.Add(entry);
        }

        // Add groups
        foreach (var g in AppHost.GetInstance().GetMidiPorts().Where(a => a.Enabled && a.ShowInMonitor).GroupBy(a => a.GetName()))
        {
            var entry = new ListEntry();
            entry.IsHeader = true;
            entry.Label = g.Key;
            foreach (var d in g)
            {
                if (d.IsInput())
                    entry.InputItem = d;
                else
                    entry.OutputItem = d;
            }
            Data.Add(entry);
        }

        // Sort them
        Data.Sort((a, b) =>
        {
            if (a.IsHeader == b.IsHeader)
                return string.Compare(a.Label, b.Label, true);
            return a.IsHeader ? 1 : -1;
        });

        Monitor.ReloadData();
    }

    void IVirtualListProvider.SetList(VirtualList a)
    {
    }

    int IVirtualListProvider.GetItemCount()
    {
        return Data.Count;
    }

    bool IVirtualListProvider.IsHeaderItem(int a)
    {
        // Headers are told apart only by the view type that GetItemView creates, not by the list's
        // own header handling.
        return false;
    }

    View IVirtualListProvider.GetItemView(int a)
    {
        var d = Data[a];
        if (d.IsHeader)
        {
            var v = Monitor.CreateReusableView<TrackHeaderView>();
            v.Bind(d);
            return v;
        }
        else
        {
            var v = Monitor.CreateReusableView<TrackItemView>();
            v.Bind(d);
            return v;
        }
    }

    Size IVirtualListProvider.GetItemSize(int a)
    {
        var d = Data[a];
        if (!d.IsHeader)
        {
            double minHeight = 0;
            var dev = d.InputItem as AudioPort ?? d.OutputItem as AudioPort;
            if (dev != null)
            {
                // The height grows by 6 per channel. For 2 channels it is 2*6 - 1 + 12 = 23, which
                // is above 22, so the row is 23 tall. For 1 channel the result is 17, so the row
                // falls through to 22.
                minHeight = (dev.GetChannels().Count * 6) - 1 + 12;
            }

            if (minHeight < 20)
                minHeight = 20;
            // Any result of 22 or less, including the 20 floor, falls through to 22, so 22 is the
            // real minimum height. Rows whose device is not an AudioPort also get 22.
            if (minHeight > 22)
            {
                return new Size(0, minHeight);
            }
        }

        return new Size(0, 22);
    }

    string IVirtualListProvider.GetItemAutomationText(int a)
    {
        return null;
    }

    /// <summary>
    /// Forwards the command lookup to the view of the current row. Only TrackHeaderView provides a
    /// target, so audio rows and an empty selection yield null.
    /// </summary>
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string a)
    {
        if (Monitor.CurrentItem >= 0)
        {
            var view = Monitor.FindActiveItem<View>(Monitor.CurrentItem);
            if (view is IProvideCommandTarget ct)
            {
                return ct.GetCommandTarget(a);
            }
        }

        return null;

    }


    /// <summary>
    /// The row view for an audio port: a label plus a slider that edits the port's gain in both
    /// directions.
    /// </summary>
    private sealed class TrackItemView : LinearLayout
    {
        TextView Label;
        SliderView Slider;
        AudioPort Dev;

        public TrackItemView() : base(Orientation.Horizontal)
        {
            ThemeClass = "MonitoringItemView";
            Gravity = Gravity.TopCenter;

            Slider = new SliderView()
            {
                MarginRight = 5,
                MarginLeft = 5,
            };
            Slider.SetContentIndex(10000);
            Slider.MinWidth = 100;
            Slider.MaxWidth = 150;
            Slider.Width = AutoSize.FillParent;
            Slider.OnValueChanged = SliderValueChanged;
            // While the slider is being dragged, the pointer lock is released through the main
            // window.
            Slider.SetPointerLock(() => MainWindow2.Instance.TryReleasePointerLock());

            InitSubViews = new View[]
            {
                Label=new TextView() { ThemeClass="MonitoringDeviceLabel",
                                        Text = string.Empty,
                                        Width = AutoSize.FillParent,
                                        Height = AutoSize.WrapContent,
                                        MinWidth=100,
                                        MaxLines=1,
                                        MarginLeft=5,
                    },
                Slider,
            };

            Slider.GetSlider().Title = Localizer.Translate("(none)", null);
        }

        public void Bind(ListEntry d)
        {
            Label.Text = d.Label + ":";
            Slider.TooltipInfo = new ValueTooltipInfo(null, d.Label + " (From/To)");

            // Non-header rows must carry an AudioPort device, because the cast throws otherwise.
            Dev = (AudioPort)(d.InputItem ?? d.OutputItem);
            // Casting to AudioPort requires that audio rows hold an AudioPort, and the mixer style
            // is taken from that port.
            Slider.SetContentStyle(Dev.GetMixer());

            // Uses the same 6-per-channel scheme as GetItemSize, with the slider's own insets
            // added and a floor of 20.
            Slider.Height = Math.Max((Dev.GetChannels().Count * 6) - 1 + 4 + SliderView.DefaultInsets.Height, 20);
            Slider.SetValue(Dev.GetGain());
            // This subscription is removed in OnRetireView, which also clears Dev so that later
            // slider changes stop reaching the port.
            Dev.Changed.AddHandler(ThisDevChanged, 0);
            Rebuild();
        }

        private void Rebuild()
        {
            // The default colour clears the background. Any other colour is used as an index into
            // the colour scheme table by its enum value.
            if (Dev.Color == BasicColor.Default)
            {
                Background = null;
            }
            else
            {
                Background = ColorScheme.colors[(int)Dev.Color];
            }
        }

        protected override void OnRetireView()
        {
            if (Dev != null)
            {
                Dev.Changed.RemoveHandler(ThisDevChanged);
                Dev = null;
            }

            base.OnRetireView();
        }

        /// <summary>
        /// Keeps the slider in step when the port's gain changes elsewhere.
        /// </summary>
        void ThisDevChanged(AudioPort a)
        {
            Slider.SetValue(Dev.GetGain());
        }

        /// <summary>
        /// Slider moves are ignored once the view has been retired and Dev has been cleared.
        /// </summary>
        void SliderValueChanged(double a)
        {
            if (Dev != null)
            {
                Dev.SetGain((float)a);
            }
        }



        protected override void OnContextMenu(PointerKind a, View view, Vector? pt)
        {
            var menu = new Menu();
            // Picking a colour writes it to the port, and Rebuild then repaints this row.
            menu.Items.Add(new ColorMenu(Dev, null, false, null) { SelectionChanged = Rebuild });

            TrackPopupMenu(menu, pt ?? VisibleBounds.Center, a);
        }
    }

    /// <summary>
    /// The header row for a MIDI name group. It shows tri-state indicators for whichever of the
    /// input and output exist, and provides commands through a dispatcher bound to this view.
    /// </summary>
    private sealed class TrackHeaderView : LinearLayout, IChildProvider, IProvideCommandTarget
    {
        ListEntry Data;
        TextView Label;
        TriStateIndicatorView InSwitch;
        TriStateIndicatorView OutSwitch;

        CommandDispatcher CmdDispatcher;

        public TrackHeaderView() : base(Orientation.Horizontal)
        {
            ThemeClass = "MonitoringItemView";
            Gravity = Gravity.TopCenter;
            Padding = new EdgeInsets(0, 0, 5, 0);
            InitSubViews = new View[]
            {
                Label=new TextView() { ThemeClass="MonitoringDeviceLabel",
                                        Text = string.Empty,
                                        Width = AutoSize.FillParent,
                                        Height = AutoSize.WrapContent,
                                        MaxLines=1,
                                        MarginLeft=5,
                    },
                InSwitch = new TriStateIndicatorView(),
                OutSwitch = new TriStateIndicatorView(),
            };

            CmdDispatcher = new CommandDispatcher(this);
        }

        public void Bind(ListEntry d)
        {
            Data = d;
            Label.Text = d.Label + ":";
            if (d.InputItem != null)
            {
                // Each indicator takes its state from the device's CreateEngine member. An
                // indicator for a missing direction is hidden rather than removed, so the reused
                // view keeps its layout.
                InSwitch.StateProvider = ((MidiDeviceBase)d.InputItem).CreateEngine;
                InSwitch.Visible = true;
            }
            else
            {
                InSwitch.Visible = false;
            }

            if (d.OutputItem != null)
            {
                OutSwitch.StateProvider = ((MidiDeviceBase)d.OutputItem).CreateEngine;
                OutSwitch.Visible = true;
            }
            else
            {
                OutSwitch.Visible = false;
            }
            Rebuild();
        }

        private void Rebuild()
        {
            // The row colour is read from the input when there is one, otherwise from the output.
            var col = ((MidiDeviceBase)(Data.InputItem ?? Data.OutputItem)).Color;
            if (col == BasicColor.Default)
            {
                Background = null;
            }
            else
            {
                Background = ColorScheme.colors[(int)col];
            }
        }

        protected override void OnContextMenu(PointerKind a, View view, Vector? pt)
        {
            var menu = new Menu();
            // The SysEx test entry is offered only when the group has both an input and an output.
            if (Data.InputItem != null && Data.OutputItem != null)
            {
                menu.Items.Add(new ListMenu<ISearchable>(Localizer.Translate("Test SysEx", null), Localizer.Translate("Test SysEx", null), this) { ItemSelected = item => ApplicationView.ShowForSource(item), KeepEvenIfEmpty = true, PreferText = true });
            }
            else
            {
                menu.Items.Add(new MenuItem("(no devices)", "DeviceTest"));
            }

            menu.Items.Add(new MenuSeparator());

            // The adapter lets one colour choice apply to both devices in the pair.
            menu.Items.Add(new ColorMenu(new ColorAdapter(Data), null, false, null) { SelectionChanged = Rebuild });

            TrackPopupMenu(menu, pt ?? VisibleBounds.Center, a);
        }

        /// <summary>
        /// Yields the input first, then the output, skipping any that is missing.
        /// </summary>
        IEnumerable<object> IChildProvider.GetChildren()
        {
            if (Data.InputItem != null)
                yield return Data.InputItem;
            if (Data.OutputItem != null)
                yield return Data.OutputItem;
        }

        ICommandTarget IProvideCommandTarget.GetCommandTarget(string a)
        {
            return CmdDispatcher;
        }

        /// <summary>
        /// Opens a picker, and passes the chosen source to ShowForSource. If the picker returns
        /// null, nothing is shown.
        /// </summary>
        [Command("view.midiMonitor")]
        private void VisitMIDIMonitor()
        {
            var source = GenericPickerDialog<ISearchable>.PickOne(this);
            if (source != null)
            {
                ApplicationView.ShowForSource(source);
            }
        }

        internal sealed class ColorAdapter : IColored
        {
            ListEntry Entry;

            public ColorAdapter(ListEntry entry)
            {
                Entry = entry;
            }

            public BasicColor Color
            {
                // Reads the input's colour when there is an input. The setter writes every device
                // present, so the pair normally shares a colour.
                get => ((MidiDeviceBase)(Entry.InputItem ?? Entry.OutputItem)).Color;
                set
                {
                    if (Entry.InputItem != null)
                        ((MidiDeviceBase)Entry.InputItem).Color = value;
                    if (Entry.OutputItem != null)
                        ((MidiDeviceBase)Entry.OutputItem).Color = value;
                }
            }
        }
    }
}


/// <summary>
/// A spinner text field that shows a linear gain value as whole decibels and parses typed decibel
/// text back into gain.
/// </summary>
internal sealed class ChannelSelector : TextField
{
    public ChannelSelector()
    {
        Width = 80;
        HasSpinner = true;
    }


    /// <summary>
    /// Empty or unparseable text yields the default value. Parsed text is read as decibels,
    /// converted to gain, and capped at the maximum when one is set. No lower bound is applied.
    /// </summary>
    public double ReadValue()
    {
        if (string.IsNullOrEmpty(Text))
            return GetDefaultValue();

        double v = GetDefaultValue();
        if (!DecibelConverter.TryParseGain(Text, out v))
            return GetDefaultValue();

        v = DecibelConverter.DbToGain(v);

        // Clamp to max
        if (GetMaximum().HasValue)
        {
            if (v > GetMaximum().Value)
                v = GetMaximum().Value;
        }

        return v;
    }

    // Set the value of this control
    public void WriteValue(double value)
    {
        // "F0" formats the decibel value with no decimal places.
        Text = DecibelConverter.FormatDecibels(DecibelConverter.GainToDb(value), "F0");
    }

    private double _defaultValue;
    public double GetDefaultValue()
    {
        return _defaultValue;
    }

    public void SetDefaultValue(double value)
    {
        _defaultValue = value;
    }

    private double? _maxValue;
    public double? GetMaximum()
    {
        return _maxValue;
    }

    public void SetMaximum(double? value)
    {
        _maxValue = value;
    }


    // When the control loses focus, reset the display format back to standard
    protected override void OnFocusPresenceChanged()
    {
        // On losing focus, the text is parsed and written back. Invalid text is replaced by the
        // default value, and valid text is reformatted to whole decibels.
        if (ActiveFocusPresence == Presence.Absent)
        {
            WriteValue(ReadValue());
        }

        base.OnFocusPresenceChanged();
    }


    /// <summary>
    /// The argument is the spin step: 1 moves up, and any other value moves down. Each step changes
    /// the level by 0.1 dB times that value.
    /// </summary>
    protected override void OnSpinner(int a)
    {
        // From silence, stepping up jumps to -79.9 dB, while stepping down stays at zero gain.
        if (ReadValue() == 0)
        {
            if (a == 1)
            {
                WriteValue(DecibelConverter.DbToGain(-79.9));
            }
            else
            {
                WriteValue(0);
            }

        }
        else
        {
            double db = DecibelConverter.GainToDb(ReadValue()) + (a * 0.1);
            // Levels below -120 dB are written as zero gain, that is, silence.
            if (db < -120)
            {
                WriteValue(0);
            }
            else
            {
                double v = DecibelConverter.DbToGain(db);
                // When no maximum is set, the cap falls back to a gain of 30.
                if (v > GetMaximum().GetValueOrDefault(30))
                    v = GetMaximum().GetValueOrDefault(30);
                WriteValue(v);
            }
        }
    }
}
