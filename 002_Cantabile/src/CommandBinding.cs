/*
 * Builds a command binding from its options; the base gets the resolved binding type before
 * SetOptions runs.
 */
#pragma warning disable 1591

using System;

internal sealed partial class CommandBinding : BindingBase<CommandBinding.CommandBindingOptions>
{
	public CommandBinding (CommandBindingOptions value) : base (BindingTypeRegistry.Resolve (BindingTypeId.CommandBinding, IntPtr.Zero))
	{
		SetOptions (value);
	}
}
