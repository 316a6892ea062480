/*
 * Edits a HUI switch decoder filter item with two channel bars, each limited to a single
 * selection. The source channel is still exchanged with the item as a mask. The target base
 * channel is exchanged as a single Channel value. The two text views only describe the zone-to-CC
 * and zone-to-channel mapping to the user; the panel itself maps nothing.
 */
using Cantabile.Core.Collections;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class HuiSwitchDecoder : MidiFilterPanel
    {
        public HuiSwitchDecoder(Core.MidiFilterItem item) : base(item)
        {
            _item = (Core.MidiFilterItemHuiSwitchDecoder)item;
        }

        Core.MidiFilterItemHuiSwitchDecoder _item;
        MidiChannelBar _channelMask;
        MidiChannelBar _targetChannel;

        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("A&pply to Channel:")),
                    _channelMask = new MidiChannelBar() {
                        Changed = OnChanged,
                        MultiSelect = false,
                    },

                    new Label(Translation.T("Target &Base Channel:")),
                    _targetChannel = new MidiChannelBar() {
                        Changed = OnChanged,
                        MultiSelect = false,
                    },

                    new TextView(Translation.T("Zone 0 ports will be mapped to CC 0-7, Zone 1 port will be mapped to CC 8-15 etc...")),
                    new TextView(Translation.T("Zones 16 and above will be mapped to the next channel after the target base channel")),
                },
            };
        }

        /// <summary>
        /// The source bar is read through ChannelMask and the target bar through Channel, matching
        /// how the item stores each one.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _targetChannel.Channel = _item.TargetChannel;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.TargetChannel = _targetChannel.Channel;
        }
    }
}
