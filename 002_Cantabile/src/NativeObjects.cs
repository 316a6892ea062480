using System;

/// <summary>
/// The native object kinds the binding processors' handles are made as (HandleBase.cs). The
/// numbers are this project's own, above the kinds NativeFunction names.
/// </summary>
internal enum NativeObjectType
{
    Control = 100,
    Clip,
    Filter,
    Track,
    Module,
    Plugin,
    Mixer,
    Script,
    Surface,
    Timer,
    Window,
    Command,
    Stream,
    Device,
    Session,
    File,
    Parameter,
    View,
    Clock,
}

/// <summary>
/// Makes a native object of the given kind; the handle that takes it sets it up.
/// </summary>
internal static class NativeObjects
{
    public static IntPtr Create(NativeObjectType type, IntPtr context)
    {
        return NativeInterop.Interop_Construct((NativeFunction)type, context);
    }
}
