/*
 * Declares the callback delegate signatures and plain structs that cross the boundary with native
 * code. Each string parameter is marshalled as a null-terminated UTF-16 string. Sequential layout
 * fixes each struct's field offsets so they match the native side.
 */
using System;
using System.Runtime.InteropServices;

internal delegate void DriverEventHandler(AudioDriverType p0, [MarshalAs(UnmanagedType.LPWStr)] string p1, [MarshalAs(UnmanagedType.LPWStr)] string p2, [MarshalAs(UnmanagedType.LPWStr)] string p3);

internal delegate void IndexCallback(int p0);

internal delegate void ItemCallback(ItemArgs p0);

/// <summary>
/// Default packing gives offsets 0, 8, 12 and 16, for a 24-byte struct with no padding.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct TimePosition {
    public long Duration;
    public int Channel;
    public int Flags;
    public long Time;
}

internal delegate void ChangeCallback(ChangeArgs p0);

/// <summary>
/// Four bytes of padding follow Index, so Weight lands at offset 8 and the struct is 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct WeightedIndex
{
    public int Index;
    public double Weight;
}

internal delegate void StringPairCallback([MarshalAs(UnmanagedType.LPWStr)] string p0, [MarshalAs(UnmanagedType.LPWStr)] string p1);

internal delegate void StringCallback([MarshalAs(UnmanagedType.LPWStr)] string p0);

internal delegate void AsiCallback(DeviceArgs p0);

/// <summary>
/// Pack = 1 removes all padding. Size sits at offset 4 and the pointer-sized Data at 8, so Checksum
/// is at 12 in a 32-bit process or 16 in a 64-bit one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PackedHeader
{
	public byte Major;
	public byte Minor;
	public byte Revision;
	public byte Build;
	public uint Size;
	public nint Data;
	public uint Checksum;
}

internal delegate void IntPtrStringCallback(int p0, nint p1, [MarshalAs(UnmanagedType.LPWStr)] string p2);

internal delegate void DanCallback(SessionArgs p0);

internal delegate void BapCallback(TrackEventArgs p0);

internal delegate void IntPtrCallback(int p0, nint p1);

internal delegate void IntStringCallback(int p0, [MarshalAs(UnmanagedType.LPWStr)] string p1);

internal delegate void CbhCallback(PluginEventArgs p0);

internal delegate void BoolPtrCallback(bool p0, nint p1);
