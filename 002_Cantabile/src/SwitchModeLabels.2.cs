/*
 * Binds switch-mode options and maps each SwitchToCommandMode value to a localized name or
 * description. Both maps work the same way: the mode picks a StringTable key, StringTable.Get
 * resolves it, and LocalizedText.Lookup produces the returned string. Unlisted values fall back to
 * one shared key.
 */
#pragma warning disable 1591

using System;

internal sealed partial class SwitchModeLabels : BindingBase<SwitchModeLabels.SwitchModeBinding>
{
	/// <summary>
	/// The base constructor receives the type resolved for SwitchModeLabels, and it runs before
	/// SetOptions is given the value.
	/// </summary>
	public SwitchModeLabels (SwitchModeBinding value) : base (BindingTypeRegistry.Resolve (BindingTypeId.SwitchModeLabels, IntPtr.Zero))
	{
		SetOptions (value);
	}

	/// <summary>
	/// Static, so it needs no instance or options.
	/// </summary>
	public static string GetModeName (Cantabile.Core.SwitchToCommandMode enumValue)
	{
		switch (enumValue) {
		case Cantabile.Core.SwitchToCommandMode.IfTrue:		return LocalizedText.Lookup (StringTable.Get (-2124421722), null);
		case Cantabile.Core.SwitchToCommandMode.IfFalse:		return LocalizedText.Lookup (StringTable.Get (-2124421708), null);
		case Cantabile.Core.SwitchToCommandMode.OnTrueEdge: 	return LocalizedText.Lookup (StringTable.Get (-2124421749), null);
		case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:	return LocalizedText.Lookup (StringTable.Get (-2124421738), null);
		case Cantabile.Core.SwitchToCommandMode.OnEdge:		return LocalizedText.Lookup (StringTable.Get (-2124421790), null);
		case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:	return LocalizedText.Lookup (StringTable.Get (-2124421809), null);
		case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:	return LocalizedText.Lookup (StringTable.Get (-2124421801), null);

		// Values outside the seven listed cases, such as an integer cast to the enum, get the same
		// fallback key GetModeDescription uses.
		default:
			return LocalizedText.Lookup (StringTable.Get (-2124449947), null);
		}
	}

	/// <summary>
	/// Mirrors GetModeName case for case with different keys, so a new enum member needs a case in
	/// both methods or it gets the fallback.
	/// </summary>
	public static string GetModeDescription (Cantabile.Core.SwitchToCommandMode enumValue)
	{
		switch (enumValue) {
		case Cantabile.Core.SwitchToCommandMode.IfTrue:		return LocalizedText.Lookup (StringTable.Get (-2124421832), null);
		case Cantabile.Core.SwitchToCommandMode.IfFalse:		return LocalizedText.Lookup (StringTable.Get (-2124421839), null);
		case Cantabile.Core.SwitchToCommandMode.OnTrueEdge: 	return LocalizedText.Lookup (StringTable.Get (-2124421884), null);
		case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:	return LocalizedText.Lookup (StringTable.Get (-2124421859), null);
		case Cantabile.Core.SwitchToCommandMode.OnEdge:		return LocalizedText.Lookup (StringTable.Get (-2124421872), null);
		case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:	return LocalizedText.Lookup (StringTable.Get (-2124421920), null);
		case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:	return LocalizedText.Lookup (StringTable.Get (-2124421901), null);

		default:
			return LocalizedText.Lookup (StringTable.Get (-2124449947), null);
		}
	}
}
