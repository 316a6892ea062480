/*
 * Builds the horizontal toolbar that shows and edits the metronome of whichever song is assigned,
 * with controls for time signature, tempo, sound on/off, gain and measure/beat balance. Assigning
 * the Song property moves the metronome event subscriptions from the old song to the new one and
 * refreshes every control, so the controls always reflect the current song or a disabled "-" state
 * when there is none. User edits flow the other way, each control writing straight to the song's
 * metronome, whose change events then update the display. Tempo and time-signature preset lists
 * live on the panel, are lazily filled with defaults, sorted and serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Dialogs;
using Cantabile.Ports;
using Cantabile.Racks;
using Cantabile.Utils;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;
using Topten.JsonKit;
using static Cantabile.Translation;

namespace Cantabile
{
    /// <summary>
    /// The toolbar panel itself; it also reports the song's metronome as its active object and
    /// exposes a fixed binding-target name.
    /// </summary>
    class MetronomePanel : LinearLayout, IViewWithActiveObject, IViewWithBindingTarget
    {
        /// <summary>
        /// Control references are captured from the initializer below so the change handlers can
        /// update their text, values and states later.
        /// </summary>
        Button _timeSignatureButton;
        Button _tempoButton;
        Slider _tempoSlider;
        Button _soundButton;
        Knob _gainKnob;
        Knob _measureBeatBalanceKnob;

        /// <summary>
        /// Preset lists are public, Json-attributed fields and are edited in place by the Add and
        /// Remove buttons in the preset popups.
        /// </summary>
        [JsonAttribute("timeSignaturePresets")]
        public List<TimeSignature> TimeSignaturePresets = new List<TimeSignature>();

        /// <summary>
        /// Tempos are kept as doubles under this key; the int-valued _tempoPresets property below
        /// offers the same list under a second key.
        /// </summary>
        [JsonAttribute("tempoPresetsFP")]
        public List<double> TempoPresets = new List<double>();

        /// <summary>
        /// The song whose metronome is shown, or null; always change it through the Song property
        /// so the event subscriptions stay paired.
        /// </summary>
        Song _song;

        public MetronomePanel() : base(Orientation.Horizontal)
        {
            Id = "MetronomePanel";

            // Registers this panel as the settings root named "metronome", the owner of the
            // Json-attributed preset fields.
            CantabileApp.Instance.RegisterSettingsRoot("metronome", this);

            var environment = CantabileApp.Instance.Environment;

            // The panel starts hidden.
            Gone = true;
            IsNavigationRoot = true;
            IsLocalFocusContainer = true;
            Width = Dim.MatchParent;
            Height = Dim.WrapContent;
            Padding = new EdgeInsets(0, 3, 0, 4);
            ThemeClass = "MetronomeToolbar";
            Gravity = Gravity.CenterVertical | Gravity.Right;

            InitSubViews = new View[]
            {
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.CenterVertical | Gravity.Right,
                    Spacing = 10,
                    Width = Dim.WrapContent,
                    Height = Dim.MatchParent,
                    RenderMode = RenderMode.Cache,

                    InitSubViews = new View[]
                    {
                        // Time Signature
                        _timeSignatureButton = new TextButton("-")
                        {
                            Id = "buttonTimeSignature",
                            TrackPopup = OnChooseTimeSignature,
                            TooltipInfo = new CantabileTooltipInfo(T("Metronome Time Signature"), T("Sets the metronome's time signature")),
                            Tag = new BindingPoints(13, 3, 1, 2),
                            QuickEntry = OnTimeSignatureQuickEntry,
                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                        },

                        new ToolbarSeparator(),

                        // Tempo
                        _tempoButton = new TextButton("-")
                        {
                            Id = "buttonTempo",
                            TrackPopup = OnChooseTempo,
                            TooltipInfo = new CantabileTooltipInfo(T("Metronome Tempo"), T("Sets the metronome's tempo in beats per minute (BPM)")),
                            Tag = new BindingPoints(12, 6, 4, 5),
                            QuickEntry = str => ((IQuickEntry)_tempoSlider).OnQuickEntry(str),
                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                        },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            Width = Dim.WrapContent,
                            Height = Dim.WrapContent,

                            InitSubViews = new View[]
                            {
                                // Tempo Dec
                                new Button("")
                                {
                                    Id = "buttonDecTempo",
                                    ThemeClass = ".DecTempoButton",
                                    Width = 24,
                                    Height = 24,
                                    AutoRepeat = true,
                                    Click = () =>
                                    {
                                        // Decrement is allowed only while tempo is above 5, and
                                        // the result is rounded to a whole bpm, e.g. 120.6 becomes
                                        // Math.Round(119.6) = 120, so one click also snaps a
                                        // fractional tempo.
                                        if (_song!=null && _song.Metronome.Tempo > 5)
                                        {
                                            _song.Metronome.Tempo = Math.Round(_song.Metronome.Tempo - 1);
                                        }
                                    },
                                    TakesFocus = false,
                                    TooltipInfo = new CantabileTooltipInfo(T("Decrease Tempo"), T("Decreases the metronome's tempo by 1 bpm")),
                                    Tag = new BindingPoints(8),
                                    PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                                },

                                // Tempo Inc
                                new Button("")
                                {
                                    Id = "buttonIncTempo",
                                    ThemeClass = ".IncTempoButton",
                                    Width = 24,
                                    Height = 24,
                                    AutoRepeat = true,
                                    Click = () =>
                                    {
                                        // Increment is allowed only below 300 and rounds to a
                                        // whole bpm, e.g. 120.4 becomes Math.Round(121.4) = 121;
                                        // from 299.5 Math.Round(300.5) gives 300 because .NET
                                        // rounds halves to even.
                                        if (_song!=null && _song.Metronome.Tempo < 300)
                                        {
                                            _song.Metronome.Tempo = Math.Round(_song.Metronome.Tempo + 1);
                                        }
                                    },
                                    TakesFocus = false,
                                    TooltipInfo = new CantabileTooltipInfo(T("Increase Tempo"), T("Increases the metronome's tempo by 1 bpm")),
                                    Tag = new BindingPoints(7),
                                    PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                                },
                            },
                        },

                        // Tempo Slider
                        _tempoSlider = new Slider
                        {
                            Id = "sliderTempo",
                            MarginTop = 3,
                            ShowValueOnChange = false,
                            ValueChanged = () =>
                            {
                                if (_song!=null)
                                {
                                    // The slider writes its value unrounded, unlike the buttons
                                    // and arrow keys, and does nothing when no song is assigned.
                                    _song.Metronome.Tempo = _tempoSlider.Value;
                                }
                            },
                            TooltipInfo = new CantabileTooltipInfo(T("Tempo"), T("Sets the metronome's tempo in beats per minute (BPM).\n\n${value}")),
                            Tag = new BindingPoints(9),
                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                        },

                        new ToolbarSeparator(),

                        // Sounds
                        _soundButton = new Button("")
                        {
                            Id = "buttonEnableSounds",
                            ThemeClass = ".EnableSoundsButton",
                            Width = 24,
                            Height = 24,
                            Click = () =>
                            {
                                // The field is copied to a local so the handler works on a single
                                // song throughout.
                                var song = _song;
                                if (song == null)
                                    return;

                                // The port check runs only when turning sounds on; turning them
                                // off never needs a configured port, and a failed check leaves
                                // sounds disabled.
                                if (!song.Metronome.SoundsEnabled && !CheckMetronomePort())
                                    return;

                                song.Metronome.SoundsEnabled = !song.Metronome.SoundsEnabled;
                            },
                            TooltipInfo = new CantabileTooltipInfo(T("Metronome Sounds"), T("Turns the metronome sounds on and off.\n\n(Right click to enable/disable different sound on beat 1)")),
                            Tag = new BindingPoints(0),
                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                        },

                        _gainKnob = new DbKnob()
                        {
                            Id = "knobGain",
                            ValueChanged = val =>
                            {
                                if (_song!=null)
                                {
                                    // The knob reports a double; the metronome stores gain as
                                    // float.
                                    _song.Metronome.SoundsGain = (float)val;
                                }
                            },
                            TooltipInfo = new CantabileTooltipInfo(T("Metronome Gain"), T("Adjusts the volume of the metronome sounds.\n\n${value}")),
                            Tag = new BindingPoints(10),
                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                        },

                        _measureBeatBalanceKnob = new Knob()
                        {
                            Id = "knobMeasureBalance",
                            Title = T("Balance:"),
                            InternalId = 11,
                            FormatValue = MeasureBeatBalance.Format,
                            ParseValue = MeasureBeatBalance.Parse,
                            SizePopupToFitString = T("Measure -12.3 dB"),
                            SmallIncrement = 0.02f,
                            PositionToValue = val =>
                            {
                                // Knob position 0..1 maps to balance -1..1, and a small dead zone
                                // snaps the centre: position 0.505 gives 0.01, which falls inside
                                // ±0.02 and becomes 0, while position 0.75 gives 0.5.
                                val = val * 2 - 1; // Remap from 0..1 -> -1..1
                                if (val > -0.02f && val < 0.02f)
                                    val = 0;
                                return val;
                            },
                            ValueToPosition = val => (val + 1) / 2, // Remap from -1..1 -> 0..1
                            Value = 0,
                            HomeValue = 0,
                            ValueChanged = val =>
                            {
                                var song = _song;
                                if (song != null)
                                {
                                    song.Metronome.SoundsMeasureBeatBalance = (float)val;
                                }
                            },
                            TooltipInfo = new CantabileTooltipInfo(T("Metronome Measure/Beat Balance"), T("Adjusts the relative volume of the metronome measure and beat sounds.\n\n${value}")),
                            PointerLock = () => MainWindow.Instance.IsPointerLocked(),
                        }
                    }
                },
            };

            // Slider kind is set after construction, outside the initializer.
            _tempoSlider.Kind = SliderKind.Small;

            // These lambdas read the fields when called, so they keep returning the current list
            // even after the _tempoPresets setter swaps in a new List.
            CantabileApp.Instance.ProvideTempoPresets = () => TempoPresets;
            CantabileApp.Instance.ProvideTimeSignaturePresets = () => TimeSignaturePresets;
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // The menu is rebuilt on each right click so the Enabled and Checked states reflect
            // the song at that moment.
            var menu = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(T("Enable Measure Sounds"), "control.toggleMetronomeMeasureSound"),
                    new MenuItem(T("Let Each Song control Metronome Sound Settings"), null)
                    {
                        Enabled = _song != null,
                        Checked = CantabileApp.Instance.Environment.MetronomePerSongSounds,
                        Clicked = mi =>
                        {
                            if (_song != null)
                            {
                                // Toggles the song's own per-song sounds flag; the checkmark above
                                // is read from the environment setting rather than from the song.
                                _song.Metronome.PerSongSounds = !_song.Metronome.PerSongSounds;
                                // Clearing and then reassigning the active object makes the main
                                // window take the metronome afresh instead of being handed the
                                // same instance it already holds.
                                MainWindow.Instance.ActiveObject = null;
                                MainWindow.Instance.ActiveObject = _song.Metronome;
                            }
                        },
                    },
                    new MenuSeparator(),
                    new CreateBindingMenuItem(),
                },
            };
            // Hidden items are dropped first, and any separator left redundant is removed
            // afterwards.
            menu.FilterItems(x => !x.Hidden);
            menu.RemoveUnnecessarySeparators();
            // Without a pointer position, such as from the keyboard, the menu opens at the centre
            // of the visible panel.
            TrackPopupMenu(menu, pt ?? VisibleBounds.Center, pointerKind);
        }

        /// <summary>
        /// Handler for the metronome's SoundsChanged event, also called directly by the Song
        /// setter.
        /// </summary>
        private void OnMetronomeSoundsChanged()
        {
            if (_song != null)
            {
                _soundButton.StateChecked = _song.Metronome.SoundsEnabled;
                _soundButton.StateDisabled = false;
                _gainKnob.Value = _song.Metronome.SoundsGain;
                _measureBeatBalanceKnob.Value = _song.Metronome.SoundsMeasureBeatBalance;
            }
            else
            {
                // Without a song the sound button is unchecked and disabled, and the knobs show
                // their neutral values: gain 1 and centred balance 0.
                _soundButton.StateChecked = false;
                _soundButton.StateDisabled = true;
                _gainKnob.Value = 1;
                _measureBeatBalanceKnob.Value = 0;
            }
        }


        /// <summary>
        /// Returns true only when an audio output port named exactly "Metronome" exists and at
        /// least one of its channels has an assignment for the current driver key; in every other
        /// case it shows an explanatory message and returns false.
        /// </summary>
        private bool CheckMetronomePort()
        {
            // Has the 'Metronome' port been configured?
            var metronomePort = CantabileApp.Instance.Environment.AudioOutputPorts.FirstOrDefault(x => x.Name == "Metronome");
            if (metronomePort!=null)
            {
                // Check it has at least one assignment
                if (metronomePort.Channels.Any(x => x.GetAssignments(CantabileApp.Instance.Environment.DriverKey).Any()))
                {
                    return true;
                }
            }

            // No, exit
            MessageBox.Information(T("To hear metronome sounds you must configure an audio port named 'Metronome' (and create channel assignments to the audio driver)."));
            return false;
        }



        /// <summary>
        /// Handles typed text on the time-signature button. Failures are reported by throwing
        /// InvalidOperationException with a translated message, and success returns true after
        /// applying the signature to the song.
        /// </summary>
        bool OnTimeSignatureQuickEntry(string str)
        {
            TimeSignature ts;
            try
            {
                // Any parse exception is swallowed and replaced by the generic "Invalid value"
                // message.
                ts = TimeSignature.ParseJson(str);
            } 
            catch
            {
                // Don't care about details
                throw new InvalidOperationException(T("Invalid value"));
            }

            // Text can parse and still not be a valid signature, so Valid is checked as its own
            // step with its own message.
            if (!ts.Valid)
            {
                throw new InvalidOperationException(T("Not a valid time signature"));
            }

            _song.Metronome.TimeSignature = ts;
            return true;
        }

        /// <summary>
        /// Called before each preset popup opens, it fills either list with defaults only while
        /// that list is empty, so user edits are never overwritten, and it re-sorts both lists
        /// every time.
        /// </summary>
        private void CreateDefaultPresets()
        {
            if (TimeSignaturePresets.Count == 0)
            {
                TimeSignaturePresets.AddRange(new[]
                {
                    new TimeSignature(2,2),
                    new TimeSignature(4,2),
                    new TimeSignature(2,4),
                    new TimeSignature(3,4),
                    new TimeSignature(4,4),
                    new TimeSignature(3,8),
                    new TimeSignature(6,8),
                    new TimeSignature(9,8),
                    new TimeSignature(12,8),
                });
            }

            if (TempoPresets.Count == 0)
            {
                TempoPresets.AddRange(new double[]
                {
                    60, 96, 108, 120, 140
                });
            }

            // Sort them
            TimeSignaturePresets.Sort((a, b) => a.Denominator == b.Denominator ? a.Numerator - b.Numerator : a.Denominator - b.Denominator);
            TempoPresets.Sort();
        }

        /// <summary>
        /// Integer view of TempoPresets under the "tempoPresets" key.
        /// </summary>
        [JsonAttribute("tempoPresets")]
        public List<int> _tempoPresets
        {
            get
            {
                // Rounds each tempo and drops duplicates, so [120.4, 120, 96] reads as [120, 96].
                return TempoPresets.Select(x => (int)Math.Round(x)).Distinct().ToList();
            }
            set
            {
                // Replaces the list object rather than filling it; the provider lambdas set up in
                // the constructor still see the new list because they read the field when called.
                TempoPresets = value.Select(x => (double)x).ToList();
            }
        }

        /// <summary>
        /// Handler for TimeSignatureChanged, also called by the Song setter to initialise the
        /// button text.
        /// </summary>
        void OnTimeSignatureChanged()
        {
            if (_song==null)
            {
                _timeSignatureButton.Text = "-";
            }
            else
            {
                _timeSignatureButton.Text = _song.Metronome.TimeSignature.ToString();
            }
        }

        /// <summary>
        /// Handles both the metronome's TempoChanged and the transport's MasterObjectChanged, so
        /// the display also refreshes when MIDI clock sync starts or stops.
        /// </summary>
        void OnTempoChanged()
        {
            if (_song == null)
            {
                _tempoButton.Text = "-";
                return;
            }

            // While synced to MIDI clock the button shows "-" and the slider keeps its last
            // position, because the metronome tempo is not shown in that state.
            if (_song.TransportManager.IsSyncedToMidiClock)
            {
                _tempoButton.Text = "-";
                return;
            }

            _tempoButton.Text = $"{Tempo.Format(_song.Metronome.Tempo)}bpm";
            _tempoSlider.Value = _song.Metronome.Tempo;
        }

        void OnChooseTimeSignature()
        {
            if (_song==null)
                return;

            CreateDefaultPresets();
            // The popup is declared before it is assigned because the Remove handler inside its
            // initializer refers to it, and C# rejects a local used in its own initializer.
            PopupMenu<TimeSignature> popup = null;
            popup = new PopupMenu<TimeSignature>(T("Choose Time Signature"))
            {
                FormatItem = x => x.ToString(),
                ClickItem = x => _song.Metronome.TimeSignature = x,
                LoadItems = TimeSignaturePresets,
                SelectedItem = _song.Metronome.TimeSignature,
                AccessoryView = new LinearLayout(Orientation.Horizontal)
                {
                    Width = Dim.MatchParent,
                    Height = Dim.WrapContent,
                    Spacing = 5,
                    InitSubViews = new Button[]
                    {
                        new Button(T("Add..."))
                        {
                            Id = "buttonAdd",
                            ThemeClass = "SubtleButton",
                            TakesFocus = false,
                            TabStop = false,
                            Width = Dim.MatchParent,
                            Click = () =>
                            {
                                // Open popups are closed before the modal dialog is shown.
                                PopupWindow.EndTrackAll();
                                OnAddTimeSignature();
                            },
                        },

                        new Button(T("Remove"))
                        {
                            Id = "buttonRemove",
                            ThemeClass = "SubtleButton",
                            TakesFocus = false,
                            TabStop = false,
                            Width = Dim.MatchParent,
                            Click = () =>
                            {
                                // The selection is read while the popup is still tracking, and
                                // only then is everything closed and the preset removed from the
                                // live list.
                                var sel = popup.SelectedItem;
                                PopupWindow.EndTrackAll();
                                TimeSignaturePresets.Remove(sel);
                            },
                        },
                    },
                },
            };

            popup.Track(_timeSignatureButton, Gravity.Up | Gravity.CenterHorizontal);
        }

        void OnChooseTempo()
        {
            // Tempo choosing is blocked while synced to MIDI clock, matching the "-" shown on the
            // button.
            if (_song == null || _song.TransportManager.IsSyncedToMidiClock)
                return;

            CreateDefaultPresets();
            PopupMenu<double> popup = null;
            popup = new PopupMenu<double>(T("Choose Tempo"))
            {
                FormatItem = x => $"{Tempo.Format(x)}bpm",
                ClickItem = x => _song.Metronome.Tempo = x,
                LoadItems = TempoPresets,
                SelectedItem = _song.Metronome.Tempo,
                AccessoryView = new LinearLayout(Orientation.Horizontal)
                {
                    Width = Dim.MatchParent,
                    Height = Dim.WrapContent,
                    Spacing = 5,
                    InitSubViews = new Button[]
                    {
                        new Button(string.Format(T("Add..."), _song.Metronome.Tempo))
                        {
                            Id = "buttonAdd",
                            ThemeClass = "SubtleButton",
                            TakesFocus = false,
                            TabStop = false,
                            Width = Dim.MatchParent,
                            Click = () =>
                            {
                                PopupWindow.EndTrackAll();
                                OnAddTempo();
                            },
                        },

                        new Button(T("Remove"))
                        {
                            Id = "buttonRemove",
                            ThemeClass = "SubtleButton",
                            TakesFocus = false,
                            TabStop = false,
                            Width = Dim.MatchParent,
                            Click = () =>
                            {
                                // Takes the same order as the time-signature Remove: the selection
                                // is read before all popups close.
                                var sel = popup.SelectedItem;
                                PopupWindow.EndTrackAll();
                                TempoPresets.Remove(sel);
                            },
                        },
                    },
                },

            };

            popup.Track(_tempoButton, Gravity.Up | Gravity.CenterHorizontal);
        }

        /// <summary>
        /// Opens with the current signature; on cancel nothing changes. On OK the value is added as
        /// a preset if the list does not already contain it, and it is applied to the song in
        /// either case.
        /// </summary>
        void OnAddTimeSignature()
        {
            var dlg = new TimeSignatureDialog();
            dlg.Value = _song.Metronome.TimeSignature;
            if (!dlg.DoModal())
                return;

            if (!TimeSignaturePresets.Contains(dlg.Value))
            {
                TimeSignaturePresets.Add(dlg.Value);
            }

            _song.Metronome.TimeSignature = dlg.Value;
        }

        /// <summary>
        /// Duplicate detection compares doubles exactly, so 120 and 120.5 are both kept even though
        /// the _tempoPresets view rounds them together.
        /// </summary>
        void OnAddTempo()
        {
            var dlg = new TempoDialog();
            dlg.Value = _song.Metronome.Tempo;
            if (!dlg.DoModal())
                return;

            if (!TempoPresets.Contains(dlg.Value))
            {
                TempoPresets.Add(dlg.Value);
            }

            _song.Metronome.Tempo = dlg.Value;
        }


        public Song Song
        {
            get => _song;
            set
            {
                // The old song is unsubscribed before the field is replaced; otherwise its events
                // would keep driving this panel.
                if (_song!=null)
                {
                    _song.Metronome.TimeSignatureChanged -= OnTimeSignatureChanged;
                    _song.Metronome.TempoChanged -= OnTempoChanged;
                    _song.Metronome.SoundsChanged -= OnMetronomeSoundsChanged;
                    // MasterObjectChanged shares the tempo handler, so it must be removed along
                    // with the others.
                    _song.TransportManager.MasterObjectChanged -= OnTempoChanged;
                }

                _song = value;

                if (_song!=null)
                {
                    _song.Metronome.TimeSignatureChanged += OnTimeSignatureChanged;
                    _song.Metronome.TempoChanged += OnTempoChanged;
                    _song.Metronome.SoundsChanged += OnMetronomeSoundsChanged;
                    _song.TransportManager.MasterObjectChanged += OnTempoChanged;
                }

                // The three refreshes run after subscribing, so the controls match the new song,
                // or show the empty state when value is null, without waiting for an event.
                OnTimeSignatureChanged();
                OnTempoChanged();
                OnMetronomeSoundsChanged();
            }
        }

        /// <summary>
        /// Only views with TakesFocus count: the two text buttons set it, while the tempo step
        /// buttons turn it off.
        /// </summary>
        public IEnumerable<View> FocusControls => AllSubViews(false).Where(x => x.TakesFocus);

        protected override void OnKey(Key key)
        {
            if (key.IsPress)
            {
                switch (key.KeyCode)
                {
                    // Tab breaks out of the switch and reaches base.OnKey for normal focus
                    // navigation.
                    case KeyCode.Tab:
                        break;

                    case KeyCode.Up:
                        {
                            // Up and Down are consumed by the panel wherever they are pressed, but
                            // they change tempo only when the tempo button is the target, using
                            // the same 300 limit and rounding as the increment button.
                            if (key.TargetView == _tempoButton && _song != null && _song.Metronome.Tempo < 300)
                            {
                                _song.Metronome.Tempo = Math.Round(_song.Metronome.Tempo + 1);
                            }
                            return;
                        }

                    case KeyCode.Down:
                        {
                            if (key.TargetView == _tempoButton && _song != null && _song.Metronome.Tempo > 5)
                            {
                                _song.Metronome.Tempo = Math.Round(_song.Metronome.Tempo - 1);
                            }
                            return;
                        }
                }
            }


            // Key releases, and presses not handled above, go to the base layout.
            base.OnKey(key);
        }

        string IViewWithBindingTarget.GetBindingTargetName()
        {
            return "global.metronome";
        }

        /// <summary>
        /// Fixed-width, single-line, focusable toolbar text button whose quick-entry text is passed
        /// to a delegate supplied by the panel.
        /// </summary>
        class TextButton : ToolbarTextButton, IQuickEntry
        {
            public Func<string, bool> QuickEntry;

            public TextButton(string title) : base(title)
            {
                ThemeClass = ".TextButton";
                Width = 100;
                MaxLines = 1;
                TakesFocus = true;
                TabStop = true;
            }

            bool IQuickEntry.OnQuickEntry(string str)
            {
                // Without a delegate, quick entry is declined by returning false.
                return QuickEntry != null && QuickEntry(str);
            }
        }

        /// <summary>
        /// The panel supplies an active object but does not track the window's active object.
        /// </summary>
        bool IViewWithActiveObject.MonitorsActiveObject => false;

        /// <summary>
        /// Null when no song is assigned.
        /// </summary>
        object IViewWithActiveObject.ActiveObject => _song?.Metronome;
    }
}
