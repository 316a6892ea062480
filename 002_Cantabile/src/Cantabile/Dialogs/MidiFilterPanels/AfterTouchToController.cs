/*
 * Edits one MIDI filter item that turns after touch into controller messages. CreateLayout builds
 * the controls and keeps them in fields. OnUpdateDisplay copies the item's five settings into
 * those controls, and OnApplyEdits copies them back, so both methods must change together when a
 * setting is added. Every control reports edits through OnChanged. Incoming MIDI goes to the base
 * panel except while the target controller field has focus.
 */
using System;
using System.Linq;
using Cantabile.Core;
using Cantabile.Utils;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class AfterTouchToController : MidiFilterPanel
    {
        /// <summary>
        /// Typed view of the item given to the base constructor; every read and write of a setting
        /// in this panel goes through it.
        /// </summary>
        MidiFilterItemAfterTouchToController _item;
        MidiChannelBar _channelMask;
        ComboBox<MidiFilterItemAfterTouchToController.SourceKindType> _sourceKind;
        NoteField _sourceNote;
        CCNumberField _targetController;
        ChannelCombo _newChannel;

        public AfterTouchToController(MidiFilterItem item) : base(item)
        {
            // The cast throws InvalidCastException for any other kind of MidiFilterItem, so this
            // panel must only be built for after-touch-to-controller items.
            _item = (MidiFilterItemAfterTouchToController)item;
        }

        public override View CreateLayout()
        {
            // The grid has six columns. The source label, the source combo spanning three columns,
            // and the note label and field fill the first row. The target controller and channel
            // pairs take the second row.
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("A&pply to Channel:")),
                    _channelMask = new MidiChannelBar()
                    {
                        Changed = OnChanged,
                    },
                    new GridLayout()
                    {
                        Columns = GridMetrics.Repeat(6, -2),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = -2,
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("&Source:")),
                            _sourceKind = new ComboBox<MidiFilterItemAfterTouchToController.SourceKindType>
                            {
                                ColumnSpan = 3,
                                Width = -1,
                                FormatItem = i =>
                                {
                                    // Maps each source kind to its display text. LoadItems lists
                                    // every value of the enum, so a value added without a case
                                    // here reaches the default branch and throws
                                    // ArgumentException.
                                    switch (i)
                                    {
                                        case MidiFilterItemAfterTouchToController.SourceKindType.Average:
                                            return Translation.T("Average of all held notes");
                                        case MidiFilterItemAfterTouchToController.SourceKindType.Maximum:
                                            return Translation.T("Maximum of all held notes");
                                        case MidiFilterItemAfterTouchToController.SourceKindType.SpecificNote:
                                            return Translation.T("After touch of a specific note");
                                        default:
                                            throw new ArgumentException();
                                    }
                                },
                                LoadItems = Enum.GetValues(typeof(MidiFilterItemAfterTouchToController.SourceKindType)).Cast<MidiFilterItemAfterTouchToController.SourceKindType>(),
                                SelectionChanged = () =>
                                {
                                    // The note field matters only for SpecificNote, so it is
                                    // enabled just for that choice; OnChanged still runs for every
                                    // change of kind.
                                    _sourceNote.Enabled = _sourceKind.SelectedItem == MidiFilterItemAfterTouchToController.SourceKindType.SpecificNote;
                                    OnChanged();
                                },
                            },
                            new Label(Translation.T("&Note:")),
                            _sourceNote = new NoteField()
                            {
                                TextChanged = OnChanged,
                            },
                            new Label(Translation.T("&Target Controller:")),
                            _targetController = new CCNumberField()
                            {
                                TextChanged = OnChanged,
                            },
                            new Label(Translation.T("&Channel")),
                            _newChannel = new ChannelCombo()
                            {
                                Width=65,
                                SelectionChanged = OnChanged,
                            },
                        }
                    },
                }
            };
        }

        /// <summary>
        /// Pushes the item's stored values into the controls, field for field the inverse of
        /// OnApplyEdits.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _sourceKind.SelectedItem = _item.SourceKind;
            _sourceNote.Value = _item.SourceNote;
            _targetController.Value = _item.TargetController;
            _newChannel.SelectedItem = _item.TargetChannel;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.SourceKind = _sourceKind.SelectedItem;
            _item.SourceNote = _sourceNote.Value;
            _item.TargetController = _targetController.Value;
            _item.TargetChannel = _newChannel.SelectedItem;
        }

        /// <summary>
        /// Returning early keeps MIDI that arrives while the target controller field is focused
        /// from reaching the base panel's handling; with any other focus the event goes to the
        /// base.
        /// </summary>
        public override void OnMidiData(View focus, MidiEvent midi)
        {
            if (focus==_targetController)
            {
                return;
            }

            base.OnMidiData(focus, midi);
        }
    }
}
