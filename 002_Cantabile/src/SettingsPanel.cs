/*
 * Implements a comparison condition whose settings live in a ControlArgs value shared with a
 * ControlHandle. On connection the condition's operators and operands are copied into it and
 * pushed to the handle. CreateHandle returns that handle, and setting Inverted updates the
 * settings and calls Complete.
 */
using System;
using Cantabile;
using Cantabile.Core;
using Topten.JsonKit;

[DualName("valueToSwitch", "Value to Switch")]
internal sealed partial class SettingsPanel : ComparisonConditionBase
{
    ControlHandle.ControlArgs Settings;
    ControlHandle appProcessor;

    public SettingsPanel() 
    {
        appProcessor = new ControlHandle(Settings);
    }

    protected override void OnConnected()
    {
        // Mode takes the first operator, Parameter1 the first operand, Parameter2 the second
        // operator and Parameter3 the second operand.
        Settings.Mode = GetCondition().FirstOperator;
        Settings.Parameter1 = GetCondition().FirstOperand;
        Settings.Parameter2 = GetCondition().SecondOperator;
        Settings.Parameter3 = GetCondition().SecondOperand;
        // The handle receives the settings only after all four fields are filled, and before
        // base.OnConnected runs.
        appProcessor.SetValue(Settings);
        base.OnConnected();
    }

    protected override NativeValueControl CreateHandle()
    {
        return appProcessor;
    }

    public override string GetName()
    {
        // When inverted, the display text is placed into the inverted-toggle format resource;
        // otherwise it is returned as is.
        if (Inverted)
            return string.Format(Resources.BindingTypes.SuggDescription_ToggleInverted, GetDisplayText());
        else
            return GetDisplayText();
    }

    /// <summary>
    /// A comparison cannot be run backwards, so there is no reverse mapping.
    /// </summary>
    public override IPluginSlot GetParent()
    {
        return null;
    }
    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        // Returns 0 when there is no preset.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    [Json("inverted")]
    [SourceLine("Inverted", 47, Scope = ParameterEditorKind.Boolean)]
    public bool Inverted
    {
        get { return Settings.Inverted; }
        set 
        { 
            Settings.Inverted = value;
            // Each assignment calls Complete, even when the value does not change.
            Complete();
        }
    }
}
