/*
 * Lets the user edit a sticky note MIDI filter item: the channels it covers, a maximum polyphony,
 * an optional master release note and release CC, and a retriggerable flag. CreateLayout must
 * build and store the controls before OnUpdateDisplay loads the item's values into them or
 * OnApplyEdits writes the edited values back. Each control calls OnChanged when it changes.
 */
using Cantabile.Core;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class StickyNote : MidiFilterPanel
    {
        private MidiFilterItemStickyNote _item;
        private MidiChannelBar _channelMask;
        private NoteField _releaseNote;
        private CCNumberField _releaseCC;
        private IntegerField _maxPolyphony;
        private CheckBox _retriggerable;

        public StickyNote(MidiFilterItem item): base(item)
        {
            _item = (MidiFilterItemStickyNote)item;
        }

        /// <summary>
        /// The grid has three columns. The third column holds either a hint or an empty View that
        /// acts only as a placeholder, which keeps each label and field pair on its own row.
        /// </summary>
        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(T("&Sticky Note:")),
                    _channelMask = new MidiChannelBar { Changed = OnChanged },
                    new GridLayout {
                        Columns = GridMetrics.Repeat(3, -2),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = -2,
                        InitSubViews =new View[] 
                        {
                            new Label(T("Max Polyphony:")),
                            _maxPolyphony = new IntegerField { TextChanged = OnChanged, MinValue = 0, HasSpinner = true },
                            new TextView(T("(0 for unlimited)")),

                            new Label(T("Master &Release Note:")),
                            _releaseNote = new NoteField(){ HasNone = true, HasSpinner = true, TextChanged = OnChanged },
                            new View(),

                            new Label(T("Master R&elease CC:")),
                            _releaseCC = new CCNumberField(){ HasNone = true, HasSpinner = true, TextChanged= OnChanged, Width=_releaseNote.Width },
                            new View(),
                        }
                    },
                    _retriggerable = new CheckBox("&Retriggerable") { Click = OnChanged },
                }
            };
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _releaseNote.Value = _item.ReleaseNote;
            _releaseCC.Value = _item.ReleaseCC;
            // The field's MinValue of 0 keeps polyphony from going negative, and, as the hint
            // says, 0 means unlimited.
            _maxPolyphony.Value = _item.MaxPolyphony;
            _retriggerable.Checked = _item.Retriggerable;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            // HasNone on the note and CC fields lets the user choose no release trigger, and
            // whatever value the field holds for that choice is written to the item as it is.
            _item.ReleaseNote = _releaseNote.Value;
            _item.ReleaseCC = _releaseCC.Value;
            _item.MaxPolyphony = _maxPolyphony.Value;
            _item.Retriggerable = _retriggerable.Checked;
        }
    }
}
