/*
 * Edits a key-range filter item: the channels it applies to, a low and a high note bounding the
 * range, a transpose interval, a new channel and three option flags. CreateLayout assigns the
 * eight controls to fields, OnUpdateDisplay fills them from the item, and OnApplyEdits writes them
 * back, so the layout has to exist first. Every control's change, text or click event is routed to
 * OnChanged.
 */
using Cantabile.Core;
using Cantabile.Core.Collections;
using Cantabile.Core.Shortcuts;
using Cantabile.Gui;
using System;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
	public class KeyRange : MidiFilterPanel
	{
        public KeyRange(Core.MidiFilterItem item) : base(item)
        {
            // Throws InvalidCastException if the panel is given any other filter item type.
            _item = (Core.MidiFilterItemKeyRange)item;
        }

        Core.MidiFilterItemKeyRange _item;
        MidiChannelBar _channelMask;
        NoteField _keyRangeLow;
        NoteField _keyRangeHigh;
        ChannelCombo _newChannel;
        IntervalField _transpose;
        CheckBox _notesOnly;
        CheckBox _suppress;
        CheckBox _passthrough;

        /// <summary>
        /// Builds the channel bar, then a six-column grid, then a row of three check boxes. Grid
        /// row one holds the label, the low note, the "To" label, the high note and a two-column
        /// spacer, which fill 6 cells. Row two holds the label, the transpose field spanning three
        /// columns, the channel label and the combo, which also fill 6. The channel label therefore
        /// sits under the start of the spacer, and the transpose field stretches across the note
        /// columns.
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
                        MarginTop = 10,
                        Columns = GridMetrics.Repeat(6, -2),
                        ColumnSpacing = 10,
                        RowSpacing = 5,
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("&Key Range:")),
                            _keyRangeLow = new NoteField()
                            {
                                TextChanged = OnChanged
                            },

                            new Label(Translation.T("T&o:")),
                            _keyRangeHigh = new NoteField()
                            {
                                TextChanged = OnChanged
                            },

                            new View() {
                                ColumnSpan = 2,
                            },

                            new Label(Translation.T("&Transpose:")),
                            _transpose = new IntervalField()
                            {
                                Width = -1,
                                TextChanged = OnChanged,
                                ColumnSpan = 3,
                            },

                            new Label(Translation.T("&Channel:")),
                            _newChannel = new ChannelCombo() {
                                SelectionChanged = OnChanged,
                            },
                        }
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 8,
                        Height = -2,
                        InitSubViews = new View[]
                        {
                            _notesOnly = new CheckBox(Translation.T("&Notes only")) {
                                Click = OnChanged
                            },
                            _suppress = new CheckBox(Translation.T("&Suppress out of range notes")) {
                                Click = OnChanged
                            },
                            _passthrough = new CheckBox(Translation.T("Passt&hrough original")) {
                                Click = OnChanged
                            },
                        }
                    },
                }
            };

        }

        /// <summary>
        /// The low and high notes are loaded independently, and nothing here requires the low note
        /// to be at or below the high note.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _keyRangeLow.Value = _item.KeyRangeLow;
            _keyRangeHigh.Value = _item.KeyRangeHigh;
            _transpose.Value = _item.Transpose;
            _newChannel.SelectedItem = _item.NewChannel;
            _notesOnly.Checked = _item.NotesOnly;
            _suppress.Checked  = _item.SuppressOutOfRangeNotes;
            _passthrough.Checked = _item.PassthroughOriginalEvent;
        }

        /// <summary>
        /// Stores the bounds exactly as entered, so a high note below the low note reaches the item
        /// unchanged. The three check boxes are written as separate flags, with no interlock
        /// between them.
        /// </summary>
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.KeyRangeLow = _keyRangeLow.Value;
            _item.KeyRangeHigh = _keyRangeHigh.Value;
            _item.Transpose = _transpose.Value;
            _item.NewChannel = _newChannel.SelectedItem;
            _item.NotesOnly = _notesOnly.Checked;
            _item.SuppressOutOfRangeNotes = _suppress.Checked;
            _item.PassthroughOriginalEvent = _passthrough.Checked;
        }
    }
}
