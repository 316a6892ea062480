/*
 * Declares callback delegate signatures; each MarshalAs(LPWStr) parameter arrives from native code
 * as a pointer to a null-terminated UTF-16 string, and nint carries a handle at the process
 * pointer width.
 */
using System.Runtime.InteropServices;

internal delegate void SlotCallback(int slot, nint handle);

internal delegate void CoxAction(CoxData data);

internal delegate void CueAction(CueData data);

internal delegate void BdyAction(BdyData data);

internal delegate void IntCallback(int value);

internal delegate void BoolPointerCallback(bool value, nint handle);

/// <summary>
/// Both strings are marshaled as LPWStr, so a native caller passes two wide-character pointers and
/// the marshaler builds the managed strings from them.
/// </summary>
internal delegate void StringPairCallback(
    [MarshalAs(UnmanagedType.LPWStr)] string first,
    [MarshalAs(UnmanagedType.LPWStr)] string second);

internal delegate void DriverMessageCallback(
    AudioDriverType driverType,
    [MarshalAs(UnmanagedType.LPWStr)] string arg1,
    [MarshalAs(UnmanagedType.LPWStr)] string arg2,
    [MarshalAs(UnmanagedType.LPWStr)] string arg3);

internal delegate void IndexedHandleCallback(int index, nint handle, [MarshalAs(UnmanagedType.LPWStr)] string text);

internal delegate void MessageCallback([MarshalAs(UnmanagedType.LPWStr)] string message);

internal delegate void DidAction(DidData data);

internal delegate void CkeAction(CkeData data);

internal delegate void AerAction(AerData data);

internal delegate void IndexedStringCallback(int index, [MarshalAs(UnmanagedType.LPWStr)] string text);
