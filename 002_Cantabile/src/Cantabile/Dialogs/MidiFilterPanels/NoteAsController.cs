/*
 * Edits a note-as-controller MIDI filter item through a panel of fields. CreateLayout builds the
 * controls, OnUpdateDisplay copies the item's nine properties into them, and OnApplyEdits copies
 * the same nine back, so the two must be changed together when a property is added. Changing the
 * mode relabels the minimum and maximum value fields: Released and Pressed in Relative mode, Min
 * value and Max value otherwise. CreateLayout must run before the display is updated, because
 * OnUpdateDisplay and ConfigureLabels use the controls and labels it creates.
 */
using Topten.GuiKit;
using Cantabile.Core;

using static System.Math;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    /// <summary>
    /// UI Dialog for editing <see cref="MidiFilterItemNoteAsController"/> items.
    /// </summary>
    public class NoteAsController : MidiFilterPanel
    {
        /// <summary>
        /// Typed view of the item given to the base constructor. The cast in the constructor throws
        /// if a different kind of filter item is passed.
        /// </summary>
        MidiFilterItemNoteAsController _item;

        public NoteAsController(MidiFilterItem item)
            : base(item)
        {
            _item = (MidiFilterItemNoteAsController)item;
        }

        MidiChannelBar _channelMask;
        /// <summary>
        /// Offers only the Absolute and Relative modes. Its current selection decides the wording
        /// of the two value labels.
        /// </summary>
        ComboBox<MidiFilterItemNoteAsController.NoteMode> _mode;
        CCNumberField _modifier;
        NoteField _noteMin;
        NoteField _noteMax;
        CCValueField _minValue;
        CCValueField _maxValue;
        CCNumberField _targetController;
        ChannelCombo _targetChannel;


        public override View CreateLayout()
        {
            // The mode combo spans three of the grid's six equal columns, so its row holds the
            // mode label, the combo, the condition label and the condition field. The two value
            // labels start as "??" and only get real text from ConfigureLabels. Absolute is shown
            // as a single variable controller, and any other mode as multiple button controllers.
            return new LinearLayout()
            {
                Orientation = Orientation.Vertical,
                Spacing = 5,
                InitSubViews =
                {
                    new Label(T("A&pply to Channel:")),
                    _channelMask = new MidiChannelBar()
                    {
                        Changed = OnChanged,
                    },
                    new GridLayout()
                    {
                        Columns = GridMetrics.Repeat(6, Star.One),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        MarginTop = 10,
                        InitSubViews =
                        {
                            new Label(T("&Mode:")),
                            _mode = new ComboBox<MidiFilterItemNoteAsController.NoteMode>()
                            {
                                Width = Star.Mul(1),
                                FormatItem = x => x==MidiFilterItemNoteAsController.NoteMode.Absolute
                                    ? T("Single variable controller") 
                                    : T("Multiple button controllers"),
                                SelectionChanged = OnModeChanged,
                                LoadItems = new MidiFilterItemNoteAsController.NoteMode[]
                                {
                                    MidiFilterItemNoteAsController.NoteMode.Absolute,
                                    MidiFilterItemNoteAsController.NoteMode.Relative,
                                },
                                ColumnSpan = 3,
                            },

                            new Label(T("&Condition:")),
                            _modifier = new CCNumberField() 
                            { 
                                TextChanged = OnChanged,
                                HasNone = true,
                            },

                            new Label(T("&Key range:")),
                            _noteMin = new NoteField() { TextChanged=OnChanged },
                            
                            new Label(T("t&o:")) ,
                            _noteMax = new NoteField() { TextChanged=OnChanged },

                            _minValueLabel = new Label("??"),
                            _minValue = new CCValueField() { TextChanged=OnChanged },

                            
                            new Label(T("&Target CC:")),
                            _targetController = new CCNumberField() 
                            { 
                                TextChanged=OnChanged,
                            },

                            new Label(T("C&hannel:")),
                            _targetChannel = new ChannelCombo() { SelectionChanged=OnChanged },

                            _maxValueLabel = new Label("??"),
                            _maxValue= new CCValueField() { TextChanged=OnChanged },
                        },
                    },
                },
            };
        }

        /// <summary>
        /// These are created inside CreateLayout and rewritten by ConfigureLabels, so they are kept
        /// as fields because their text depends on the current mode.
        /// </summary>
        Label _maxValueLabel;
        Label _minValueLabel;

        /// <summary>
        /// Reads the mode from the combo rather than from the item, so the labels follow an unsaved
        /// selection as soon as it changes.
        /// </summary>
        void ConfigureLabels()
        {
            // Update labels
            if (_mode.SelectedItem == MidiFilterItemNoteAsController.NoteMode.Relative)
            {
                _minValueLabel.Text = T("&Released:   ");
                _maxValueLabel.Text = T("Presse&d:   ");
            }
            else
            {
                _minValueLabel.Text = T("Min &value:");
                _maxValueLabel.Text = T("Ma&x value:");
            }
        }

        /// <summary>
        /// Relabels first, then reports the change through the same OnChanged handler that every
        /// other control uses.
        /// </summary>
        void OnModeChanged()
        {
            ConfigureLabels();
            OnChanged();
        }

        /// <summary>
        /// ConfigureLabels runs last, after the mode combo has been set from the item, so the
        /// labels match the stored mode.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _mode.SelectedItem = _item.Mode;
            _modifier.Value = _item.ModifierController;
            _noteMin.Value = _item.NoteMin;
            _noteMax.Value = _item.NoteMax;
            _minValue.Value = _item.MinValue;
            _maxValue.Value = _item.MaxValue;
            _targetChannel.SelectedItem = _item.TargetChannel;
            _targetController.Value = _item.TargetController;
            ConfigureLabels();
        }

        /// <summary>
        /// Writes back exactly the properties that OnUpdateDisplay reads.
        /// </summary>
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.Mode = _mode.SelectedItem;
            _item.ModifierController = _modifier.Value;
            _item.NoteMin = _noteMin.Value;
            _item.NoteMax = _noteMax.Value;
            _item.MinValue = _minValue.Value;
            _item.MaxValue = _maxValue.Value;
            _item.TargetChannel = _targetChannel.SelectedItem;
            _item.TargetController = _targetController.Value;
        }

        /// <summary>
        /// Incoming MIDI is not passed on to the base handler while the target CC field or either
        /// value field has focus. For any other focused control the base handler receives it.
        /// </summary>
        public override void OnMidiData(View focus, MidiEvent midi)
        {
            if (focus == _targetController)
                return;
            if (focus == _minValue || focus == _maxValue)
                return;

            base.OnMidiData(focus, midi);
        }
    }
}
