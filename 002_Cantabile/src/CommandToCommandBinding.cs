using System;

/// <summary>
/// Passes what the source sends on to the target unchanged: commands to commands, index and
/// program values to values, and anything to an object target.
/// </summary>
[DualName("commandToCommand", "Command to Command")]
internal sealed class CommandToCommandBinding : BindingPointBase
{
    /// <summary>
    /// Nothing to set, so nothing to describe.
    /// </summary>
    public override string GetName()
    {
        return null;
    }

    /// <summary>
    /// The reverse of a pass-through is a pass-through.
    /// </summary>
    public override IPluginSlot GetParent()
    {
        return new CommandToCommandBinding();
    }

    /// <summary>
    /// The current value is the target's.
    /// </summary>
    public override double GetVolume()
    {
        return ((IPluginSlot)this).GetPreset()?.GetVolume() ?? 0;
    }

    protected override void EmitDoubleCore(bool enabled, double value)
    {
        EmitDouble(enabled, value);
    }

    protected override void EmitObjectCore(bool enabled, object value)
    {
        Emit(enabled, value);
    }
}
