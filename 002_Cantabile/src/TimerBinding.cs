/*
 * Builds a timer binding: the base gets the resolved TimerBinding type, then SetOptions receives
 * the options.
 */
#pragma warning disable 1591

using System;

internal sealed partial class TimerBinding : BindingBase<TimerBinding.TimerBindingOptions>
{
	public TimerBinding (TimerBindingOptions value) : base (BindingTypeRegistry.Resolve (BindingTypeId.TimerBinding, IntPtr.Zero))
	{
		SetOptions (value);
	}
}
