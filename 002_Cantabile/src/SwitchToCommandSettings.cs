/*
 * Settings for a binding point with a switch-to-command mode and two repeat delays as editable,
 * JSON-serialized properties. The three values live in a CommandArgs value, held next to a
 * CommandHandle built from it. Each setter edits that value and calls Complete. OnConnected hands
 * the current value to the handle, and CreateHandle returns that same handle. Editor support comes
 * from LookupValue, which supplies the mode list and the delay range, and from DisplayProperty,
 * which shows the delays only in the repeat modes.
 */
using System.Collections.Generic;
using Topten.JsonKit;
using Cantabile.Core;

[DualName("switchToCommand", "Switch to Command")]
internal sealed partial class SwitchToCommandSettings : BindingPointBase, IValueLookup, ISwitchModeHolder, FilterHost
{
    CommandHandle.CommandArgs data;
    CommandHandle settings;

    /// <summary>
    /// The delays default to 500 for the initial delay and 30 between repeats, in milliseconds per
    /// the property labels. The handle is built only after both are set.
    /// </summary>
    public SwitchToCommandSettings()
    {
        data.repeatTimeA = 500;
        data.repeatTimeB = 30;
        settings = new CommandHandle(data);
    }

    protected override void OnConnected()
    {
        // Pushes the current data to the handle before the base connects, so the handle holds any
        // edits made since construction.
        settings.SetValue(data);
        base.OnConnected();
    }

    protected override NativeValueControl CreateHandle()
    {
        return settings;
    }

    /// <summary>
    /// Returns null for every other property name.
    /// </summary>
    object IValueLookup.LookupValue(string propertyName)
    {
        if (propertyName == Strings.CoreModel.References.SwitchToCommand)
            return new SwitchModeProvider(this);

        if (propertyName == Strings.CoreModel.References.RepeatTimeA
            || propertyName == Strings.CoreModel.References.RepeatTimeB)
            return new RepeatParameterSpec();

        return null;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so any property other than the two delays is always shown.
    /// The delays show only in RepeatWhileTrue or RepeatWhileFalse mode.
    /// </summary>
    bool FilterHost.DisplayProperty(string name)
    {
        return name != Strings.CoreModel.References.RepeatTimeA && name != Strings.CoreModel.References.RepeatTimeB
            || Mode == SwitchToCommandMode.RepeatWhileTrue
            || Mode == SwitchToCommandMode.RepeatWhileFalse;
    }

    [Json("mode")]
    [SourceLine("Invoke", 82, Scope = ParameterEditorKind.Popup)]
    public SwitchToCommandMode Mode
    {
        get { return data.mode; }
        set { data.mode = value; Complete(); }
    }

    [Json("repeatTimeA")]
    [SourceLine("Initial Delay (ms)", 94, Scope = ParameterEditorKind.Numeric)]
    public double RepeatTimeA
    {
        get { return data.repeatTimeA; }
        // The double from the numeric editor is truncated, so 250.7 stores 250.
        // RepeatParameterSpec offers the editor an integer range of 10 to 60000, but this setter
        // itself applies no limit.
        set { data.repeatTimeA = (int)value; Complete(); }
    }

    [Json("repeatTimeB")]
    [SourceLine("Repeat Delay (ms)", 106, Scope = ParameterEditorKind.Numeric)]
    public double RepeatTimeB
    {
        get { return data.repeatTimeB; }
        set { data.repeatTimeB = (int)value; Complete(); }
    }

    public override string GetName()
    {
        return CommandHandle.GetModeDisplayName(Mode);
    }

    /// <summary>
    /// A command cannot be turned back into a switch, so there is no reverse mapping.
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
        // Falls back to 0 when no preset is returned.
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    internal sealed class SwitchModeProvider : IKeyedItems
    {
        public SwitchModeProvider(ISwitchModeHolder owner)
        {
            _owner = owner;
        }

        ISwitchModeHolder _owner;

        /// <summary>
        /// Lists these seven modes in a fixed order for the mode popup; GetItemKey shows each one
        /// by its CommandHandle display name.
        /// </summary>
        IEnumerable<object> IKeyedItems.GetItems()
        {
            yield return SwitchToCommandMode.IfTrue;
            yield return SwitchToCommandMode.IfFalse;
            yield return SwitchToCommandMode.OnTrueEdge;
            yield return SwitchToCommandMode.OnFalseEdge;
            yield return SwitchToCommandMode.OnEdge;
            yield return SwitchToCommandMode.RepeatWhileTrue;
            yield return SwitchToCommandMode.RepeatWhileFalse;
        }

        string IKeyedItems.GetItemKey(object item)
        {
            return CommandHandle.GetModeDisplayName((SwitchToCommandMode)item);
        }
    }

    private sealed class RepeatParameterSpec : IAudioHost
    {
        ParameterValueType IAudioHost.GetValueType()
        {
            return ParameterValueType.Integer;
        }

        Range2 IAudioHost.GetRoute()
        {
            return new Range2(10, 60000);
        }
    }
}

/// <summary>
/// Passes a name obtained from StringDecoder to LookupNameAttribute.
/// </summary>
internal sealed class SwitchToCommandDescriptor : LookupNameAttribute
{
    public SwitchToCommandDescriptor() : base(StringDecoder.GetString(1409886884))
    {
    }
}
