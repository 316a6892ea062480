/*
 * Holds a binding's controller encoding and its relative scaling percentage. OnOK stores the
 * scaling divided by 100, for example 50 becomes 0.5. The scaling controls are disabled for the
 * Absolute and Binary encodings.
 */
using Topten.GuiKit;
using Cantabile.Core;

namespace Cantabile.Dialogs
{
    class BindingEncodedIndexValueDialog : Dialog
    {
        Binding _binding;
        ComboBox<ControllerEncoding> _controllerEncoding;
        Label _relScaleLabel;
        DoubleField _relScaleValue;

        protected override void OnOK()
        {
            base.OnOK();
            _binding.ControllerEncoding = _controllerEncoding.SelectedItem;
            _binding.RelativeScaling = (float)(_relScaleValue.Value / 100.0);
        }

        void EnableControls()
        {
            var selectedType = _controllerEncoding.SelectedItem;
            var enable = selectedType == ControllerEncoding.Absolute || selectedType == ControllerEncoding.Binary;
            _relScaleLabel.Enabled = !enable;
            _relScaleValue.Enabled = !enable;
        }
    }
}
