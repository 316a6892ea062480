/*
 * Edits how an encoded controller value maps onto a binding: the source and target ranges, the
 * controller encoding, relative scaling, the curve shape and out-of-range handling. OnOK writes
 * these into the binding. A curve slider and a numeric field show the same curve amount, and a
 * shared flag stops their update methods from re-entering each other. EnableControls decides which
 * controls can be edited, based on the selected encoding and the features of the current edition.
 */
using Cantabile.Core;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class BindingEncodedMappingValueDialog : Dialog
    {
        /// <summary>
        /// Set while UpdateCurve or UpdateCurveFromNumeric runs, so a nested call raised by
        /// changing the other control returns at once instead of looping.
        /// </summary>
        bool inCurveUpdate;

        void UpdateCurve()
        {
            if (inCurveUpdate)
                return;

            inCurveUpdate = true;
            _curve.CurveKind = _curveKind.SelectedItem;
            // The slider value v maps to a curve amount of v*2-1, so 0 gives -1, 0.5 gives 0 and
            // 0.75 gives 0.5.
            _curve.CurveAmount = _curveAmount.Value * 2 - 1;
            _curveAmountNumeric.Value = _curve.CurveAmount;
            _curvePlot.Invalidate();
            inCurveUpdate = false;
        }

        void UpdateCurveFromNumeric()
        {
            if (inCurveUpdate)
                return;

            inCurveUpdate = true;
            _curve.CurveAmount = _curveAmountNumeric.Value;
            // This is the inverse of the slider mapping: a typed amount of 0.5 sets the slider to
            // (0.5+1)/2 = 0.75.
            _curveAmount.Value = (float)(_curve.CurveAmount + 1) / 2;
            _curvePlot.Invalidate();
            inCurveUpdate = false;
        }

        protected override void OnOK()
        {
            base.OnOK();
            _binding.SourceRangeMin = (float)_minSourceValue.Value;
            _binding.SourceRangeMax = (float)_maxSourceValue.Value;
            _binding.TargetRangeMin = (float)_minTargetValue.Value;
            _binding.TargetRangeMax = (float)_maxTargetValue.Value;
            _binding.ControllerEncoding = _controllerEncoding.SelectedItem;
            // The field value is divided by 100 before it is stored, so 150 becomes a scaling of
            // 1.5.
            _binding.RelativeScaling = (float)(_relScaleValue.Value / 100);
            _binding.CurveKind = _curveKind.SelectedItem;
            // The stored amount is taken from the slider, using the same v*2-1 mapping as
            // UpdateCurve.
            _binding.CurveAmount = _curveAmount.Value * 2 - 1;
            _binding.OutOfRangeMode = _outOfRangeMode.SelectedItem;
        }

        void EnableControls()
        {
            var enc = _controllerEncoding.SelectedItem;
            // The source range, curve and out-of-range controls are enabled for either straight
            // encoding, and for other encodings only when the edition has advanced controller
            // mapping.
            var isStraight = enc == ControllerEncoding.StraightBinaryOffset || enc == ControllerEncoding.StraightTwosComplement;
            var enabled = isStraight || Edition.Has(Feature.AdvancedControllerMapping);
            _minSourceLabel.Enabled = enabled;
            _minSourceValue.Enabled = enabled;
            _maxSourceLabel.Enabled = enabled;
            _maxSourceValue.Enabled = enabled;

            // Relative scaling depends only on the encoding, not on the edition, and applies only
            // to non-straight encodings.
            _relScaleLabel.Enabled = !isStraight;
            _relScaleValue.Enabled = !isStraight;

            _curveKind.Enabled = enabled;
            // With CurveKind.None there is no amount to set, so the slider and its numeric twin
            // are disabled.
            _curveAmount.Enabled = _curveKind.SelectedItem != CurveKind.None && enabled;
            _curveAmountNumeric.Enabled = _curveAmount.Enabled;
            _curvePlot.Enabled = enabled;

            _outOfRangeMode.Enabled = enabled;

            _revCurveInfo.Visible = enabled && !isStraight;
        }

        /// <summary>
        /// Changing the kind also re-runs EnableControls, because whether the amount controls are
        /// enabled depends on the kind.
        /// </summary>
        void OnCurveKindChanged()
        {
            UpdateCurve();
            EnableControls();
        }

        double InverseCurve(double x)
        {
            return _curve.CalculatePoint(x);
        }

        Binding _binding;
        ComboBox<ControllerEncoding> _controllerEncoding;
        Label _relScaleLabel;
        DoubleField _relScaleValue;
        Label _minSourceLabel;
        Label _maxSourceLabel;
        Label _minTargetLabel;
        Label _maxTargetLabel;
        BindingValueField _minSourceValue;
        BindingValueField _maxSourceValue;
        BindingValueField _minTargetValue;
        BindingValueField _maxTargetValue;
        OutOfRangeCombo _outOfRangeMode;
        ComboBox<CurveKind> _curveKind;
        TextView _revCurveInfo;
        Slider _curveAmount;
        DoubleField _curveAmountNumeric;
        LinePlot _curvePlot;
        Curve _curve;
    }
}
