/*
 * Declares the callback signatures, data structs and handle classes used to exchange values with
 * native code. Every string parameter in the callbacks is marshalled as a UTF-16 pointer. Each
 * sealed handle class has a constructor that asks NativeMethods.dje_zYV4UHBXZ_ejd for a handle of
 * its own HandleKind, passing IntPtr.Zero, and hands that handle to its base. The constructor body
 * then passes the supplied state struct to abum. All but ScriptHandle go through ValueHandle<T0>,
 * which only forwards the handle to NativeHandle<T0>. SwitchToCommand also maps its mode values to
 * localized text.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

#nullable disable

#pragma warning disable CS0067

/// <summary>
/// LPWStr means the native side passes a null-terminated UTF-16 pointer, which is turned into a
/// managed string only for the length of the call.
/// </summary>
internal unsafe delegate void IntStringCallback(int index, [MarshalAs(UnmanagedType.LPWStr)] string text);
internal unsafe delegate void IntPtrStringCallback(int index, IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string text);
internal unsafe delegate void MessageCallback(MessageInfo message);
internal unsafe delegate void IntPtrCallback(int index, IntPtr handle);
internal unsafe delegate void ProgressCallback(ProgressInfo progress);
/// <summary>
/// Pack = 1 removes all padding: four flag bytes at offsets 0 to 3, Length at offset 4, Pointer at
/// offset 8, and Capacity at offset 12 in a 32-bit process or 16 in a 64-bit one. The struct is
/// therefore 16 or 20 bytes, and any native mirror must use the same packing.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public unsafe struct PackedHeader
{
    public byte Flag0;
    public byte Flag1;
    public byte Flag2;
    public byte Flag3;
    public uint Length;
    public IntPtr Pointer;
    public uint Capacity;
}
internal unsafe delegate void ErrorCallback(ErrorInfo error);
internal unsafe delegate void BoolIntPtrCallback(bool value, IntPtr handle);
/// <summary>
/// Default sequential layout keeps declaration order. The two 64-bit fields sit on 8-byte
/// boundaries with the two ints packed between them, so no padding is inserted and the struct is 24
/// bytes.
/// </summary>
public unsafe struct TimeRecord
{
    public long Ticks;
    public int Numerator;
    public int Denominator;
    public long SamplePosition;
}
internal unsafe delegate void DeviceCallback(DeviceInfo device);
internal unsafe delegate void IntCallback(int value);
internal unsafe delegate void StringCallback([MarshalAs(UnmanagedType.LPWStr)] string text);
internal unsafe delegate void LogCallback(LogInfo log);
/// <summary>
/// Under default sequential layout, 4 bytes of padding follow Index so that Value is 8-byte
/// aligned, which makes each element 16 bytes wide.
/// </summary>
public unsafe struct IndexedValue
{
    public int Index;
    public double Value;
}
/// <summary>
/// The numbers are explicit because DriverCallback carries them across the interop boundary.
/// Renumbering an existing member changes the meaning of values that are already being exchanged.
/// </summary>
public enum AudioDriverType
{
    Null = 0,
    OfflineRender = 1,
    Multi = 2,
    Asio = 3,
    WASAPIOut = 4,
}
/// <summary>
/// Carries a driver type plus three UTF-16 strings in a fixed positional order, so first, second
/// and third must match the order the native caller uses.
/// </summary>
internal unsafe delegate void DriverCallback(AudioDriverType driverType, [MarshalAs(UnmanagedType.LPWStr)] string first, [MarshalAs(UnmanagedType.LPWStr)] string second, [MarshalAs(UnmanagedType.LPWStr)] string third);
internal unsafe delegate void StringPairCallback([MarshalAs(UnmanagedType.LPWStr)] string first, [MarshalAs(UnmanagedType.LPWStr)] string second);
internal unsafe delegate void NoticeCallback(NoticeInfo notice);
internal sealed partial class HostWindowHandle : ValueHandle<HostWindowHandle.HostState>
{
    /// <summary>
    /// The base constructor runs first with the newly created handle, and only afterwards does the
    /// body give the state to abum. Every handle class below follows this same order.
    /// </summary>
    public HostWindowHandle(HostState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.HostWindow, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class SwitchToCommand : ValueHandle<SwitchToCommand.SwitchArgs>
{
    public SwitchToCommand(SwitchArgs state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.SwitchToCommand, IntPtr.Zero))
    {
        abum(state);
    }
    /// <summary>
    /// Each of the seven known modes maps to its own label. Any other value, including an integer
    /// cast to the enum, falls through to the generic Strings.SwitchTo.
    /// </summary>
    public static string ModeToString(Cantabile.Core.SwitchToCommandMode mode)
    {
        switch (mode)
        {
        case Cantabile.Core.SwitchToCommandMode.IfTrue:
            return Strings.SwitchToCommandMode_IfTrue;
        case Cantabile.Core.SwitchToCommandMode.IfFalse:
            return Strings.SwitchToCommandMode_IfFalse;
        case Cantabile.Core.SwitchToCommandMode.OnTrueEdge:
            return Strings.SwitchToCommandMode_OnTrueEdge;
        case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:
            return Strings.SwitchToCommandMode_OnFalseEdge;
        case Cantabile.Core.SwitchToCommandMode.OnEdge:
            return Strings.SwitchToCommandMode_OnEdge;
        case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:
            return Strings.SwitchToCommandMode_RepeatWhileTrue;
        case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:
            return Strings.SwitchToCommandMode_RepeatWhileFalse;
        }
        return Strings.SwitchTo;
    }
    /// <summary>
    /// Covers the same seven modes as ModeToString but returns the action wording. A new mode must
    /// be added to both switches, otherwise it shows only the generic SwitchTo text.
    /// </summary>
    public static string ModeActionToString(Cantabile.Core.SwitchToCommandMode mode)
    {
        switch (mode)
        {
        case Cantabile.Core.SwitchToCommandMode.IfTrue:
            return Strings.SwitchToCommandModeAction_IfTrue;
        case Cantabile.Core.SwitchToCommandMode.IfFalse:
            return Strings.SwitchToCommandModeAction_IfFalse;
        case Cantabile.Core.SwitchToCommandMode.OnTrueEdge:
            return Strings.SwitchToCommandModeAction_OnTrueEdge;
        case Cantabile.Core.SwitchToCommandMode.OnFalseEdge:
            return Strings.SwitchToCommandModeAction_OnFalseEdge;
        case Cantabile.Core.SwitchToCommandMode.OnEdge:
            return Strings.SwitchToCommandModeAction_OnEdge;
        case Cantabile.Core.SwitchToCommandMode.RepeatWhileTrue:
            return Strings.SwitchToCommandModeAction_RepeatWhileTrue;
        case Cantabile.Core.SwitchToCommandMode.RepeatWhileFalse:
            return Strings.SwitchToCommandModeAction_RepeatWhileFalse;
        }
        return Strings.SwitchTo;
    }
}
internal sealed partial class AudioEngineHandle : ValueHandle<AudioEngineHandle.AudioState>
{
    public AudioEngineHandle(AudioState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.AudioEngine, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class MidiDeviceHandle : ValueHandle<MidiDeviceHandle.MidiState>
{
    public MidiDeviceHandle(MidiState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.MidiDevice, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class PluginInstanceHandle : ValueHandle<PluginInstanceHandle.PluginState>
{
    public PluginInstanceHandle(PluginState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.PluginInstance, IntPtr.Zero))
    {
        abum(state);
    }
}
/// <summary>
/// Adds nothing beyond forwarding the handle and restricting T0 to value types, so any state type
/// used here must be a struct.
/// </summary>
internal unsafe class ValueHandle<T0> : NativeHandle<T0> where T0 : struct
{
    public ValueHandle(IntPtr handle) : base(handle)
    {
    }
}
internal sealed partial class ProjectFileHandle : ValueHandle<ProjectFileHandle.ProjectState>
{
    public ProjectFileHandle(ProjectState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.ProjectFile, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class ScriptHandle : NativeHandle<ScriptHandle.ScriptState>
{
    /// <summary>
    /// Derives from NativeHandle&lt;T0&gt; directly instead of through ValueHandle&lt;T0&gt;, yet
    /// builds its handle and state in the same order as the other handle classes.
    /// </summary>
    public ScriptHandle(ScriptState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.Script, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class TimerHandle : ValueHandle<TimerHandle.TimerState>
{
    public TimerHandle(TimerState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.Timer, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class ClipHandle : ValueHandle<ClipHandle.ClipState>
{
    public ClipHandle(ClipState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.Clip, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class TrackHandle : ValueHandle<TrackHandle.TrackState>
{
    public TrackHandle(TrackState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.Track, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class SampleHandle : ValueHandle<SampleHandle.SampleState>
{
    public SampleHandle(SampleState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.Sample, IntPtr.Zero))
    {
        abum(state);
    }
}
internal sealed partial class SceneHandle : ValueHandle<SceneHandle.SceneState>
{
    public SceneHandle(SceneState state) : base(NativeMethods.dje_zYV4UHBXZ_ejd(HandleKind.Scene, IntPtr.Zero))
    {
        abum(state);
    }
}
#pragma warning restore CS0067
