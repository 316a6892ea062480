/*
 * Builds and applies the "Keyboard & Controls" options page. CreateLayout creates the controls,
 * fills them from the current settings on MainWindow.Instance, CantabileApp.Instance and the
 * engine, and stores each control in a field as it goes. ApplyChanges reads those fields back and
 * writes every value to the same objects, so it must run only after CreateLayout has assigned
 * them. ShowFastForwardMetrics converts between the engine's integer millisecond values and the
 * seconds shown in the fields. It serves both the initial fill and the reset button. Nested combo
 * and menu-item classes wrap the value mapping for control curves, quick-controller commands and
 * preset key ranges.
 */
using System;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Options
{
    /// <summary>
    /// An options page whose controls exist only after CreateLayout runs. Until then every control
    /// field below is null.
    /// </summary>
    class KeyboardPage : OptionsPage
    {
        public KeyboardPage()
            : base(Translation.T("Keyboard & Controls"))
        {
        }

        /// <summary>
        /// The two ends of the onscreen keyboard range, as note values. The user may enter them in
        /// either order, because ApplyChanges sorts them before saving.
        /// </summary>
        NoteField _keyRangeMin;
        NoteField _keyRangeMax;
        CheckBox _showMidiNoteNumbers;
        QuickCommandCombo _qcEnter;
        QuickCommandCombo _qcSpace;
        QuickCommandCombo _qcTab;
        CheckBox _qcShowMenu;
        ComboBox<KeyboardCaptureMode> _keyboardCaptureMode;
        ComboBox<MouseWheelMode> _mouseWheelMode;
        /// <summary>
        /// Real-time fast-forward settings for two speeds: repeat rate (_rtr) and step distance
        /// (_rts). Both are edited in seconds and stored by the engine as whole milliseconds.
        /// </summary>
        DoubleField _rtr1, _rts1;
        DoubleField _rtr2, _rts2;
        /// <summary>
        /// Musical fast-forward settings. The repeat rate is in seconds, like the real-time ones.
        /// </summary>
        DoubleField _mtr1;
        /// <summary>
        /// The step distance is a whole number of measures and passes through without scaling.
        /// </summary>
        IntegerField _mts1;
        DoubleField _mtr2;
        IntegerField _mts2;
        ControlCurveCombo _primaryControlCurve;
        ControlCurveCombo _midiControlCurve;
        ControlCurveCombo _levelMeterControlCurve;
        CheckBox _wrapSetList;
        CheckBox _wrapSongStates;
        CheckBox _wrapRackStates;
        CheckBox _showSongPopup;
        CheckBox _showSongStatePopup;
        CheckBox _showRackStatePopup;

        public override void OnDidLoad()
        {
            base.OnDidLoad();
        }

        public override void ApplyChanges()
        {
            // Min and Max make a reversed entry harmless. For example, 96 and 36 are saved as a
            // range from 36 to 96.
            MainWindow.Instance.OnscreenKeyboardRangeMin = Math.Min(_keyRangeMin.Value, _keyRangeMax.Value);
            MainWindow.Instance.OnscreenKeyboardRangeMax = Math.Max(_keyRangeMin.Value, _keyRangeMax.Value);
            MainWindow.Instance.OnscreenKeyboardShowMidiNoteNumbers = _showMidiNoteNumbers.Checked;
            MainWindow.Instance.QuickController.EnterKeyCommand = _qcEnter.Value;
            MainWindow.Instance.QuickController.SpaceKeyCommand = _qcSpace.Value;
            MainWindow.Instance.QuickController.TabKeyCommand = _qcTab.Value;
            MainWindow.Instance.QuickController.ShowMenu = _qcShowMenu.Checked;
            MainWindow.Instance.KeyboardCaptureMode = _keyboardCaptureMode.SelectedItem;
            CantabileApp.Instance.PrimaryGainControlCurveName = _primaryControlCurve.SelectedCurve;
            CantabileApp.Instance.MidiGainControlCurveName = _midiControlCurve.SelectedCurve;
            CantabileApp.Instance.LevelMeterControlCurveName = _levelMeterControlCurve.SelectedCurve;
            CantabileApp.Instance.MouseWheelMode = _mouseWheelMode.SelectedItem;
            // Slider and Knob hold the wheel mode as a static property. Copying the app setting
            // here applies the new mode to those control types as a whole, not to a single
            // instance.
            Slider.MouseWheelMode = CantabileApp.Instance.MouseWheelMode;
            Knob.MouseWheelMode = CantabileApp.Instance.MouseWheelMode;
            CantabileApp.Instance.WrapAtEndOfSetList = _wrapSetList.Checked;
            CantabileApp.Instance.WrapAtEndOfSongStates = _wrapSongStates.Checked;
            CantabileApp.Instance.WrapAtEndOfRackStates = _wrapRackStates.Checked;
            CantabileApp.Instance.ShowSongPopup = _showSongPopup.Checked;
            CantabileApp.Instance.ShowSongStatePopup = _showSongStatePopup.Checked;
            CantabileApp.Instance.ShowRackStatePopup = _showRackStatePopup.Checked;
            
            // Seconds from the fields become integer milliseconds, rounded to the nearest value.
            // For example, 0.25 s becomes 250 and 1.2345 s becomes 1235. The measure counts are
            // copied unchanged.
            var ffm = new Cantabile.Core.FastForwardMetrics()
            {
                MusicalMeasuresSpeed1 = _mts1.Value,
                MusicalRepeatSpeed1 = (int)Math.Round(_mtr1.Value * 1000),
                MusicalMeasuresSpeed2 = _mts2.Value,
                MusicalRepeatSpeed2 = (int)Math.Round(_mtr2.Value * 1000),
                RealtimeMillisecondsSpeed1 = (int)Math.Round(_rts1.Value * 1000),
                RealtimeRepeatSpeed1 = (int)Math.Round(_rtr1.Value * 1000),
                RealtimeMillisecondsSpeed2 = (int)Math.Round(_rts2.Value * 1000),
                RealtimeRepeatSpeed2 = (int)Math.Round(_rtr2.Value * 1000),
            };
            // A fresh metrics object replaces the engine's whole set at once, rather than the
            // fields being changed one by one.
            CantabileApp.Instance.Environment.Engine.FastForwardMetrics = ffm;
        }

        /// <summary>
        /// Inverse of the conversion in ApplyChanges. It is called at the end of CreateLayout with
        /// the engine's metrics and by the reset button with the defaults. It needs the fields to
        /// exist already.
        /// </summary>
        public void ShowFastForwardMetrics(Cantabile.Core.FastForwardMetrics ffm)
        {
            _mts1.Value = ffm.MusicalMeasuresSpeed1;
            // Dividing by 1000.0 rather than 1000 keeps the fraction. For example, 250 ms shows as
            // 0.25; integer division would give 0.
            _mtr1.Value = ffm.MusicalRepeatSpeed1 / 1000.0;
            _mts2.Value = ffm.MusicalMeasuresSpeed2;
            _mtr2.Value = ffm.MusicalRepeatSpeed2 / 1000.0;
            _rts1.Value = ffm.RealtimeMillisecondsSpeed1 / 1000.0;
            _rtr1.Value = ffm.RealtimeRepeatSpeed1 / 1000.0;
            _rts2.Value = ffm.RealtimeMillisecondsSpeed2 / 1000.0;
            _rtr2.Value = ffm.RealtimeRepeatSpeed2 / 1000.0;
        }

        /// <summary>
        /// Display text for the capture-mode combo, used as its FormatItem. A value not listed here
        /// shows as an empty string rather than raising an error.
        /// </summary>
        static string ModeToString(KeyboardCaptureMode mode)
        {
            switch (mode)
            {
                case KeyboardCaptureMode.Application:
                    return Translation.T("any Cantabile window");

                case KeyboardCaptureMode.MainWindow:
                    return Translation.T("Cantabile's main window only");

                case KeyboardCaptureMode.System:
                    return Translation.T("anywhere, but only when capture is already turned on");

                case KeyboardCaptureMode.SystemCapturable:
                    return Translation.T("anywhere, including turning on capture");
            }

            return "";
        }

        /// <summary>
        /// Combo of control-curve names that keeps a saved curve name even when no curve by that
        /// name exists. In that case a null entry is put first and selected, and it is shown as the
        /// saved name followed by "(missing)".
        /// </summary>
        class ControlCurveCombo : ComboBox<string>
        {
            public ControlCurveCombo(string selected)
            {
                Width = 200;
                // The formatter captures the constructor's selected name, so the null placeholder
                // can still display it.
                FormatItem = (x) => x == null ? string.Format("{0} (missing)", selected) : x;
                int index = CantabileApp.Instance.ControlCurves.IndexWhere(x => x.Name == selected);
                // A negative index means no curve has the saved name, so the placeholder path is
                // taken.
                if (index < 0)
                {
                    // Prepend(null) puts the placeholder at index 0, which is why SelectedIndex is
                    // 0 here.
                    LoadItems = CantabileApp.Instance.ControlCurves.Select(x => x.Name).Prepend(null);
                    SelectedIndex = 0;
                }
                else
                {
                    LoadItems = CantabileApp.Instance.ControlCurves.Select(x => x.Name);
                    // When the name is found, the index from the unshifted curve list matches the
                    // loaded items directly.
                    SelectedIndex = index;
                }


                _originalSelection = selected;
            }

            /// <summary>
            /// The chosen curve name. A null selection, which is the placeholder, maps back to the
            /// original name. Applying without touching the combo then keeps the missing name
            /// rather than clearing it.
            /// </summary>
            public string SelectedCurve
            {
                get
                {
                    if (SelectedItem == null)
                        return _originalSelection;

                    return SelectedItem;
                }
            }

            string _originalSelection;
        }

        /// <summary>
        /// Preset entry in the key-range popup menu. Clicking it writes both range fields of the
        /// owning page. Its check mark shows whether the fields currently hold exactly this preset.
        /// </summary>
        class KeyRangeMenuItem : MenuItem
        {
            public KeyRangeMenuItem(KeyboardPage owner, string name, int min, int max)
                : base(name, null)
            {
                // The handler captures owner, min and max. It sets both NoteFields directly, so
                // nothing is saved until ApplyChanges.
                this.Clicked = (mi) =>
                {
                    owner._keyRangeMin.Value = min;
                    owner._keyRangeMax.Value = max;
                };
                this._owner = owner;
                this._min = min;
                this._max = max;
            }

            KeyboardPage _owner;
            int _min;
            int _max;

            protected override void OnMenuOpening()
            {
                // Recomputed every time the menu opens, so edits typed into the fields since the
                // last opening are reflected. Only an exact match on both ends is checked.
                Checked = (_owner._keyRangeMin.Value == _min) && (_owner._keyRangeMax.Value == _max);
                base.OnMenuOpening();
            }
        }

        /// <summary>
        /// Combo listing QuickController.Commands by name. Its Value property converts between the
        /// selected CommandInfo and its Command.
        /// </summary>
        class QuickCommandCombo : ComboBox<QuickController.CommandInfo>
        {
            public QuickCommandCombo()
            {
                Width = 200;
                FormatItem = (x) => x.Name;
                LoadItems = QuickController.Commands;
            }

            public QuickController.Command Value
            {
                get
                {
                    // With nothing selected, the getter reports RepeatLastCommand instead of null.
                    if (SelectedItem == null)
                        return QuickController.Command.RepeatLastCommand;
                    return SelectedItem.Command;
                }

                set
                {
                    // When no listed item has the given command, FirstOrDefault yields null and
                    // the selection is cleared. Reading Value afterwards then returns
                    // RepeatLastCommand.
                    SelectedItem = Items.FirstOrDefault(x => x.Command == value);
                }
            }
        }

        /// <summary>
        /// Builds the page as one nested initializer. Each control that ApplyChanges needs is
        /// assigned to its field inline as the tree is built, and each is seeded from the current
        /// setting.
        /// </summary>
        public override View CreateLayout()
        {
            var root = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                Spacing = 7,

                new OutsetTitleLabel(Translation.T("Onscreen Keyboard")),
                {
                    new GridLayout()
                    {
                        // Two auto-sized columns: the label on the left, the control on the right.
                        MarginBottom = 5,
                        Columns = new GridMetrics[]
                        {
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft),
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft)
                        },
                        ColumnSpacing = 5,
                        RowSpacing = 5,

                        new Label(Translation.T("Ke&yboard capture works from:")) { MinWidth = 170 },
                        {
                            // The items are listed in the order shown to the user. Each is
                            // displayed through ModeToString, and the current capture mode is
                            // preselected.
                            _keyboardCaptureMode = new ComboBox<KeyboardCaptureMode>()
                            {
                                Width = 320,
                                FormatItem = ModeToString,
                                LoadItems = new[] { KeyboardCaptureMode.MainWindow, KeyboardCaptureMode.Application, KeyboardCaptureMode.System, KeyboardCaptureMode.SystemCapturable },
                                SelectedItem = MainWindow.Instance.KeyboardCaptureMode,
                            }
                        },

                        new Label(Translation.T("Displayed Keyboard &Range:")),
                        {
                            new LinearLayout(Orientation.Horizontal)
                            {
                                Gravity = Gravity.CenterLeft,
                                Width = GridMetrics.Auto,
                                Spacing = 5,
                                {
                                    // The popup button next to these fields offers presets from
                                    // CreateKeyRangeMenu. Choosing one overwrites both fields.
                                    _keyRangeMin = new NoteField() { Value = MainWindow.Instance.OnscreenKeyboardRangeMin},
                                    new TextView(Translation.T(" to ")),
                                    _keyRangeMax = new NoteField() { Value = MainWindow.Instance.OnscreenKeyboardRangeMax},
                                    new Button("▶")
                                    {
                                        PopupMenu = CreateKeyRangeMenu(),
                                        PopupMenuAlignment = Gravity.Right
                                    }
                                }
                            }
                        },

                        {
                            _showMidiNoteNumbers = new CheckBox()
                            {
                                Text = Translation.T("Show MIDI Note Numbers"),
                                Checked = MainWindow.Instance.OnscreenKeyboardShowMidiNoteNumbers,
                            }
                        },
                    }
                },

                new OutsetTitleLabel(Translation.T("Fast-Forward and Rewind")),
                {
                    new GridLayout()
                    {
                        // Four columns: row label, repeat rate, step distance and unit text. The
                        // header row uses empty Views in the first and last columns so the two
                        // headings line up over the value fields.
                        MarginBottom = 5,
                        Columns = new GridMetrics[]
                        {
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft),
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft),
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft),
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft),
                        },
                        ColumnSpacing = 5,
                        RowSpacing = 5,

                        new View(),
                        new TextView(Translation.T("Repeat Rate\n(seconds)")) { Gravity = Gravity.Center,  GravityOverride = Gravity.Center},
                        new TextView(Translation.T("Step\nDistance")) { Gravity = Gravity.Center,  GravityOverride = Gravity.Center},
                        new View(),

                        new Label(Translation.T("Real-time Speed 1:")),
                        { _rtr1 = new DoubleField() { MinValue = 0.2, Step = 0.1, Format = "N1"} },
                        { _rts1 = new DoubleField() { MinValue = 0.2, Step = 0.1, Format = "N1"} },
                        new TextView(Translation.T("seconds")),

                        new Label(Translation.T("Real-time Speed 2:")),
                        { _rtr2 = new DoubleField() { MinValue = 0.2, Step = 0.1, Format = "N1"} },
                        { _rts2 = new DoubleField() { MinValue = 0.2, Step = 0.1, Format = "N1"} },
                        new TextView(Translation.T("seconds")),

                        new Label(Translation.T("Musical Speed 1:")),
                        { _mtr1 = new DoubleField() { MinValue = 0.2, Step = 0.1, Format = "N1"} },
                        { _mts1 = new IntegerField() { MinValue = 1 } },
                        new TextView(Translation.T("measures")),

                        new Label(Translation.T("Musical Speed 2:")),
                        { _mtr2 = new DoubleField() { MinValue = 0.2, Step = 0.1, Format = "N1"} },
                        { _mts2 = new IntegerField() { MinValue = 1 } },
                        new TextView(Translation.T("measures")),
                    }
                },

                new Button(Translation.T("Reset &All Defaults"))
                {
                    Click =  () => ShowFastForwardMetrics(Cantabile.Core.FastForwardMetrics.Default),
                },

                new OutsetTitleLabel(Translation.T("Knobs and Sliders")),
                {
                    new GridLayout()
                    {
                        // Same two-column label and control layout as the keyboard section,
                        // holding the mouse-wheel mode.
                        MarginBottom = 5,
                        Columns = new GridMetrics[]
                        {
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft),
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft)
                        },
                        ColumnSpacing = 5,
                        RowSpacing = 5,

                        new Label(Translation.T("Adjust value with mouse &wheel:")) { MinWidth = 170 },
                        {
                            _mouseWheelMode = new ComboBox<MouseWheelMode>()
                            {
                                Width = 320,
                                FormatItem = (x) => {
                                    // Maps each wheel mode to its display text.
                                    switch (x)
                                    {
                                        case MouseWheelMode.Disabled:
                                            return Translation.T("Disabled");
                                        case MouseWheelMode.Enabled:
                                            return Translation.T("Enabled");
                                        case MouseWheelMode.WhenControlPressed:
                                            return Translation.T("Only When Control Key Pressed");
                                    }

                                    // Unlike ModeToString, an unlisted mode here throws rather
                                    // than showing blank text.
                                    throw new NotImplementedException();
                                },
                                LoadItems = new[] { MouseWheelMode.Disabled, MouseWheelMode.Enabled, MouseWheelMode.WhenControlPressed },
                                SelectedItem = CantabileApp.Instance.MouseWheelMode,
                            }
                        },
                    }
                },


                new OutsetTitleLabel(Translation.T("Quick Controller"))
                {
                    Gone = !Edition.Has(Feature.QuickController),
                },
                {
                    new GridLayout()
                    {
                        // Hidden when the edition lacks the QuickController feature. The combos
                        // are still created and filled, and ApplyChanges still writes their values
                        // back.
                        MarginBottom = 5,
                        Columns = new GridMetrics[]
                        {
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft),
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft)
                        },
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Gone = !Edition.Has(Feature.QuickController),

                        new Label(Translation.T("E&nter Key Action:")) { MinWidth = 170 },
                        { _qcEnter = new QuickCommandCombo() { Value = MainWindow.Instance.QuickController.EnterKeyCommand} },

                        new Label(Translation.T("&Space Key Action:")),
                        { _qcSpace = new QuickCommandCombo() { Value = MainWindow.Instance.QuickController.SpaceKeyCommand} },

                        new Label(Translation.T("&Tab Key Action:")),
                        { _qcTab = new QuickCommandCombo() { Value = MainWindow.Instance.QuickController.TabKeyCommand} },
                    }
                },
                {
                    _qcShowMenu = new CheckBox()
                    {
                        Text = Translation.T("Show popup &menu when active"),
                        Value = MainWindow.Instance.QuickController.ShowMenu,
                        Gone = !Edition.Has(Feature.QuickController)
                    }
                },

                new OutsetTitleLabel(Translation.T("Control Curves")),
                {
                    new GridLayout()
                    {
                        // Each combo is built from the current curve name. A name with no matching
                        // curve appears as "(missing)" and is saved back unchanged unless the user
                        // picks another curve.
                        MarginBottom = 5,
                        Columns = new GridMetrics[]
                        {
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft),
                            new GridMetrics(GridMetrics.Auto, Gravity.CenterLeft)
                        },
                        ColumnSpacing = 5,
                        RowSpacing = 5,

                        new Label(Translation.T("Slider &Gain Control Curve:")) { MinWidth = 170 },
                        { _primaryControlCurve = new ControlCurveCombo(CantabileApp.Instance.PrimaryGainControlCurveName) },

                        new Label(Translation.T("&Level Meter Control Curve:")),
                        { _levelMeterControlCurve = new ControlCurveCombo(CantabileApp.Instance.LevelMeterControlCurveName) },

                        new Label(Translation.T("MIDI &Control Curve:")),
                        { _midiControlCurve = new ControlCurveCombo(CantabileApp.Instance.MidiGainControlCurveName) },
                    }
                },

                new OutsetTitleLabel(Translation.T("Navigation")),
                {
                    new LinearLayout(Orientation.Vertical)
                    {
                        // Tightly spaced column of checkboxes. The last three are hidden without
                        // the InstantBindings feature but are still read by ApplyChanges.
                        Spacing = 2,

                        {
                            _wrapSetList = new CheckBox()
                            {
                                Text = Translation.T("Wrap around at end of set list"),
                                Checked = CantabileApp.Instance.WrapAtEndOfSetList,
                            }
                        },
                        {
                            _wrapSongStates = new CheckBox()
                            {
                                Text = Translation.T("Wrap around at end of song state list"),
                                Checked = CantabileApp.Instance.WrapAtEndOfSongStates,
                            }
                        },
                        {
                            _wrapRackStates = new CheckBox()
                            {
                                Text = Translation.T("Wrap around at end of rack state list"),
                                Checked = CantabileApp.Instance.WrapAtEndOfRackStates,
                            }
                        },
                        {
                            // This and the next two popup options depend on the edition having
                            // InstantBindings.
                            _showSongPopup = new CheckBox()
                            {
                                Text = Translation.T("Show popup for instant load song bindings"),
                                Checked = CantabileApp.Instance.ShowSongPopup,
                                Gone = !Edition.Has(Feature.InstantBindings)
                            }
                        },
                        {
                            _showSongStatePopup = new CheckBox()
                            {
                                Text = Translation.T("Show popup for instant load song state bindings"),
                                Checked = CantabileApp.Instance.ShowSongStatePopup,
                                Gone = !Edition.Has(Feature.InstantBindings)
                            }
                        },
                        {
                            _showRackStatePopup = new CheckBox()
                            {
                                Text = Translation.T("Show popup for instant load rack state bindings"),
                                Checked = CantabileApp.Instance.ShowRackStatePopup,
                                Gone = !Edition.Has(Feature.InstantBindings)
                            }
                        },
                    }
                }
            };

            // Must come after the initializer, because the fast-forward fields are only assigned
            // while root is being built. Calling it earlier would hit null fields.
            ShowFastForwardMetrics(CantabileApp.Instance.Environment.Engine.FastForwardMetrics);
            return root;
        }

        /// <summary>
        /// Key-range presets as MIDI note numbers, with both ends inclusive. For example, 21 to 108
        /// spans 108 − 21 + 1 = 88 notes, and 36 to 96 spans 61. The last entry covers all 128
        /// notes, 0 to 127.
        /// </summary>
        Menu CreateKeyRangeMenu()
        {
            return new Menu(null)
            {
                new KeyRangeMenuItem(this, Translation.T("88 Key"), 21, 108),
                new KeyRangeMenuItem(this, Translation.T("76 Key"), 28, 103),
                new KeyRangeMenuItem(this, Translation.T("61 Key"), 36, 96),
                new KeyRangeMenuItem(this, Translation.T("49 Key"), 36, 84),
                new KeyRangeMenuItem(this, Translation.T("37 Key"), 48, 84),
                new KeyRangeMenuItem(this, Translation.T("25 Key"), 48, 72),
                new MenuSeparator(),
                new KeyRangeMenuItem(this, Translation.T("Full MIDI Key Range"), 0, 127),
            };
        }
    }
}
