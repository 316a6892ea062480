/*
 * Wraps native engine objects: each handle class asks NativeApi.CreateObject for an object of its
 * own NativeObjectType, hands the result to the NativeObject base, then passes the given Info to
 * SetData. Because the base constructor runs first, the native object already exists when SetData
 * is called. SwitchModeLabels also maps SwitchToCommandMode values to localized labels and
 * descriptions.
 */
using System;
using Cantabile.Core;

/// <summary>
/// Adds nothing to NativeObject beyond a public constructor that forwards an existing handle.
/// </summary>
internal class NativeHandle<T> : NativeObject<T> where T : struct
{
    public NativeHandle(nint handle) : base(handle)
    {
    }
}

internal sealed partial class ClassFlDeviceHandle : NativeHandle<ClassFlDeviceHandle.Info>
{
    /// <summary>
    /// The base constructor receives the new object's handle before this body runs, so SetData
    /// works on an object that already exists.
    /// </summary>
    public ClassFlDeviceHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.FlDevice, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassNwHandle : NativeHandle<ClassNwHandle.Info>
{
    /// <summary>
    /// Same construction as ClassFlDeviceHandle; only the requested NativeObjectType differs.
    /// </summary>
    public ClassNwHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Nw, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassSvHandle : NativeHandle<ClassSvHandle.Info>
{
    public ClassSvHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Sv, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassZbHandle : NativeHandle<ClassZbHandle.Info>
{
    public ClassZbHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Zb, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class SwitchModeLabels : NativeHandle<SwitchModeLabels.Info>
{
    /// <summary>
    /// Besides the usual create-then-SetData constructor, this class carries static helpers that do
    /// not touch the native object.
    /// </summary>
    public SwitchModeLabels(Info info) : base(NativeApi.CreateObject(NativeObjectType.SwitchModeLabels, IntPtr.Zero))
    {
        SetData(info);
    }

    /// <summary>
    /// Picks a translation key per mode and returns what Localizer gives for it; modes with no case
    /// fall to the default key.
    /// </summary>
    public static string GetSwitchCommandLabel(SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case SwitchToCommandMode.IfTrue:
                return Localizer.Translate(StringDecoder.GetString(-1674880744), null);
            case SwitchToCommandMode.IfFalse:
                return Localizer.Translate(StringDecoder.GetString(-1674880762), null);
            case SwitchToCommandMode.OnTrueEdge:
                return Localizer.Translate(StringDecoder.GetString(-1674880649), null);
            case SwitchToCommandMode.OnFalseEdge:
                return Localizer.Translate(StringDecoder.GetString(-1674880664), null);
            case SwitchToCommandMode.OnEdge:
                return Localizer.Translate(StringDecoder.GetString(-1674880676), null);
            case SwitchToCommandMode.RepeatWhileTrue:
                return Localizer.Translate(StringDecoder.GetString(-1674880589), null);
            case SwitchToCommandMode.RepeatWhileFalse:
                return Localizer.Translate(StringDecoder.GetString(-1674880597), null);
            default:
                return Localizer.Translate(StringDecoder.GetString(-1674850480), null);
        }
    }

    /// <summary>
    /// Mirrors GetSwitchCommandLabel case for case with a different key per mode, so a new mode
    /// needs a case in both methods to avoid the fallback.
    /// </summary>
    public static string GetSwitchCommandDescription(SwitchToCommandMode mode)
    {
        switch (mode)
        {
            case SwitchToCommandMode.IfTrue:
                return Localizer.Translate(StringDecoder.GetString(-1674880638), null);
            case SwitchToCommandMode.IfFalse:
                return Localizer.Translate(StringDecoder.GetString(-1674880627), null);
            case SwitchToCommandMode.OnTrueEdge:
                return Localizer.Translate(StringDecoder.GetString(-1674880522), null);
            case SwitchToCommandMode.OnFalseEdge:
                return Localizer.Translate(StringDecoder.GetString(-1674880543), null);
            case SwitchToCommandMode.OnEdge:
                return Localizer.Translate(StringDecoder.GetString(-1674880534), null);
            case SwitchToCommandMode.RepeatWhileTrue:
                return Localizer.Translate(StringDecoder.GetString(-1674880550), null);
            case SwitchToCommandMode.RepeatWhileFalse:
                return Localizer.Translate(StringDecoder.GetString(-1674880561), null);
            default:
                // Shares its fallback key with GetSwitchCommandLabel.
                return Localizer.Translate(StringDecoder.GetString(-1674850480), null);
        }
    }
}

internal sealed partial class ClassApjHandle : NativeHandle<ClassApjHandle.Info>
{
    public ClassApjHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Apj, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassCnzHandle : NativeHandle<ClassCnzHandle.Info>
{
    public ClassCnzHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Cnz, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassCycHandle : NativeHandle<ClassCycHandle.Info>
{
    public ClassCycHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Cyc, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassDcfHandle : NativeHandle<ClassDcfHandle.Info>
{
    public ClassDcfHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Dcf, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassDchHandle : NativeHandle<ClassDchHandle.Info>
{
    public ClassDchHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Dch, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassDcxHandle : NativeObject<ClassDcxHandle.Info>
{
    /// <summary>
    /// Derives from NativeObject directly rather than NativeHandle, so it is not a
    /// NativeHandle&lt;T&gt;, though it is built the same way.
    /// </summary>
    public ClassDcxHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Dcx, IntPtr.Zero))
    {
        SetData(info);
    }
}

internal sealed partial class ClassDilHandle : NativeHandle<ClassDilHandle.Info>
{
    /// <summary>
    /// Follows the same create-then-SetData order as the other handle classes.
    /// </summary>
    public ClassDilHandle(Info info) : base(NativeApi.CreateObject(NativeObjectType.Dil, IntPtr.Zero))
    {
        SetData(info);
    }
}
