/*
 * Edit panel for a velocity-gate MIDI filter item, covering its channel mask, velocity range,
 * velocity delta, new channel and three on/off options. CreateLayout builds the controls and hooks
 * each change to OnChanged. OnUpdateDisplay and OnApplyEdits copy eight settings between the item
 * and the controls, one to one. OnMidiData lets a played note fill the focused range field with
 * its velocity. MIDI is kept from the base handler while the delta field has focus.
 */
using Cantabile.Core;
using System;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class VelocityGate : MidiFilterPanel
    {
        MidiFilterItemVelocityGate _item;

        public VelocityGate(MidiFilterItem item) : base(item)
        {
            // The cast throws if the item is not a MidiFilterItemVelocityGate.
            _item = (MidiFilterItemVelocityGate)item;
        }

        MidiChannelBar _channelMask;
        CCValueField _velocityMin;
        CCValueField _velocityMax;
        ChannelCombo _newChannel;
        /// <summary>
        /// A signed field, since its MinValue is set to -127 in CreateLayout, so the delta can
        /// lower velocities as well as raise them.
        /// </summary>
        CCNumberField _velocityDelta;
        CheckBox _notesOnly;
        CheckBox _suppress;
        CheckBox _passthrough;

        /// <summary>
        /// The grid fills four columns per row. The velocity range takes the first row. The delta
        /// and new channel pairs have no ColumnSpan, so they share the second row. The three
        /// checkboxes sit in a horizontal row below the grid.
        /// </summary>
        public override View CreateLayout()
        {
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
                        Columns = GridMetrics.Repeat(4, -2),
                        ColumnSpacing=10,
                        RowSpacing=5,
                        MarginTop=10,
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("&Velocity Range:")),
                            _velocityMin = new CCValueField() { TextChanged = OnChanged },
                            new Label(Translation.T("&To:")),
                            _velocityMax = new CCValueField() { TextChanged = OnChanged },

                            new Label(Translation.T("Velocity &Delta:")),
                            _velocityDelta = new CCNumberField() { MinValue=-127, TextChanged = OnChanged },

                            new Label(Translation.T("New &Channel:")),
                            _newChannel = new ChannelCombo() { SelectionChanged= OnChanged },
                        }
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 8,
                        Height=-2,
                        InitSubViews = new View[]
                        {
                            _notesOnly=new CheckBox(Translation.T("&Notes only")) { Click = OnChanged },
                            _suppress=new CheckBox(Translation.T("&Suppress out of range notes")) { Click = OnChanged },
                            _passthrough=new CheckBox(Translation.T("Passt&hrough original")) { Click = OnChanged },
                        },
                    },
                }
            };
        }

        /// <summary>
        /// The checkboxes map to NotesOnly, SuppressOutOfRangeNotes and PassthroughOriginalEvent in
        /// that order. OnApplyEdits keeps the same pairing.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _velocityMin.Value = _item.VelocityMin;
            _velocityMax.Value = _item.VelocityMax;
            _velocityDelta.Value = _item.VelocityDelta;
            _newChannel.SelectedItem = _item.NewChannel;
            _notesOnly.Checked = _item.NotesOnly;
            _suppress.Checked = _item.SuppressOutOfRangeNotes;
            _passthrough.Checked = _item.PassthroughOriginalEvent;
        }

        /// <summary>
        /// Values pass straight from the controls to the item. Nothing here compares the velocity
        /// minimum with the maximum.
        /// </summary>
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.VelocityMin = _velocityMin.Value;
            _item.VelocityMax = _velocityMax.Value;
            _item.VelocityDelta = _velocityDelta.Value;
            _item.NewChannel = _newChannel.SelectedItem;
            _item.NotesOnly = _notesOnly.Checked;
            _item.SuppressOutOfRangeNotes = _suppress.Checked;
            _item.PassthroughOriginalEvent = _passthrough.Checked;
        }

        /// <summary>
        /// A note-on received while the minimum or maximum velocity field has focus sets that field
        /// to the note's velocity. Other events, and other focus targets, fall through to the
        /// checks below.
        /// </summary>
        public override void OnMidiData(View focus, MidiEvent midi)
        {
            if (focus == _velocityMin || focus == _velocityMax)
            {
                if (midi.IsNoteOn)
                {
                    ((CCValueField)focus).Value = midi.NoteVelocity;
                }
            }

            // This return skips the base handler for any MIDI event that arrives while the delta
            // field has focus. Events for the range fields still reach base after being captured
            // above.
            if (focus == _velocityDelta)
                return;

            base.OnMidiData(focus, midi);
        }
    }
}
