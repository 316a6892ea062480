/*
 * Wraps native objects in managed node classes: each constructor asks NativeFactory for a new
 * native object of its own type with a zero pointer argument, hands the returned handle to the
 * base class, and then applies the given data through SetData. NativeWrapper adds nothing over
 * NativeHandleBase but its handle constructor, and ParameterNode derives from NativeHandleBase
 * directly. SwitchCommandNode also maps each switch mode to a resource key and returns the
 * localized label or tooltip for it.
 */
using System;
using Cantabile.Core;

/// <summary>
/// The unmanaged constraint limits T to types with no managed references at any depth.
/// </summary>
internal class NativeWrapper<T> : NativeHandleBase<T> where T : unmanaged
{
    public NativeWrapper(nint handle) : base(handle)
    {
    }
}

internal sealed partial class PluginSlotNode : NativeWrapper<PluginSlotNode.PluginSlotData>
{
    /// <summary>
    /// The base constructor runs first, so the handle is already set when SetData runs.
    /// </summary>
    public PluginSlotNode(PluginSlotData data)
        : base(NativeFactory.Create(NativeObjectType.PluginSlot, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class AudioClipNode : NativeWrapper<AudioClipNode.AudioClipData>
{
    public AudioClipNode(AudioClipData data)
        : base(NativeFactory.Create(NativeObjectType.AudioClip, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class MidiPortNode : NativeWrapper<MidiPortNode.MidiPortData>
{
    public MidiPortNode(MidiPortData data)
        : base(NativeFactory.Create(NativeObjectType.MidiPort, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class SceneNode : NativeWrapper<SceneNode.SceneData>
{
    public SceneNode(SceneData data)
        : base(NativeFactory.Create(NativeObjectType.Scene, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class TrackNode : NativeWrapper<TrackNode.TrackData>
{
    public TrackNode(TrackData data)
        : base(NativeFactory.Create(NativeObjectType.Track, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class MarkerNode : NativeWrapper<MarkerNode.MarkerData>
{
    public MarkerNode(MarkerData data)
        : base(NativeFactory.Create(NativeObjectType.Marker, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class LoopNode : NativeWrapper<LoopNode.LoopData>
{
    public LoopNode(LoopData data)
        : base(NativeFactory.Create(NativeObjectType.Loop, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class SwitchCommandNode : NativeWrapper<SwitchCommandNode.SwitchCommandData>
{
    public SwitchCommandNode(SwitchCommandData data)
        : base(NativeFactory.Create(NativeObjectType.SwitchCommand, IntPtr.Zero))
    {
        SetData(data);
    }

    /// <summary>
    /// Picks a resource key per mode, resolves it to a string through ResourceKeys, and passes that
    /// to Localizer.Translate with a null second argument.
    /// </summary>
    public static string GetSwitchModeLabel(SwitchToCommandMode mode)
    {
        // Any mode not listed, including values outside the enum, falls back to the same default
        // key that GetSwitchModeTooltip uses.
        int key = mode switch
        {
            SwitchToCommandMode.IfTrue => 1735441464,
            SwitchToCommandMode.IfFalse => 1735441450,
            SwitchToCommandMode.OnTrueEdge => 1735441435,
            SwitchToCommandMode.OnFalseEdge => 1735441416,
            SwitchToCommandMode.OnEdge => 1735441524,
            SwitchToCommandMode.RepeatWhileTrue => 1735441503,
            SwitchToCommandMode.RepeatWhileFalse => 1735441479,
            _ => 1735403897,
        };
        return Localizer.Translate(ResourceKeys.GetString(key), null);
    }

    public static string GetSwitchModeTooltip(SwitchToCommandMode mode)
    {
        // Each mode has a key distinct from its label key; only the fallback key is shared with
        // GetSwitchModeLabel.
        int key = mode switch
        {
            SwitchToCommandMode.IfTrue => 1735441582,
            SwitchToCommandMode.IfFalse => 1735441573,
            SwitchToCommandMode.OnTrueEdge => 1735441562,
            SwitchToCommandMode.OnFalseEdge => 1735441553,
            SwitchToCommandMode.OnEdge => 1735441542,
            SwitchToCommandMode.RepeatWhileTrue => 1735441654,
            SwitchToCommandMode.RepeatWhileFalse => 1735441635,
            _ => 1735403897,
        };
        return Localizer.Translate(ResourceKeys.GetString(key), null);
    }
}

internal sealed partial class ParameterNode : NativeHandleBase<ParameterNode.ParameterData>
{
    /// <summary>
    /// Same creation order as the other nodes, though this class derives from NativeHandleBase
    /// rather than NativeWrapper.
    /// </summary>
    public ParameterNode(ParameterData data)
        : base(NativeFactory.Create(NativeObjectType.Parameter, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class CueNode : NativeWrapper<CueNode.CueData>
{
    public CueNode(CueData data)
        : base(NativeFactory.Create(NativeObjectType.Cue, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class ActionNode : NativeWrapper<ActionNode.ActionData>
{
    public ActionNode(ActionData data)
        : base(NativeFactory.Create(NativeObjectType.Action, IntPtr.Zero))
    {
        SetData(data);
    }
}

internal sealed partial class ClipNode : NativeWrapper<ClipNode.ClipData>
{
    /// <summary>
    /// NativeFactory.Create is called once per instance; nothing here reuses an existing handle.
    /// </summary>
    public ClipNode(ClipData data)
        : base(NativeFactory.Create(NativeObjectType.Clip, IntPtr.Zero))
    {
        SetData(data);
    }
}
