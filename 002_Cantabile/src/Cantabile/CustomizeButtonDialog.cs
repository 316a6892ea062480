/*
 * Edits one controller-bar custom button in a dialog: the constructor builds the form and loads
 * the button's current settings, the two combo boxes decide which MIDI fields are enabled and how
 * they are labelled, and OnOK writes the form back onto the same button object it was given.
 * Buttons and MIDI kinds share one action combo, with a null "No Action" entry, MIDI event kinds
 * and application commands all behind the nested Action type. The constructor, OnActionChanged and
 * OnStyleChanged all end in UpdateControlTypes, which first resets every MIDI field through
 * EnableMidiFields and then disables fields for the chosen event kind. A second, small dialog
 * edits a single caption format string.
 */
global using CustomButtonWindow = Cantabile.CustomizeButtonDialog;
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Core;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// A dialog for customizing a custom controller bar button.
    /// </summary>
    public class CustomizeButtonDialog : Dialog
    {
        /// <summary>
        /// Labels are kept alongside their fields so UpdateControlTypes can enable, disable and
        /// retitle them to match the chosen MIDI event kind.
        /// </summary>
        private Label _channelLabel;
        private IntegerField _channelField;
        private Label _controllerLabel;
        private IntegerField _controllerField;
        /// <summary>
        /// Takes the controller field's grid slot for ProgramChange; UpdateControlTypes sets Gone
        /// so only one of the two is visible.
        /// </summary>
        private ProgramNumberField _programNumberField;
        private Label _pressedValueLabel;
        private IntegerField _pressedValueField;
        private Label _releasedValueLabel;
        private IntegerField _releasedValueField;
        private CheckBox _autoHomeCheckbox;
        private IntegerField _autoHomeValue;

        /// <summary>
        /// The button passed in is edited in place by OnOK; Cancel leaves it untouched because
        /// nothing is written before OK.
        /// </summary>
        public CustomizeButtonDialog(ControllerBar.CustomButton button)
        {
            Title = Translation.T("Customize Button");
            // Must be assigned before Content is built, because the initializers below read
            // _button.TipText, CaptionText and AutoHomeValue.
            _button = button;

            // Setup combo box of available button actions
            var commandList = Cantabile.CommandList.Instance;
            var buttonActions = new List<Action>();
            // The null entry stands for "No Action"; FormatItem on the combo shows it with that
            // text, and OnOK turns it into no command and no MIDI event.
            buttonActions.Add(null);
            // MIDI entries come first, in the order of _supportedMidiEventKinds, followed by every
            // command in CommandIDsSorted order.
            buttonActions.AddRange(_supportedMidiEventKinds.Select(x => new MidiAction(x)));
            buttonActions.AddRange(commandList.CommandIDsSorted.Select(x => new CommandAction(x, commandList.NameOfCommand(x))));

            Content = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 8,
                Padding = 10,
                InitSubViews = new View[]
                {
                    new GridLayout
                    {
                        // Two wrap-content columns, so the views below are read as label/editor
                        // pairs, one pair per row.
                        Columns = GridMetrics.Repeat(2, DimMath.WrapContent),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = DimMath.WrapContent,
                        InitSubViews=new View[]
                        {
                            new Label(Translation.T("&Tip:")),
                            new LinearLayout(Orientation.Horizontal)
                            {
                                Spacing = 5,
                                InitSubViews = new View[]
                                {
                                    _tip = new TextField
                                    {
                                        Text = _button.TipText,
                                        Width = 260,
                                    },
                                    new Button("▶")
                                    {
                                        GravityOverride = Gravity.Centre,
                                        PopupMenu = VariableMenu.Create(()=>_tip),
                                        PopupMenuAlignment = Gravity.Top
                                    }
                                }
                            },
                            new Label(Translation.T("&Caption:")),
                            new LinearLayout(Orientation.Horizontal)
                            {
                                Spacing = 5,
                                InitSubViews = new View[]
                                {
                                    _caption = new TextField()
                                    {
                                        Text = _button.CaptionText,
                                        Width = 260,
                                    },
                                    new Button("▶")
                                    {
                                        GravityOverride = Gravity.Centre,
                                        PopupMenu = VariableMenu.Create(()=>_caption),
                                        PopupMenuAlignment = Gravity.Top
                                    }
                                }
                            },
                            new Label(Translation.T("&Action:")),
                            _action = new ComboBox<Action>
                            {
                                FormatItem = x => x == null ? Translation.T("No Action") : x.DisplayName,
                                Width = 260,
                                LoadItems = buttonActions,
                                SelectionChanged = OnActionChanged,
                            },
                            new Label(Translation.T("Interaction &Style:")),
                            _style = new ComboBox<ControllerBar.CustomButtonStyle>() 
                            { 
                                FormatItem = x => FormatButtonStyle(x), 
                                Width = 260,
                                LoadItems = new ControllerBar.CustomButtonStyle[] 
                                {
                                    ControllerBar.CustomButtonStyle.Button, 
                                    ControllerBar.CustomButtonStyle.MomentaryButton,
                                    ControllerBar.CustomButtonStyle.ToggleButton,
                                    ControllerBar.CustomButtonStyle.Slider,
                                },
                                SelectionChanged = OnStyleChanged,
                            },
                            _channelLabel = new Label(Translation.T("&MIDI Channel:")),
                            _channelField = new IntegerField
                            {
                                Value = 1,
                                MinValue = 1,
                                MaxValue = 16,
                                HideValueWhenDisabled = true
                            },
                            _controllerLabel = new Label(Translation.T("MI&DI Controller:")) 
                            { 
                                MinWidth = 160, 
                            },
                            _controllerField = new IntegerField
                            {
                                HideValueWhenDisabled = true
                            },
                            _programNumberField = new ProgramNumberField()
                            {
                                Gone = true,
                                Width = _controllerField.Width,
                                Value = 0,
                            },
                            _releasedValueLabel = new Label(Translation.T("MIDI &Released Value:"))
                            {
                                MinWidth = 160,
                            },
                            _releasedValueField = new IntegerField
                            {
                                HideValueWhenDisabled = true
                            },
                            _pressedValueLabel = new Label(Translation.T("MIDI &Pressed Value:"))
                            {
                                MinWidth = 160,
                            },
                            _pressedValueField = new IntegerField
                            {
                                HideValueWhenDisabled = true
                            },
                            _autoHomeCheckbox = new CheckBox(Translation.T("Auto-&Home Value:"))
                            {
                                MinWidth = 160,
                                Checked = _button.AutoHomeValue != null,
                            },
                            _autoHomeValue = new IntegerField
                            {
                                HideValueWhenDisabled = true,
                                Value = _button.AutoHomeValue ?? 0,
                            },
                        }
                    },
                    new OKCancelButtons(),
                },
            };

            // Populate the dialog
            if (_button.Command != null)
            {
                // Command buttons always use the plain Button style with MIDI fields off; if the
                // stored id is no longer in the list, FirstOrDefault yields null and the combo
                // falls back to "No Action".
                _action.SelectedItem = _action.Items.FirstOrDefault(x => x != null && x.CommandId == _button.Command);
                _style.SelectedItem = ControllerBar.CustomButtonStyle.Button;
                EnableMidiFields(false);
            }
            else if (_button.MidiEventKind != MidiCompositeEventKind.None)
            {
                _action.SelectedItem = _action.Items.OfType<MidiAction>().FirstOrDefault(x => x != null && x.EventKind == _button.MidiEventKind);
                // The style is chosen before UpdateControlTypes runs, because label text and the
                // enabling of the style, release and auto-home fields all read
                // _style.SelectedItem.
                _style.SelectedItem = _button.InteractionStyle;
                UpdateControlTypes();
                // Channels are stored 0-15 but shown 1-16; a stored 9 appears as 10, and OnOK
                // subtracts one again.
                _channelField.Value = _button.MidiChannel + 1;

                if (_button.MidiEventKind == MidiCompositeEventKind.ProgramChange)
                {
                    // For ProgramChange the program number is kept in MidiController, so it loads
                    // into the program field instead of the controller field.
                    _programNumberField.Value = _button.MidiController;
                }
                else if (_button.MidiEventKind == MidiCompositeEventKind.FineController)
                {
                    // 14-bit CC controllers are stored zero-based but shown offset by
                    // OneBasedValueFormatter.DisplayOffset. The save step in OnOK subtracts the same offset,
                    // so the two must stay in step or the stored controller shifts on every edit.
                    _controllerField.Value = _button.MidiController + OneBasedValueFormatter.DisplayOffset;
                }
                else
                {
                    _controllerField.Value = _button.MidiController;
                }
                // MidiValueMax is the pressed (or slider maximum) value and MidiValueMin the
                // released (or slider minimum) value; OnOK writes them back the same way round.
                _pressedValueField.Value = _button.MidiValueMax;
                _releasedValueField.Value = _button.MidiValueMin;
            }
            else
            {
                // Neither a command nor a MIDI kind is set, so the dialog opens on "No Action"
                // with the MIDI fields disabled.
                _action.SelectedItem = null;
                _style.SelectedItem = ControllerBar.CustomButtonStyle.Button;
                EnableMidiFields(false);
            }
        }

        /// <summary>
        /// Sets the shared enabled state of every MIDI field; UpdateControlTypes calls it first and
        /// then disables individual fields, so its settings are only a starting point.
        /// </summary>
        void EnableMidiFields(bool enable)
        {
            _channelLabel.Enabled = enable;
            _channelField.Enabled = enable;
            _controllerLabel.Enabled = enable;
            _controllerField.Enabled = enable;
            _pressedValueLabel.Enabled = enable;
            _pressedValueField.Enabled = enable;
            _releasedValueLabel.Enabled = enable;
            _releasedValueField.Enabled = enable;
            // Auto-home only applies to the Slider style, so both auto-home controls stay disabled
            // for any other style even when MIDI is enabled.
            _autoHomeCheckbox.Enabled = enable && _style.SelectedItem == ControllerBar.CustomButtonStyle.Slider;
            _autoHomeValue.Enabled = enable && _style.SelectedItem == ControllerBar.CustomButtonStyle.Slider;
            _style.Enabled = enable;
        }


        /// <summary>
        /// Picks a default style for the new MIDI kind, refreshes the fields, then resets the value
        /// and controller ranges; picking "No Action" or a command only refreshes the fields.
        /// </summary>
        private void OnActionChanged()
        {
            var midiAction = _action.SelectedItem as MidiAction;

            if (midiAction != null)
            {
                switch (midiAction.EventKind)
                {
                    case MidiCompositeEventKind.Note:
                        // Notes default to momentary, so a press sends the pressed velocity and a
                        // release sends the released velocity.
                        _style.SelectedItem = ControllerBar.CustomButtonStyle.MomentaryButton;
                        break;
                    case MidiCompositeEventKind.ChannelPressure:
                    case MidiCompositeEventKind.Controller:
                    case MidiCompositeEventKind.PitchBend:
                    case MidiCompositeEventKind.RpnCoarse:
                    case MidiCompositeEventKind.RpnFine:
                        _style.SelectedItem = ControllerBar.CustomButtonStyle.Slider;
                        break;
                    default:
                        // Any kind not listed, including ProgramChange and FineController,
                        // defaults to the plain Button style.
                        _style.SelectedItem = ControllerBar.CustomButtonStyle.Button;
                        break;
                }

                UpdateControlTypes();

                // The value range comes from GetValueCount; if it returns 128, pressed becomes 127
                // and released 0 within 0-127.
                int nPresses = MidiCompositeEvent2.GetValueCount(midiAction.EventKind, -1);
                _pressedValueField.MinValue = 0;
                _pressedValueField.MaxValue = nPresses - 1;
                _pressedValueField.Value = nPresses - 1;

                _releasedValueField.MinValue = 0;
                _releasedValueField.MaxValue = nPresses - 1;
                _releasedValueField.Value = 0;
                // A count of zero leaves MaxValue at -1, so both value fields are blanked instead
                // of showing a meaningless value.
                if (nPresses == 0)
                {
                    _pressedValueField.Text = "";
                    _releasedValueField.Text = "";
                }

                // Update controller value range
                if (midiAction.EventKind == MidiCompositeEventKind.FineController)
                { 
                    // Keeps the 0-127 controller range shifted by the same display offset the
                    // constructor adds and OnOK removes.
                    _controllerField.MinValue = OneBasedValueFormatter.DisplayOffset;
                    _controllerField.MaxValue = 127 + OneBasedValueFormatter.DisplayOffset;
                }
                else
                {
                    // With a range size of 128 the controller field accepts 0-127; a size of zero
                    // blanks the field's text.
                    int nControllers = MidiCompositeEvent2.GetRangeSize(midiAction.EventKind);
                    _controllerField.MinValue = 0;
                    _controllerField.MaxValue = nControllers - 1;
                    if (nControllers == 0)
                        _controllerField.Text = "";
                }
                // The value is written back after MinValue and MaxValue change, so the field
                // receives its current value again under the new range.
                _controllerField.Value = _controllerField.Value;
            }
            else
            {
                UpdateControlTypes();
            }
        }

        void OnStyleChanged()
        {
            UpdateControlTypes();
        }


        /// <summary>
        /// Visibility and labels depend on the selected kind and style; assignment order matters,
        /// since each later step may disable a field an earlier step enabled.
        /// </summary>
        void UpdateControlTypes()
        {
            // Get kind
            var kind = (_action.SelectedItem as MidiAction)?.EventKind;
            // Without a MidiAction, that is "No Action" or a command, every MIDI field and the
            // style combo stay disabled and nothing else changes.
            EnableMidiFields(kind != null);
            if (kind == null)
                return;

            // Uses program or controller?
            _programNumberField.Gone = kind != MidiCompositeEventKind.ProgramChange;
            // Exactly one of the program field and the controller field is visible: the program
            // field for ProgramChange, the controller field for every other kind.
            _controllerField.Gone = !_programNumberField.Gone;

            // Labels
            if (kind == MidiCompositeEventKind.Note)
            {
                _pressedValueLabel.Text = Translation.T("MIDI &Pressed Velocity:");
                _releasedValueLabel.Text = Translation.T("MIDI &Released Velocity:");
            }
            else if (_style.SelectedItem == ControllerBar.CustomButtonStyle.Slider && MidiCompositeEvent2.IsContinuousController(kind.Value))
            {
                _releasedValueLabel.Text = Translation.T("MIDI Mi&nimum Value:");
                _pressedValueLabel.Text = Translation.T("MIDI Ma&ximum Value:");
            }
            else
            {
                _pressedValueLabel.Text = Translation.T("MIDI &Pressed Value:");
                _releasedValueLabel.Text = Translation.T("MIDI &Released Value:");
            }

            // No value, disable value
            if (MidiCompositeEvent2.GetValueCount(kind.Value, -1) == 0)
            {
                _pressedValueField.Enabled = false;
                _pressedValueLabel.Enabled = false;
                _releasedValueField.Enabled = false;
                _releasedValueLabel.Enabled = false;
            }

            // Disable release value for plain buttons
            if (_style.SelectedItem == ControllerBar.CustomButtonStyle.Button)
            {
                _releasedValueField.Enabled = false;
                _releasedValueLabel.Enabled = false;
            }

            // Controller
            string controllerName = MidiCompositeEvent2.GetParameterLabel(kind.Value);
            // A null parameter label means the kind has no controller number, so the controller
            // field is disabled below.
            if (controllerName == null)
            {
                _controllerLabel.Text = Translation.T("MI&DI Controller:");
            }
            else
            {
                _controllerLabel.Text = string.Format(Translation.T("MI&DI {0}:"), controllerName);
            }
            // This overrides EnableMidiFields for the controller row, since the field depends on
            // the kind rather than simply on MIDI being selected.
            _controllerField.Enabled = _controllerLabel.Enabled = controllerName != null;

            // Style
            _style.Enabled = MidiCompositeEvent2.IsContinuousController(kind.Value) || (kind == MidiCompositeEventKind.Note);

            // Channel
            _channelLabel.Enabled = _channelField.Enabled = MidiCompositeEvent2.HasUnitSuffix(kind.Value);
        }


        /// <summary>
        /// Writes the form back onto the button; a MidiAction's CommandId is null, so a MIDI button
        /// always ends with Command null, which the constructor relies on when it checks Command
        /// first.
        /// </summary>
        protected override void OnOK()
        {
            base.OnOK();

            _button.TipText = _tip.Text;
            _button.CaptionText = _caption.Text;
            var cmd = _action.SelectedItem;
            var midi = cmd as MidiAction;
            _button.Command = cmd == null ? null : cmd.CommandId;
            if (midi == null)
            {
                // Clearing every MIDI setting stops a command or empty button from keeping a stale
                // event; AutoHomeValue is not touched on this path.
                _button.MidiEventKind = MidiCompositeEventKind.None;
                _button.MidiChannel = 0;
                _button.MidiController = 0;
                _button.MidiValueMin = 0;
                _button.MidiValueMax = 0;
                _button.InteractionStyle = ControllerBar.CustomButtonStyle.Button;
            }
            else
            {
                _button.MidiEventKind = midi.EventKind;
                // Converts the 1-16 display channel back to 0-15, so an entry of 10 is stored as
                // 9.
                _button.MidiChannel = _channelField.Value - 1;
                // Whichever field is visible supplies the number: the controller for most kinds,
                // the program number for ProgramChange.
                _button.MidiController = _programNumberField.Gone ? _controllerField.Value : _programNumberField.Value;
                _button.MidiValueMin = _releasedValueField.Value;
                _button.MidiValueMax = _pressedValueField.Value;
                _button.InteractionStyle = _style.SelectedItem;
                if (_button.MidiEventKind == MidiCompositeEventKind.FineController)
                {
                    _button.MidiController -= OneBasedValueFormatter.DisplayOffset;
                }

                // Unchecking auto-home stores null, which the constructor later reads as an
                // unchecked box with a value of 0.
                _button.AutoHomeValue = _autoHomeCheckbox.Checked ? _autoHomeValue.Value : null;
            }
        }

        /// <summary>
        /// Gives the display text for each style; a value outside the four listed ones is shown as
        /// "??".
        /// </summary>
        static string FormatButtonStyle(ControllerBar.CustomButtonStyle value)
        {
            switch (value)
            {
                case ControllerBar.CustomButtonStyle.Button:
                    return Translation.T("Button");
                case ControllerBar.CustomButtonStyle.MomentaryButton:
                    return Translation.T("Momentary Button");
                case ControllerBar.CustomButtonStyle.ToggleButton:
                    return Translation.T("Toggle Button");
                case ControllerBar.CustomButtonStyle.Slider:
                    return Translation.T("Popup Slider");
            }
            return "??";
        }


        /// <summary>
        /// Common shape for the action combo entries; a non-null CommandId marks a command, and
        /// MidiAction returns null.
        /// </summary>
        abstract class Action
        {
            public abstract string DisplayName { get; }
            public abstract string CommandId { get; }
        }

        /// <summary>
        /// An application command, holding the id and name taken from CommandList when the combo is
        /// filled.
        /// </summary>
        class CommandAction : Action
        {
            private string _id;
            private string _name;

            public CommandAction(string commandId, string commandName)
            {
                _id = commandId;
                _name = commandName;
            }

            public override string DisplayName => _name;
            public override string CommandId => _id;
        }

        /// <summary>
        /// A MIDI event kind choice; its settings come from the dialog's MIDI fields rather than
        /// from the action itself.
        /// </summary>
        class MidiAction : Action
        {
            private MidiCompositeEventKind _eventKind;

            public MidiAction(MidiCompositeEventKind eventKind)
            {
                _eventKind = eventKind;
            }

            public MidiCompositeEventKind EventKind => _eventKind;

            public override string DisplayName
            {
                get
                {
                    var name = MidiCompositeEvent2.GetDisplayName(_eventKind);
                    // Adds the translated "MIDI " prefix only when the name lacks it, so a name
                    // such as "Controller" becomes "MIDI Controller" while one already starting
                    // with the prefix is left alone.
                    if (name.StartsWith(Translation.T("MIDI")))
                        return name;
                    else
                        return Translation.T("MIDI ") + name;
                }
            }

            public override string CommandId => null;
        }

        /// <summary>
        /// MIDI kinds offered in the action combo; this order is the order they appear, after "No
        /// Action" and before the commands.
        /// </summary>
        private static MidiCompositeEventKind[] _supportedMidiEventKinds = new MidiCompositeEventKind[]
        { 
            MidiCompositeEventKind.Note,
            MidiCompositeEventKind.ChannelPressure,
            MidiCompositeEventKind.FineController,
            MidiCompositeEventKind.Controller,
            MidiCompositeEventKind.Note,
            MidiCompositeEventKind.PitchBend,
            MidiCompositeEventKind.ProgramChange,
            MidiCompositeEventKind.RpnFine,
            MidiCompositeEventKind.RpnCoarse,
        };

        /// <summary>
        /// Assigned inside the Content initializer, and read both by the variable popup menus'
        /// lambdas and by OnOK.
        /// </summary>
        private TextField _tip;
        private TextField _caption;
        private ComboBox<Action> _action;
        private ComboBox<ControllerBar.CustomButtonStyle> _style;
        /// <summary>
        /// The button being edited, set in the constructor before any other field reads it.
        /// </summary>
        private ControllerBar.CustomButton _button;
    }

    /// <summary>
    /// Edits one caption format string, with the same variable popup menu as the button dialog's
    /// caption field; the caller reads FormatString after the dialog closes.
    /// </summary>
    public class CustomLabelDialog : Dialog
    {
        public CustomLabelDialog(string format)
        {
            Title = Translation.T("Custom");

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 8,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("&Caption:")),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        InitSubViews = new View[]
                        {
                            _formatString = new TextField()
                            {
                                Text = format,
                                Width = 260,
                            },
                            new Button("▶")
                            {
                                GravityOverride = Gravity.Centre,
                                PopupMenu = VariableMenu.Create(()=>_formatString),
                                PopupMenuAlignment = Gravity.Top
                            }
                        }
                    },
                    new OKCancelButtons(),
                }
            };
        }

        /// <summary>
        /// Reads the text box live, so the value reflects the current edit whether the dialog ended
        /// with OK or Cancel.
        /// </summary>
        public string FormatString => _formatString.Text;
        private TextField _formatString;
    }
}
