/*
 * Edit panel for a transpose MIDI filter item, covering its channel mask, key range, transpose
 * interval and new channel. CreateLayout builds the controls and wires each change event to
 * OnChanged. OnUpdateDisplay copies the item's five settings into the controls and OnApplyEdits
 * copies them back in the same order. The controls only exist after CreateLayout, so both copy
 * methods depend on it having run.
 */
using Cantabile.Core;
using System;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class Transpose : MidiFilterPanel
    {
        MidiFilterItemTranspose _item;

        public Transpose(MidiFilterItem item) : base(item)
        {
            // The cast throws if the item is not a MidiFilterItemTranspose.
            _item = (MidiFilterItemTranspose)item;
        }

        MidiChannelBar _channelMask;
        NoteField _keyRangeMin;
        NoteField _keyRangeMax;
        IntervalField _transpose;
        ChannelCombo _newChannel;

        /// <summary>
        /// The grid has four columns. The key range row fills them with label, minimum, "to" label
        /// and maximum. The transpose field spans the three columns after its label.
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
                        MarginTop=10,
                        Columns = GridMetrics.Repeat(4, -2),
                        ColumnSpacing=10,
                        RowSpacing=5,
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("&Key Range:")),
                            _keyRangeMin = new NoteField() { TextChanged=OnChanged },
                            new Label(Translation.T("t&o")),
                            _keyRangeMax = new NoteField() { TextChanged=OnChanged },

                            new Label(Translation.T("&Transpose:")),
                            _transpose = new IntervalField() { Width=-1, TextChanged=OnChanged, ColumnSpan=3 },

                            new Label(Translation.T("New &Channel:")),
                            _newChannel = new ChannelCombo() { SelectionChanged=OnChanged, ColumnSpan=1 },
                      }
                    },
                }
            };
        }


        /// <summary>
        /// Each control maps to exactly one item property. A new setting needs a control in
        /// CreateLayout and a line here and in OnApplyEdits.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _keyRangeMin.Value = _item.KeyRangeMin;
            _keyRangeMax.Value = _item.KeyRangeMax;
            _transpose.Value = _item.Transpose;
            _newChannel.SelectedItem = _item.NewChannel;
        }

        /// <summary>
        /// Values are written back as the controls hold them. Nothing here checks the minimum of
        /// the key range against the maximum.
        /// </summary>
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.KeyRangeMin = _keyRangeMin.Value;
            _item.KeyRangeMax = _keyRangeMax.Value;
            _item.Transpose = _transpose.Value;
            _item.NewChannel = _newChannel.SelectedItem;
        }
    }
}
