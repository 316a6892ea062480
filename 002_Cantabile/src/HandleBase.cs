using System.IO;

internal sealed partial class ControlHandle : HandleBase<ControlHandle.ControlArgs>
{
    /// <summary>
    /// Each handle creates its native object first, passing a zero pointer, and only then applies
    /// its arguments through SetValue, so the arguments always reach an object that already
    /// exists.
    /// </summary>
    public ControlHandle(ControlHandle.ControlArgs args) : base(NativeObjects.Create(NativeObjectType.Control, System.IntPtr.Zero))

    {
        SetValue(args);
    }

    /// <summary>
    /// The value-to-switch settings (SettingsPanel): the condition's two operators and operands,
    /// and whether the switch is inverted.
    /// </summary>
    internal struct ControlArgs
    {
        public Cantabile.Core.ComparisonOperator Mode;
        public double Parameter1;
        public Cantabile.Core.ComparisonOperator Parameter2;
        public double Parameter3;
        public bool Inverted;
    }
}

internal sealed partial class ClipHandle : HandleBase<ClipHandle.ClipArgs>
{
    public ClipHandle(ClipHandle.ClipArgs args) : base(NativeObjects.Create(NativeObjectType.Clip, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// No caller sets any of its settings.
    /// </summary>
    internal struct ClipArgs
    {
    }
}

internal sealed partial class FilterHandle : HandleBase<FilterHandle.FilterArgs>
{
    public FilterHandle(FilterHandle.FilterArgs args) : base(NativeObjects.Create(NativeObjectType.Filter, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// No caller sets any of its settings.
    /// </summary>
    internal struct FilterArgs
    {
    }
}

internal sealed partial class TrackHandle : HandleBase<TrackHandle.TrackArgs>
{
    public TrackHandle(TrackHandle.TrackArgs args) : base(NativeObjects.Create(NativeObjectType.Track, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// No caller sets any of its settings.
    /// </summary>
    internal struct TrackArgs
    {
    }
}

internal sealed partial class ModuleHandle : HandleBase<ModuleHandle.ModuleArgs>
{
    public ModuleHandle(ModuleHandle.ModuleArgs args) : base(NativeObjects.Create(NativeObjectType.Module, System.IntPtr.Zero))

    {
        SetValue(args);
    }

    /// <summary>
    /// No caller sets any of its settings.
    /// </summary>
    internal struct ModuleArgs
    {
    }
}

internal sealed partial class PluginHandle : HandleBase<PluginHandle.PluginArgs>
{
    public PluginHandle(PluginHandle.PluginArgs args) : base(NativeObjects.Create(NativeObjectType.Plugin, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// No caller sets any of its settings.
    /// </summary>
    internal struct PluginArgs
    {
    }
}

internal sealed partial class ViewHandle : HandleBase<ViewHandle.ViewArgs>
{
    public ViewHandle(ViewHandle.ViewArgs args) : base(NativeObjects.Create(NativeObjectType.View, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// The command-to-switch settings (Action_CommandToSwitch): what the command does to the switch.
    /// </summary>
    internal struct ViewArgs
    {
        public Cantabile.LatchMode Mode;
    }
}

internal sealed partial class ClockHandle : HandleBase<ClockHandle.ClockArgs>
{
    public ClockHandle(ClockHandle.ClockArgs args) : base(NativeObjects.Create(NativeObjectType.Clock, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// The relative index encoder's settings (RelativeIndexEncoder): encoding, scaling and whether
    /// the source sends 14-bit values.
    /// </summary>
    internal struct ClockArgs
    {
        public RelativeEncodingMode Mode;
        public double Scaling;
        public bool IsHighResolution;
    }
}

/// <summary>
/// Shared base for the handles that take a raw native pointer; it only forwards that pointer to
/// NativeHandleBase.
/// </summary>
internal class HandleBase<T0>: NativeHandleBase<T0> where T0 : struct
{
	public
	HandleBase(nint pointer) : base(pointer)
	{
	}
}

internal sealed partial class MixerHandle : NativeHandleBase<MixerHandle.MixerArgs>
{
    /// <summary>
    /// Derives from NativeHandleBase directly rather than HandleBase, yet follows the same
    /// create-then-initialize order as the other handles.
    /// </summary>
    public MixerHandle(MixerHandle.MixerArgs args) : base(NativeObjects.Create(NativeObjectType.Mixer, System.IntPtr.Zero))

    {
        SetValue(args);
    }

    /// <summary>
    /// No caller sets any of its settings.
    /// </summary>
    internal struct MixerArgs
    {
    }
}

internal sealed partial class ScriptHandle : HandleBase<ScriptHandle.ScriptArgs>
{
    public ScriptHandle(ScriptHandle.ScriptArgs args) : base(NativeObjects.Create(NativeObjectType.Script, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// No caller sets any of its settings.
    /// </summary>
    internal struct ScriptArgs
    {
    }
}

internal sealed partial class SurfaceHandle : HandleBase<SurfaceHandle.SurfaceArgs>
{
    public SurfaceHandle(SurfaceHandle.SurfaceArgs args) : base(NativeObjects.Create(NativeObjectType.Surface, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// No caller sets any of its settings.
    /// </summary>
    internal struct SurfaceArgs
    {
    }
}

internal sealed partial class TimerHandle : HandleBase<TimerHandle.TimerArgs>
{
    public TimerHandle(TimerHandle.TimerArgs args) : base(NativeObjects.Create(NativeObjectType.Timer, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// The switch-to-value settings (SwitchToValueAction): the values sent for off and on.
    /// </summary>
    internal struct TimerArgs
    {
        public double OffValue;
        public double OnValue;
    }
}

internal sealed partial class WindowHandle : HandleBase<WindowHandle.WindowArgs>
{
    public WindowHandle(WindowHandle.WindowArgs args) : base(NativeObjects.Create(NativeObjectType.Window, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// The relative value encoder's settings (RelativeValueEncoder): encoding, scaling, target
    /// range, 14-bit source, stepped target and the target's gain table.
    /// </summary>
    internal struct WindowArgs
    {
        public RelativeEncodingMode EncodingMode;
        public double RelativeScaling;
        public double MinimumValue;
        public double MaximumValue;
        public bool SignedInteger;
        public bool ConvertToRelative;
        public System.IntPtr ValueType;
    }
}

internal sealed partial class CommandHandle : HandleBase<CommandHandle.CommandArgs>
{
    public CommandHandle(CommandHandle.CommandArgs args) : base(NativeObjects.Create(NativeObjectType.Command, System.IntPtr.Zero))
    {
        SetValue(args);
    }

    /// <summary>
    /// The switch-to-command settings (SwitchToCommandSettings): the invoke mode and the two repeat
    /// delays in ms.
    /// </summary>
    internal struct CommandArgs
    {
        public Cantabile.Core.SwitchToCommandMode mode;
        public int repeatTimeA;
        public int repeatTimeB;
    }
	
	/// <summary>
	/// Maps each switch-to-command mode to its localized label; any value not listed, including an
	/// undefined cast, falls through to the shared fallback string.
	/// </summary>
	public static string GetModeDisplayName(Cantabile.Core.SwitchToCommandMode mode)
	{
		switch (mode)
		{
			case Cantabile.Core.SwitchToCommandMode.IfTrue:
				// The null-forgiving operator asserts Translate returns a string here; a null
				// result would reach callers unchecked.
				return Localizer.Translate(StringTable.Get(983844662), null)!;
			case Cantabile.Core.SwitchToCommandMode.IfFalse:
				return Localizer.Translate(StringTable.Get(983844676), null)!;
			case Cantabile.Core.SwitchToCommandMode.OnTrueEdge:
				return Localizer.Translate(StringTable.Get(983844693), null)!;
			case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:
				return Localizer.Translate(StringTable.Get(983844710), null)!;
			case Cantabile.Core.SwitchToCommandMode.OnEdge:
				return Localizer.Translate(StringTable.Get(983844722), null)!;
			case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:
				return Localizer.Translate(StringTable.Get(983842969), null)!;
			case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:
				return Localizer.Translate(StringTable.Get(983842977), null)!;
		}

		// Same fallback entry as GetModeDescription, so an unknown mode gets one identical text
		// for both label and description.
		return Localizer.Translate(StringTable.Get(983881452), null)!;
	}

	/// <summary>
	/// Gives the longer localized explanation for each mode; keep its cases in step with
	/// GetModeDisplayName when a mode is added.
	/// </summary>
	public static string GetModeDescription(Cantabile.Core.SwitchToCommandMode mode)
	{
		switch (mode)
		{
			case Cantabile.Core.SwitchToCommandMode.IfTrue:
				return Localizer.Translate(StringTable.Get(983843016), null)!;
			case Cantabile.Core.SwitchToCommandMode.IfFalse:
				return Localizer.Translate(StringTable.Get(983843011), null)!;
			case Cantabile.Core.SwitchToCommandMode.OnTrueEdge:
				return Localizer.Translate(StringTable.Get(983843028), null)!;
			case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:
				return Localizer.Translate(StringTable.Get(983843055), null)!;
			case Cantabile.Core.SwitchToCommandMode.OnEdge:
				return Localizer.Translate(StringTable.Get(983843040), null)!;
			case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:
				return Localizer.Translate(StringTable.Get(983843056), null)!;	
			case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:
				return Localizer.Translate(StringTable.Get(983842845), null)!;
		}

		return Localizer.Translate(StringTable.Get(983881452), null)!;
	}
}
