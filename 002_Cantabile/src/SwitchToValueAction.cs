/*
 * Binding point that switches a target between an off value and an on value. Both values live in
 * valueData, which is given to a TimerHandle that CreateHandle also returns as the native control.
 * Setting either value updates valueData and calls Complete. OnConnected pushes valueData to the
 * binding again before the base connection logic runs.
 */
using System.Collections.Generic;
using Topten.JsonKit;

[DualName("switchToValue", "Switch to Value")]
internal sealed partial class SwitchToValueAction : BindingPointBase
{
    TimerHandle.TimerArgs valueData;
    TimerHandle valueBinding;

    public SwitchToValueAction()
    {
        valueBinding = new TimerHandle(valueData);
    }

    protected override void OnConnected()
    {
        // Pushed before base.OnConnected so that the handle holds the current off and on values
        // when the connection continues.
        valueBinding.SetValue(valueData);
        base.OnConnected();
    }

    protected override NativeValueControl CreateHandle()
    {
        return valueBinding;
    }

    [Json("offValue")]
    [SourceLine("Off Value", 47, Scope = ParameterEditorKind.Numeric)]
    public double OffValue
    {
        get
        {
            return valueData.OffValue;
        }
        set
        {
            valueData.OffValue = value;
            Complete();
        }
    }

    [Json("onValue")]
    [SourceLine("On Value", 61, Scope = ParameterEditorKind.Numeric)]
    public double OnValue
    {
        get
        {
            return valueData.OnValue;
        }
        set
        {
            valueData.OnValue = value;
            Complete();
        }
    }

    public override IPluginSlot GetParent()
    {
        return null;
    }

    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        // Comes from the preset reached through the IPluginSlot view of this object, and is 0 when
        // there is no preset.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    public override string GetName()
    {
        ParameterValueType? valueType = GetSink()?.GetTarget()?.GetValueType();
        // With no sink or no target, the type falls back to the enum's default value.
        ParameterValueType type = valueType.GetValueOrDefault();
        ITextProperty textProperty = GetSink()?.GetTarget() as ITextProperty;
        // The off value fills the first placeholder of the translated format string and the on
        // value fills the second.
        return string.Format(Localizer.Translate(StringDecoder.GetString(1410064571), null),
            ParameterValueConverter.FormatValueWithBank(OffValue, type, textProperty),
            ParameterValueConverter.FormatValueWithBank(OnValue, type, textProperty));
    }
}
