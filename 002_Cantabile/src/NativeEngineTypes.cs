/*
 * Defines the value types and callback delegate signatures shared with the native engine.
 * AudioEngineKind gives each audio backend a fixed integer value. StateSnapshot writes and reads
 * itself in binary. NativeBufferInfo has a byte-packed layout for interop. The delegates mark
 * string parameters as UTF-16 pointer strings for marshalling.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

// Audio module selection
public enum AudioEngineKind
{
    /// <summary>
    /// The values are explicit, so this integer is what any conversion or DeviceStringCallback call
    /// carries; renumbering changes its meaning.
    /// </summary>
    Null = 0,
    OfflineRender = 1,
    Multi = 2,
    Asio = 3,
    WASAPIOut = 4,
}

public struct StateSnapshot
{
    public System.UInt64 FirstId;
    public System.UInt64 SecondId;
    public System.UInt32 Flags;

    /// <summary>
    /// Writes 8 + 8 + 4 = 20 bytes in field order, and ReadFrom must read them back in the same
    /// order.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(FirstId);
        writer.Write(SecondId);
        writer.Write(Flags);
    }

    /// <summary>
    /// Reads FirstId, SecondId and Flags in WriteTo's order, so it consumes exactly 20 bytes from
    /// the reader.
    /// </summary>
    public void ReadFrom(BinaryReader reader, int bufferSize)
    {
        FirstId = reader.ReadUInt64();
        SecondId = reader.ReadUInt64();
        Flags = reader.ReadUInt32();
    }
};

public struct IndexedValue
{
    public int Index;
    public double Amount;
};

/// <summary>
/// Pack = 1 removes padding. The four flag bytes take offsets 0 to 3, Size 4 to 7, Handle from 8,
/// and Offset follows. That gives 20 bytes on 64-bit and 16 on 32-bit.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct NativeBufferInfo
{
    public byte FlagA;
    public byte FlagB;
    public byte FlagC;
    public byte FlagD;
    public uint Size;
    public nint Handle;
    public uint Offset;
}

public struct TimestampRecord
{
    public long Ticks;
    public int Channel;
    public int Count;
    public long Position;
}

internal delegate void PayloadCallback(Payload payload);

/// <summary>
/// LPWStr marshals each string as a null-terminated UTF-16 pointer.
/// </summary>
internal delegate void DeviceStringCallback(AudioEngineKind kind,
                                            [MarshalAs(UnmanagedType.LPWStr)] string first,
                                            [MarshalAs(UnmanagedType.LPWStr)] string second,
                                            [MarshalAs(UnmanagedType.LPWStr)] string third);

internal delegate void IndexedStringCallback(int pluginInstanceId, IntPtr pNotification,
                                                            [MarshalAs(UnmanagedType.LPWStr)] string items);

internal delegate void StringPairCallback([MarshalAs(UnmanagedType.LPWStr)] string folder, 
                                                                    [MarshalAs(UnmanagedType.LPWStr)] string filter);

internal delegate void IndexCallback(int pluginInstanceId);

internal delegate void ItemCallback(Item item);

/// <summary>
/// Without a MarshalAs attribute, visible uses the default 4-byte Win32 BOOL marshalling for
/// delegates.
/// </summary>
internal delegate void VisibilityCallback(bool visible, IntPtr hndl);

internal delegate void EventCallback(EventArgsHolder args);

internal delegate void ArgumentCallback(Argument argument);

internal delegate void IndexNameCallback(int pluginInstanceId,
                                                                    [MarshalAs(UnmanagedType.LPWStr)] string name);

internal delegate void NameCallback([MarshalAs(UnmanagedType.LPWStr)] string filename);

internal delegate void IndexHandleCallback(int paramId, IntPtr pNotify);

internal delegate void DataCallback(DataBlock block);
