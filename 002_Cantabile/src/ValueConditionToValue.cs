using System;
using System.Collections.Generic;
using Topten.JsonKit;
using Cantabile.Core;

[DualName("valueConditionToValue", "Value Condition")]
internal sealed partial class ValueConditionToValue : ComparisonConditionBase
{
    SessionHandle.ConditionArgs _processor;
    SessionHandle _base;

    /// <summary>
    /// New instances start edge-sensitive with the previous state taken as false. The mode is set
    /// before the SessionHandle is built around the processor.
    /// </summary>
    public ValueConditionToValue()
    {
        _processor.EdgeSensitive = EdgeSensitiveMode.YesAssumeWasFalse;
        _base = new SessionHandle(_processor);
    }

    /// <summary>
    /// The four condition parameters must be on the processor before SetValue is called, or the
    /// handle is given stale values. The base connect step runs last.
    /// </summary>
    protected override void OnConnected()
    {
        _processor.Param1 = GetCondition().FirstOperator;
        _processor.Param2 = GetCondition().FirstOperand;
        _processor.Param3 = GetCondition().SecondOperator;
        _processor.Param4 = GetCondition().SecondOperand;
        _base.SetValue(_processor);
        base.OnConnected();
    }

    protected override NativeValueControl CreateHandle()
    {
        return _base;
    }

    public override object LookupValue(string key)
    {
        // Both changedTo keys resolve to the node's value type, or null when there is no node.
        if (key == "param1.changedTo" || key == "param2.changedTo")
            return GetSink()?.GetTarget()?.GetValueType();
        if (key == StringDecoder.GetString(1410065325))
            return new EnumLabelProvider(this);
        return base.LookupValue(key);
    }

    [Json("offValue"), SourceLine("False Value", 50, Scope = ParameterEditorKind.Numeric)]
    public double OffValue { get => _processor.OffValue; set { _processor.OffValue = value; Complete(); } }

    [Json("onValue"), SourceLine("True Value", 61, Scope = ParameterEditorKind.Numeric)]
    public double OnValue { get => _processor.OnValue; set { _processor.OnValue = value; Complete(); } }

    [Json("edgeSensitive"), SourceLine("Edge Sensitive", 72, Scope = ParameterEditorKind.Popup)]
    public EdgeSensitiveMode EdgeSensitive { get => _processor.EdgeSensitive; set { _processor.EdgeSensitive = value; Complete(); } }

    public override string GetName()
    {
        // With no target, valueType falls back to the default for its type, and textProperty is
        // null for formatting both outputs.
        var resultValueType = GetSink()?.GetTarget()?.GetValueType();
        var valueType = resultValueType.GetValueOrDefault();
        var textProperty = GetSink()?.GetTarget() as ITextProperty;
        return string.Format(Localizer.Translate(StringDecoder.GetString(1410065345), null),
            GetDisplayText(),
            ParameterValueConverter.FormatValueWithBank(OffValue, valueType, textProperty),
            ParameterValueConverter.FormatValueWithBank(OnValue, valueType, textProperty));
    }

    /// <summary>
    /// Items come out in a fixed order. GetItemKey throws for any mode not in its switch, so adding
    /// an edge mode means updating both lists.
    /// </summary>
    private sealed class EnumLabelProvider : IKeyedItems
    {
        ValueConditionToValue _module;

        public EnumLabelProvider(ValueConditionToValue template)
        {
            _module = template;
        }

        IEnumerable<object> IKeyedItems.GetItems()
        {
            yield return EdgeSensitiveMode.No;
            yield return EdgeSensitiveMode.YesAssumeChanged;
            yield return EdgeSensitiveMode.YesAssumeUnchanged;
            yield return EdgeSensitiveMode.YesAssumeWasFalse;
            yield return EdgeSensitiveMode.YesAssumeWasTrue;
        }

        string IKeyedItems.GetItemKey(object o)
        {
            switch ((EdgeSensitiveMode)o)
            {
                case EdgeSensitiveMode.No: return Localizer.Translate(StringDecoder.GetString(1410065207), null);
                case EdgeSensitiveMode.YesAssumeChanged: return Localizer.Translate(StringDecoder.GetString(1410065214), null);
                case EdgeSensitiveMode.YesAssumeUnchanged: return Localizer.Translate(StringDecoder.GetString(1410065243), null);
                case EdgeSensitiveMode.YesAssumeWasFalse: return Localizer.Translate(StringDecoder.GetString(1410065270), null);
                case EdgeSensitiveMode.YesAssumeWasTrue: return Localizer.Translate(StringDecoder.GetString(1410065297), null);
                default: throw new ArgumentOutOfRangeException(nameof(o));
            }
        }
    }
}
