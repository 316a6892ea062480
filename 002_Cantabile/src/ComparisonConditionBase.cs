/*
 * Holds a serialized condition of up to two comparisons and shows it to a parameter editor as two
 * operator-and-value properties. Each property setter writes into the shared condition and then
 * calls Complete. The editor asks LookupValue for the operator lists, DisplayProperty for whether
 * the second row is shown, and ResolveText for the second row's label. GetDisplayText builds the
 * summary from the same condition, using the host's value type. The nested choice classes reach
 * the host through the owner for value type and route, and fall back to defaults when any link is
 * null.
 */
using System;
using System.Collections.Generic;
using Cantabile.Core;
using Topten.JsonKit;

abstract class ComparisonConditionBase : BindingPointBase, IValueLookup, FilterHost, IStringResolver
{
    /// <summary>
    /// Serialized under the "condition" key. Both editor properties, the display text and
    /// IsConditionMet all read or write this one instance.
    /// </summary>
    [Json("condition")]
    OperandCondition condition;

    // Get the condition
    public OperandCondition GetCondition() => condition;

    protected bool IsConditionMet(double value) => condition.Matches(value);

    [SourceLine("Condition", -500, Scope = ParameterEditorKind.PopupAndValue, Hint = "condition1")]
    public ParameterSnapshot2 FirstCondition
    {
        // Packs the first comparison into a snapshot, with the operator in Value and the operand
        // in Timestamp. IsValid is false when the operator is None, so an unset row reads as
        // invalid.
        get => new ParameterSnapshot2()
        {
            Value = condition.FirstOperator,
            Timestamp = condition.FirstOperand,
            IsValid = condition.FirstOperator != ComparisonOperator.None
        };
        set
        {
            var v = value;
            // Value must hold a ComparisonOperator, as produced by the getter or the choice list.
            // Complete runs only after both the operator and the operand are stored.
            condition.FirstOperator = (ComparisonOperator)v.Value;
            condition.FirstOperand = v.Timestamp;
            Complete();
        }
    }


    [SourceLine("$(condition2label)", -499, Scope = ParameterEditorKind.PopupAndValue, Hint = "condition2")]
    public ParameterSnapshot2 SecondCondition
    {
        get => new ParameterSnapshot2()
        {
            Value = condition.SecondOperator,
            Timestamp = condition.SecondOperand,
            IsValid = condition.SecondOperator != ComparisonOperator.None
        };
        set
        {
            var v = value;
            condition.SecondOperator = (ComparisonOperator)v.Value;
            condition.SecondOperand = v.Timestamp;
            Complete();
        }
    }

    /// <summary>
    /// Only the two operator-list names are known, and any other name throws. Property attributes
    /// that ask for lists must use exactly these strings.
    /// </summary>
    public virtual object LookupValue(string name)
    {
        if (name == "StartTestItems")
        {
            return new FirstOperatorChoices(this);
        }

        if (name == "StartTestItems2")
        {
            return new SecondOperatorChoices(this);
        }

        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns a fixed localized text while the first operator is None. Otherwise it formats the
    /// operands in the host's units and adds the second clause after a separator only when the
    /// second operator is set. With no sink or host, a fixed string is returned instead.
    /// </summary>
    public string GetDisplayText()
    {
        if (condition.FirstOperator == ComparisonOperator.None)
            return Localizer.Localize(StringDecoder.GetString2(1410064892), null);

        var prog = GetSink()?.GetHost();
        if (prog != null)
        {
            var units = prog.GetValueType();

            if (condition.SecondOperator == ComparisonOperator.None)
                return $"{OperandCondition.ToSymbolText(condition.FirstOperator, true)} {ParameterValueConverter.FormatValue(condition.FirstOperand, units)}";
            return $"{OperandCondition.ToSymbolText(condition.FirstOperator, true)} {ParameterValueConverter.FormatValue(condition.FirstOperand, units)}{StringDecoder.GetString2(1410065154)}{OperandCondition.ToSymbolText(condition.SecondOperator, false)} {ParameterValueConverter.FormatValue(condition.SecondOperand, units)}";
        }
        else
        {
            return StringDecoder.GetString2(1410071859);
        }
    }

    /// <summary>
    /// Hides the second operator list until a first operator is chosen. Every other property stays
    /// visible.
    /// </summary>
    public virtual bool DisplayProperty(string name)
    {
        if (name == "StartTestItems2")
            return condition.FirstOperator != ComparisonOperator.None;
        return true;
    }

    string IStringResolver.ResolveText(string name)
    {
        // The second row's label switches between two localized texts according to FirstIsGreater,
        // so it matches the narrowed second list.
        if (name == "birDegree")
        {
            if (!condition.FirstIsGreater())
                return Localizer.Localize(StringDecoder.GetString2(1410065186), null);
            else
                return Localizer.Localize(StringDecoder.GetString2(1410065193), null);
        }
        throw new NotImplementedException();
    }


    sealed class FirstOperatorChoices : IKeyedItems, IAudioHost
    {
        ComparisonConditionBase owner;

        public FirstOperatorChoices(ComparisonConditionBase owner) => this.owner = owner;

        /// <summary>
        /// Passing true selects the symbol form for the first operator. The second list passes
        /// false for the same operators.
        /// </summary>
        public string GetItemKey(object arg) => OperandCondition.ToSymbolText((ComparisonOperator)arg, true);

        public IEnumerable<object> GetItems()
        {
            yield return ComparisonOperator.None;
            yield return ComparisonOperator.NotEqual;
            yield return ComparisonOperator.Equal;
            yield return ComparisonOperator.LessThan;
            yield return ComparisonOperator.LessThanOrEqual;
            yield return ComparisonOperator.GreaterThan;
            yield return ComparisonOperator.GreaterThanOrEqual;
        }

        ParameterValueType IAudioHost.GetValueType()
        {
            // Any null link from owner to host gives the default value type rather than throwing.
            return owner?.GetSink()?.GetHost()?.GetValueType() ?? default;
        }

        Range2 IAudioHost.GetRoute()
        {
            return owner?.GetSink()?.GetHost()?.GetRoute() ?? Range2.Zero;
        }
    }

    sealed class SecondOperatorChoices : IKeyedItems, IAudioHost
    {
        ComparisonConditionBase owner;
        public SecondOperatorChoices(ComparisonConditionBase owner) => this.owner = owner;

        public string GetItemKey(object arg) => OperandCondition.ToSymbolText((ComparisonOperator)arg, false);

        public IEnumerable<object> GetItems()
        {
            yield return ComparisonOperator.None;
            // When FirstIsGreater is true, the second list is cut to None, LessThan and
            // LessThanOrEqual, so the pair can bound a range. Otherwise all seven choices are
            // offered, as in the first list.
            if (owner.condition.FirstIsGreater())
            {
                yield return ComparisonOperator.LessThan;
                yield return ComparisonOperator.LessThanOrEqual;
                yield break;
            }

            yield return ComparisonOperator.NotEqual;
            yield return ComparisonOperator.Equal;
            yield return ComparisonOperator.LessThan;
            yield return ComparisonOperator.LessThanOrEqual;
            yield return ComparisonOperator.GreaterThan;
            yield return ComparisonOperator.GreaterThanOrEqual;
        }

        ParameterValueType IAudioHost.GetValueType() => owner?.GetSink()?.GetHost()?.GetValueType() ?? default;
        Range2 IAudioHost.GetRoute() => owner?.GetSink()?.GetHost()?.GetRoute() ?? Range2.Zero;
    }


}
