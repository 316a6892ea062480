/*
 * Edits a filter item that pairs a key range with a single target note. It follows the same build,
 * load and apply cycle as KeyRange. CreateLayout creates and stores six controls, OnUpdateDisplay
 * fills them from the item, and OnApplyEdits writes them back, so the layout must be built before
 * either of the other two runs. Each control reports its changes through OnChanged.
 */
using Cantabile.Core;
using Cantabile.Core.Collections;
using Cantabile.Core.Shortcuts;
using Cantabile.Gui;
using System;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
	public class KeyRangeToNote : MidiFilterPanel
	{
        /// <summary>
        /// Throws InvalidCastException for any item that is not a key-range-to-note filter.
        /// </summary>
        public KeyRangeToNote(Core.MidiFilterItem item) : base(item)
        {
            _item = (Core.MidiFilterItemKeyRangeToNote)item;
        }

        Core.MidiFilterItemKeyRangeToNote _item;
        MidiChannelBar _channelMask;
        NoteField _keyRangeLow;
        NoteField _keyRangeHigh;
        NoteField _targetNote;
        CheckBox _retriggerable;
        CheckBox _suppress;

        /// <summary>
        /// The six-column grid repeats the first row of KeyRange: label, low note, "To" label, high
        /// note and a two-column spacer. The second row holds only the target-note label and field,
        /// leaving its remaining four cells empty. Below the grid, a horizontal row holds the
        /// retrigger and suppress check boxes.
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

                            new View()
                            {
                                ColumnSpan = 2,
                            },

                            new Label(Translation.T("&Target Note:")),
                            _targetNote = new NoteField()
                            {
                                TextChanged = OnChanged,
                            },

                        }
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 8,
                        Height = -2,
                        InitSubViews = new View[]
                        {
                            _retriggerable = new CheckBox(Translation.T("&Retriggerable")) {
                                Click = OnChanged
                            },
                            _suppress = new CheckBox(Translation.T("&Suppress out of range notes")) {
                                Click = OnChanged
                            }
                        }
                    },
                }
            };

        }

        /// <summary>
        /// The three NoteField controls are loaded the same way, and the target note is not
        /// compared against the range here.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _keyRangeLow.Value = _item.KeyRangeLow;
            _keyRangeHigh.Value = _item.KeyRangeHigh;
            _targetNote.Value = _item.TargetNote;
            _retriggerable.Checked = _item.Retriggerable;
            _suppress.Checked  = _item.SuppressOutOfRangeNotes;
        }

        /// <summary>
        /// Writes all six settings back in the order they were loaded. Nothing here checks that the
        /// range is ordered, or whether the target note lies inside or outside it.
        /// </summary>
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.KeyRangeLow = _keyRangeLow.Value;
            _item.KeyRangeHigh = _keyRangeHigh.Value;
            _item.TargetNote = _targetNote.Value;
            _item.Retriggerable = _retriggerable.Checked;
            _item.SuppressOutOfRangeNotes = _suppress.Checked;
        }
    }
}
