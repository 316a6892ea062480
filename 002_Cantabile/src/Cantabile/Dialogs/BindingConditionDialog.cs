/*
 * Edits a binding's value condition as one of three kinds: None, Simple (one comparison) or Range
 * (a lower and an upper comparison). SetCondition infers the kind from which operators are zero
 * and fills the controls. GetCondition builds a new condition from only the rows for the chosen
 * kind, and OnOK stores it. Both value fields take the source binding point's kind and, when it
 * has one, its range.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using Cantabile.Core;
using static Cantabile.Translation;

namespace Cantabile.Dialogs
{
    class BindingConditionDialog : Dialog
    {
        /// <summary>
        /// Operator set for the Simple kind; it includes None and Equal.
        /// </summary>
        static ComparisonOperator[] AllOperators = new ComparisonOperator[] 
        {
            ComparisonOperator.None,
            ComparisonOperator.Equal,
            ComparisonOperator.LessThan,
            ComparisonOperator.LessThanEqual,
            ComparisonOperator.GreaterThan,
            ComparisonOperator.GreaterThanEqual,
        };

        /// <summary>
        /// Upper-bound operators used by the second row of a range.
        /// </summary>
        static ComparisonOperator[] RangeOperatorsLT = new ComparisonOperator[]
        {
            ComparisonOperator.LessThan,
            ComparisonOperator.LessThanEqual,
        };

        /// <summary>
        /// Lower-bound operators used by the first row in Range mode.
        /// </summary>
        static ComparisonOperator[] RangeOperatorsGT = new ComparisonOperator[]
        {
            ComparisonOperator.GreaterThan,
            ComparisonOperator.GreaterThanEqual,
        };

        Binding _binding;
        BindingValueField _value1;
        ComboBox<ComparisonOperator> _op1;
        BindingValueField _value2;
        ComboBox<ComparisonOperator> _op2;
        RadioButton _kindRadio;
        View _simpleRow, _rangeRow;

        public BindingConditionDialog(Binding binding)
        {
            _binding = binding;
            Title = T("Binding Value Condition");

            // The resolved source binding point decides the value field kind and optional limits.
            var rp = binding.ResolveSourceBindingPoint();

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,

                InitSubViews = new View[]
                {
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Gravity = Gravity.CenterVertical,
                        IsRadioGroup = true,
                        MarginBottom=10,
                        InitSubViews = new View[]
                        {
                            new Label("Condition Kind:"),
                            _kindRadio = new RadioButton("&None") { Changed = () => 
                            {
                                // A zero second value is replaced with the field's maximum, or 0
                                // when there is no maximum, which gives the range's upper bound a
                                // usable start.
                                UpdateComparisonType();
                                if (_value2.Value == 0)
                                    _value2.Value = _value2.MaxValue.GetValueOrDefault();
                            }},
                            new RadioButton("&Simple"),
                            new RadioButton("&Range"),
                        }
                    },

                    _simpleRow = new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Gravity = Gravity.CenterVertical,
                        Gone = true,

                        InitSubViews = new View[]
                        {
                            new TextView("True when value is:")
                            {
                                Width = 120
                            },

                            _op1 = new ComboBox<ComparisonOperator>()
                            {
                                FormatItem = ValueCondition.FormatOperatorLong,
                                Width = 160,
                                LoadItems = RangeOperatorsGT
                            },

                            _value1 = new BindingValueField()
                            {
                                Kind = rp.Kind,
                                Width = 80,
                            },
                        },
                    },

                    _rangeRow = new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Gravity = Gravity.CenterVertical,
                        Gone = true,

                        InitSubViews = new View[]
                        {
                            new TextView("And when value is:")
                            {
                                Width = 120
                            },

                            _op2 = new ComboBox<ComparisonOperator>()
                            {
                                FormatItem = ValueCondition.FormatOperatorLong,
                                Width = 160,
                                LoadItems = RangeOperatorsLT
                            },

                            _value2 = new BindingValueField()
                            {
                                Kind = rp.Kind,
                                Width = 80,
                            },
                        },
                    },

                    new OKCancelButtons(Orientation.Horizontal),
                }
            };

            // Limits are applied only when the source point reports a range; otherwise the fields
            // keep their defaults.
            if (rp.HasRange)
            {
                _value1.MinValue = rp.RangeMin;
                _value1.MaxValue = rp.RangeMax;
                _value2.MinValue = rp.RangeMin;
                _value2.MaxValue = rp.RangeMax;
            }
            SetCondition(_binding.Condition);
        }

        void SetCondition(ValueCondition condition)
        {
            // The kind is inferred from zero operators: op1 zero means None, op2 zero means
            // Simple, and both set means Range, for example GreaterThan with LessThan.
            if (condition.op1 == 0)
                _kindRadio.SelectedIndex = 0;
            else if (condition.op2 == 0)
                _kindRadio.SelectedIndex = 1;
            else
                _kindRadio.SelectedIndex = 2;
            // The rows and the operator set must match the kind before op1 is selected, for
            // example Equal only exists in the Simple set.
            UpdateComparisonType();

            _value1.Value = condition.operand1;
            _value2.Value = condition.operand2;
            _op1.SelectedItem = condition.op1;
            _op2.SelectedItem = condition.op2;
        }

        ValueCondition GetCondition()
        {
            ValueCondition condition = new ValueCondition();
            // Operators and operands of hidden rows stay at their defaults, so the stored
            // condition reads back as the same kind.
            if (_kindRadio.SelectedIndex != 0)
            {
                condition.op1 = _op1.SelectedItem;
                condition.operand1 = _value1.Value;
            }
            if (_kindRadio.SelectedIndex == 2)
            {

                condition.op2 = _op2.SelectedItem;
                condition.operand2 = _value2.Value;
            }
            return condition;
        }

        void UpdateComparisonType()
        {
            _simpleRow.Gone = _kindRadio.SelectedIndex == 0;
            _rangeRow.Gone = !(_kindRadio.SelectedIndex == 2);

            // Reloading items can drop the selection, so the previous operator is reapplied. When
            // it is not in the new set, such as Equal after switching to Range, the index falls
            // back to the first item.
            var op = _op1.SelectedItem;
            _op1.LoadItems = _kindRadio.SelectedIndex == 1 ? AllOperators : RangeOperatorsGT;
            _op1.SelectedItem = op;


            if (_op1.SelectedIndex < 0)
                _op1.SelectedIndex = 0;
            if (_op2.SelectedIndex < 0)
                _op2.SelectedIndex = 0;
        }

        protected override void OnOK()
        {
            _binding.Condition = GetCondition();
            base.OnOK();
        }
    }

}
