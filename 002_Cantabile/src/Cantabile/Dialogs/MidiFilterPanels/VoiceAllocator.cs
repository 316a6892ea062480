/*
 * Edit panel for a voice-allocator MIDI filter item. It has a single-select channel bar for the
 * source channel and a multi-select bar for the target channels. OnUpdateDisplay and OnApplyEdits
 * copy the item's ChannelMask and TargetChannelMask directly to and from the bars.
 */
using Cantabile.Core;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class VoiceAllocator : MidiFilterPanel
    {
        MidiFilterItemVoiceAllocator _item;

        public VoiceAllocator(MidiFilterItem item) : base(item)
        {
            // The cast throws if the item is not a MidiFilterItemVoiceAllocator.
            _item = (MidiFilterItemVoiceAllocator)item;
        }

        MidiChannelBar _sourceChannel;
        MidiChannelBar _targetChannel;

        /// <summary>
        /// MultiSelect is false on the source bar and true on the target bar, which sets how many
        /// channels each mask can select. Both bars hide the "same" button.
        /// </summary>
        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("Allocate Voices from &Channel:")),
                    _sourceChannel = new MidiChannelBar() 
                    { 
                        Changed = OnChanged, 
                        MultiSelect = false, 
                        HasSameButton = false },
                    new Label(Translation.T("&To Channels:")),
                    _targetChannel = new MidiChannelBar()
                    {
                        Changed = OnChanged, 
                        MultiSelect = true, 
                        HasSameButton=false
                    },
                }
            };
        }

        protected override void OnUpdateDisplay()
        {
            _sourceChannel.ChannelMask = _item.ChannelMask;
            _targetChannel.ChannelMask = _item.TargetChannelMask;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _sourceChannel.ChannelMask;
            _item.TargetChannelMask = _targetChannel.ChannelMask;
        }

        public override void OnMidiData(View focus, MidiEvent midi)
        {
            // MIDI that arrives while the target bar has focus is not passed to the base handler.
            // Every other focus goes through to base.
            if (focus == _targetChannel)
                return;

            base.OnMidiData(focus, midi);
        }
    }
}
