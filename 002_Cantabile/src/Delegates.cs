using System.Runtime.InteropServices;

/// <summary>
/// The path arrives as a UTF-8 string marshalled from native memory; the returned bool reports
/// whether the path is accepted.
/// </summary>
internal delegate bool PathValidatorCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string path);

internal delegate void ValueChangedCallback(double value, bool flag, double previous);

internal delegate void ParameterChangedCallback(bool flag, double value);

/// <summary>
/// The packet is passed by value, so any change the callback makes to its fields stays local to the
/// callback. Payload is a native pointer, and Length gives the byte count at that address.
/// </summary>
public delegate void PackedHeaderCallback(MidiEventPacket packet);

internal delegate double DoubleGetter();

internal delegate void ItemCallback(NoteEvent item);

internal delegate void NativeIndexCallback(int index, nint handle);

public delegate bool ConditionCallback();

internal delegate void IntCallback(int value);

internal delegate void IndexHandleCallback(int index, nint handle);

internal delegate void NamedCallback(int index, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

internal delegate void FlagCallback(bool flag);

internal delegate void HandleNamedCallback(int index, nint handle, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

internal delegate void TextPairCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string first, [MarshalAs(UnmanagedType.LPUTF8Str)] string second);

internal delegate void TextCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string text);

/// <summary>
/// The backend kind comes first so the three strings can be read according to that kind.
/// </summary>
internal delegate void BackendConfigCallback(AudioBackendKind kind, [MarshalAs(UnmanagedType.LPUTF8Str)] string first, [MarshalAs(UnmanagedType.LPUTF8Str)] string second, [MarshalAs(UnmanagedType.LPUTF8Str)] string third);

/// <summary>
/// The native side lends the buffer only for the duration of the call.
/// </summary>
internal delegate void ByteArrayCallback(int length, nint buffer);

/// <summary>
/// Receives the bytes a SysEx macro string expands to.
/// </summary>
internal delegate void ExpandCallback(int length, nint buffer);

/// <summary>
/// The native transport reports what changed as a bit mask (TransportController.UpdateFlags).
/// </summary>
internal delegate void NativeUpdateCallback(int flags);

/// <summary>
/// A native event: a sample time and a value.
/// </summary>
internal delegate void NativeCallback2(long time, double value);
