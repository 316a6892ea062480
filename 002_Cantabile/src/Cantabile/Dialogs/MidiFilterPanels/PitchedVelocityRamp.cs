/*
 * Lets the user edit a pitched velocity ramp MIDI filter item using a channel bar, a key range, a
 * pair of velocity percentages and below/above checkboxes. CreateLayout builds the controls and
 * stores them in fields, so it must run before OnUpdateDisplay or OnApplyEdits, which read those
 * fields. OnUpdateDisplay copies the item's values into the controls, and OnApplyEdits copies them
 * back. Every control reports edits through the inherited OnChanged. Velocity scales are stored on
 * the item as fractions but shown as percentages.
 */
using System;
using Cantabile.Core;
using Topten.GuiKit;
using static Cantabile.Translation;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class PitchedVelocityRamp : MidiFilterPanel
    {
        /// <summary>
        /// The same item passed to the base class, cast once so its ramp-specific properties can be
        /// read and written; the constructor throws InvalidCastException if given a different item
        /// type.
        /// </summary>
        private MidiFilterItemPitchedVelocityRamp _item;
        private MidiChannelBar _channelMask;
        private NoteField _keyRangeMin;
        private NoteField _keyRangeMax;
        private DoubleField _scaleMin;
        private DoubleField _scaleMax;
        private CheckBox _adjustNotesAbove;
        private CheckBox _adjustNotesBelow;

        public PitchedVelocityRamp(MidiFilterItem item)
            : base(item)
        {
            _item = (MidiFilterItemPitchedVelocityRamp)item;
        }

        public override View CreateLayout()
        {
            // The grid has four columns, and its children fill it row by row, so the order of the
            // views in the array sets their position. The adjust-notes row has one label and then
            // a horizontal layout spanning the remaining three columns.
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(T("A&pply to Channel:")),
                    _channelMask = new MidiChannelBar { Changed = OnChanged },
                    new GridLayout {
                        Columns = GridMetrics.Repeat(4, -2),
                        ColumnSpacing = 10,
                        RowSpacing = 5,
                        MarginTop = 10,
                        InitSubViews =new View[] 
                        {
                            new Label(T("&Key Range:")),
                            _keyRangeMin = new NoteField() { Width = 80, TextChanged = OnChanged },
                            new Label(T("&To:")),
                            _keyRangeMax = new NoteField() { Width = 80, TextChanged = OnChanged },

                            new Label(T("Adjust &velocity by:")),
                            _scaleMin = new DoubleField() { Width = 80, MinValue = 0, TextChanged = OnChanged },
                            new Label(T("To:")),
                            _scaleMax = new DoubleField() { Width = 80, DefaultValue = 100, MinValue = 0, TextChanged = OnChanged },
                            new Label(T("Adjust notes:")),
                            new LinearLayout(Orientation.Horizontal)
                            {
                                ColumnSpan = 3,
                                Spacing = 8,
                                GravityOverride = Gravity.Left | Gravity.CenterY,
                                InitSubViews = new View[]
                                {
                                    _adjustNotesBelow = new CheckBox(T("&Below")) { Click = OnChanged },
                                    _adjustNotesAbove = new CheckBox(T("Ab&ove")) { Click = OnChanged },
                                }
                            }
                        }
                    }
                }
            };
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _keyRangeMin.Value = _item.KeyRangeMin;
            _keyRangeMax.Value = _item.KeyRangeMax;
            // Converts the stored fraction to a percentage for display, so a scale of 0.5 shows as
            // 50 and the max field's default of 100 matches a stored scale of 1.0.
            _scaleMin.Value = _item.VelocityScaleMin * 100;
            _scaleMax.Value = _item.VelocityScaleMax * 100;
            _adjustNotesAbove.Checked = _item.AdjustNotesAbove;
            _adjustNotesBelow.Checked = _item.AdjustNotesBelow;
        }
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.KeyRangeMin = _keyRangeMin.Value;
            _item.KeyRangeMax = _keyRangeMax.Value;
            // Reverses the display conversion: entering 150 stores 1.5, and the fields' MinValue
            // of 0 keeps the stored scale from going negative.
            _item.VelocityScaleMin = _scaleMin.Value / 100;
            _item.VelocityScaleMax = _scaleMax.Value / 100;
            _item.AdjustNotesAbove = _adjustNotesAbove.Checked;
            _item.AdjustNotesBelow = _adjustNotesBelow.Checked;
        }
    }
}
