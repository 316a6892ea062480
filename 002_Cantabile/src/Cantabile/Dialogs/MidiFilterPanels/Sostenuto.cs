/*
 * Lets the user edit a sostenuto MIDI filter item, which on this panel has only a channel mask. It
 * is edited in a channel bar that allows several channels to be selected. OnUpdateDisplay and
 * OnApplyEdits copy that mask between the item and the bar.
 */
using Cantabile.Core;
using Topten.GuiKit;
namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class Sostenuto : MidiFilterPanel
    {
        private MidiFilterItemSostenuto _item;
        private MidiChannelBar _channelMask;

        public Sostenuto(MidiFilterItem item) : base(item)
        {
            _item = (MidiFilterItemSostenuto)item;
        }

        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(T("&Channels:")),
                    _channelMask = new MidiChannelBar { Changed = OnChanged, MultiSelect = true },
                }
            };
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
        }

        /// <summary>
        /// Adds no sostenuto-specific handling and passes every incoming MIDI event straight to the
        /// base panel.
        /// </summary>
        public override void OnMidiData(View focus, MidiEvent midi)
        {
            base.OnMidiData(focus, midi);
        }
    }
}
