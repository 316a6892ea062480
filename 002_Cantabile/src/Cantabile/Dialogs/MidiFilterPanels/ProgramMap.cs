/*
 * Lets the user edit a program map MIDI filter item: the channels it applies to, a source program
 * number, a target program number and a new channel. OnUpdateDisplay loads these from the item
 * into the controls, and OnApplyEdits writes them back unchanged. Both rely on CreateLayout having
 * assigned the control fields first.
 */
using Cantabile.Core;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class ProgramMap : MidiFilterPanel
    {
        private MidiFilterItemProgramMap _item;
        private MidiChannelBar _channelMask;
        private ProgramNumberField _sourceProgram;
        private ProgramNumberField _targetProgram;
        private ChannelCombo _newChannel;

        public ProgramMap(MidiFilterItem item)
            : base(item)
        {
            // Casts the shared base item to the program-map type; any other item type throws
            // InvalidCastException here.
            _item = (MidiFilterItemProgramMap)item;
        }

        public override View CreateLayout()
        {
            // Here the channel bar allows selecting several channels. The two-column grid lays out
            // three label and field rows in the order listed.
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(T("A&pply to Channel:")),
                    _channelMask = new MidiChannelBar { Changed = OnChanged, MultiSelect = true },
                    new GridLayout {
                        Columns = GridMetrics.Repeat(2, -2),
                        ColumnSpacing = 10,
                        RowSpacing = 5,
                        InitSubViews =new View[] 
                        {
                            new Label(T("&Source Program:")),
                            _sourceProgram = new ProgramNumberField { TextChanged = OnChanged },

                            new Label(T("&Target Program:")),
                            _targetProgram = new ProgramNumberField { TextChanged = OnChanged},

                            new Label(T("New &Channel:")),
                            _newChannel = new ChannelCombo { SelectionChanged = OnChanged }
                        }
                    }
                }
            };
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _sourceProgram.Value = _item.SourceProgram;
            _targetProgram.Value = _item.TargetProgram;
            // The target channel is chosen in a combo, so the item's value must match one of the
            // combo's items for it to show as selected.
            _newChannel.SelectedItem = _item.TargetChannel;
        }
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.SourceProgram = _sourceProgram.Value;
            _item.TargetProgram = _targetProgram.Value;
            _item.TargetChannel = _newChannel.SelectedItem;
        }
    }
}
