/*
 * Edits a binding's value mapping: the source and target ranges, the curve kind and amount, and
 * the out-of-range mode. OnOK writes these into the binding before calling the base handler. A
 * curve slider and a numeric field show the same curve amount in the ranges 0..1 and -1..1, and a
 * shared flag keeps their two update methods from re-entering each other.
 */
using Cantabile.Core;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class BindingMappingValueDialog : Dialog
    {
        /// <summary>
        /// Prevents UpdateCurve and UpdateCurveFromNumeric from triggering each other while one is
        /// already updating.
        /// </summary>
        bool inCurveUpdate;

        void UpdateCurve()
        {
            if (inCurveUpdate)
                return;

            inCurveUpdate = true;
            _curve.CurveKind = _curveKind.SelectedItem;
            // Slider value 0.25 becomes 0.25*2-1 = -0.5.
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
            // The reverse mapping: an amount of -0.5 moves the slider to (-0.5+1)/2 = 0.25.
            _curveAmount.Value = (float)(_curve.CurveAmount + 1) / 2;
            _curvePlot.Invalidate();
            inCurveUpdate = false;
        }

        protected override void OnOK()
        {
            _binding.SourceRangeMin = (float)_sourceMinValue.Value;
            _binding.SourceRangeMax = (float)_sourceMaxValue.Value;
            _binding.TargetRangeMin = (float)_targetMinValue.Value;
            _binding.TargetRangeMax = (float)_targetMaxValue.Value;
            _binding.CurveKind = _curveKind.SelectedItem;
            // The amount is read from the slider, not the numeric field, using the same mapping as
            // UpdateCurve.
            _binding.CurveAmount = _curveAmount.Value * 2 - 1;
            _binding.OutOfRangeMode = _outOfRangeMode.SelectedItem;

            base.OnOK();
        }

        double InverseCurve(double x)
        {
            return _curve.CalculatePoint(x);

        }

        Binding _binding;
        BindingValueField _sourceMinValue;
        BindingValueField _sourceMaxValue;
        BindingValueField _targetMinValue;
        BindingValueField _targetMaxValue;
        OutOfRangeCombo _outOfRangeMode;
        ComboBox<CurveKind> _curveKind;
        Slider _curveAmount;
        DoubleField _curveAmountNumeric;
        LinePlot _curvePlot;
        Curve _curve;
    }
}
