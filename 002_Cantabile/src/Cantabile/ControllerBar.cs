/*
 * Builds a horizontal controller strip with two parts. On the left is an editable row of custom
 * MIDI buttons. After it come stock controls for record, play, pause, stop, transpose, tap tempo,
 * song, song part and continue. Most stock controls run named commands through
 * MainWindow.Instance.BubbleTarget. Custom buttons inject controller values through the on-screen
 * keyboard device and show controller events that arrive from that same device. Named layouts are
 * kept as plain JSON object trees. Each tree is captured from a LayoutSerializer snapshot of the
 * live views and written back into those views when the layout is selected, so the current layout
 * must be saved before the views change. A context menu edits buttons, manages layouts, shows or
 * hides stock controls and toggles locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Topten.GuiKit;
using Cantabile.Gui.Components;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using Cantabile.Bindable;
using Cantabile.Dialogs;
using Cantabile.Core;
using Cantabile.SetLists;
using Cantabile.Racks;
using Cantabile.Runtime;
using Cantabile.Utils;

namespace Cantabile
{
    /// <summary>
    /// Splitter-based bar whose children are the left custom-button strip followed by the fixed
    /// stock frames, in the order given to InitSubViews.
    /// </summary>
    public class ControllerBar : LockableSplitter
    {
        /// <summary>
        /// Builds the whole view tree, seeds the strip with the standard buttons, then subscribes
        /// to environment, recorder and tempo events. Many fields are assigned inside the
        /// initializers because later handlers and the layout serializer read them.
        /// </summary>
        public ControllerBar() : base(Orientation.Horizontal)
        {
            // Created before anything else so UpgradeSettings and SaveLayout always have a
            // dictionary; the JSON setter may later replace it wholesale.
            _layouts = new Dictionary<string, Dictionary<string, object>>();

            Id = "ControllerBar";
            Name="Controller Bar";
            ThemeClass = "ControllerBar";
            // The bar starts hidden; other code must clear Gone for it to appear.
            Gone = true;
            Width = -1;
            // Default height of 72, which the splitter keeps between the 46 and 240 limits set
            // below.
            Height = 72;
            MinHeight = 46;
            MaxHeight = 240;

            // Array order is the order the children are added: custom strip, record, transport,
            // transpose, tempo, song, part, continue.
            InitSubViews = new View[]
                {
                    (_leftContent = new LockableSplitter( Orientation.Horizontal)
                            {   
                                Name="User Buttons", ShouldClip = true
                            }),

                    (_recordButton=new RecordButton()),

                    (_playButton =new TransportButton(".PlayButton", "control.play", new CantabileTooltipInfo(T("Play"), T("Starts playback of the master transport")), new BindingPoints(0, 3) )),
                    (_pauseButton = new TransportButton(".PauseButton", "control.togglePlayPause", TooltipInfo= new CantabileTooltipInfo(T("Pause"), T("Pauses playback of the master transport")), new BindingPoints(1,3) )),
                    (_stopButton=new TransportButton(".StopButton", "control.stop", TooltipInfo = new CantabileTooltipInfo(T("Stop"), T("Stops playback of the master transport")), new BindingPoints(2,4))),

                    (_transposeButton = new ButtonFrame()
                            {
                                MinWidth=160,
                                Width = 160,
                                TooltipInfo = new CantabileTooltipInfo(T("Global Transpose"), T("Adjusts the global MIDI tranpose setting.")),
                                InitSubViews = 
                                    new View[] 
                                        { 
                                            new TextView() 
                                            {
                                                // Transpose frame: a title above a row of minus,
                                                // current value and plus buttons.
                                                ThemeClass = ".Title",
                                                Width = -1,
                                                Text = T("Transpose")
                                            },
                                            new LinearLayout(Orientation.Horizontal)
                                            {
                                                InitSubViews = new View[]
                                                {
                                                     new Button("")
                                                     {
                                                         // Minus button runs control.transposeDown; the plus
                                                         // button mirrors it with control.transposeUp.
                                                         ThemeClass = ".Button",
                                                         Text = "-",
                                                         Width=44, Height=-1,
                                                         TakesFocus = false,
                                                         Click = ()=>MainWindow.Instance.BubbleTarget.ExecuteCommand("control.transposeDown", null),
                                                         Tag= new BindingPoints(SongLevels.ClassName, 3),
                                                     },
                                                     (_chooseTransposeButton = new DynamicButton(null) 
                                                        { 
                                                            ThemeClass = ".Button",
                                                            Width=-1,
                                                            Height=-1,
                                                            FormatString = "$(Transpose)",
                                                            TakesFocus = false,
                                                            TrackPopup = OnTrackTransposePopup,
                                                            Tag = new BindingPoints(SongLevels.ClassName, 8),
                                                            TextUpdated = () =>
                                                                {
                                                                    // Recomputed whenever the button text refreshes. The
                                                                    // button is checked only when a song is loaded and
                                                                    // its input-port transpose is non-zero, so 0 or no
                                                                    // song leaves it unchecked.
                                                                    _chooseTransposeButton.StateChecked = CantabileApp.Instance.Song != null && CantabileApp.Instance.Song.InputPorts.Transpose != 0;
                                                                },
                                                        }),
                                                    new Button("")
                                                    {
                                                        ThemeClass = ".Button",
                                                        Text = "+",
                                                        Width=44, Height=-1,
                                                        TakesFocus = false,
                                                        Click = ()=>MainWindow.Instance.BubbleTarget.ExecuteCommand("control.transposeUp", null),
                                                        Tag= new BindingPoints(SongLevels.ClassName, 2),
                                                    },
                                                }
                                            },
                                        }
                            }),

                    (_tempoButton = new ButtonFrame()
                        {
                            MinWidth=70,
                            Width = 100,
                            TooltipInfo = new CantabileTooltipInfo(T("Tap Tempo"), T("Tap this button to set the metronome tempo.")),
                            InitSubViews =
                                new View[] 
                                    { 
                                        new DynamicLabel(null) 
                                        { 
                                            // Label fills in the time signature and tempo
                                            // placeholders. The inner button below sends taps to
                                            // OnTapTempo, and UpdateTempoIndicator sets its
                                            // checked and alternate states.
                                            ThemeClass = ".Title", 
                                            Width = -1, 
                                            FormatString = "$(TimeSignature) $(Tempo)bpm",
                                        },
                                        _tempoButtonInner=new Button("")
                                        {
                                            ThemeClass = ".TempoButton",
                                            Width = -1,
                                            Height = -1,
                                            TakesFocus = false,
                                            Click = OnTapTempo,
                                            Tag =new BindingPoints("global.metronome", 11, 17, 18),
                                        },
                                    }
                        }),

                    (_songButton = new ButtonFrame()
                        {
                            MinWidth=140,
                            Width = 200,
                            TooltipInfo = new CantabileTooltipInfo(T("Song Selector"), T("Select a song from the set list.")),
                            InitSubViews = 
                                new View[] 
                                    { 
                                        new DynamicLabel(null)
                                        { 
                                            // Song selector: a title showing position in the set
                                            // list over previous, choose and next buttons. The
                                            // choose button opens OnTrackSongPopup.
                                            ThemeClass = ".Title",
                                            Width = -1,
                                            FormatString = T("Song $(SongNumber) of $(SongCount)"),
                                        },
                                        new LinearLayout(Orientation.Horizontal)
                                        {
                                            ThemeClass = ".ButtonGroup",
                                            InitSubViews = new View[]
                                            {
                                                new Button("")
                                                {
                                                    // Steps to the previous song by command; the
                                                    // matching next button runs control.nextSong.
                                                    ThemeClass = ".Previous",
                                                    Width=44, Height=-1,
                                                    TakesFocus = false,
                                                    Click = ()=>MainWindow.Instance.BubbleTarget.ExecuteCommand("control.previousSong", null),
                                                    Tag = new BindingPoints("global.setList", 6, 7),
                                                },
                                                (_chooseSongButton=new DynamicButton(null)
                                                    {
                                                        ThemeClass = ".Button",
                                                        Width = -1,
                                                        Height = -1,
                                                        FormatString="$(Song)",
                                                        TakesFocus = false,
                                                        TrackPopup = OnTrackSongPopup,
                                                        Tag = new BindingPoints("global.setList", 18, 19, 16, 17),
                                                    }),
                                                new Button("")
                                                {
                                                    ThemeClass = ".Next",
                                                    Width=44, Height=-1,
                                                    TakesFocus = false,
                                                    Click = ()=>MainWindow.Instance.BubbleTarget.ExecuteCommand("control.nextSong", null),
                                                    Tag = new BindingPoints("global.setList", 4, 5),
                                                },
                                            }
                                        },
                                    }
                        }),

                    (_stateButton = new ButtonFrame()
                        {
                            MinWidth=140,
                            Width = 200,
                            TooltipInfo = new CantabileTooltipInfo(T("Song Part Selector"), T("Select a part from the current song.")),
                            InitSubViews = 
                                new View[] 
                                    { 
                                        new DynamicLabel(T("Part $(SongPart) of $(SongPartCount)")) { Width=-1, ThemeClass=".Title" },
                                        new LinearLayout(Orientation.Horizontal)
                                        {
                                            ThemeClass = ".ButtonGroup",
                                            InitSubViews = new View[]
                                            {
                                                new Button("")
                                                {
                                                    // Part selector previous button; the middle button
                                                    // opens OnTrackStatePopup and the right one runs
                                                    // control.nextSongPart.
                                                    ThemeClass = ".Previous",
                                                    Width=44, Height=-1,
                                                    TakesFocus = false,
                                                    Click = ()=>MainWindow.Instance.BubbleTarget.ExecuteCommand("control.previousSongPart", null),
                                                    Tag = new BindingPoints(SongStates.InvokeName, 11, 10),
                                                },
                                                (_chooseStateButton=new DynamicButton(null)
                                                    {
                                                        ThemeClass = ".Button",
                                                        Width = -1,
                                                        Height = -1,
                                                        FormatString="$(State)",
                                                        TakesFocus = false,
                                                        TrackPopup = OnTrackStatePopup,
                                                        Tag = new BindingPoints(SongStates.InvokeName, 16, 17, 6, 7),
                                                    }),
                                                new Button("")
                                                {
                                                    ThemeClass = ".Next",
                                                    Width=44, Height=-1,
                                                    TakesFocus = false,
                                                    Click = ()=>MainWindow.Instance.BubbleTarget.ExecuteCommand("control.nextSongPart", null),
                                                    Tag = new BindingPoints(SongStates.InvokeName, 9, 8),
                                                },
                                            }
                                        },
                                    }
                        }),

                     (_continueButton=new ButtonFrame()
                        {
                            MinWidth = 70,
                            Width = 100,
                            TooltipInfo = new CantabileTooltipInfo(T("Continue"), T("Moves to the next song part, or next song if at the end of the current song.")),
                            InitSubViews = 
                                new View[]
                                {
                                    new DynamicLabel(null) 
                                    { 
                                        // Continue frame: its button runs
                                        // control.nextSongOrPartInstant, moving to the next part
                                        // or the next song.
                                        ThemeClass = ".Title", 
                                        Width=-1,
                                        FormatString = T("Continue"),
                                    },
                                    new Button("")
                                    {
                                        ThemeClass = ".ContinueButton",
                                        Width = -1, 
                                        Height =-1,
                                            TakesFocus = false,
                                        Click=()=>MainWindow.Instance.BubbleTarget.ExecuteCommand("control.nextSongOrPartInstant", null),
                                        Tag = new BindingPoints("global.setList", 13, 12) 
                                    }
                                },
                        })
                };

            // Same starting content as the Standard choice in OnNewLayout: the time button, then
            // six CC buttons.
            LoadStandardTimeButton();
            LoadStandardCCButtons();

            // Add spacer at end
            _leftContent.SubViews.Add(new View { Width = -1 });

            // Shares the main window's tempo indicator, so MainWindow.Instance must exist before
            // this bar is constructed.
            _tempoIndicator = MainWindow.Instance.TempoIndicator;
            // Each indicator state change repaints the tap-tempo button through
            // UpdateTempoIndicator.
            _tempoIndicator.OnStateChanged += UpdateTempoIndicator;

            // On screen keyboard CC's
            CantabileApp.Instance.Environment.OnscreenKeyboardDevice.MidiControllerEventReceived += (ce) =>
            {
                // Forwards each controller event to every custom button currently in the strip.
                // Each button applies its own channel, kind and controller filter, and the spacer
                // is skipped by OfType.
                foreach (var b in _leftContent.SubViews.OfType<CustomButton>())
                {
                    // A button that is itself injecting drops the event, because its _isSending
                    // flag is set during injection.
                    b.OnMidiControllerEventReceived(ce);
                }
            };

            // State changes
            CantabileApp.Instance.Environment.MasterTransportChanged += delegate { UpdateTransportButtons(); };
            // Both a transport swap and a transport state change refresh the play, pause, stop and
            // record buttons.
            CantabileApp.Instance.Environment.MasterTransportStateChanged += delegate { UpdateTransportButtons(); };
            // The record button's checked state mirrors the recorder's IsRecording after every
            // recorder state change.
            CantabileApp.Instance.Recorder.RecorderStateChanged += delegate { _recordButton.Inner.StateChecked = CantabileApp.Instance.Recorder.IsRecording; };
            // Sets the initial transport button states, since no event may fire before the bar is
            // first shown.
            UpdateTransportButtons();
        }

        public override string OnGetClassName()
        {
            return "ControllerBar";
        }

        /// <summary>
        /// Makes the bar's theme class act as the outer class when theme styles are resolved.
        /// </summary>
        protected override bool OnShouldUseThemeClassAsOuterClass()
        {
            return true;
        }

        /// <summary>
        /// Adds a clock-style custom button whose caption shows hour and minute placeholders. It
        /// sets no MIDI fields, so its interaction style stays at the enum's first value, Button.
        /// </summary>
        private void LoadStandardTimeButton()
        {
            _leftContent.SubViews.Add(new CustomButton
            {
                TipText = T("Time"),
                CaptionText = "$(h):$(min)",
                Width = 70
            });
        }

        /// <summary>
        /// Adds six momentary CC buttons captioned 1 to 6, each sending 127 on press and
        /// MidiValueMin (still 0) on release.
        /// </summary>
        private void LoadStandardCCButtons()
        {
            // Controller numbers come from i plus 16 for the first four and i plus 76 for the
            // rest. For example, i of 0 to 3 gives 16 to 19, i of 4 gives 80 and i of 5 gives 81.
            for (int i=0; i<6;i++)
            {
                _leftContent.SubViews.Add(new CustomButton
                {
                    TipText = T("Custom"),
                    CaptionText = string.Format("{0}", i + 1),
                    MidiEventKind = MidiControllerEventKind.ControlChange,
                    InteractionStyle = CustomButtonStyle.MomentaryButton,
                    MidiController = i + (i >3 ? 76 : 16),
                    MidiValueMax = 127,
                });
            }
        }

        /// <summary>
        /// When no layouts were loaded, captures the current bar as a layout named by the
        /// translated "Default" string and makes it current. Existing layouts are left untouched.
        /// </summary>
        public void UpgradeSettings()
        {
            if (_layouts.Count == 0)
                SaveLayout(T("Default"));
        }

        /// <summary>
        /// Key in _layouts of the layout the live views belong to. It stays null until SaveLayout
        /// is called with a non-empty name.
        /// </summary>
        string _currentLayoutName;
        /// <summary>
        /// Layout name mapped to a detached JSON object tree produced from a LayoutSerializer. The
        /// entries hold no references to live views.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> _layouts;

        /// <summary>
        /// Switching layouts stores the outgoing layout's live state under its own name, then loads
        /// the new one. A null, unchanged or unknown name is ignored without error.
        /// </summary>
        public string LayoutName
        {
            get { return _currentLayoutName; }
            set
            {
                if (_currentLayoutName != value && value != null && _layouts.ContainsKey(value))
                {
                    // Must run before the name changes; otherwise edits made to the outgoing
                    // layout would be lost or filed under the new name.
                    SaveLayout(null);
                    _currentLayoutName = value;
                    LoadLayout();
                }
            }
        }


        /// <summary>
        /// Persisted form of every layout. Reading first snapshots the live views into the current
        /// entry, so saved settings include unsaved edits.
        /// </summary>
        [JsonAttribute("layouts")]
        public Dictionary<string, Dictionary<string, object>> ControllerBarLayoutsJson
        {
            get
            {
                SaveLayout(null);
                return _layouts;
            }
            // Replaces the dictionary only; no layout is applied to the views until LayoutName
            // selects one.
            set
            {
                _layouts = value;
            }
        }

        /// <summary>
        /// Writes the stored tree for the current name back into the views through a fresh
        /// serializer, whose property setters update the matching views. A missing entry leaves the
        /// views unchanged.
        /// </summary>
        void LoadLayout()
        {
            Dictionary<string, object> layout;
            if (_layouts.TryGetValue(_currentLayoutName, out layout))
            {
                Json.ReparseInto(LayoutJson, layout);
            }
        }

        /// <summary>
        /// Snapshots the live views into _layouts and makes that name current. A null argument
        /// reuses the current name, and the method returns without saving when both are empty.
        /// Saving under a new name leaves the old entry as it was; for example, with "Default"
        /// current, SaveLayout("Gig") keeps both entries and makes "Gig" current.
        /// </summary>
        public void SaveLayout(string newName = null)
        {
            if (newName == null)
                newName = _currentLayoutName;

            if (String.IsNullOrEmpty(newName))
                return;

            // Formatting to text and parsing back yields a plain dictionary tree, so later view
            // changes cannot alter the stored copy.
            var str = Json.Format(LayoutJson);
            _layouts[newName] = Json.Parse<Dictionary<string, object>>(str);
            _currentLayoutName = newName;
        }

        /// <summary>
        /// Returns a new stateless serializer on each access; every read or write goes straight to
        /// the owner's current views.
        /// </summary>
        public LayoutSerializer LayoutJson
        {
            get
            {
                return new LayoutSerializer(this);
            }
        }

        /// <summary>
        /// JSON face of the bar's layout. Each attributed property maps to a view setting: the
        /// custom buttons, the visibility and width of stock frames, and the lock state. Reparsing
        /// into an instance applies the stored values directly to the views.
        /// </summary>
        public class LayoutSerializer
        {
            ControllerBar _owner;

            public LayoutSerializer(ControllerBar owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Only CustomButton children are persisted, so the trailing spacer never reaches JSON.
            /// </summary>
            [JsonAttribute("customButtons")]
            List<CustomButton> Buttons
            {
                get
                {
                    return _owner._leftContent.SubViews.OfType<CustomButton>().ToList();
                }

                set
                {
                    // Replaces every child of the strip with the parsed buttons. That removes the
                    // spacer, so it is added back as the last child, keeping the invariant the
                    // context-menu insert positions rely on.
                    _owner._leftContent.InitSubViews = value;
                    _owner._leftContent.SubViews.Add(new View() { Width = -1 });
                    _owner._leftContent.InvalidateLayout();
                }
            }

            /// <summary>
            /// Visible is stored as the inverse of Gone, so true means the frame is shown.
            /// </summary>
            [JsonAttribute("transposeVisible")]
            bool TransposeVisible
            {
                get
                {
                    return !_owner._transposeButton.Gone;
                }
                set
                {
                    _owner._transposeButton.Gone = !value;
                }
            }

            /// <summary>
            /// Width is stored as the frame's raw Width value and restored unchanged.
            /// </summary>
            [JsonAttribute("transposeWidth")]
            double TransposeWidth
            {
                get
                {
                    return _owner._transposeButton.Width;
                }
                set
                {
                    _owner._transposeButton.Width = value;
                }
            }

            [JsonAttribute("recordVisible")]
            bool RecordVisible
            {
                get
                {
                    return !_owner._recordButton.Gone;
                }
                set
                {
                    _owner._recordButton.Gone = !value;
                }
            }

            /// <summary>
            /// Play, pause, stop and record persist only visibility; their widths are not part of
            /// the layout.
            /// </summary>
            [JsonAttribute("playVisible")]
            bool PlayVisible
            {
                get
                {
                    return !_owner._playButton.Gone;
                }
                set
                {
                    _owner._playButton.Gone = !value;
                }
            }

            [JsonAttribute("pauseVisible")]
            bool PauseVisible
            {
                get
                {
                    return !_owner._pauseButton.Gone;
                }
                set
                {
                    _owner._pauseButton.Gone = !value;
                }
            }

            [JsonAttribute("stopVisible")]
            bool StopVisible
            {
                get
                {
                    return !_owner._stopButton.Gone;
                }
                set
                {
                    _owner._stopButton.Gone = !value;
                }
            }

            [JsonAttribute("tempoVisible")]
            bool TempoVisible
            {
                get
                {
                    return !_owner._tempoButton.Gone;
                }
                set
                {
                    _owner._tempoButton.Gone = !value;
                }
            }

            [JsonAttribute("tempoWidth")]
            double TempoWidth
            {
                get
                {
                    return _owner._tempoButton.Width;
                }
                set
                {
                    _owner._tempoButton.Width = value;
                }
            }

            [JsonAttribute("songVisible")]
            bool SongVisible
            {
                get
                {
                    return !_owner._songButton.Gone;
                }
                set
                {
                    _owner._songButton.Gone = !value;
                }
            }

            [JsonAttribute("songWidth")]
            double SongWidth
            {
                get
                {
                    return _owner._songButton.Width;
                }
                set
                {
                    _owner._songButton.Width = value;
                }
            }

            [JsonAttribute("stateVisible")]
            bool StateVisible
            {
                get
                {
                    return !_owner._stateButton.Gone;
                }
                set
                {
                    _owner._stateButton.Gone = !value;
                }
            }

            [JsonAttribute("stateWidth")]
            double StateWidth
            {
                get
                {
                    return _owner._stateButton.Width;
                }
                set
                {
                    _owner._stateButton.Width = value;
                }
            }

            [JsonAttribute("continueButtonVisible")]
            bool ContinueButtonVisible
            {
                get
                {
                    return !_owner._continueButton.Gone;
                }
                set
                {
                    _owner._continueButton.Gone = !value;
                }
            }

            /// <summary>
            /// JSON key continueButtonWidth maps to the continue frame's width, despite the
            /// property's name.
            /// </summary>
            [JsonAttribute("continueButtonWidth")]
            double ConditionButtonWidth
            {
                get
                {
                    return _owner._continueButton.Width;
                }
                set
                {
                    _owner._continueButton.Width = value;
                }
            }

            /// <summary>
            /// Goes through ControllerBar.Locked, so restoring a layout also locks or unlocks the
            /// custom strip.
            /// </summary>
            [JsonAttribute("locked")]
            bool Locked
            {
                get
                {
                    return _owner.Locked;
                }
                set
                {
                    _owner.Locked = value;
                }
            }
        }

        // To allow mouse capture when pressed, but disable when released
        class DynamicButtonWithPressDetection : DynamicButton
        {
            /// <summary>
            /// Pressed state seen at the last change, so Pressed and Released fire once per
            /// transition rather than on every state update.
            /// </summary>
            bool _wasPressed;

            public DynamicButtonWithPressDetection()
                : base(null)
            {
            }

            /// <summary>
            /// After base handling, compares the new pressed state with the remembered one. On a
            /// press edge it calls Pressed, on a release edge Released. Other state changes, such
            /// as checked or hover, with no pressed change, trigger neither.
            /// </summary>
            protected override void OnControlStateChanged(ControlState oldState)
            {
                base.OnControlStateChanged(oldState);

                if (StatePressed != _wasPressed)
                {
                    if (StatePressed)
								Pressed();
                    else
								Released();

				    // Updated after the callback runs, so the next call compares against this
				    // transition.
				    _wasPressed = StatePressed;
                }
            }

            // Make sure sub-views always get same geometry as me in pixels
            protected override void OnLayoutSubviews()
            {
                // Children are overlaid on the full visible area rather than laid out; for
                // CustomButton this places the slider over the button face.
                foreach (View v in SubViews)
                    v.FramePixels = VisibleBoundsPixels;
                base.OnLayoutSubviews();
            }

            /// <summary>
            /// Callbacks for the press and release edges; CustomButton wires them to OnPressed and
            /// OnReleased.
            /// </summary>
            public System.Action Pressed;
            public System.Action Released;
        }

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public enum CustomButtonStyle
        {
            /// <summary>
            /// Each click sends MidiValueMax.
            /// </summary>
            Button,
            /// <summary>
            /// Press sends MidiValueMax and release sends MidiValueMin.
            /// </summary>
            MomentaryButton,
            /// <summary>
            /// Each click flips the checked state and sends MidiValueMax when checked or
            /// MidiValueMin when not.
            /// </summary>
            ToggleButton,
            /// <summary>
            /// Shows the overlaid slider and sends its rounded value whenever that value changes.
            /// </summary>
            Slider,
        }

        /// <summary>
        /// User-configurable strip button that either runs a command on click or sends controller
        /// values through the on-screen keyboard injector, according to InteractionStyle. It also
        /// reflects matching incoming events. Its JSON-attributed properties are what layouts,
        /// clipboard and duplication carry.
        /// </summary>
        public class CustomButton : ButtonFrame, IObjectWithBasicColor
        {
            public CustomButton()
            {
                // A sentinel of -1 ensures the first slider value, even 0, counts as a change and
                // gets sent.
                _prevSliderValueSent = -1;

                MinWidth = 40;
                Width = 70;
                TooltipInfo = new CantabileTooltipInfo(
                    T("Custom MIDI Button"),
                    T("Right click to customize behaviour."));

                // Title label above a press-detecting button, with a slider inside the button. The
                // slider stays hidden unless the style is Slider.
                InitSubViews = new View[]
                {
                    _tip = new DynamicLabel(null) { ThemeClass=".Title", Width = -1 },
                    _button = new DynamicButtonWithPressDetection
                        { 
                            ThemeClass = ".Button",
                            Width = -1,
                            Height = -1,
                            TakesFocus = false,
                            Click = OnClick,
                            Pressed = OnPressed,
                            Released = OnReleased,
                            InitSubViews = new View[]
                            {
                                _slider = new Slider()
                                {
                                    RenderAlignment = Gravity.Left,
                                    Gone = true,
                                    ValueChanged = OnSliderValueChanged,
                                    FormatValue = OnSliderFormatValue,
                                    ValueToPosition = OnSliderValueToPosition,
                                    PositionToValue = OnSliderPositionToValue,
                                    ShowValueOnChange = false,
                                    Title = "Value:",
                                    TooltipInfo = new CantabileTooltipInfo(null, T("${value}")),
                                }
                            }
                        }
                };
            }

            /// <summary>
            /// Shows an incoming controller event on this button when it matches. Events arriving
            /// while this button injects are dropped so its own output does not feed back. The
            /// channel and event kind must match. The controller number is compared only for kinds
            /// that have controller numbers; kinds reporting zero controllers match on channel and
            /// kind alone.
            /// </summary>
            public void OnMidiControllerEventReceived(MidiControllerEvent mce)
            {
                if (_isSending)
                    return;

                if (mce.Channel != MidiChannel)
                    return;

                if (mce.Kind != MidiEventKind)
                    return;

                if (mce.Controller != MidiController && MidiControllerEvent.GetNumberOfControllers(mce.Kind) != 0)
                    return;

                switch (InteractionStyle)
                {
                    case CustomButtonStyle.MomentaryButton:
                    case CustomButtonStyle.ToggleButton:
                        // Checked only on an exact match with the maximum. For example, with a
                        // maximum of 127, a value of 127 checks the button and 100 unchecks it.
                        // Button style shows nothing.
                        _button.StateChecked = mce.Value == MidiValueMax;
                        break;

                    case CustomButtonStyle.Slider:
                        // Slider style moves the slider to the raw incoming value.
                        _slider.Value = mce.Value;
                        break;
                }
            }

            #region Persisted Settings

            /// <summary>
            /// Redeclares Width only to attach the JSON key; it forwards straight to the base
            /// width.
            /// </summary>
            [JsonAttribute("Width")]
            public double Width
            {
                get
                {
                    return base.Width;
                }
                set
                {
                    base.Width = value;
                }
            }

            /// <summary>
            /// Title text above the button, stored as the label's format string, so placeholders
            /// such as those used by the time button are allowed.
            /// </summary>
            [JsonAttribute("TipText")]
            public string TipText
            {
                get
                {
                    return _tip.FormatString;
                }
                set
                {
                    _tip.FormatString = value;
                }
            }

            /// <summary>
            /// Setting the caption also decides whether the slider pops up its value while
            /// dragging. A caption with no "$(" placeholder turns that on; a caption with
            /// placeholders turns it off.
            /// </summary>
            [JsonAttribute("CaptionText")]
            public string CaptionText
            {
                get
                {
                    return _button.FormatString;
                }
                set
                {
                    _button.FormatString = value;
                    _slider.ShowValueOnChange = !value.Contains("$(");
                }
            }

            /// <summary>
            /// Checked only by OnClick: when non-null, a click runs this command instead of sending
            /// MIDI. Press and release handlers do not consult it.
            /// </summary>
            [JsonAttribute("Command")]
            public string Command
            {
                get;
                set;
            }

            [JsonAttribute("MidiEventKind")]
            public MidiControllerEventKind MidiEventKind
            {
                get;
                set;
            }

            [JsonAttribute("MidiChannel")]
            public int MidiChannel
            {
                get;
                set;
            }

            [JsonAttribute("MidiController")]
            public int MidiController
            {
                get;
                set;
            }

            /// <summary>
            /// Each change rebuilds the slider ticks, which depend on both bounds.
            /// </summary>
            [JsonAttribute("MidiValueMin")]
            public int MidiValueMin
            {
                get
                {
                    return _midiValueMin;
                }
                set
                {
                    _midiValueMin = value;
                    SetupSliderTicks();
                }
            }

            [JsonAttribute("MidiValueMax")]
            public int MidiValueMax
            {
                get
                {
                    return _midiValueMax;
                }
                set
                {
                    _midiValueMax = value;
                    SetupSliderTicks();
                }
            }

            /// <summary>
            /// Null means the slider does not auto-home. A value enables auto-home, moves the
            /// slider to that value and makes it home. Clearing it resets home to the current
            /// minimum. Reading truncates the stored home value to int.
            /// </summary>
            [JsonAttribute("AutoHomeValue")]
            public int? AutoHomeValue
            {
                get
                {
                    if (!_slider.AutoHome)
                        return null;
                    return (int)_slider.HomeValue;
                }
                set
                {
                    _slider.AutoHome = value != null;
                    if (value != null)
                    {
                        _slider.Value = value.Value;
                        _slider.HomeValue = value.Value;
                    }
                    else
                    {
                        _slider.HomeValue = _midiValueMin;
                    }
                }
            }

            /// <summary>
            /// Rebuilds the tick marks with major ticks at the minimum and maximum, plus a third
            /// one when the range is non-empty. Integer division places it just above the middle.
            /// For example, min 0 and max 127 give (127 + 0) / 2 + 1 = 64, while min 0 and max 1
            /// give 1, on top of the max tick.
            /// </summary>
            void SetupSliderTicks()
            {
                _slider.InplaceTicks.Clear();
                _slider.InplaceTicks.Add(new Slider.Tick { Value = MidiValueMin, Title = _midiValueMin.ToString(), Major = true });
                _slider.InplaceTicks.Add(new Slider.Tick { Value = MidiValueMax, Title = _midiValueMax.ToString(), Major = true });

                // Add a middle if we have enough range for it
                if (_midiValueMin != _midiValueMax)
                {
                    var mid = (MidiValueMax + _midiValueMin) / 2 + 1;
                    _slider.InplaceTicks.Add(new Slider.Tick { Value = mid, Title = mid.ToString(), Major = true});
                }
            }


            /// <summary>
            /// Backing fields. The min and max setters also rebuild the ticks, so they are kept
            /// separate from the auto-properties.
            /// </summary>
            CustomButtonStyle _style;
            int _midiValueMin;
            int _midiValueMax;

            /// <summary>
            /// Changing the style shows the slider only for Slider, clears any checked state left
            /// from a toggle or echo, and resets the slider sentinel so the next slider value is
            /// always sent.
            /// </summary>
            [JsonAttribute("InteractionStyle")]
            public CustomButtonStyle InteractionStyle
            {
                get
                {
                    return _style;
                }
                set
                {
                    _style = value;
                    _slider.Gone = value!=CustomButtonStyle.Slider;
                    _button.StateChecked = false;
                    _prevSliderValueSent = -1;
                }
            }

            /// <summary>
            /// Sends one controller value using this button's channel, kind and controller.
            /// _isSending is raised for the duration so echoes are ignored. With no injector
            /// nothing is sent, and the finally block still clears the flag on that early return or
            /// on an exception.
            /// </summary>
            void InjectValue(int value)
            {
                _isSending = true;
                try
                {
                    var injector = CantabileApp.Instance.Environment.OnscreenKeyboardDevice.Injector;
                    if (injector == null)
                        return;
                    injector.Inject(null, true, MidiChannel, MidiEventKind, MidiController, value);
                }
                finally
                {
                    _isSending = false;
                }
            }


            /// <summary>
            /// A configured command takes precedence over MIDI. Otherwise only Button and
            /// ToggleButton act on click; momentary and slider styles send from their own handlers.
            /// </summary>
            void OnClick()
            {
                if (Command!=null)
                {
                    MainWindow.Instance.BubbleTarget.ExecuteCommand(Command, null);
                    return;
                }

                switch (_style)
                {
                    case CustomButtonStyle.Button:
                        InjectValue(MidiValueMax);
                        break;

                    case CustomButtonStyle.ToggleButton:
                        {
                            // The state flips before sending, so the value sent matches what the
                            // button now shows.
                            _button.StateChecked = !_button.StateChecked;
                            if (_button.StateChecked)
                            {
                                InjectValue(MidiValueMax);
                            }
                            else
                            {
                                InjectValue(MidiValueMin);
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Press edge from the inner button; only momentary buttons send MidiValueMax here.
            /// </summary>
            void OnPressed()
            {
                if (InteractionStyle == CustomButtonStyle.MomentaryButton)
                {
                    InjectValue(MidiValueMax);
                }
            }

            /// <summary>
            /// Release edge; momentary buttons send MidiValueMin so the controller returns to its
            /// low value.
            /// </summary>
            void OnReleased()
            {
                if (InteractionStyle == CustomButtonStyle.MomentaryButton)
                {
                    InjectValue(MidiValueMin);
                }
            }



            /// <summary>
            /// Last value the slider injected, with -1 meaning none yet.
            /// </summary>
            int _prevSliderValueSent;

            /// <summary>
            /// Rounds the slider value and sends only when the rounded value differs from the last
            /// one sent. For example, a drag from 63.6 to 64.2 rounds to 64 both times and sends
            /// once.
            /// </summary>
            void OnSliderValueChanged()
            {
                var newValue = (int)Math.Round(_slider.Value);
                if (newValue == _prevSliderValueSent)
                    return;

                _prevSliderValueSent = newValue;
                InjectValue(newValue);
            }

            /// <summary>
            /// Displays the slider value rounded to a whole MIDI step.
            /// </summary>
            string OnSliderFormatValue(double value)
            {
                return Math.Round(value).ToString();
            }

            /// <summary>
            /// Maps a value to a 0 to 1 fraction of the min-to-max range. For example, min 0, max
            /// 127 and value 64 give about 0.504. An empty range returns 0 instead of dividing by
            /// zero.
            /// </summary>
            double OnSliderValueToPosition(double value)
            {
                if (MidiValueMax == MidiValueMin)
                    return 0;

                return ((double)(value - MidiValueMin)) / (MidiValueMax-MidiValueMin);
            }

            /// <summary>
            /// Inverse of the value-to-position mapping, rounded to whole steps. For example,
            /// position 0.5 with min 0 and max 127 gives Math.Round(63.5), which is 64. An empty
            /// range always yields the minimum.
            /// </summary>
            double OnSliderPositionToValue(double value)
            {
                if (MidiValueMax == MidiValueMin)
                    return MidiValueMin;
                else
                    return MidiValueMin + Math.Round(value * (MidiValueMax-MidiValueMin));
            }

            /// <summary>
            /// Backing field for the persisted button color.
            /// </summary>
            BasicColor _color;

            [JsonAttribute("color")]
            public BasicColor Color
            {
                get
                {
                    return _color;                    
                }
                set
                {
                    _color=value;
                    ApplyColor();
                }
            }

            /// <summary>
            /// Default clears the background so the theme shows through. Any other color indexes
            /// BasicColors.BackgroundColors by its enum value.
            /// </summary>
            void ApplyColor()
            {
                if (_color==BasicColor.Default)
                    Background=null;
                else
                    Background = BasicColors.BackgroundColors[(int)_color];
            }

            /// <summary>
            /// A broadcast of the integer 1 reapplies the color; every other broadcast is ignored
            /// here.
            /// </summary>
            protected override void OnBroadcast(object obj)
            {
                if (obj is int && (int)obj == 1)
                    ApplyColor();
            }

            /// <summary>
            /// Keeps the slider covering the inner button's visible area whenever this frame's
            /// geometry changes.
            /// </summary>
            protected override void OnGeometryChanged(GeometryFlag flags)
            {
                base.OnGeometryChanged(flags);

                _slider.Frame = _button.VisibleBounds;
            }

            #endregion

            /// <summary>
            /// Opens the customize dialog modally and returns its result; callers add new or
            /// duplicated buttons only when it returns true.
            /// </summary>
            public bool OnCustomize()
            {
                var d = new CustomizeButtonDialog(this);
                return d.DoModal();
            }


            /// <summary>
            /// Title label whose format string is persisted as TipText.
            /// </summary>
            DynamicLabel _tip;
            /// <summary>
            /// Inner button whose format string is the caption and whose checked state shows toggle
            /// and incoming values.
            /// </summary>
            DynamicButton _button;
            /// <summary>
            /// Slider overlaid on the button, visible only in Slider style.
            /// </summary>
            Slider _slider;
            /// <summary>
            /// True only while InjectValue runs; OnMidiControllerEventReceived ignores events
            /// during that time.
            /// </summary>
            bool _isSending;
        }


        /// <summary>
        /// Opens a menu of set list entries above the choose-song button. Nothing opens when there
        /// is no set list or it is empty.
        /// </summary>
        void OnTrackSongPopup()
        {
            var set = CantabileApp.Instance.SetList;
            if (set == null || set.Entries.Count == 0)
                return;

           new PopupMenu<SetListEntry>()
                {
                    // Songs show as "program: name" when their program number formats to non-blank
                    // text, breaks as their title in brackets, and any other entry type as an
                    // empty string.
                    FormatItem = (e) =>
                    {
                        var song = e as SetListSong;
                        if (song != null)
                        {
                            var prog = ProgramNumber.Format(song.ProgramNumber);
                            if (!string.IsNullOrWhiteSpace(prog))
                            {
                                return string.Format("{0}: {1}", prog, song.Name);
                            }
                            else
                            {
                                return song.Name;
                            }
                        }

                        var brk = e as SetListBreak;
                        if (brk != null)
                        {
                            return string.Format("[{0}]", brk.Title);
                        }

                        return "";
                    },
                    ClickItem =(e) =>
                    {
                        // Acts only if the same set list is still loaded, so a choice from a menu
                        // opened on an older list is dropped.
                        if (CantabileApp.Instance.SetList == set)
                        {
                            // If a break is clicked on, find the following song
                            var song = e as SetListSong;
                            if (song == null)
                            {
                                // For a break, scans forward from the entry after it to the first
                                // song. A break with no later song ends with song still null, and
                                // nothing loads.
                                var index = set.Entries.IndexOf(e) + 1;
                                while (index < set.Entries.Count)
                                {
                                    song = set.Entries[index] as SetListSong;
                                    if (song != null)
                                        break;
                                    index++;
                                }
                            }

                            // Is it valid?
                            if (song != null)
                            {
                                // Loads the chosen song directly, tagged as a global set-list
                                // control switch.
                                set.LoadSongDirect(SwitchSongReason.GlobalSetListControl, song, "(first)");
                            }
                        }
                    },
                    LoadItems = set.Entries,
                    SelectedItem = set.CurrentSong,
                    Title = T("Choose Song"),
                }
                .Track(_chooseSongButton, Gravity.Top);
        }

        /// <summary>
        /// Opens a menu of the current song's parts above the choose-part button. Nothing opens
        /// when there is no song or it has no parts.
        /// </summary>
        void OnTrackStatePopup()
        {
            var song = CantabileApp.Instance.Song;
            if (song == null || song.States.Count == 0)
                return;

            new PopupMenu<State>()
            {
                // Parts show as "program: name" when the program number formats to non-blank text,
                // otherwise just the name.
                FormatItem = (s) =>
                {
                    var prog = ProgramNumber.Format(s.ProgramNumber);
                    if (!string.IsNullOrWhiteSpace(prog))
                    {
                        return string.Format("{0}: {1}", prog, s.Name);
                    }
                    else
                    {
                        return s.Name;
                    }
                },
                ClickItem =(s) =>
                {
                    // Applies only if the same song is still loaded; the part loads with init,
                    // output and from-user flags.
                    if (CantabileApp.Instance.Song == song)
                    {
                        song.LoadStateDirect(s, LoadStateFlags.Init | LoadStateFlags.Output | LoadStateFlags.FromUser);
                    }
                },
                LoadItems = song.States,
                SelectedItem = song.CurrentState,
                Title = T("Choose Part"),
            }
            .Track(_chooseStateButton, Gravity.Top);
        }

        /// <summary>
        /// Transport controls are usable only when a master transport exists and reports
        /// CanControl. Play is checked only while Playing and pause only while Paused; stop is
        /// never checked. Record is disabled only when there is no transport, whatever CanControl
        /// says.
        /// </summary>
        void UpdateTransportButtons()
        {
            var t = CantabileApp.Instance.Environment.MasterTransport;

            var enabled = t != null && t.CanControl;
            _playButton.Inner.StateChecked = (t != null && t.State == TransportState.Playing);
            _pauseButton.Inner.StateChecked = (t != null && t.State == TransportState.Paused);
            
            _playButton.Inner.StateDisabled = !enabled;
            _pauseButton.Inner.StateDisabled = !enabled;
            _stopButton.Inner.StateDisabled = !enabled;
            _recordButton.StateDisabled = t == null;
        }

        void OnTapTempo()
        {
            // Tap timing is handled by the shared tempo indicator, which reports back through
            // OnStateChanged.
            _tempoIndicator.OnTapTempo();
        }

        /// <summary>
        /// Maps the indicator state to the tap button. Off unchecks it and leaves the alternate
        /// flag as it was. Measure checks it in normal style, and Beat checks it in alternate
        /// style.
        /// </summary>
        void UpdateTempoIndicator()
        {
            switch (_tempoIndicator.State)
            {
                case TempoIndicator.IndicatorState.Off:
                    _tempoButtonInner.StateChecked = false;
                    break;
                case TempoIndicator.IndicatorState.Measure:
                    _tempoButtonInner.StateChecked = true;
                    _tempoButtonInner.StateAlternate = false;
                    break;
                case TempoIndicator.IndicatorState.Beat:
                    _tempoButtonInner.StateChecked = true;
                    _tempoButtonInner.StateAlternate = true;
                    break;
            }
        }

        /// <summary>
        /// Opens a transpose menu of whole semitones from -12 to +12 with the current value
        /// selected. Nothing opens when no song is loaded.
        /// </summary>
        void OnTrackTransposePopup()
        {
            var song = CantabileApp.Instance.Song;
            if (song == null)
                return;

            new PopupMenu<int>()
            {
                FormatItem = (t) =>
                {
                    return MusicalInterval.FormatShort(t, "0");
                },
                ClickItem =(t) =>
                {
                    // Unlike the song and part menus, the choice applies to whichever song is
                    // current when clicked.
                    if (CantabileApp.Instance.Song != null)
                        CantabileApp.Instance.Song.InputPorts.Transpose = t;
                },
                LoadItems = Enumerable.Range(-12, 25).Reverse(),
                SelectedItem = song.InputPorts.Transpose,
                Title = T("Choose Transpose"),
            }
            .Track(_chooseTransposeButton, Gravity.Top);
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // cb is null when there is no subView or the click was outside any custom button, and
            // that produces the strip-level menu.
            var cb = subView?.SuperviewOfType<CustomButton>();
            var menu = GetContextMenu(cb);

            // With no pointer position, the menu opens at (10, 10).
            TrackPopupMenu(menu, pt.HasValue ? pt.Value : new Vector(10, 10), pointerKind);
        }


        /// <summary>
        /// Builds the context menu. A clicked custom button gets customize, color and edit items;
        /// the empty strip gets paste and binding items. Both get add-button, layouts,
        /// stock-control toggles and the lock item.
        /// </summary>
        Menu GetContextMenu(CustomButton button)
        {
            Menu menu = new Menu();

            // Get context menu
            if (button != null)
            {
                // Customizing edits the button in place; no save happens until the next
                // SaveLayout.
                menu.Items.Add(new MenuItem(T("&Customize..."))
                {
                    Clicked = (mi) =>
                    {
                        button.OnCustomize();
                    }
                });

                menu.Items.Add(new ColorMenu(button));

                menu.Items.Add(new MenuSeparator());
            }

            // Add new button
            menu.Items.Add(new MenuItem(T("&Add Button..."))
            {
                Clicked = (mi) =>
                {
                    // A new button is added only if the customize dialog is confirmed. It goes
                    // just before the last child, which is always the spacer.
                    var newb = new CustomButton();
                    if (newb.OnCustomize())
                    {
                        _leftContent.SubViews.Insert(_leftContent.SubViews.Count - 1, newb);
                    }
                },
            });

            // Smarten paste
            IDataBundle db = DataBundle.FromClipboard();

            // The clipboard is read once when the menu is built, so the paste enable state and the
            // pasted content both come from that snapshot.
            if (button != null)
            {
                // Duplicate
                menu.Items.Add(new MenuItem(T("Duplicate Button..."))
                {
                    Clicked = (mi) =>
                    {
                        // The clone is a JSON round-trip, so it carries exactly the persisted
                        // properties. It is inserted right after the original if the dialog is
                        // confirmed.
                        var newb = Json.Clone(button);
                        if (newb.OnCustomize())
                        {
                            _leftContent.SubViews.Insert(_leftContent.SubViews.IndexOf(button) + 1, newb);
                        }
                    },
                });

                // Cut
                menu.Items.Add(new MenuItem(T("Cut"))
                {
                    Clicked = (mi) =>
                    {
                        // Cut copies the button's JSON to the clipboard under this bar's format
                        // name, then removes it from the strip.
                        var d = new DataBundle();
                        d.Add(ClipboardFormat, Json.Format(button));
                        d.SetClipboard();
                        _leftContent.SubViews.Remove(button);
                    },
                });

                // Copy
                menu.Items.Add(new MenuItem(T("Copy"))
                {
                    Clicked = (mi) =>
                    {
                        var d = new DataBundle();
                        d.Add(ClipboardFormat, Json.Format(button));
                        d.SetClipboard();
                    },
                });

                // Paste
                menu.Items.Add(new MenuItem(T("Paste"))
                {
                    Clicked = (mi) =>
                    {
                        // Pasting rebuilds a button from the clipboard JSON and inserts it just
                        // before the clicked one.
                        var copy = Json.Parse<CustomButton>(db.GetData<string>(ClipboardFormat));
                        var index = _leftContent.SubViews.IndexOf(button);
                        _leftContent.SubViews.Insert(index, copy);
                    },
                    Enabled = db.QueryFormat(ClipboardFormat),
                });

                // Delete
                menu.Items.Add(new MenuItem(T("Delete"))
                {
                    Clicked = (mi) =>
                    {
                       _leftContent.SubViews.Remove(button);
                    },
                });

                menu.Items.Add(new MenuSeparator());
                menu.Items.Add(new MenuItem(T("Move &Left"))
                {
                    Enabled = _leftContent.SubViews.IndexOf(button) > 0,
                    Clicked = (mi) =>
                    {
                        // Enabled only when the button is not first; removes it and reinserts it
                        // one slot to the left.
                        var index = _leftContent.SubViews.IndexOf(button);
                        _leftContent.SubViews.RemoveAt(index);
                        _leftContent.SubViews.Insert(index - 1, button);
                    },
                });
                
                // Enabled only while the button sits left of the last custom slot, so it can never
                // pass the spacer. For example, with four buttons plus the spacer, the last button
                // at index 3 fails 3 < 3.
                menu.Items.Add(new MenuItem(T("Move &Right"))
                {
                    Enabled = _leftContent.SubViews.IndexOf(button) < _leftContent.SubViews.Count-2,
                    Clicked = (mi) =>
                    {
                       var index = _leftContent.SubViews.IndexOf(button);
                       _leftContent.SubViews.RemoveAt(index);
                       _leftContent.SubViews.Insert(index + 1, button);
                   },
               });
            }
            else
            {
                // Paste
                menu.Items.Add(new MenuItem(T("&Paste"))
                {
                    Clicked = (mi) =>
                    {
                        // Strip-level paste inserts just before the spacer, so the pasted button
                        // lands at the end of the custom row.
                        var copy = Json.Parse<CustomButton>(db.GetData<string>(ClipboardFormat));
                        var index = _leftContent.SubViews.Count - 1;
                        _leftContent.SubViews.Insert(index, copy);
                    },
                    Enabled = db.QueryFormat(ClipboardFormat),
                });
            }

            // Layouts
            menu.Items.Add(new MenuSeparator());
            var layoutsMenu = new Menu(T("Layouts"));
            menu.Items.Add(layoutsMenu);
            // Lists layouts by name with the current one checked. Clicking one goes through
            // LayoutName, which saves the current layout before loading.
            foreach (var l in _layouts.Keys.OrderBy(x=>x))
            {
                layoutsMenu.Items.Add(new MenuItem(l)
                {
                    Clicked = (mi) =>
                    {
                        LayoutName = l;
                    },
                    Checked = (l == LayoutName),
                });
            }
            layoutsMenu.Items.Add(new MenuSeparator());

            layoutsMenu.Items.Add(new MenuItem(T("&New..."))
            {
                Clicked = (mi) =>
                {
                    OnNewLayout();
                },
            });

            // The delete submenu appears only with more than one layout and never lists the
            // current one, so the active layout cannot be removed and at least one always remains.
            if (_layouts.Count > 1)
            {
                var deleteMenu = new Menu(T("&Delete"));
                layoutsMenu.Items.Add(deleteMenu);
                foreach (var l in _layouts.Keys.Where(x => x != LayoutName).OrderBy(x => x))
                {
                    deleteMenu.Items.Add(new MenuItem(l)
                    {
                        Clicked = (mi) =>
                        {
                            if (MessageBox.PromptYesNo(string.Format(T("Are you sure you want to delete the layout '{0}'\n\n(This action can't be undone)"), l)))
                            {
                                // Deletion drops only the stored entry after confirmation; the
                                // live views are unaffected.
                                _layouts.Remove(l);
                            }
                        }
                    });
                }
            }

            layoutsMenu.Items.Add(new MenuSeparator());
            // Export and import work on the live views, not on the stored layout dictionary.
            layoutsMenu.Items.Add(new MenuItem(T("&Export..."))
            {
                Clicked = (mi) =>
                {
                    OnExportLayout();
                },
            });
            layoutsMenu.Items.Add(new MenuItem(T("&Import..."))
            {
                Clicked = (mi) =>
                {
                    OnImportLayout();
                },
            });

            menu.Items.Add(new MenuSeparator());

            // Stock buttons
            AddStockButtonMenuItem(menu, T("&Record"), _recordButton);
            AddStockButtonMenuItem(menu, T("&Play"), _playButton);
            AddStockButtonMenuItem(menu, T("P&ause"), _pauseButton);
            AddStockButtonMenuItem(menu, T("St&op"), _stopButton);
            menu.Items.Add(new MenuSeparator());
            AddStockButtonMenuItem(menu, T("&Transpose"), _transposeButton);
            AddStockButtonMenuItem(menu, T("T&empo"), _tempoButton);
            AddStockButtonMenuItem(menu, T("&Song Selector"), _songButton);
            AddStockButtonMenuItem(menu, T("&Part Selector"), _stateButton);
            AddStockButtonMenuItem(menu, T("&Continue Button"), _continueButton);

            // Bindings
            if (button == null)
            {
                // Binding creation is offered only from the strip-level menu, not when a custom
                // button was clicked.
                menu.Items.Add(new MenuSeparator());
                menu.Items.Add(new CreateBindingMenuItem());
            }

            // Locked
            menu.Items.Add(new MenuSeparator());
            // Toggles ControllerBar.Locked, which also locks the custom strip.
            menu.Items.Add(new MenuItem(T("Loc&ked"))
            {
                Checked = Locked,
                Clicked = (mi) =>
                {
                    Locked = !Locked;
                },
            });

            return menu;
        }

        /// <summary>
        /// Creates a named layout. The dialog rejects names already in use through the supplied
        /// check. The current layout is saved first, the strip is optionally rebuilt, and the
        /// result is saved under the new name, which becomes current. Any exception is shown as an
        /// error message.
        /// </summary>
        void OnNewLayout()
        {
            try
            {
                var d = new NewControllerBarLayoutDialog((name) => { return _layouts.ContainsKey(name); });
                if (!d.DoModal())
                    return;

                // Stores the outgoing layout before the strip is cleared, so its buttons survive
                // in its own entry.
                SaveLayout(null);

                // Setup layout based on initial content
                if (d.InitialContent != NewControllerBarLayoutDialog.InitialContentKind.Leave)
                {
                    // Clearing also removes the spacer, which is why it is added back after the
                    // new buttons.
                    _leftContent.SubViews.Clear();

                    // Empty keeps only the time button; Standard adds the six CC buttons too.
                    // Leave skips this block and copies the current views under the new name.
                    switch (d.InitialContent)
                    {
                        case NewControllerBarLayoutDialog.InitialContentKind.Empty:
                            {
                                LoadStandardTimeButton();
                                break;
                            }
                        case NewControllerBarLayoutDialog.InitialContentKind.Standard:
                            {
                                LoadStandardTimeButton();
                                LoadStandardCCButtons();
                                break;
                            }
                    }

                    // Add spacer at end
                    _leftContent.SubViews.Add(new View { Width = -1 });
                    _leftContent.InvalidateLayout();

                }

                SaveLayout(d.LayoutName);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Writes the live layout, the same JSON shape as a stored entry, to the chosen file
        /// atomically. Cancelling the dialog writes nothing, and write errors are shown as a
        /// message.
        /// </summary>
        void OnExportLayout()
        {
            var dlg = new FileDialog()
            {
                LoadFileTypes = new string[] {
                    T("Controller Bar Layouts"), "*.cantabileControllerBar",
                    T("All Files"), "*.*",
                },
            };

            if (!dlg.PromptSave())
                return;

            try
            {
                Json.WriteFileAtomic(dlg.FileName, LayoutJson);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Parses a chosen file straight into the live views. The stored entry for the current
        /// layout picks this up the next time SaveLayout runs, such as on a layout switch or
        /// settings save.
        /// </summary>
        void OnImportLayout()
        {
            var dlg = new FileDialog()
            {
                LoadFileTypes = new string[] {
                    T("Controller Bar Layouts"), "*.cantabileControllerBar",
                    T("All Files"), "*.*",
                },
            };

            if (!dlg.PromptOpen())
                return;

            try
            {
                Json.ParseFileInto(dlg.FileName, LayoutJson);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Adds a checkable menu item that is checked while the view is visible; clicking it flips
        /// Gone.
        /// </summary>
        void AddStockButtonMenuItem(Menu menu, string name, View view)
        {
            menu.Items.Add(new MenuItem(name)
            {
                Checked = !view.Gone,
                Clicked = (mi) =>
                {
                    view.Gone = !view.Gone;
                },
            });
        }

        /// <summary>
        /// Redeclares Locked so that locking the bar also locks the custom strip. Code using the
        /// ControllerBar type, including LayoutSerializer, goes through this property.
        /// </summary>
        public bool Locked
        {
            get
            {
                return base.Locked;
            }
            set
            {
                base.Locked = value;
                _leftContent.Locked = value;
            }
        }

        /// <summary>
        /// Applies the background from this bar's theme class data after the base theme loads.
        /// </summary>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            Background = GetThemeClass<ThemeData>().Background;
        }

        /// <summary>
        /// Holds the custom buttons followed by one spacer view. The spacer must stay last, because
        /// inserts, moves and pastes compute positions from Count - 1 and Count - 2.
        /// </summary>
        LockableSplitter _leftContent;
        RecordButton _recordButton;
        TransportButton _playButton;
        TransportButton _pauseButton;
        TransportButton _stopButton;
        /// <summary>
        /// Stock frames are kept as plain views because only Gone and Width are read or written for
        /// them.
        /// </summary>
        View _transposeButton;
        View _tempoButton;
        View _songButton;
        View _stateButton;
        View _continueButton;
        Button _chooseSongButton;
        Button _chooseStateButton;
        Button _tempoButtonInner;
        TempoIndicator _tempoIndicator;
        Button _chooseTransposeButton;

        /// <summary>
        /// Clipboard format name under which a custom button's JSON is stored for cut, copy and
        /// paste.
        /// </summary>
        const string ClipboardFormat = "Cantabile.ControllerBarButton";

        /// <summary>
        /// Shape into which this bar's theme class data is read; only the background is used.
        /// </summary>
        class ThemeData
        {
            public IDrawable Background;
        }
    }
}
