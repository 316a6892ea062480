/*
 * Edits the value a binding sends, either a single target value or a sequence of values to cycle
 * through. The field accepts several values joined by BindingValueField.ListSeparator and is
 * limited to the target point's range when it has one. On load, a non-null TargetSequence takes
 * priority over TargetRangeMax. On OK, fewer than two values are stored as a single value and any
 * sequence is cleared.
 */
using System.Linq;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class BindingSingleValueDialog : Dialog
    {
        public BindingSingleValueDialog(Binding binding)
        {
            _binding = binding;
            Title = Translation.T("Target Value");

            var targetPoint = binding.ResolveTargetBindingPoint();

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 8,

                InitSubViews = new View[]
                {
                    new Label(Translation.T("&Value(s):")),
                    _valueField = new BindingValueField()
                    {
                        Kind = targetPoint.Kind,
                        AllowMultipleValues = true,
                        Width = 280,
                    },
                    new Label(string.Format(Translation.T("Tip: you can enter a sequence of values to be cycled\nthrough by separating each value with a '{0}' character."), BindingValueField.ListSeparator)),
                    new OKCancelButtons(Orientation.Horizontal)
                }
            };


            // A null sequence means the binding holds a single value, kept in TargetRangeMax.
            if (_binding.TargetSequence == null)
                _valueField.Value = _binding.TargetRangeMax;
            else
                _valueField.Values = _binding.TargetSequence.Select(x => (double)x).ToArray();


            // The range is applied to every value entered in the field.
            if (targetPoint.HasRange)
            {
                _valueField.MinValue = targetPoint.RangeMin;
                _valueField.MaxValue = targetPoint.RangeMax;
            }
        }

        protected override void OnOK()
        {
            // A single entry is saved as TargetRangeMax, and the sequence is set to null so a
            // single value takes effect.
            if (_valueField.Values.Length<2)
            {
                _binding.TargetRangeMax = (float)_valueField.Value;
                _binding.TargetSequence = null;
            }
            else
            {
                // In the sequence case TargetRangeMax is left as it was. Values are narrowed to
                // float.
                _binding.TargetSequence = _valueField.Values.Select(x => (float)x).ToArray();
            }

            base.OnOK();
        }


        Binding _binding;
        BindingValueField _valueField;
    }
}
