/*
 * Edit panel for a velocity-curve MIDI filter item, which maps an input range to an output range
 * through a curve and mode for a chosen event kind. OnUpdateDisplay loads the item into the
 * controls with _inUpdateDisplay set, so change events raised by those assignments don't write
 * back through OnApplyEdits. A change of event kind runs ConfigureEventKind, which resizes the
 * plot and the value fields and shows the controller field only when the kind has controller
 * numbers. The slider holds the item's curve value, rescaled from -1..1 to 0..1.
 */
using Cantabile.Core;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class VelocityCurve : MidiFilterPanel
    {
        MidiFilterItemVelocityCurve _item;

        public VelocityCurve(MidiFilterItem item) : base(item)
        {
            _item = (MidiFilterItemVelocityCurve)item;
        }

        /// <summary>
        /// Starts at -1 cast to the enum. The first ConfigureEventKind call, given any kind other
        /// than -1, configures the controls instead of returning early.
        /// </summary>
        MidiFilterItemVelocityCurve.EventKinds _previousEventKind = (MidiFilterItemVelocityCurve.EventKinds)(-1);

        protected override void OnUpdateDisplay()
        {
            _inUpdateDisplay = true;
            try
            {
                _eventKind.SelectedItem = _item.EventKind;
                // The event kind is set first so that ConfigureEventKind sets ranges and
                // visibility before the controller and range values are assigned below.
                ConfigureEventKind();
                _eventController.Value = _item.EventController;

                _channelMask.ChannelMask = _item.ChannelMask;
                _minInput.Value = _item.InputMin;
                _maxInput.Value = _item.InputMax;
                _minOutput.Value = _item.OutputMin;
                _maxOutput.Value = _item.OutputMax;
                // Curve -1 becomes slider 0, curve 0 becomes 0.5 and curve 1 becomes 1.
                _slider.Value = (_item.Curve + 1) / 2;
                _mode.SelectedItem = _item.Mode;
                _plot.Invalidate();
            }
            finally
            {
                _inUpdateDisplay = false;
            }
        }

        protected override void OnApplyEdits()
        {
            // Skips writes while OnUpdateDisplay is filling the controls. Without this check the
            // item could be overwritten with half-loaded values.
            if (_inUpdateDisplay)
                return;

            _item.ChannelMask = _channelMask.ChannelMask;
            _item.InputMin = _minInput.Value;
            _item.InputMax = _maxInput.Value;
            _item.OutputMin = _minOutput.Value;
            _item.OutputMax = _maxOutput.Value;
            // This reverses the display mapping. For example, slider 0.25 gives 0.25 * 2 - 1 =
            // -0.5.
            _item.Curve = (float)(_slider.Value * 2) - 1;
            _item.Mode = _mode.SelectedItem;
            _item.EventKind = _eventKind.SelectedItem;
            _item.EventController = _eventController.Value;
            _plot.Invalidate();
        }

        private void ConfigureEventKind()
        {
            var eventKind = _eventKind.SelectedItem;

            // The ranges are only reset when the kind actually changes, so repeated calls with the
            // same kind do nothing.
            if (_previousEventKind == eventKind)
                return;

            _previousEventKind = eventKind;

            var ctlrRange = MidiFilterItemVelocityCurve.GetEventControllerNumberRange(eventKind);
            var valueRange = MidiFilterItemVelocityCurve.GetValueRange(eventKind);

            // For a value range of 128, the plot spans 129 on X and 128 on Y, and the four value
            // fields accept 0 to 127.
            _plot.XRangeMax = valueRange + 1;
            _plot.YRangeMax = valueRange;

            // A controller range of 0 hides the controller field and its label. In that case the
            // field's maximum becomes -1.
            _eventControllerLabel.Visible = ctlrRange > 0;
            _eventController.Visible = ctlrRange > 0;

            _minInput.SetRange(0, valueRange - 1, false);
            _maxInput.SetRange(0, valueRange - 1, false);
            _minOutput.SetRange(0, valueRange - 1, false);
            _maxOutput.SetRange(0, valueRange - 1, false);
            _eventController.MinValue = 0;
            _eventController.MaxValue = ctlrRange - 1;
            // The current value is assigned again so the field handles it under the new minimum
            // and maximum.
            _eventController.Value = _eventController.Value;
        }

        /// <summary>
        /// The controls are reconfigured before OnChanged, so edits applied after a kind change see
        /// the ranges for the new kind.
        /// </summary>
        private void OnEventKindChanged()
        {
            ConfigureEventKind();
            OnChanged();
        }

        public override void OnMidiData(View focus, MidiEvent midi)
        {
            // While the input minimum or maximum field has focus, a note-on writes its velocity
            // into that field. Base handling still runs for every event.
            if (focus == _minInput || focus == _maxInput)
            {
                if (midi.IsNoteOn)
                {
                    ((CCValueField)focus).Value = midi.NoteVelocity;
                }
            }
            base.OnMidiData(focus, midi);
        }



        MidiChannelBar _channelMask;
        CCValueField _minInput;
        CCValueField _maxInput;
        CCValueField _minOutput;
        CCValueField _maxOutput;
        Slider _slider;
        ComboBox<int> _mode;
        ComboBox<MidiFilterItemVelocityCurve.EventKinds> _eventKind;
        Label _eventControllerLabel;
        IntegerField _eventController;
        LinePlot _plot;
        bool _inUpdateDisplay;

        double GetCurveValue(double x)
        {
            // The float cast means the returned double only has float precision.
            return (float)_item.GetCurve(x);
        }
    }
}
