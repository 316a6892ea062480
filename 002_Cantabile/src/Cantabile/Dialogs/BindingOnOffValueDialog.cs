/*
 * Edits the two values a binding sends for off and on, which are stored as the binding's target
 * range minimum and maximum. Both fields use the value kind of the resolved target binding point
 * and are limited to its range when it has one.
 */
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class BindingOnOffValueDialog : Dialog
    {
        public BindingOnOffValueDialog(Binding binding)
        {
            _binding = binding;
            Title = Translation.T("On/Off Value");

            // Resolved once here. Its Kind and range set up both value fields.
            var targetPoint = binding.ResolveTargetBindingPoint();

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 8,

                InitSubViews = new View[]
                {
                    new GridLayout()
                    {
                        Columns = GridMetrics.Repeat(2, GridMetrics.WrapContent),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = GridMetrics.WrapContent,
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("O&ff Value:")),
                            _offField = new BindingValueField() { Kind = targetPoint.Kind, Value = _binding.TargetRangeMin },
                            new Label(Translation.T("&On Value:")),
                            _onField = new BindingValueField() { Kind = targetPoint.Kind, Value = _binding.TargetRangeMax }
                        }
                    },
                    new OKCancelButtons(Orientation.Horizontal)
                }
            };

            // If the target point has no range, the fields keep their default limits.
            if (targetPoint.HasRange)
            {
                _onField.MinValue = targetPoint.RangeMin;
                _onField.MaxValue = targetPoint.RangeMax;
                _offField.MinValue = targetPoint.RangeMin;
                _offField.MaxValue = targetPoint.RangeMax;
            }
        }

        protected override void OnOK()
        {
            // Off maps to the target minimum and on to the target maximum. Both values are
            // narrowed to float.
            _binding.TargetRangeMin= (float)_offField.Value;
            _binding.TargetRangeMax = (float)_onField.Value;
            base.OnOK();
        }


        Binding _binding;
        BindingValueField _onField;
        BindingValueField _offField;
    }
}
