/*
 * Builds and applies a keyboard and playback options page covering the onscreen keyboard range,
 * quick controller key commands, keyboard capture, the mouse wheel, gain curves, set list wrapping
 * and fast forward/rewind timings. CreateLayout constructs every control, seeds each one from the
 * current settings on MainWindow2.Instance, AppHost and TransportController, and keeps references
 * in fields. ApplyChanges later reads those same fields and writes the values back, so it depends
 * on CreateLayout having run first. The nested menu item and combo box classes convert between
 * stored settings and what the controls show, including note range presets, command bindings and
 * curve names that may no longer exist.
 */
using Cantabile;
using Cantabile.Core;
using System;
using System.Linq;
using Topten.GuiKit;

sealed class PlaybackOptionsPage : OptionsPage
{
    public PlaybackOptionsPage():base(Text.Keyboard)
    {
    }

    /// <summary>
    /// Spinners for the onscreen keyboard's range ends; the preset menu items write to and read
    /// from these directly.
    /// </summary>
    IntegerSpinnerField2 _lowerKey;
    IntegerSpinnerField2 _upperKey;
    CheckBox _kcNoteNumbers;

    /// <summary>
    /// Combo boxes that map quick controller key commands; ApplyChanges sends the last one to
    /// TabKeyCommand.
    /// </summary>
    CommandComboBox _commandSetListEnterKey;
    CommandComboBox _commandDefaultOrenSpaceKey;
    CommandComboBox _commandDefaultOrenEnterKey;

    CheckBox _showKeyboardMenu;

    ComboBox<KeyboardCaptureMode> _keyboardCaptureMode;
    ComboBox<MouseWheelMode> _mouseWheelAdjustsValues;

    /// <summary>
    /// Fast forward/rewind timing fields: the DoubleFields hold seconds and are converted to whole
    /// milliseconds on apply, while the two IntegerFields pass measure counts through unchanged.
    /// </summary>
    DoubleField _kfmRealtimeRepeatInterval;
    DoubleField _kfmRealtimeRepeatStart;
    DoubleField _kfmRealtimeAddInterval;
    DoubleField _kfmRealtimeAddStart;
    DoubleField _kfmMusicalRepeatInterval;
    IntegerField _kfmMusicalRepeatStart;
    DoubleField _kfmMusicalAddInterval;
    IntegerField _kfmMusicalAddStart;

    CurveComboBox _kcPrimaryGainCurveName;
    CurveComboBox _kcMidiGainCurveName;
    CurveComboBox _kcLevelMeterCurveName;

    /// <summary>
    /// Set list wrap checkboxes, copied one-to-one into the matching AppHost flags.
    /// </summary>
    CheckBox _wrapAtEndOfSetList;
    CheckBox _wrapAtEndOfSongStates;
    CheckBox _wrapAtEndOfRackStates;


    public override void OnDidLoad()
    {
        base.OnDidLoad();
    }

    public override void ApplyChanges()
    {
        // Min and Max are taken from the same two values, so a reversed entry is still stored in
        // order: a lower key of 84 and an upper key of 36 become min 36, max 84.
        MainWindow2.Instance.OnscreenKeyboardRangeMin = Math.Min(_lowerKey.ParseValue(), _upperKey.ParseValue());
        MainWindow2.Instance.OnscreenKeyboardRangeMax = Math.Max(_lowerKey.ParseValue(), _upperKey.ParseValue());
        MainWindow2.Instance.OnscreenKeyboardShowMidiNoteNumbers = _kcNoteNumbers.Checked;

        MainWindow2.Instance.QuickController.EnterKeyCommand = _commandSetListEnterKey.GetCommand();
        MainWindow2.Instance.QuickController.SpaceKeyCommand = _commandDefaultOrenSpaceKey.GetCommand();
        MainWindow2.Instance.QuickController.TabKeyCommand = _commandDefaultOrenEnterKey.GetCommand();
        MainWindow2.Instance.QuickController.ShowMenu = _showKeyboardMenu.Checked;

        // SelectedItem is the chosen capture mode; the combo only offers the four listed modes.
        MainWindow2.Instance.KeyboardCaptureMode = _keyboardCaptureMode.SelectedItem;


        // Each curve box returns either its selected curve name or, when its placeholder entry is
        // selected, the name it was built with, so an unknown stored name survives an apply
        // without changes.
        AppHost.GetInstance().PrimaryGainControlCurveName = _kcPrimaryGainCurveName.GetCurveName();
        AppHost.GetInstance().MidiGainControlCurveName = _kcMidiGainCurveName.GetCurveName();
        AppHost.GetInstance().LevelMeterControlCurveName = _kcLevelMeterCurveName.GetCurveName();

        // The mode is stored on AppHost first and then pushed to the static wheel settings of
        // sliders and knobs, so already-created controls pick it up too.
        AppHost.GetInstance().MouseWheelMode = _mouseWheelAdjustsValues.SelectedItem;
        // Slider uses its own enum, so the value is converted by its underlying integer; this
        // relies on both enums using the same numbering.
        Slider.MouseWheelMode = (Slider.MouseWheelModes)AppHost.GetInstance().MouseWheelMode;
        KnobControl.MouseWheelMode = AppHost.GetInstance().MouseWheelMode;

        AppHost.GetInstance().WrapAtEndOfSetList = _wrapAtEndOfSetList.Checked;
        AppHost.GetInstance().WrapAtEndOfSongStates = _wrapAtEndOfSongStates.Checked;
        AppHost.GetInstance().WrapAtEndOfRackStates = _wrapAtEndOfRackStates.Checked;

        // Second-valued fields are scaled to milliseconds and rounded, for example 0.25 s becomes
        // 250 and 1.5 s becomes 1500.
        TransportController.SetFastForwardMetrics(new FastForwardMetrics()
        {
            MusicalMeasuresSpeed1 = _kfmMusicalRepeatStart.Value,
            MusicalRepeatSpeed1 = (int)Math.Round(_kfmMusicalRepeatInterval.Value * 1000),
            MusicalMeasuresSpeed2 = _kfmMusicalAddStart.Value,
            MusicalRepeatSpeed2 = (int)Math.Round(_kfmMusicalAddInterval.Value * 1000),

            RealtimeMillisecondsSpeed1 = (int)Math.Round(_kfmRealtimeRepeatStart.Value * 1000),
            RealtimeRepeatSpeed1 = (int)Math.Round(_kfmRealtimeRepeatInterval.Value * 1000),
            RealtimeMillisecondsSpeed2 = (int)Math.Round(_kfmRealtimeAddStart.Value * 1000),
            RealtimeRepeatSpeed2 = (int)Math.Round(_kfmRealtimeAddInterval.Value * 1000),
        });
    }

    /// <summary>
    /// Inverse of the conversion in ApplyChanges: milliseconds are divided by 1000.0 so the result
    /// is fractional, giving 1500 → 1.5 s where integer division would give 1. The measure counts
    /// are copied as they are.
    /// </summary>
    public void LoadFastForwardMetrics(FastForwardMetrics metrics)
    {
        _kfmMusicalRepeatStart.Value = metrics.MusicalMeasuresSpeed1;
        _kfmMusicalRepeatInterval.Value = metrics.MusicalRepeatSpeed1 / 1000.0;
        _kfmMusicalAddStart.Value = metrics.MusicalMeasuresSpeed2;
        _kfmMusicalAddInterval.Value = metrics.MusicalRepeatSpeed2 / 1000.0;
        _kfmRealtimeRepeatStart.Value = metrics.RealtimeMillisecondsSpeed1 / 1000.0;
        _kfmRealtimeRepeatInterval.Value = metrics.RealtimeRepeatSpeed1 / 1000.0;
        _kfmRealtimeAddStart.Value = metrics.RealtimeMillisecondsSpeed2 / 1000.0;
        _kfmRealtimeAddInterval.Value = metrics.RealtimeRepeatSpeed2 / 1000.0;
    }

    /// <summary>
    /// Builds the whole page in one vertical stack of labelled sections and assigns every field
    /// used by ApplyChanges, so it must run before ApplyChanges.
    /// </summary>
    public override View CreateLayout()
    {
        var stackView = new LinearLayout(Orientation.Vertical);
        stackView.Padding = new EdgeInsets(20, -5, 10, 10);
        stackView.Spacing = 7;

        // The key spinners and command combos are created up front because the view tree below
        // embeds these existing instances, while the remaining fields are assigned inline within
        // the initializers.
        _lowerKey = new IntegerSpinnerField2();
        _lowerKey.SetIntValue(MainWindow2.Instance.OnscreenKeyboardRangeMin);

        _upperKey = new IntegerSpinnerField2();
        _upperKey.SetIntValue(MainWindow2.Instance.OnscreenKeyboardRangeMax);

        _commandSetListEnterKey = new CommandComboBox();
        _commandSetListEnterKey.SetCommand(MainWindow2.Instance.QuickController.EnterKeyCommand);

        _commandDefaultOrenSpaceKey = new CommandComboBox();
        _commandDefaultOrenSpaceKey.SetCommand(MainWindow2.Instance.QuickController.SpaceKeyCommand);

        _commandDefaultOrenEnterKey = new CommandComboBox();
        _commandDefaultOrenEnterKey.SetCommand(MainWindow2.Instance.QuickController.TabKeyCommand);


        View[] views = new View[]
        {
            // Keyboard
            new OffsetLabel(Text.Onscreen_Keyboard),
            new GridLayout(){
                Columns = new GridMetrics[]
                {
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                },
                ColumnSpacing = 5,
                RowSpacing = 5,
                MarginBottom = 5,
                InitSubViews = new View[]
                {
                    new Label(Text.Capture_keyboard_mode) { MinWidth = 170 },
                    _keyboardCaptureMode = new ComboBox<KeyboardCaptureMode>()
                    {
                        Width = 320,
                        FormatItem = n =>
                        {
                            // Maps each capture mode to its display text.
                            switch (n)
                            {
                                case KeyboardCaptureMode.Application: return Text.KeyboardCaptureMode_Application;
                                case KeyboardCaptureMode.MainWindow: return Text.KeyboardCaptureMode_MainWindow;
                                case KeyboardCaptureMode.System: return Text.KeyboardCaptureMode_System;
                                case KeyboardCaptureMode.SystemCapturable: return Text.KeyboardCaptureMode_SystemCapturable;
                            }
                            // Any mode not listed above is shown as an empty label.
                            return string.Empty;
                        },
                        LoadItems = new KeyboardCaptureMode[] { KeyboardCaptureMode.MainWindow, KeyboardCaptureMode.Application, KeyboardCaptureMode.System, KeyboardCaptureMode.SystemCapturable },
                        SelectedItem = MainWindow2.Instance.KeyboardCaptureMode,
                    },

                    new Label(Text.Keyboard_Key_Range),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.LeftOrFill,
                        Width = GridMetrics.Auto,
                        Spacing = 5,
                        InitSubViews = new View[]
                        {
                            _lowerKey,

                            new TextView(Text.To),

                            _upperKey,

                            new Button(Text.Range_)
                            {
                                PopupMenu = CreatePresetsMenu(),
                                PopupMenuAlignment = Gravity.Right,
                            }
                        }
                    },

                    _kcNoteNumbers = new CheckBox()
                    {
                        Text = Text.Keyboard_Show_MIDI_Note_Numbers,
                        Checked = MainWindow2.Instance.OnscreenKeyboardShowMidiNoteNumbers,
                    },
                }
            },


            // Fast repeat timings
            new OffsetLabel(Text.Fast_forward_rewind_speed),
            new GridLayout(){
                Columns = new GridMetrics[]
                {
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                },
                ColumnSpacing = 5,
                RowSpacing = 5,
                MarginBottom = 5,
                InitSubViews = new View[]
                {
                    new View(),
                    new TextView(Text.Initial) { Gravity = Gravity.Center, GravityOverride = Gravity.Center },
                    new TextView(Text.Change_until_after) { Gravity = Gravity.Center, GravityOverride = Gravity.Center },
                    new View(),

                    new Label(Text.With_measure_beat_position) ,
                    _kfmRealtimeRepeatInterval = new DoubleField()
                    {
                        MinValue = 0.2,
                        Step = 0.1,
                        Format = Text.Format_secs,
                    },
                    _kfmRealtimeRepeatStart = new DoubleField()
                    {
                        MinValue = 0.2,
                        Step = 0.1,
                        Format = Text.Format_secs,
                    },
                    new TextView(Text.and_change_faster),

                    new Label(Text.With_time_position),
                    _kfmRealtimeAddInterval = new DoubleField()
                    {
                        MinValue = 0.2,
                        Step = 0.1,
                        Format = Text.Format_secs,
                    },
                    _kfmRealtimeAddStart = new DoubleField()
                    {
                        MinValue = 0.2,
                        Step = 0.1,
                        Format = Text.Format_secs,
                    },
                    new TextView(Text.and_change_faster),

                    new Label(Text.With_individual_presses),
                    _kfmMusicalRepeatInterval = new DoubleField()
                    {
                        MinValue = 0.2,
                        Step = 0.1,
                        Format = Text.Format_secs,
                    },
                    _kfmMusicalRepeatStart = new IntegerField()
                    {
                        MinValue = 1,
                    },
                    new TextView(Text.Add),

                    new Label(Text.Individual_presses),
                    _kfmMusicalAddInterval = new DoubleField()
                    {
                        MinValue = 0.2,
                        Step = 0.1,
                        Format = Text.Format_secs,
                    },
                    _kfmMusicalAddStart = new IntegerField()
                    {
                        MinValue = 1,
                    },
                    new TextView(Text.Add),

                }
            },

            new Button(Text.Set_to_defaults)
            {
                Click =()=>
                {
                    // Only refills the eight timing fields from the defaults; nothing is stored
                    // until ApplyChanges runs.
                    LoadFastForwardMetrics(FastForwardMetrics.Default);
                }
            },


            // Mouse wheel
            new OffsetLabel(Text.Mouse_wheel),
            new GridLayout(){
                Columns = new GridMetrics[]
                {
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                },
                ColumnSpacing = 5,
                RowSpacing = 5,
                MarginBottom = 5,
                InitSubViews = new View[]
                {
                    new Label(Text.Adjust_slider_control_values_with_mouse_wheel) { MinWidth = 170 },
                    _mouseWheelAdjustsValues = new ComboBox<MouseWheelMode>()
                    {
                        Width = 320,
                        FormatItem = n =>
                        {
                            // Maps each wheel mode to its display text, and any other value to an
                            // empty string.
                            switch (n)
                            {
                                case MouseWheelMode.Disabled: return Text.Disabled;
                                case MouseWheelMode.Enabled: return Text.Enabled;
                                case MouseWheelMode.OnlyWithKey: return Text.When_holding_shift_key;
                            }
                            return string.Empty;
                        },
                        LoadItems = new MouseWheelMode[] { MouseWheelMode.Disabled, MouseWheelMode.Enabled, MouseWheelMode.OnlyWithKey },
                        SelectedItem = AppHost.GetInstance().MouseWheelMode
                    },
                }
            },


            // Quick controller
            new OffsetLabel(Text.Quick_Controller) { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.QuickController) },
            new GridLayout(){
                Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.QuickController),
                Columns = new GridMetrics[]
                {
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                },
                ColumnSpacing = 5,
                RowSpacing = 5,
                MarginBottom = 5,
                InitSubViews = new View[]
                {
                    new Label(Text.For_the_enter_key) { MinWidth = 170 },
                    _commandSetListEnterKey,

                    new Label(Text.For_the_space_key),
                    _commandDefaultOrenSpaceKey,

                    new Label(Text.For_the_tab_key),
                    _commandDefaultOrenEnterKey,
                }
            },

           _showKeyboardMenu = new CheckBox()
            {
                Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.QuickController),
                Text = Text.Display_quick_controller_menu,
                Value = MainWindow2.Instance.QuickController.ShowMenu,
            },


            // Gain curves
            new OffsetLabel(Text.GainCurves),
            new GridLayout(){
                Columns = new GridMetrics[]
                {
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                    new GridMetrics(GridMetrics.Auto, Gravity.LeftOrFill),
                },
                ColumnSpacing = 5,
                RowSpacing = 5,
                MarginBottom = 5,
                InitSubViews = new View[] {
                new Label(Text.OnScreenVolumeControl_Gain_Response) { MinWidth = 170},
                _kcPrimaryGainCurveName=new CurveComboBox(AppHost.GetInstance().PrimaryGainControlCurveName),

                new Label(Text.Level_meter_control),
                _kcLevelMeterCurveName=new CurveComboBox(AppHost.GetInstance().LevelMeterControlCurveName),

                new Label(Text.OnScreenVolumeControl_MIDI_Output_Response),
                _kcMidiGainCurveName=new CurveComboBox(AppHost.GetInstance().MidiGainControlCurveName) }
            },


            new OffsetLabel(Text.All_Set_List),
            new LinearLayout(Orientation.Vertical)
            {
                Spacing = 2,
                InitSubViews = new View[]
                {
                    _wrapAtEndOfSetList = new CheckBox
                    {
                        Text = Text.Wrap_to_start_of_set_list,
                        Checked = AppHost.GetInstance().WrapAtEndOfSetList,
                    },

                    _wrapAtEndOfSongStates = new CheckBox
                    {
                        Text = Text.Go_to_next_set_list_entry,
                        Checked = AppHost.GetInstance().WrapAtEndOfSongStates,
                    },

                    _wrapAtEndOfRackStates = new CheckBox
                    {
                        Text = Text.Wrap_to_first_song,
                        Checked = AppHost.GetInstance().WrapAtEndOfRackStates,
                    },
                }
            },
        };

        stackView.InitSubViews = views;

        var layout = stackView;

        // Runs after the view tree is built, because LoadFastForwardMetrics writes into the timing
        // fields that are only assigned inside the initializers above.
        LoadFastForwardMetrics(TransportController.GetFastForwardMetrics());
        return layout;
    }

    /// <summary>
    /// Each preset item carries a fixed pair of low and high values, from 21 to 108 down to 48 to
    /// 72, and the item after the separator covers 0 to 127. Clicking an item writes its pair into
    /// the key spinners.
    /// </summary>
    Menu CreatePresetsMenu()
    {
        var menu = new Menu(null);
        menu.InitItems = new MenuBase[]
        {
            new RangePresetMenuItem(this, Localizer.Translate(StringDecoder.GetString(1409945343), null), 21, 108),
            new RangePresetMenuItem(this, Localizer.Translate(StringDecoder.GetString(1409941770), null), 28, 103),
            new RangePresetMenuItem(this, Localizer.Translate(StringDecoder.GetString(1409941781), null), 36, 96),
            new RangePresetMenuItem(this, Localizer.Translate(StringDecoder.GetString(1409941792), null), 36, 84),
            new RangePresetMenuItem(this, Localizer.Translate(StringDecoder.GetString(1409941811), null), 48, 84),
            new RangePresetMenuItem(this, Localizer.Translate(StringDecoder.GetString(1409941822), null), 48, 72),
            new MenuSeparator(),
            new RangePresetMenuItem(this, Localizer.Translate(StringDecoder.GetString(1409941833), null), 0, 127),
        };
        return menu;
    }

    /// <summary>
    /// A menu entry that sets the keyboard range spinners to one fixed pair and shows a check mark
    /// when the spinners already hold that pair.
    /// </summary>
    sealed class RangePresetMenuItem : MenuItem
    {
        PlaybackOptionsPage _page;
        int _minNote;
        int _maxNote;

        public RangePresetMenuItem(PlaybackOptionsPage page, string title, int minNote, int maxNote) : base(title, null)
        {
            // The handler uses the constructor arguments directly. The stored fields are needed
            // only by OnMenuOpening.
            Clicked = item =>
            {
                page._lowerKey.SetIntValue(minNote);
                page._upperKey.SetIntValue(maxNote);
            };
            _page = page;
            _minNote = minNote;
            _maxNote = maxNote;
        }

        /// <summary>
        /// The check is recomputed each time the menu opens, so it follows manual edits. It needs
        /// an exact, ordered match: spinners at 36 and 84 check the 36–84 item but not 36–96, and
        /// reversed values 84 and 36 check nothing.
        /// </summary>
        protected internal override void OnMenuOpening()
        {
            Checked = _page._lowerKey.ParseValue() == _minNote && _page._upperKey.ParseValue() == _maxNote;
            base.OnMenuOpening();
        }
    }

    /// <summary>
    /// A combo box listing every quick controller command binding by its label, which converts
    /// between a selected binding and the command it runs.
    /// </summary>
    sealed class CommandComboBox : ComboBox<QuickController.CommandBinding>
    {
        public CommandComboBox()
        {
            Width = 200;
            FormatItem = x => x.Label;
            LoadItems = QuickController.GetCommandTable();
        }

        /// <summary>
        /// With nothing selected, RepeatLastCommand is returned instead of null, so an apply always
        /// stores some command.
        /// </summary>
        public QuickController.Command GetCommand()
        {
            if (SelectedItem != null)
                return SelectedItem.Action;
            return QuickController.Command.RepeatLastCommand;
        }

        /// <summary>
        /// Selects the first binding whose action equals the command. If no binding matches, the
        /// selection becomes the default value and GetCommand falls back to RepeatLastCommand.
        /// </summary>
        public void SetCommand(QuickController.Command command)
        {
            SelectedItem = Items.FirstOrDefault(x => x.Action == command);
        }
    }

    /// <summary>
    /// A combo box of control curve names that can still show, and give back, a stored curve name
    /// that is missing from the current curve list.
    /// </summary>
    sealed class CurveComboBox : ComboBox<string>
    {
        string _curveName;

        public CurveComboBox(string curveName)
        {
            Width = 200;
            // A null item stands for the original name and is shown through a format string that
            // includes that name.
            FormatItem = x => x != null ? x : string.Format(StringDecoder.GetString(1410012385), curveName);

            // If the stored name is not found, a single null placeholder is put in front of the
            // real names and selected. For example, a missing name with three curves gives the
            // items [null, c1, c2, c3] with index 0 selected. If the name is found, the list has
            // no placeholder, so the index from FindIndex lines up with the loaded names.
            int index = EnumerableExtensions.FindIndex(AppHost.GetInstance().GetControlCurves(), x => x.Name == curveName);
            if (index < 0)
            {
                LoadItems = Enumerable.Repeat<string>(null, 1).Concat(AppHost.GetInstance().GetControlCurves().Select(x => x.Name));
                SelectedIndex = 0;
            }
            else
            {
                LoadItems = AppHost.GetInstance().GetControlCurves().Select(x => x.Name);
                SelectedIndex = index;
            }

            // Kept so GetCurveName can return the original name while the placeholder is selected.
            _curveName = curveName;
        }

        public string GetCurveName()
        {
            // A null selection can only be the placeholder, so the name the box was built with is
            // returned unchanged.
            if (SelectedItem == null)
                return _curveName;
            return SelectedItem;
        }
    }
}
