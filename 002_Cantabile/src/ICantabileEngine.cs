/*
 * Declares the callback signatures, the driver enum and the plain data structs shared with the
 * native engine. Every string parameter in the delegates is marshaled as a null-terminated UTF-16
 * pointer, so callers receive managed strings.
 */
using System;
using System.Runtime.InteropServices;

delegate void ItemCallback(ItemHandle p0);
delegate void FlagHandleCallback(bool p0, nint p1);
delegate bool HandlePredicate(nint p0);
delegate void IndexedTextCallback(int p0, [MarshalAs(UnmanagedType.LPWStr)] string p1);
delegate void ObjectCallback(ObjectRef p0);
delegate void IndexedNameCallback(int p0, nint p1, [MarshalAs(UnmanagedType.LPWStr)] string p2);
delegate void SignalCallback(SignalHandle p0);
delegate void EngineNotifyCallback(AudioDriverKind p0, [MarshalAs(UnmanagedType.LPWStr)] string p1, [MarshalAs(UnmanagedType.LPWStr)] string p2, [MarshalAs(UnmanagedType.LPWStr)] string p3);
delegate void IndexedHandleCallback(int p0, nint p1);
delegate void IntNotifyCallback(int p0);
delegate void NamePairCallback([MarshalAs(UnmanagedType.LPWStr)] string p0, [MarshalAs(UnmanagedType.LPWStr)] string p1);
delegate void ObjectEventCallback(ObjectHandle p0);
delegate void NameCallback([MarshalAs(UnmanagedType.LPWStr)] string p0);
public enum AudioDriverKind : int
{
    Null = 0,
    OfflineRender = 1,
    Multi = 2,
    Asio = 3,
    WASAPIOut = 4,
}
/// <summary>
/// Pack = 1 removes all padding. The size is 4 flag bytes, plus 4 for Size, plus the pointer width
/// for Handle, plus 4 for Checksum: 20 bytes in a 64-bit process and 16 in a 32-bit one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)] public struct NativeHeader
{
    public byte Flag0; public byte Flag1; public byte Flag2; public byte Flag3; public uint Size; public nint Handle; public uint Checksum;}
public struct ValueEntry
{
    public int Key; public double Value;}
public struct BufferInfo
{
    public long Position; public int Channels; public int Flags; public long Length;
}
