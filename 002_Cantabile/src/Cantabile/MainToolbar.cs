/*
 * Builds the application's main toolbar as a horizontal row of three parts: a left group of mode,
 * recorder and master-transport controls, a stretching status panel, and a right group of tempo,
 * timer, gain, metering and engine controls. The constructor creates the view tree, then
 * subscribes to application, environment, recorder, timer and main-window events. Those handlers
 * push state into the buttons and sliders so the toolbar mirrors engine, transport, recording,
 * countdown and pointer-lock state. The right group hides its meters and then its end buttons when
 * its width falls below thresholds measured once during construction. Key handling moves focus
 * between the two gain sliders.
 */
using Cantabile.Bindable;
using Cantabile.Plugin;
using Cantabile.Racks;
using Cantabile.Web.GuiApi;
using Cantabile.Web.JsonModel;
using System;
using Topten.GuiKit;
using static Cantabile.Translation;

namespace Cantabile
{
	class MainToolbar : LinearLayout
    {
        /// <summary>
        /// Flash timer for the pointer-lock button; non-null only while a pointer-lock error flash
        /// is running.
        /// </summary>
        Topten.GuiKit.Timer _pointerLockFlash;
        /// <summary>
        /// Timer.TickCount value after which the pointer-lock flash stops; each new error pushes it
        /// forward.
        /// </summary>
        uint _pointerFlashTill;
        ToolbarButton _recordButton;
        ToolbarButton _playButton;
        ToolbarButton _pauseButton;
        ToolbarButton _stopButton;
        LinearLayout _rhsButtonsContainer;
        ToolbarButton _panicButton;
        ToolbarButton _powerButton;
        ToolbarButton _timerButton;
        /// <summary>
        /// True while the countdown timer popup is open, which also keeps the small remaining-time
        /// label hidden.
        /// </summary>
        bool _timerPopupShown;
        View _timerLabel;
        ToolbarButton _liveModeButton;
        ToolbarButton _pointerLockButton;
        ToolbarButton _tapTempoButton;

        Slider _outputGainSlider;
        Slider _inputGainSlider;
        LevelMeter _inputLevels;
        LevelMeter _outputLevels;
        MidiActivityIndicator _midiInputIndicator;
        MidiActivityIndicator _midiOutputIndicator;
        StatusPanel _statusPanel;
        Button _masterTransportPicker;

        LinearLayout _lhsLayout;
        /// <summary>
        /// Right-hand group; its geometry changes drive the show/hide logic for the meters and end
        /// buttons.
        /// </summary>
        RhsLayout _rhsLayout;
        LinearLayout _levelMeters;
        LinearLayout _midiIndicators;

        /// <summary>
        /// Gives other code access to the panel that sits between the left and right groups.
        /// </summary>
        public StatusPanel StatusPanel => _statusPanel;


        /// <summary>
        /// Reads CantabileApp.Instance and MainWindow.Instance throughout (TapTempoButton also
        /// takes MainWindow.Instance.TempoIndicator), so both must already exist when the toolbar
        /// is constructed.
        /// </summary>
        public MainToolbar() : base(Orientation.Horizontal)
        {
            Name = T("Main Toolbar");
            ThemeClass = "MainToolbar";
            Width = -1;
            Height = -2;
            Gravity = Gravity.CenterV;
            Padding = new EdgeInsets(0, 7, 0, 7);
            Id = "MainToolbar";
            // Children in order: the left button group, the status panel, and the right group
            // holding tempo, timer, gain, meter, MIDI and engine controls.
            InitSubViews(
                _lhsLayout = new LinearLayout(Orientation.Horizontal)
                {
                    RenderMode= RenderMode.Cached,
                    MinWidth = 10,
                    Height=50,
                    Gravity = Gravity.CenterV,
                    Spacing = 2,
                    Padding= new EdgeInsets(10, 0, 10, 0),
                    InitSubViews=
                    {
                        _liveModeButton = new ToolbarButton(".LiveModeButton", "view.toggleLiveMode")
                        {
                            Gone = !Edition.Has(Feature.LiveMode),
                            TooltipInfo = new CantabileTooltipInfo(   
                                T("Live Mode"), 
                                T("Saves and restores a different window layout and adjusts some behaviours for more suitable use during live performance.")),
                            BindingTarget = "global.view",
                            Tag= BindingPoints.Create(BindingPointId.LiveModeState),
                        },

                        _pointerLockButton = new ToolbarButton(".PointerLockButton", "view.togglePointerLock")
                        {
                            TooltipInfo = new CantabileTooltipInfo(   
                                T("Pointer Lock"), 
                                T("Disables mouse and touch control of most settings to prevent accidental adjustments.")),
                            BindingTarget = "global.view",
                            Tag= BindingPoints.Create(BindingPointId.PointerLockState),
                            DoubleClick = () => 
                            {
                                // Double-clicking flips the main window's PointerLock flag
                                // directly, then calls PointerUnlockOne on it.
                                MainWindow.Instance.PointerLock = !MainWindow.Instance.PointerLock;
                                MainWindow.Instance.PointerUnlockOne();
                            }
                        },

                        new ToolbarSeparator(),

                        _recordButton = new RecordButton()
                        {
                            Gone = !Edition.Has(Feature.Recorder),
                            BindingTarget = Recorder.ClassName,
                            Tag= BindingPoints.Create(BindingPointId.RecordingState, BindingPointId.RecorderState),
                        },

                        _playButton = new ToolbarButton(".PlayButton", "control.play")
                        {
                            Id = "PlayButton",
                            TooltipInfo = new CantabileTooltipInfo(   
                                T("Play"), 
                                T("Starts playback of the master transport")),
                            BindingTarget = Transport.InvokeName,
                            Tag= BindingPoints.Create(BindingPointId.PlayingState, BindingPointId.TransportState),
                        },

                        _pauseButton = new ToolbarButton(".PauseButton", "control.togglePlayPause")
                        {
                            Id = "PauseButton",
                            TooltipInfo = new CantabileTooltipInfo(   
                                T("Pause"), 
                                T("Pauses playback of the master transport")),
                            BindingTarget = Transport.InvokeName,
                            Tag= BindingPoints.Create(BindingPointId.PausedState, BindingPointId.TransportState),
                        },

                        _stopButton = new ToolbarButton(".StopButton", "control.stop")
                        {
                            Id = "StopButton",
                            TooltipInfo = new CantabileTooltipInfo(   
                                T("Stop"), 
                                T("Stops playback of the master transport")),
                            BindingTarget = Transport.InvokeName,
                            Tag= BindingPoints.Create(BindingPointId.StoppedState, BindingPointId.AvailablityState),
                        },

                        _masterTransportPicker = new ToolbarTextButton("-")
                        {
                            Id="MasterTrasportPicker",
                            Width = -1,
                            TrackPopup = ChooseMasterTransport,
                            Gone = !Edition.Has(Feature.MasterTransport),
                            TooltipInfo = new CantabileTooltipInfo(   
                                T("Master Transport"), 
                                T("Select which transport is the master transport.\n\nThe master transport provides timing information to plugins and externally synced devices and can be controlled by the master transport buttons.")),
                        },

                    }
                },

                _statusPanel = new StatusPanel()
                {
                    Name = T("Status Panel"),
                    Width = -1
                },

                _rhsLayout = new RhsLayout()
                {
                    RenderMode = RenderMode.Cached,
                    MinWidth = 10,
                    Height = 50,
                    Tag = 1,
                    Gravity= Gravity.CenterV,
                    Spacing = 2,
                    Padding = new EdgeInsets(10, 0, 0, 0),
                    InitSubViews = 
                    {
                        _tapTempoButton = new TapTempoButton()
                        {
                            Id = "TapTempoButton",
							TooltipInfo = new CantabileTooltipInfo(   
								T("Tap Tempo"), 
								T("Tap this button to set the metronome tempo.")),
							BindingTarget = "global.metronome",
                            Tag=BindingPoints.Create(BindingPointId.MetronomeTapState, BindingPointId.MetronomeEnabledState, BindingPointId.MetronomeLinkedState),
                        },

                        new ToolbarButton(".MetronomeButton", "view.toggleMetronome")
                        {
                            Id = "MetronomeButton",
							TooltipInfo = new CantabileTooltipInfo(   
								T("Metronome"), 
								T("Shows the metronome panel where you can adjust tempo, time signature and metronome sound output.")),
							BindingTarget = "global.view",
                            Tag=BindingPoints.Create(BindingPointId.MetronomeEnabledState),
                        },

                        new LinearLayout(Orientation.Vertical)
                        {
                            Width = -2,
                            Height = -1,
                            Spacing = -8,
                            InitSubViews=
                            {
                                _timerButton = new ToolbarButton(".TimerButton", null) 
                                { 
                                    Gone = !Edition.Has(Feature.CountdownTimer),
        							TooltipInfo = new CantabileTooltipInfo(   
                                        T("Countdown Timer"), 
                                        T("A simple countdown timer for timing sets, practice sessions etc...")),
                                    TrackPopup = OnShowTimerPopup,
                                },
                                _timerLabel = new DynamicLabel("$(CountdownRemaining)")
                                {
                                    Width = -1,
                                    Gravity=Gravity.Center,
                                    ThemeClass = "TextViewTiny",
                                    Hidden = true,
                                },
                            },
                        },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Width=-1,
                            Height=-1,
                            Gravity = Gravity.Center,
                            InitSubViews=
                            {
                                new LinearLayout(Orientation.Vertical)
                                {
                                    // Input gain sits above output gain in this stack, which
                                    // matches the Up and Down keys handled in OnKey.
                                    Width = -2,
                                    Height = -2,
                                    Spacing = 4,
                                    InitSubViews=
                                    {
                                        _inputGainSlider = new Slider()
                                        {
                                            Id = "MasterInputGain",
                                            Title = T("Master Input Gain:"),
                                            InternalId = 8,
                                            TakesFocus = true,
                                            ValueChanged = () => CantabileApp.Instance.Environment.MasterInputGain = (float)_inputGainSlider.Value,
                                            TooltipInfo = new CantabileTooltipInfo(
                                                T("Master Input Gain"),
                                                T("Global input gain setting applied across all songs.\n\n${value}")
                                            ),
                                            BindingTarget = "global.masterLevels",
                                            Tag=BindingPoints.Create(BindingPointId.InputGainState),
                                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                                        },

                                        _outputGainSlider = new Slider()
                                        {
                                            Id = "MasterOutputGain",
                                            Title = T("Master Output Gain:"),
                                            InternalId = 7,
                                            TakesFocus = true,
                                            ValueChanged = () => CantabileApp.Instance.Environment.MasterOutputGain = (float)_outputGainSlider.Value,
                                            TooltipInfo = new CantabileTooltipInfo(
                                                T("Master Output Gain"),
                                                T("Global output gain setting applied across all songs.\n\n${value}")
                                            ),
                                            BindingTarget = "global.masterLevels",
                                            Tag=BindingPoints.Create(BindingPointId.OutputGainState),
                                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                                        },
                                    }
                                },

                                _levelMeters = new LinearLayout(Orientation.Vertical)
                                {
                                    Width = -2,
                                    Height = -2,
                                    Spacing = 9,
                                    InitSubViews=
                                    {
                                        _inputLevels = new LevelMeter()
                                        {
                                            Id="MasterInputLevelMeter",
                                            Provider = CantabileApp.Instance.Environment.MasterInputPeaks,
                                        },

                                        _outputLevels = new LevelMeter()
                                        {
                                            Id="MasterOutputLevelMeter",
                                            Provider = CantabileApp.Instance.Environment.MasterOutputPeaks,
                                        },
                                    }
                                },

                                _midiIndicators = new LinearLayout(Orientation.Vertical)
                                {
                                    Width = -2,
                                    Height = -2,
                                    Spacing = 1,
                                    MarginLeft = 3,
                                    InitSubViews=
                                    {
                                        _midiInputIndicator = new MidiActivityIndicator()
                                        {
                                            Id="MasterMidiInputIndicator",
                                            LevelProvider = CantabileApp.Instance.Environment.ReadMidiInputActivity,
                                        },

                                        _midiOutputIndicator = new MidiActivityIndicator()
                                        {
                                            Id="MasterMidiOutputIndicator",
                                            LevelProvider = CantabileApp.Instance.Environment.ReadMidiOutputActivity,
                                        },
                                    }
                                },

                            }
                        },

                        _rhsButtonsContainer = new LinearLayout(Orientation.Horizontal)
                        {
                            Width = -2,
                            Gravity = Gravity.Right,
                            InitSubViews=
                            {
                                _panicButton = new ToolbarButton(".PanicButton", "tools.allSoundsOff")
                                {
                                    Id = "AllSoundsOffButton",
                                    TooltipInfo = new CantabileTooltipInfo(   
                                        T("All Sounds Off"), 
                                        T("Releases all notes and resets common controllers.")),
                                    BindingTarget = Engine.ClassName,
                                    Tag= BindingPoints.Create(BindingPointId.PanicState),
                                },

                                _powerButton = new ToolbarButton(".PowerButton", "tools.startStopEngine")
                                {
                                    Id = "PowerButton",
                                    TooltipInfo = new CantabileTooltipInfo(   
                                        T("Power Button"), 
                                        T("Starts and stops all audio and MIDI processing.")),
                                    BindingTarget = Engine.ClassName,
                                    Tag= BindingPoints.Create(BindingPointId.EngineState),
                                },
                            },
                        },
					},
				}
            );

            // Both gain sliders are switched to the compact Minimal kind once the tree exists.
            _outputGainSlider.Kind = _inputGainSlider.Kind = SliderKind.Minimal;

            // Work out size when level meters need to be hidden
            var hidePoint = base.DpiContent.ToPoints(_rhsLayout.Measure(base.DpiContent, MeasureKind.Minimum).Width);

            // Remeasure test
            _levelMeters.Gone = true;
            // With meters and MIDI indicators removed, the measurement below covers only the end
            // button container, whose result plus 5 is kept as buttonsWidth.
            _midiIndicators.Gone = true;
            var buttonsWidth = base.DpiContent.ToPoints (_rhsButtonsContainer.Measure(base.DpiContent, MeasureKind.Minimum).Height + 5);
            // Initial visibility is applied here from the current width; the same three rules are
            // reapplied on every geometry change below.
            _levelMeters.Gone = _rhsLayout.VisibleBounds.Width < hidePoint;
            _midiIndicators.Gone = _rhsLayout.VisibleBounds.Width < hidePoint;
            // The end buttons use a lower threshold than the meters. For example, with hidePoint
            // 600 and buttonsWidth 45, meters hide below 600 and the panic/power buttons only
            // below 475.
            _rhsButtonsContainer.Gone = _rhsLayout.VisibleBounds.Width < hidePoint - 80 - buttonsWidth;

            // Recomputes visibility whenever the right group's geometry changes, using hidePoint
            // and buttonsWidth as captured at construction.
            _rhsLayout.BoundsChanged += () =>
            {
                _levelMeters.Gone = _rhsLayout.VisibleBounds.Width < hidePoint;
                _midiIndicators.Gone = _rhsLayout.VisibleBounds.Width < hidePoint;
                _rhsButtonsContainer.Gone = _rhsLayout.VisibleBounds.Width < hidePoint - 80 - buttonsWidth;
            };

            // Handle gain changes
			CantabileApp.Instance.Environment.MasterOutputGainChanged += () =>
			{
				// Keeps the output slider in step when the master output gain changes elsewhere;
				// the slider's own ValueChanged writes user edits back.
				_outputGainSlider.Value = CantabileApp.Instance.Environment.MasterOutputGain;
            };

			CantabileApp.Instance.Environment.MasterInputGainChanged += () =>
			{
				// Same sync for the master input gain and its slider.
				_inputGainSlider.Value = CantabileApp.Instance.Environment.MasterInputGain;
			};

            CantabileApp.Instance.Environment.StartedStateChange += () =>
            {
                // The power button shows checked while the engine is started.
                _powerButton.StateChecked = CantabileApp.Instance.Environment.IsStarted;
                // Indeterminate marks a started engine whose audio driver type is ExternalControl.
                _powerButton.StateIndeterminate = (CantabileApp.Instance.Environment.IsStarted && CantabileApp.Instance.Environment.AudioDriverSpec.Type == Core.AudioDriverType.ExternalControl);
            };

            // Countdown timer state changes restyle the timer button and show or hide its label.
            CantabileApp.Instance.CountdownTimer.StateChanged += UpdateTimerButton;

            // A null message means there is no start error; any other value is shown in the
            // tooltip and flashes the power button.
            CantabileApp.Instance.EngineStartErrorChanged += (msg) => {

                _powerButton.StateError = msg != null;

                // The description is rebuilt from the base text on each event, so earlier error
                // messages do not pile up in the tooltip.
                string desc = T("Starts and stops all audio and MIDI processing.");
                if (msg!=null)
                    desc += "\n\n" + msg;

                _powerButton.TooltipInfo.Description = desc;


                if (msg != null)
                {
                    // The counter is captured only by a timer created in this call; if a flash
                    // timer already exists it keeps its own counter.
                    int counter = 0;
                    // At most one flash timer runs; further error messages while flashing only
                    // update the tooltip.
                    if (_errorFlashTimer == null)
                    {
                        _errorFlashTimer = new Topten.GuiKit.Timer(0.5, () =>
                        {
                            // Error state is on for three ticks and off for one: counter 1 on, 2
                            // on, 3 off, 4 on (4 % 4 is 0), 5 on, 6 on, 7 off, and so on.
                            _powerButton.StateError = (++counter % 4) != 3;
                        }, true);
                    }
                }
                else
                {
                    // Clearing the error stops and drops the flash timer. StateError was already
                    // set to false above, so the button ends up in its normal state.
                    if (_errorFlashTimer != null)
                    {
                        _errorFlashTimer.Dispose();
                        _errorFlashTimer = null;
                    }
                }
            };

            // Both a change of which object is master and a change of its play state refresh the
            // transport buttons.
            CantabileApp.Instance.Environment.MasterTransportChanged += () => {
                UpdateTransportButtons();
            };

            CantabileApp.Instance.Environment.MasterTransportStateChanged += () => {
                UpdateTransportButtons();
            };

            // Busy state shows as the power button's alternate look; Update is called after the
            // flag changes.
            BusyState.Changed += (busy) => {
                _powerButton.StateAlternate = busy;
                Update();
            };

            // Moves the MasterObjectChanged subscription from the previous song to the current
            // one, so only the active song updates the picker and the old song no longer calls
            // back. The picker text is refreshed straight away for the new song.
            CantabileApp.Instance.SongChanged += (oldSong) =>
            {
                if (oldSong != null)
                {
                    oldSong.TransportManager.MasterObjectChanged -= MasterTransportReferenceChanged;
                }
                if (CantabileApp.Instance.Song != null)
                {
                    CantabileApp.Instance.Song.TransportManager.MasterObjectChanged += MasterTransportReferenceChanged;
                }
                MasterTransportReferenceChanged();
            };

            // The record button shows checked while the recorder is recording.
            CantabileApp.Instance.Recorder.RecorderStateChanged += () =>
            {
                _recordButton.StateChecked = CantabileApp.Instance.Recorder.IsRecording;
            };

            // Live mode and pointer lock state come from the main window, which also reports
            // pointer-lock errors for the flash.
            MainWindow.Instance.LiveModeChanged += LiveModeChanged;
            MainWindow.Instance.PointerLockChanged += PointerLockChanged;
            MainWindow.Instance.PointerLockError += PointerLockError;

            // Update transport buttons
            UpdateTransportButtons();


            // Change events only fire on later changes, so the sliders are loaded with the current
            // gains once at the end of construction.
            _outputGainSlider.Value = CantabileApp.Instance.Environment.MasterOutputGain;
            _inputGainSlider.Value = CantabileApp.Instance.Environment.MasterInputGain;
        }

        /// <summary>
        /// Up focuses input gain, Down focuses output gain, and Tab alternates between them, using
        /// HasInactiveFocus to tell which one is current. Other keys and other event kinds go to
        /// the base handler.
        /// </summary>
        protected override void OnKey(Key key)
        {
            if (key.EventKind == KeyEventKind.Key)
            { 
                switch (key.KeyCode)
                {
                    case Topten.GuiKit.Keys.Up:
                        _inputGainSlider.TakeFocus(false);
                        return;
                    case Topten.GuiKit.Keys.Down:
                        _outputGainSlider.TakeFocus(false);
                        return;
                    case Topten.GuiKit.Keys.Tab :
                        if (_inputGainSlider.HasInactiveFocus)
                            _outputGainSlider.TakeFocus(false);
                        else
                            _inputGainSlider.TakeFocus(false);
                        return;
                }
            }

            base.OnKey(key);
        }

        /// <summary>
        /// Horizontal layout that raises BoundsChanged after its geometry changes, so the toolbar
        /// can react to its width.
        /// </summary>
        class RhsLayout : LinearLayout
        {
            public Action BoundsChanged;

            public RhsLayout() : base(Orientation.Horizontal)
            {
            }

            protected override void OnGeometryChanged(Topten.GuiKit.View.GeometryFlag flags)
            {
                base.OnGeometryChanged(flags);
                // Raised after the base handler, so subscribers read the updated VisibleBounds.
                BoundsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Tap tempo button: clicks go to the main window's tempo indicator, and the button mirrors
        /// that indicator's state.
        /// </summary>
        class TapTempoButton: ToolbarButton
        {
            TempoIndicator _tempoIndicator;
            Menu _contextMenu;

            public TapTempoButton() : base(".TapTempoButton", null)
            {
                _tempoIndicator = MainWindow.Instance.TempoIndicator;
                _tempoIndicator.OnStateChanged += OnTempoIndicatorStateChanged;
            }

            public override void OnClick()
            {
                // Each click counts as one tempo tap on the shared indicator.
                MainWindow.Instance.TempoIndicator.OnTapTempo();
            }

            void OnTempoIndicatorStateChanged()
            {
                // Off clears only the checked state. Measure shows checked in the plain look and
                // Beat shows checked in the alternate look, so downbeats and other beats look
                // different.
                switch (_tempoIndicator.State)
                {
                    case TempoIndicator.IndicatorState.Off:
                        StateChecked = false;
                        break;

                    case TempoIndicator.IndicatorState.Measure:
                        StateAlternate = false;
                        StateChecked = true;
                        break;

                    case TempoIndicator.IndicatorState.Beat:
                        StateAlternate = true;
                        StateChecked = true;
                        break;
                }
            }

            /// <summary>
            /// The menu is built on first use and reused after that. Hidden items are filtered out,
            /// then separators left redundant by the filtering are removed.
            /// </summary>
            protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
            {
                if (_contextMenu == null)
                {
                    _contextMenu = new Menu()
                    {
                        InitItems = {
                            new MenuItem( T("&Flash"), "control.flashTempo"),
                            new MenuItem( T("Flash &When Stopped"), "control.flashTempoWhenStopped"),
                            new MenuSeparator(),
                            new MenuItem( T("&Tap Tempo Settings..."), "control.tapTempoSettings"),
                            new MenuSeparator(),
                            new CreateBindingMenuItem(),
                        },
                    };
                    _contextMenu.FilterItems(x => !x.Hidden);
                    _contextMenu.RemoveUnnecessarySeparators();
                }

                // With no pointer position given, the menu opens at the button's centre.
                TrackPopupMenu(_contextMenu, pt ?? VisibleBounds.Center, pointerKind);
            }
        }

        /// <summary>
        /// Record button that also shows the recorder's auto-record setting as its selected state.
        /// </summary>
        class RecordButton: ToolbarButton
        {
            Menu _contextMenu;

            public RecordButton() : base(".RecordButton", "control.toggleRecord")
            {
                Id = "RecordButton";
                MarginRight = 3;
                CantabileApp.Instance.Recorder.EnableAutoRecordChanged += () =>
                {
                    // The selected state follows the recorder's EnableAutoRecord flag whenever it
                    // changes.
                    StateSelected = CantabileApp.Instance.Recorder.EnableAutoRecord;
                };
                TooltipInfo = new CantabileTooltipInfo(   
                    T("Record"), 
                    T("Starts and stops the recorder.\n\nThe small indicator lights up when auto record is enabled and can be controlled by right clicking."));
            }

            /// <summary>
            /// Built once and reused in the same way as the tap tempo menu; it offers the
            /// auto-record toggle and binding creation.
            /// </summary>
            protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
            {
                if (_contextMenu == null)
                {
                    _contextMenu = new Menu()
                    {
                        InitItems = {
                            new MenuItem( T("Auto Recor&d"), "control.toggleAutoRecord"),
                            new MenuSeparator(),
                            new CreateBindingMenuItem(),
                        },
                    };
                    _contextMenu.FilterItems(x => !x.Hidden);
                    _contextMenu.RemoveUnnecessarySeparators();
                }

                TrackPopupMenu(_contextMenu, pt ?? VisibleBounds.Center, pointerKind);
            }
		}

        /// <summary>
        /// Does nothing when no song is loaded. Otherwise it opens a popup below the picker listing
        /// the song's available transports, with the current master preselected. Picking one sets
        /// the song's master object, which updates the picker text through MasterObjectChanged.
        /// </summary>
        public void ChooseMasterTransport()
        {
            var song = CantabileApp.Instance.Song;
            if (song == null)
                return;

            new PopupMenu<IObjectWithTransport>(T("Select Master Transport"))
            {
                FormatItem = (x) => x.GetTransportDisplayName(),
                ClickItem = (x) => song.TransportManager.MasterObject = x,
                LoadItems = song.AvailableTransports,
                SelectedItem = song.TransportManager.MasterObject,
            }.Track(_masterTransportPicker, Gravity.Bottom | Gravity.CenterH);
        }

        /// <summary>
        /// Opens the countdown popup under the timer button. It marks the popup as shown so the
        /// label hides while it is open, and clears the flag and restyles the button when the popup
        /// closes.
        /// </summary>
        void OnShowTimerPopup()
        {
            var popup = new CountdownTimerPopup();
            popup.AnchorToView(_timerButton, Gravity.Bottom | Gravity.CenterH);
            popup.Track();
            _timerPopupShown = true;
            UpdateTimerButton();
            popup.PopupClosed = () =>
            {
                _timerPopupShown = false;
                UpdateTimerButton();
            };
        }

        /// <summary>
        /// Opens the timer popup only if one is not already open, so repeated requests do not stack
        /// popups.
        /// </summary>
        public void ShowCountdownTimer()
        {
            if (!_timerPopupShown)
            {
                OnShowTimerPopup();
            }
        }

        /// <summary>
        /// Checked means running and alternate means alerting. Configuring and stopped both clear
        /// the button. The label is hidden while configuring a duration or while the popup is open.
        /// </summary>
        void UpdateTimerButton()
        {
            var state = CantabileApp.Instance.CountdownTimer.State;
            switch (state)
            {
                case CountdownTimerState.ConfiguringDuration:
                    _timerButton.StateChecked = false;
                    _timerButton.StateAlternate = false;
                    break;

                case CountdownTimerState.Running:
                    _timerButton.StateChecked = true;
                    _timerButton.StateAlternate = false;
                    break;

                case CountdownTimerState.Alerting:
                    _timerButton.StateChecked = false;
                    _timerButton.StateAlternate = true;
                    break;

                case CountdownTimerState.Stopped:
                    _timerButton.StateChecked = false;
                    _timerButton.StateAlternate = false;
                    break;
            }

            _timerLabel.Hidden = (state == CountdownTimerState.ConfiguringDuration) || _timerPopupShown;
        }

        /// <summary>
        /// Reflects the window's live mode flag on the live mode button.
        /// </summary>
        public void LiveModeChanged(bool liveMode)
        {
            _liveModeButton.StateChecked = liveMode;
		}

		/// <summary>
		/// Any non-zero lock state shows as checked; the alternate look marks the DisabledOne
		/// state.
		/// </summary>
		public void PointerLockChanged(PointerLockState state)
		{
			_pointerLockButton.StateChecked = state != 0;
            _pointerLockButton.StateAlternate = state == PointerLockState.DisabledOne;
        }

        /// <summary>
        /// Starts a 0.2-interval timer that toggles the button's error look, unless one is already
        /// running. Each call moves the deadline 2000 ticks past the current TickCount, so repeated
        /// errors extend one flash instead of starting more. When the deadline passes, the timer
        /// disposes itself and leaves the error look off.
        /// </summary>
        public void PointerLockError()
        {
            if (_pointerLockFlash == null)
            {
                _pointerLockFlash = new Topten.GuiKit.Timer(0.2, () => {
                    
                    _pointerLockButton.StateError = !_pointerLockButton.StateError;

                    if (Topten.GuiKit.Timer.TickCount > _pointerFlashTill)
                    {
                        _pointerLockFlash.Dispose();
                        _pointerLockFlash = null;
                        _pointerLockButton.StateError = false;
                    }
                }, true);
            }

            _pointerFlashTill = Topten.GuiKit.Timer.TickCount + 2000;

        }

        /// <summary>
        /// The pointer-lock flash timer is disposed when the toolbar leaves its host.
        /// </summary>
        protected override void OnHostDetached()
        {
            _pointerLockFlash?.Dispose();
            base.OnHostDetached();
        }

        /// <summary>
        /// Focus that lands on the toolbar goes to the output gain slider.
        /// </summary>
        protected override View FindViewToTakeFocus()
        {
            return _outputGainSlider;
        }

        /// <summary>
        /// The picker shows "-" when there is no song or the song has no master transport, and the
        /// master's display name otherwise.
        /// </summary>
        void MasterTransportReferenceChanged()
        {
            var song = CantabileApp.Instance.Song;
            if (song == null || song.TransportManager.MasterObject==null)
            {
                _masterTransportPicker.Text = "-";
            }
            else
            { 
                _masterTransportPicker.Text =  song.TransportManager.MasterObject.GetTransportDisplayName();
            }
        }

        /// <summary>
        /// Play, pause and stop are enabled only when a master transport exists and reports
        /// CanControl. Play shows checked in the Playing state and pause in the Stopping state.
        /// Record is disabled only when there is no master transport at all, whatever CanControl
        /// says.
        /// </summary>
        void UpdateTransportButtons()
        {
            var transport = CantabileApp.Instance.Environment.MasterTransport;

			bool transportReady = transport != null && transport.CanControl;

			_playButton.StateChecked = (transport != null && transport.State == Core.TransportState.Playing);
			_pauseButton.StateChecked = (transport != null && transport.State == Core.TransportState.Stopping);

			_playButton.StateDisabled = !transportReady;
			_pauseButton.StateDisabled = !transportReady;
			_stopButton.StateDisabled = !transportReady;

			_recordButton.StateDisabled = transport == null;
		}

        /// <summary>
        /// Takes the toolbar background from the theme data for this view's theme class.
        /// </summary>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            Background = GetThemeClass<ThemeData>().Background;
        }

        /// <summary>
        /// Theme values that GetThemeClass fills for the toolbar; only Background is read.
        /// </summary>
        class ThemeData
        {
            public Topten.GuiKit.IDrawable Background;
        }

        /// <summary>
        /// Flash timer for the power button's error state; non-null while an engine start error is
        /// being shown.
        /// </summary>
        Topten.GuiKit.Timer _errorFlashTimer;


    }
}
