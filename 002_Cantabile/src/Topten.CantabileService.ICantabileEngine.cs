/*
 * Wraps each kind of native engine object in a managed class built from a typed args struct. Each
 * constructor asks NativeLibrary.CreateObject for a fresh object of its own NativeObjectKind,
 * always passing 0 as the second argument. It hands the resulting handle to the base class, then
 * calls ApplyArgs with the supplied struct. Because of that order, the args are always applied to
 * an object that already exists. NativeSwitch also turns switch command modes into localized label
 * and tooltip text. NativeHandle<T2> is the shared intermediate base for most wrappers.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

internal sealed class NativeSession : NativeHandle<NativeSession.SessionArgs> {
    /// <summary>
    /// The base constructor runs before this body, so the handle is stored before ApplyArgs uses
    /// it. Every wrapper below relies on the same ordering.
    /// </summary>
    public NativeSession(NativeSession.SessionArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Session, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeStream : NativeHandle<NativeStream.StreamArgs> {
    public NativeStream(NativeStream.StreamArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Stream, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeDevice : NativeHandle<NativeDevice.DeviceArgs> 
{
    public NativeDevice(NativeDevice.DeviceArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Device, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativePlugin : NativeHandle<NativePlugin.PluginArgs> {
    public NativePlugin(NativePlugin.PluginArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Plugin, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeTrack : NativeHandle<NativeTrack.TrackArgs> {
    public NativeTrack(NativeTrack.TrackArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Track, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeBus : NativeHandle<NativeBus.BusArgs> {
    public NativeBus(NativeBus.BusArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Bus, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeClip : NativeHandle<NativeClip.ClipArgs> {
    public NativeClip(NativeClip.ClipArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Clip, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeMeter : NativeHandle<NativeMeter.MeterArgs> {
    public NativeMeter(NativeMeter.MeterArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Meter, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeMixer : NativeHandle<NativeMixer.MixerArgs> {
    public NativeMixer(NativeMixer.MixerArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Mixer, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeRouter : NativeHandle<NativeRouter.RouterArgs> {
    public NativeRouter(NativeRouter.RouterArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Router, 0)) {
        ApplyArgs(args);
    }
}

/// <summary>
/// This wrapper derives from NativeObjectBase directly instead of through NativeHandle.
/// NativeHandle only forwards the handle, so construction still follows the same create-then-apply
/// sequence.
/// </summary>
internal sealed class NativeProcessor : NativeObjectBase<NativeProcessor.ProcessorArgs> {
    public NativeProcessor(NativeProcessor.ProcessorArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Processor, 0)) {
        ApplyArgs(args);
    }
}

internal sealed class NativeSwitch : NativeHandle<NativeSwitch.SwitchArgs>
{
    public NativeSwitch(NativeSwitch.SwitchArgs args) : base(NativeLibrary.CreateObject(NativeObjectKind.Switch, 0)) {
        ApplyArgs(args);
    }

    /// <summary>
    /// Each mode resolves a numeric string id and passes the result to
    /// LocalizationService.Translate with null as the second argument. Any value other than the
    /// seven listed modes, including a later addition to the enum, falls through to the default
    /// label.
    /// </summary>
    public static string ModeLabel(Cantabile.Core.SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case Cantabile.Core.SwitchToCommandMode.IfTrue:
                return LocalizationService.Translate(StringResolver.Resolve(729167694), null);
            case Cantabile.Core.SwitchToCommandMode.IfFalse:
                return LocalizationService.Translate(StringResolver.Resolve(729167736), null);
            case Cantabile.Core.SwitchToCommandMode.OnTrueEdge:
                return LocalizationService.Translate(StringResolver.Resolve(729167721), null);
            case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:
                return LocalizationService.Translate(StringResolver.Resolve(729167006), null);
            case Cantabile.Core.SwitchToCommandMode.OnEdge:
                return LocalizationService.Translate(StringResolver.Resolve(729166978), null);
            case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:
                return LocalizationService.Translate(StringResolver.Resolve(729167029), null);
            case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:
                return LocalizationService.Translate(StringResolver.Resolve(729167069), null);
            default:
                // This fallback id is the same one that ModeTooltip uses, so an unrecognized mode
                // gets identical label and tooltip text.
                return LocalizationService.Translate(StringResolver.Resolve(729194645), null);
        }
    }

    /// <summary>
    /// The cases follow ModeLabel's order, but each mode has its own id, distinct from its label's
    /// id. A new mode needs a case in both methods, or it shows the shared fallback text in both
    /// places.
    /// </summary>
    public static string ModeTooltip(Cantabile.Core.SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case Cantabile.Core.SwitchToCommandMode.IfTrue:
                return LocalizationService.Translate(StringResolver.Resolve(729167044), null);
            case Cantabile.Core.SwitchToCommandMode.IfFalse:
                return LocalizationService.Translate(StringResolver.Resolve(729167091), null);
            case Cantabile.Core.SwitchToCommandMode.OnTrueEdge:
                return LocalizationService.Translate(StringResolver.Resolve(729167080), null);
            case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:
                return LocalizationService.Translate(StringResolver.Resolve(729167079), null);
            case Cantabile.Core.SwitchToCommandMode.OnEdge:
                return LocalizationService.Translate(StringResolver.Resolve(729166876), null);
            case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:
                return LocalizationService.Translate(StringResolver.Resolve(729166860), null);
            case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:
                return LocalizationService.Translate(StringResolver.Resolve(729166897), null);
            default:
                return LocalizationService.Translate(StringResolver.Resolve(729194645), null);
        }
    }
}

/// <summary>
/// This class only passes the handle through to NativeObjectBase. The struct constraint means every
/// args type used with it must be a value type.
/// </summary>
internal class NativeHandle<T2> : NativeObjectBase<T2> where T2 : struct 
{
    public NativeHandle(nint handle) : base(handle) {}
}
