/*
 * Value types and delegate signatures passed to and from native code: a 20-byte key with binary
 * read and write, playback, meter and buffer records, a driver-kind enum with fixed integer
 * values, a byte-packed header, and callbacks whose string parameters marshal as UTF-16 pointers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

public struct CompactKey
{
    public ulong PartA;
    public ulong PartB;
    public uint PartC;

    /// <summary>
    /// Writes PartA, PartB, then PartC in little-endian order, 8 + 8 + 4 = 20 bytes; ReadFrom must
    /// read the fields back in this same order.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(PartA);
        writer.Write(PartB);
        writer.Write(PartC);
    }

    public void ReadFrom(BinaryReader reader, int version)
    {
        PartA = reader.ReadUInt64();
        PartB = reader.ReadUInt64();
        PartC = reader.ReadUInt32();
    }
}

public struct PlaybackState
{
    public Position Position;
    public long StartTicks;
    public long EndTicks;
    public int Channels;
    public int SampleRate;
    public byte EnabledFlag;

    /// <summary>
    /// Treats any nonzero byte as enabled, so both 1 and 255 return true.
    /// </summary>
    public bool IsEnabled()
    {
        return EnabledFlag != 0;
    }
}

public struct MeterReading
{
    public int Index;
    public double Level;
}

public enum AudioDriverKind : int
{
    Null = 0,
    OfflineRender = 1,
    Multi = 2,
    Asio = 3,
    WASAPIOut = 4,
}

public struct BufferConfig
{
    public long Timestamp;
    public int Width;
    public int Height;
    public long Offset;
}

/// <summary>
/// Pack = 1 removes padding: four single bytes, a 4-byte Size, a pointer-sized Handle and a 4-byte
/// Tag total 16 bytes in a 32-bit process and 20 in a 64-bit one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PackedHeader
{
    public byte Major;
    public byte Minor;
    public byte Revision;
    public byte Reserved;
    public uint Size;
    public nint Handle;
    public uint Tag;
}

internal delegate void PayloadCallback(PayloadInfo payload);
internal delegate void MessageCallback(MessageInfo message);
internal delegate void StateChangedCallback(bool state, nint context);
internal delegate void TextCallback(int code, [MarshalAs(UnmanagedType.LPWStr)] string text);
internal delegate void DataCallback(EventInfo info);
internal delegate void NotifyCallback(NotifyInfo info);
internal delegate void IndexCallback(int index);
internal delegate void SwitchModeCallback(AudioDriverKind driverKind, [MarshalAs(UnmanagedType.LPWStr)] string first, [MarshalAs(UnmanagedType.LPWStr)] string second, [MarshalAs(UnmanagedType.LPWStr)] string third);
internal delegate void RequestCallback(RequestInfo request);
internal delegate void HandleCallback(int id, nint handle);
internal delegate void NamedHandleCallback(int id, nint handle, [MarshalAs(UnmanagedType.LPWStr)] string name);
internal delegate void ResultCallback(ResultInfo result);
internal delegate void TextPairCallback([MarshalAs(UnmanagedType.LPWStr)] string first, [MarshalAs(UnmanagedType.LPWStr)] string second);
