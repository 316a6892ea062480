/*
 * Edits a channel-map filter item with two channel bars, one for the source channels and one for
 * the target channels, both exchanged with the item as masks. The bars exist only after
 * CreateLayout, so it must run before the item is displayed or applied.
 */
using Cantabile.Core.Collections;
using Cantabile.Core.Shortcuts;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class ChannelMap : MidiFilterPanel
    {
        public ChannelMap(Core.MidiFilterItem item) : base(item)
        {
            _item = (Core.MidiFilterItemChannelMap)item;
        }

        Core.MidiFilterItemChannelMap _item;

        MidiChannelBar _sourceChannel;
        MidiChannelBar _targetChannel;

        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("&Source Channel:")),
                    _sourceChannel = new MidiChannelBar()
                    {
                        Changed = OnChanged
                    },

                    new Label(Translation.T("&Target Channel:")),
                    _targetChannel = new MidiChannelBar()
                    {
                        Changed = OnChanged
                    },
                }
            };
        }

        protected override void OnUpdateDisplay()
        {
            _sourceChannel.ChannelMask = _item.SourceChannels;
            _targetChannel.ChannelMask = _item.TargetChannels;
        }

        protected override void OnApplyEdits()
        {
            _item.SourceChannels = _sourceChannel.ChannelMask;
            _item.TargetChannels = _targetChannel.ChannelMask;
        }

        /// <summary>
        /// MIDI that arrives while the target bar has focus is dropped here. The base handling only
        /// sees events when focus is elsewhere, such as on the source bar.
        /// </summary>
        public override void OnMidiData(View focus, Core.MidiEvent midi)
        {
            if ( focus == _targetChannel )
                return;
            base.OnMidiData(focus, midi);
        }

    }
}
