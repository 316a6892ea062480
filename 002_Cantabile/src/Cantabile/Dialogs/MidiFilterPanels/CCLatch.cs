/*
 * Edits a CC latch MIDI filter item: its channels, a source and a target controller, the target
 * values typed as text, and the edge-triggered flag. CreateLayout builds and stores the controls,
 * OnUpdateDisplay fills them from the item, and OnApplyEdits writes them back. Each control
 * reports edits through OnChanged. Incoming MIDI goes to the base panel unless the target
 * controller field has focus.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class CCLatch : MidiFilterPanel
    {
        public CCLatch(Cantabile.Core.MidiFilterItem item) : base(item)
        {
            // Throws InvalidCastException if the item is not a CC latch item.
            _item = (Cantabile.Core.MidiFilterItemCCLatch)item;
        }

        private Cantabile.Core.MidiFilterItemCCLatch _item;

        MidiChannelBar _channelMask;
        CCNumberField _sourceController;
        CCNumberField _targetController;
        CheckBox _edgeTriggered;
        TextField _targetValues;

        public override View CreateLayout()
        {
            // The two controller fields sit side by side in a horizontal row under the channel
            // bar. The target values stay a single text string, with the accepted separators
            // described only by the label.
            var root = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[] 
                    { 
                        new Label(Translation.T("A&pply to Channel:")),
                        _channelMask = new MidiChannelBar{ Changed=OnChanged },

                        new LinearLayout(Orientation.Horizontal)
                        {
                            MarginTop = 5,
                            Gravity = Gravity.TopCenter,
                            Spacing = 10,
                            Height=Cantabile.Gui.Controls.Sizing.Auto,
                            InitSubViews = new View[]
                            {
                                new Label(Translation.T("&Source Controller:")),
                                _sourceController = new CCNumberField { }.WithAction ( ( x ) => x.TextChanged =OnChanged ),

                                new Label(Translation.T("&Target Controller:")),
                                _targetController = new CCNumberField { HasSame = true }.WithAction ( ( x ) => x.TextChanged =OnChanged ),
                            }
                        },

                        new Label(Translation.T("Target &Values: (enter a sequence of values separated by commas or spaces)")),
                        _targetValues = new TextField { Width=400 }.WithAction((x)=>x.TextChanged = OnChanged),

                        _edgeTriggered = new CheckBox(Translation.T("Ed&ge Triggered")) { Click=OnChanged },
                    } 
            };

            return root;
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _sourceController.Value = _item.SourceController;
            _targetController.Value = _item.TargetController;
            _edgeTriggered.Checked = _item.EdgeTriggered;
            // Target values pass as raw text in both directions, so this panel does no splitting
            // or checking of the sequence.
            _targetValues.Text = _item.TargetValues;
        }

        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.SourceController = _sourceController.Value;
            _item.TargetController = _targetController.Value;
            _item.EdgeTriggered = _edgeTriggered.Checked;
            _item.TargetValues = _targetValues.Text;
        }

        /// <summary>
        /// Returns without calling the base while the target controller field has focus, so MIDI
        /// arriving then has no effect through this panel. With any other focus, including the
        /// source controller, the event goes to the base handler.
        /// </summary>
        public override void OnMidiData(View focus, Cantabile.Core.MidiEvent midi)
        {
            if (focus == _targetController)
                return;

            base.OnMidiData(focus, midi);
        }
    }
}
