/*
 * Edits a channel-select filter item with a single channel bar whose mask names the channels to
 * keep; as its label states, all other channels are suppressed. CreateLayout must run before
 * OnUpdateDisplay or OnApplyEdits, which move the mask between the item's SourceChannels and the
 * bar.
 */
using Cantabile.Core.Collections;
using Cantabile.Core.Shortcuts;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class ChannelSelect : MidiFilterPanel
    {
        public ChannelSelect(Core.MidiFilterItem item) : base(item)
        {
            _item = (Core.MidiFilterItemChannelSelect)item;
        }

        Core.MidiFilterItemChannelSelect _item;
        MidiChannelBar _channelMask;

        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("&Suppress all channels except:")),
                    _channelMask = new MidiChannelBar()
                    {
                        Changed = OnChanged,
                    },
                }
            };
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.SourceChannels;
        }

        protected override void OnApplyEdits()
        {
            _item.SourceChannels = _channelMask.ChannelMask;
        }
    }
}
