/*
 * Lets the user edit a keyboard split MIDI filter item: the channels it applies to, a split note,
 * a channel and transpose interval for each side, and a notes-only flag. CreateLayout assigns the
 * control fields. OnUpdateDisplay then fills the controls from the item, and OnApplyEdits writes
 * each control back to the matching item property. All controls call OnChanged when edited.
 */
using Cantabile.Core;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class Split : MidiFilterPanel
    {
        private MidiFilterItemSplit _item;
        private MidiChannelBar _channelMask;
        private NoteField _splitPoint;
        private CheckBox _notesOnly;
        private ChannelCombo _lowerChannel;
        private IntervalField _lowerTranspose;
        private ChannelCombo _upperChannel;
        private IntervalField _upperTranspose;

        public Split(MidiFilterItem item) : base(item)
        {
            _item = (MidiFilterItemSplit)item;
        }

        /// <summary>
        /// The four-column grid is filled row by row. The first row is the split point, followed by
        /// a hint spanning two columns. The next two rows pair each side's channel combo with its
        /// transpose field. The notes-only checkbox sits below the grid, outside it.
        /// </summary>
        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(T("A&pply to Channel:")),
                    _channelMask = new MidiChannelBar { Changed = OnChanged },
                    new GridLayout {
                        Columns = GridMetrics.Repeat(4, -2),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = -2,
                        InitSubViews =new View[] 
                        {
                            new Label(T("&Split Point:")),
                            _splitPoint = new NoteField { TextChanged = OnChanged },

                            new TextView(T(" (first note in upper range)")) { ColumnSpan = 2,  MaxLines=1 },

                            new Label(T("Lo&wer channel:")),
                            _lowerChannel = new ChannelCombo { SelectionChanged = OnChanged },
 
                            new Label(T("&Transpose:")),
                             _lowerTranspose = new IntervalField() { Width=160,  TextChanged = OnChanged},
 
                            new Label(T("&Upper channel:")),
                           _upperChannel = new ChannelCombo { SelectionChanged = OnChanged },
 
                            new Label(T("T&ranspose:")),
                             _upperTranspose = new IntervalField() { Width= 160, TextChanged = OnChanged},
                        }
                    },
                    _notesOnly = new CheckBox(T("&Notes only")) { Click = OnChanged },
                }
            };
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            // According to the hint text, the split note is the first note of the upper range. If
            // it is set to middle C, then C belongs to the upper side and the B below it to the
            // lower side.
            _splitPoint.Value = _item.SplitPoint;
            _notesOnly.Checked = _item.NotesOnly;
            // Each side's channel and transpose are kept as separate properties, so the lower and
            // upper settings can be changed on their own.
            _lowerChannel.SelectedItem = _item.LowerChannel;
            _lowerTranspose.Value = _item.LowerTranspose;
            _upperChannel.SelectedItem = _item.UpperChannel;
            _upperTranspose.Value = _item.UpperTranspose;
            _notesOnly.Checked = _item.NotesOnly;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            // The note field's value goes to the item as it is, with no conversion.
            _item.SplitPoint = _splitPoint.Value;
            _item.NotesOnly = _notesOnly.Checked;
            _item.LowerChannel = _lowerChannel.SelectedItem;
            _item.LowerTranspose = _lowerTranspose.Value;
            _item.UpperChannel = _upperChannel.SelectedItem;
            _item.UpperTranspose = _upperTranspose.Value;
            _item.NotesOnly = _notesOnly.Checked;
        }
    }
}
