/*
 * Shows one row per monitored port, with audio rows carrying a level meter and gain slider and
 * MIDI rows carrying activity indicators, in a panel that is provider for its own virtual list.
 * BuildPortList turns the environment's enabled, monitor-visible ports into PortInfo entries,
 * merging MIDI inputs and outputs that share a name into one row. It then sorts them and reloads
 * the list, and it reruns on settings or port configuration changes. The list pulls counts, sizes
 * and reusable row views, each bound to a PortInfo through Init. Commands reach the current row
 * through GetCommandTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Dialogs;
using Cantabile.Ports;
using Topten.GuiKit;

namespace Cantabile
{
    public class PortsMonitorPanel : LinearLayout, IVirtualListProvider, IProvideCommandTarget
    {
        // Internal
        VirtualList _list;
        /// <summary>
        /// Rebuilt from scratch by BuildPortList; a row index in the list is an index into this
        /// list.
        /// </summary>
        List<PortInfo> _ports;
       
        /// <summary>
        /// Lower bound for an audio meter's height; audio rows also never go below
        /// defaultRowHeight.
        /// </summary>
        const double MinMeterHeight = 20;
        const double defaultRowHeight = 22;

        public PortsMonitorPanel() : base(Orientation.Vertical)
        {
            _ports = new List<PortInfo>();
            Id = "PortsMonitorPanel";
            ThemeClass = "PortsMonitorPanel";
            Width = View.FillParent;
            Height = View.FillParent;

            // Init controls
            InitSubViews = new View[] 
            {
                new PanelTitle(){ 
                    StateAlternate=true, 
                    Text = Translation.T("Port Activity"), 
                    HasMenuButton = false
                },
                new ScrollView() 
                {       
                    ThemeClass = null,
                    ContentView =   _list = new VirtualList()
                    {
                        Width = View.FillParent,
                        Height = View.FillParent,
                        MultiSelect=false
                    } 
                }
            };

            _list.Provider = this;

            // Both events rebuild the whole list, since either can change which ports exist, their
            // names or whether they are shown.
            CantabileApp.Instance.SettingsChanged += BuildPortList;
            CantabileApp.Instance.Environment.OnPortConfigurationChanged += BuildPortList;

            BuildPortList();
        }


        void BuildPortList()
        {
            _ports.Clear();
            // Add audio ports
            foreach (var port in CantabileApp.Instance.Environment.AudioPorts.Where(x=>x.Enabled && x.ShowInMonitor))
            {
                PortInfo pi=new PortInfo();

                pi.Name=port.Name;
                // The count includes this port itself and ignores ShowInMonitor, so an enabled
                // input and an enabled output both named Main get the rows Main (in) and Main
                // (out), even when only one of them is shown.
                if (CantabileApp.Instance.Environment.AudioPorts.Where(x => x.Enabled && x.Name == port.Name).Count() > 1)
                {
                    pi.Name += port.IsInput ? Translation.T(" (in)") : Translation.T(" (out)");
                }

                // An audio row always holds exactly one port, in the slot for its direction.
                if (port.IsInput)
                    pi._inputPort = port;
                else
                    pi._outputPort = port;
                _ports.Add(pi);
            }

            // Add MIDI ports
            foreach (var port in CantabileApp.Instance.Environment.MidiPorts.Where(x => x.Enabled && x.ShowInMonitor).GroupBy(x => x.Name))
            {
                PortInfo pi = new PortInfo();
                pi.IsMidi = true;

                pi.Name = port.Key;

                foreach (var p in port)
                {
                    if (p.IsInput)
                        pi._inputPort = p;
                    else
                        pi._outputPort = p;
                }

                _ports.Add(pi);
            }


            // Sort alphabetically with audio ports before MIDI ports
            _ports.Sort((a, b) =>
            {
                // string.Compare with true ignores case, so names differing only in case rank
                // equal.
                if (a.IsMidi != b.IsMidi)
                    return a.IsMidi ? 1 : -1;
                else
                    return string.Compare(a.Name, b.Name, true);
            });

            _list.ReloadData();
        }

        void IVirtualListProvider.SetList(VirtualList list)
        {
        }

        int IVirtualListProvider.GetItemCount()
        {
            return _ports.Count;
        }

        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            return false;
        }

        /// <summary>
        /// The view type follows IsMidi; CreateReusableView may hand back a used view, which Init
        /// rebinds to this row.
        /// </summary>
        View IVirtualListProvider.GetItemView(int row)
        {
            PortInfo pi = _ports[row];
            if (pi.IsMidi)
            {
                var vi = _list.CreateReusableView<MidiPortView>();
                vi.Init(pi);
                return vi;
            }
            else
            {
                var vi = _list.CreateReusableView<AudioPortView>();
                vi.Init(pi);
                return vi;
            }
        }

        /// <summary>
        /// Example: an audio input with 2 channels gives 2*6-1+12 = 23, which is above 22, so the
        /// row is 23 high; 1 channel gives 17, raised to 20, which is not above 22, so the row
        /// stays 22. Output-only audio rows and MIDI rows always get 22.
        /// </summary>
        Size IVirtualListProvider.GetItemSize(int row)
        {
            PortInfo pi = _ports[row];
            if (!pi.IsMidi)
            {
                double ySize = 0;
                EnvironmentAudioPort inputPort = pi._inputPort as EnvironmentAudioPort;
                if (inputPort != null)
                    ySize = inputPort.Channels.Count * 6 - 1 + 12; // 12 points for the vertical padding
                if (ySize < MinMeterHeight)
                    ySize = MinMeterHeight;
                if (ySize > defaultRowHeight)
                    return new Size(0, ySize);
            }

            return new Size(0, defaultRowHeight);
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }

        /// <summary>
        /// Forwards to the view of the list's current item when that view provides its own target,
        /// which among these rows only MidiPortView does; otherwise, or with no current item,
        /// returns null.
        /// </summary>
        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            if (_list.CurrentItem >= 0)
            {
                var view = _list.FindActiveItem<View>(_list.CurrentItem);
                if (view is IProvideCommandTarget target)
                    return target.GetCommandTarget(id);
            }
            return null;
        }

        // Internal class to represent a port (audio or midi)
        class PortInfo
        {
            /// <summary>
            /// Display text, already suffixed for duplicate audio names. Audio entries fill one of
            /// the two port slots, and MIDI entries fill one or both.
            /// </summary>
            public string Name;
            public bool IsMidi;
            public Port _inputPort;
            public Port _outputPort;
        }

        // A single view in the list of MIDI ports
        class MidiPortView : LinearLayout, IObjectWithObjects, IProvideCommandTarget
        {
            // Constructor
            public MidiPortView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".Item";
                Gravity = Gravity.Left | Gravity.CenterVertical;
                Padding = new EdgeInsets(0, 0, 5, 0);
                InitSubViews = new View[]
                {
                    _labelName = new TextView()
                    {
                        ThemeClass = ".Text",
                        Text = "",
                        Width = View.FillParent,
                        Height = View.WrapContent,
                        MaxLines = 1,
                        MarginLeft = 5,
                    },

                    _indicatorInput = new MidiActivityIndicator(),
                    _indicatorOutput = new MidiActivityIndicator()
                };
                // GetCommandTarget returns this dispatcher for every id, so commands such as
                // view.midiMonitor reach this view's Command handlers through it.
                _commandDispatcher = new CommandDispatcher(this);
            }

            // Init
            //   pi - the port info this item represents
            public void Init(PortInfo pi)
            {
                _portInfo = pi;
                _labelName.Text = pi.Name;

                ApplyColor();

                // With both directions present, each indicator shows one port with its own arrow;
                // the view may be reused, so the single-port branch must clear the input
                // indicator.
                if (pi._inputPort != null && pi._outputPort != null)
                {
                    _indicatorInput.Port = pi._inputPort as EnvironmentMidiPort;
                    _indicatorOutput.Port = pi._outputPort as EnvironmentMidiPort;
                    _indicatorInput.DirectionArrow = MidiActivityIndicator.Arrow.InArrow;
                    _indicatorOutput.DirectionArrow = MidiActivityIndicator.Arrow.OutArrow;
                }
                else
                {
                    _indicatorInput.Port = null;
                    // The input port is used if present, otherwise the output port.
                    _indicatorOutput.Port = (pi._inputPort ?? pi._outputPort) as EnvironmentMidiPort;
                    _indicatorOutput.DirectionArrow = MidiActivityIndicator.Arrow.InOutArrow;
                }
            }

            void ApplyColor()
            {
                // The color is stored on the ports, and the input's color is shown when present,
                // otherwise the output's, matching PortColorWrapper's getter. Off clears the
                // background, and any other value indexes BackgroundColors by its enum number.
                BasicColor color = ((_portInfo._inputPort as EnvironmentMidiPort) ?? (_portInfo._outputPort as EnvironmentMidiPort)).Color;
                if (color == BasicColor.Off)
                {
                    this.Background = null;
                }
                else
                {
                    this.Background = BasicColors.BackgroundColors[(int)color];
                }
            }

            protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
            {
                var menu = new Menu();
                // A paired row offers a submenu of monitorable objects built with this view as its
                // source; a single-port row uses a plain item bound to the view.midiMonitor
                // command, which reaches onMidiMonitor through the dispatcher.
                if (_portInfo._inputPort != null && _portInfo._outputPort != null)
                {
                    menu.Items.Add(new ChooseObjectMenu<IObjectWithMidiMonitor>(Translation.T("MIDI Mo&nitor"), Translation.T("No suitable object selected"), this)
                    {
                        ItemSelected = (item) => MidiMonitorWindow.Show(item),
                        KeepEvenIfEmpty = true,
                        IsContextMenu = true,
                    });
                }
                else
                {
                    menu.Items.Add(new MenuItem("MIDI Monitor", "view.midiMonitor"));
                }
                menu.Items.Add(new MenuSeparator());
                // The wrapper sets the color on every port of the row, and ColorApplied repaints
                // this row's background afterwards.
                menu.Items.Add(new ColorMenu(new PortColorWrapper(_portInfo), null, false, null) { ColorApplied = ApplyColor });


                // Falls back to the centre of the view when no pointer position is given.
                TrackPopupMenu(menu, pt ?? VisibleBounds.Center, pointerKind);
            }

            /// <summary>
            /// Yields the input before the output and skips empty slots, so a single-port row gives
            /// one object.
            /// </summary>
            IEnumerable<object> IObjectWithObjects.GetObjects()
            {
                if (_portInfo._inputPort != null)
                    yield return _portInfo._inputPort;
                if (_portInfo._outputPort != null)
                    yield return _portInfo._outputPort;
            }


            ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
            {
                return _commandDispatcher;
            }

            [Command("view.midiMonitor")]
            void onMidiMonitor()
            {
                // A null result means no object was chosen, and then no monitor window opens.
                var target = ChooseObjectDialog<IObjectWithMidiMonitor>.ChooseInterface(this);
                if (target == null)
                    return;
                MidiMonitorWindow.Show(target);
            }

            /// <summary>
            /// Presents the row's one or two MIDI ports as a single colored object: reading prefers
            /// the input, and writing updates each port present so a pair stays the same color.
            /// </summary>
            class PortColorWrapper : IObjectWithBasicColor
            {
                PortInfo _pi;

                public PortColorWrapper(PortInfo pi)
                {
                    _pi = pi;
                }

                public BasicColor Color
                {
                    get
                    {
                        EnvironmentMidiPort port = _pi._inputPort as EnvironmentMidiPort;
                        if (port == null)
                            port = _pi._outputPort as EnvironmentMidiPort;

                        return port.Color;
                    }
                    set
                    {
                        EnvironmentMidiPort portIn = _pi._inputPort as EnvironmentMidiPort;
                        if (portIn!=null)
                            portIn.Color = value;

                        EnvironmentMidiPort portOut = _pi._outputPort as EnvironmentMidiPort;
                        if (portOut != null)
                            portOut.Color = value;
                    }
                }
            }

            // Internal 
            PortInfo _portInfo;
            private TextView _labelName;
            MidiActivityIndicator _indicatorInput;
            MidiActivityIndicator _indicatorOutput;
            CommandDispatcher _commandDispatcher;
        }

        // A single view in the list of audio ports
        class AudioPortView : LinearLayout
        {
            // Constructor
            public AudioPortView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".Item";
                Gravity = Gravity.Left | Gravity.CenterVertical;
                InitSubViews = new View[]
                {
                    _labelName = new TextView()
                    {
                        ThemeClass = ".Text",
                        Text = "",
                        Width = View.FillParent,
                        Height = View.WrapContent,
                        MinWidth=100,
                        MaxLines = 1,
                        MarginLeft = 5,
                    },

                    _levelMeter = new CombinedSlider()
                    {
                        MarginRight=5,
                        MarginLeft=5,
                        MaxChannels = 10000,
                        MinWidth=100,
                        MaxWidth=150,
                        Width = View.FillParent,
                        ValueChanged=OnSliderChanged,
                        PointerLock=()=>MainWindow.Instance.IsPointerLocked(),
                    },
                };

                _levelMeter.Slider.Title = Translation.T("Port Gain:");
            }

            // Initialize with the PortInfo this represets
            public void Init(PortInfo pi)
            {
                _labelName.Text = pi.Name + ":";
                _levelMeter.TooltipInfo=new CantabileTooltipInfo(null, pi.Name + ": ${value}");

                // Uses the input port when set, otherwise the output; the cast expects audio rows
                // to hold only EnvironmentAudioPort instances.
                _port = (EnvironmentAudioPort)(pi._inputPort == null ? pi._outputPort : pi._inputPort);
                
                _levelMeter.Provider = _port.Peaks;
                // Example: 2 channels give 2*6-1+4 = 15 plus the slider's padding height, but
                // never less than MinMeterHeight of 20.
                _levelMeter.Height = Math.Max(_port.Channels.Count * 6 - 1 + 4 + CombinedSlider.Padding.Height, MinMeterHeight); // 4 points for the vertical padding
                _levelMeter.Value = _port.Gain;
                // Subscribes on every Init; OnRetireView removes the handler, so a reused view
                // listens only to the port it currently shows.
                _port.GainChanged += new Action<EnvironmentAudioPort>(OnGainChanged);

                ApplyColor();
            }

            void ApplyColor()
            {
                if (_port.Color == BasicColor.Off)
                {
                    this.Background = null;
                }
                else
                {
                    this.Background = BasicColors.BackgroundColors[(int)_port.Color];
                }
            }

            protected override void OnRetireView()
            {
 	             if (_port!=null)
                 {
                    // Removal works because a new delegate for the same method on the same
                    // instance compares equal to the one subscribed in Init.
                    _port.GainChanged -= new Action<EnvironmentAudioPort>(OnGainChanged);
                    // Clearing the port makes OnSliderChanged ignore slider moves made after the
                    // view is retired.
                    _port = null;
                 }
 
                 base.OnRetireView();
            }

            void OnGainChanged(EnvironmentAudioPort port)
            {
                // Reads the gain from the bound port rather than from the argument, keeping the
                // meter in step with gain changes made elsewhere.
                _levelMeter.Value = _port.Gain;
            }

            void OnSliderChanged(double value)
            {
                // Slider values are doubles, while the port gain is a float, so the value is
                // narrowed here.
                if (_port != null)
                    _port.Gain = (float)value;
            }

            protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
            {
                var menu = new Menu();
                // Colors the port itself, and ColorApplied repaints this row once the color is
                // chosen.
                menu.Items.Add(new ColorMenu(_port, null, false, null) { ColorApplied = ApplyColor });

                TrackPopupMenu(menu, pt ?? VisibleBounds.Center, pointerKind);
            }

            // Internal
            private TextView _labelName;
            CombinedSlider _levelMeter;
            EnvironmentAudioPort _port;
        }
    }
}
