/*
 * Edits a CC-to-program-map filter item through a panel of controls. CreateLayout builds the
 * controls and stores them in fields. OnUpdateDisplay copies the item's settings into those
 * controls, and OnApplyEdits writes the control values back to the same item. Because the fields
 * stay null until the layout is built, CreateLayout must run before either of the other two. Every
 * input control sends its change, text or click event to OnChanged.
 */
using Cantabile.Core.Collections;
using Cantabile.Core.Shortcuts;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class CCToProgramMap : MidiFilterPanel
    {
        /// <summary>
        /// The cast throws InvalidCastException if the base-class item is any other filter subtype,
        /// so this panel can only be built for a CC-to-program-map item.
        /// </summary>
        public CCToProgramMap(Core.MidiFilterItem item) : base(item)
        {
            _item = (Core.MidiFilterItemCCToProgramMap)item;
        }

        /// <summary>
        /// This is the same object passed to the base class, held with its concrete type so its
        /// specific properties can be read and written without casting each time.
        /// </summary>
        Core.MidiFilterItemCCToProgramMap _item;
        /// <summary>
        /// This field and the controls below are null until CreateLayout assigns them inside its
        /// object initializers.
        /// </summary>
        MidiChannelBar _channelMask;
        CCNumberField _selectController;
        CCNumberField _nextController;
        CCNumberField _prevController;
        ChannelCombo _newChannel;
        CheckBox _duplicate;

        /// <summary>
        /// Builds a vertical stack holding the channel bar, a grid of controller and channel
        /// settings, and the duplicate check box.
        /// </summary>
        public override View CreateLayout()
        {
            // The grid fills its cells left to right, four per row. The two empty views after the
            // select controller pad out the first row, so the next and previous fields start on a
            // fresh row. On the last row the channel combo spans two columns, which leaves the
            // fourth cell empty.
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
                        ColumnSpacing = 10,
                        RowSpacing = 5,
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("&Select Program CC:")),
                            _selectController = new CCNumberField() {
                                HasNone = true,
                                TextChanged = OnChanged,
                            },
                            new View(),
                            new View(),

                            new Label(Translation.T("&Next Program CC:")),
                            _nextController = new CCNumberField() {
                                HasNone = true,
                                TextChanged = OnChanged
                            },

                            new Label(Translation.T("P&revious Program CC:")),
                            _prevController = new CCNumberField() {
                                HasNone = true,
                                TextChanged = OnChanged 
                            },

                            new Label(Translation.T("New &Channel:")),
                            _newChannel = new ChannelCombo() {
                                SelectionChanged = OnChanged,
                                ColumnSpan = 2, 
                            },
                        }
                    },

                    _duplicate = new CheckBox(Translation.T("&Duplicate Event"))
                    {
                        Click = OnChanged
                    },
                }
            };
        }

        /// <summary>
        /// Pushes the item's six settings into the controls, reading fields that exist only once
        /// CreateLayout has run.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _selectController.Value = _item.SelectProgramCC;
            _nextController.Value = _item.NextProgramCC;
            _prevController.Value = _item.PreviousProgramCC;
            _duplicate.Checked = _item.Duplicate;
            _newChannel.SelectedItem = _item.NewChannel;
        }

        /// <summary>
        /// Copies each control back into the item with no range or consistency checks here, so
        /// whatever value a field or combo returns is stored as it is.
        /// </summary>
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.SelectProgramCC = _selectController.Value;
            _item.NextProgramCC = _nextController.Value;
            _item.PreviousProgramCC = _prevController.Value;
            _item.Duplicate = _duplicate.Checked;
            _item.NewChannel = _newChannel.SelectedItem;
        }

        /// <summary>
        /// Passes every MIDI event to the base handling whatever control has focus, unlike
        /// ChannelMap, which withholds events while its target bar is focused.
        /// </summary>
        public override void OnMidiData(View focus, Core.MidiEvent midi)
        {
            base.OnMidiData(focus, midi);
        }
    }
}
