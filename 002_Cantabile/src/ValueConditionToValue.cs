using System;
using System.Collections.Generic;
using Topten.JsonKit;
using Cantabile.Core;

[DualName("valueConditionToValue", "Value Condition")]
internal sealed partial class ValueConditionToValue : ComparisonConditionBase
{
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
    /// The four condition parameters must be on the processor before Modified is called, or the
    /// handle is notified with stale values. The base push runs last.
    /// </summary>
    protected override void PushSettings()
    {
        _processor.Param1 = GetCondition().Param1;
        _processor.Param2 = GetCondition().Param2;
        _processor.Param3 = GetCondition().Param3;
        _processor.Param4 = GetCondition().Param4;
        _base.Modified(_processor);
        base.PushSettings();
    }

    protected override NativeValueControl GetProcessor()
    {
        return _base;
    }

    public override object LookupValue(string key)
    {
        // Both changedTo keys resolve to the node's value type, or null when there is no node.
        if (key == "param1.changedTo" || key == "param2.changedTo")
            return GetNode()?.ValueType;
        if (key == StringDecoder.GetString(1410065325))
            return new EnumLabelProvider(this);
        return base.LookupValue(key);
    }

    [Json("offValue"), SourceLine("False Value", 50, Scope = ParameterEditorKind.Numeric)]
    public double OffValue { get => _processor.OffValue; set { _processor.OffValue = value; RaisePropertyChanged(); } }

    [Json("onValue"), SourceLine("True Value", 61, Scope = ParameterEditorKind.Numeric)]
    public double OnValue { get => _processor.OnValue; set { _processor.OnValue = value; RaisePropertyChanged(); } }

    [Json("edgeSensitive"), SourceLine("Edge Sensitive", 72, Scope = ParameterEditorKind.Popup)]
    public EdgeSensitiveMode EdgeSensitive { get => _processor.EdgeSensitive; set { _processor.EdgeSensitive = value; RaisePropertyChanged(); } }

    public override string Description
    {
        get
        {
            // With no node, valueType falls back to the default for its type, and textProperty is
            // null for formatting both outputs.
            var resultValueType = GetNode()?.ValueType?.Type;
            var valueType = resultValueType.GetValueOrDefault();
            var textProperty = GetNode()?.ValueType as ITextProperty;
            return string.Format(Localizer.Translate(StringDecoder.GetString(1410065345), null),
                GetDisplayText(),
                ParameterValueConverter.FormatValueWithBank(OffValue, valueType, textProperty),
                ParameterValueConverter.FormatValueWithBank(OnValue, valueType, textProperty));
        }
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
