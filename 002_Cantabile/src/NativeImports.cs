/*
 * Declares the value types and callback signatures shared with native code: playback and transport
 * state, a persisted key, a byte-packed native header, driver kinds and small records.
 * TransportInfo derives a beat index and a packed slot index from its own fields. PersistentKey
 * writes and reads its three fields in one fixed order, and the delegates marshal each string
 * parameter as a UTF-16 pointer.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Cantabile.Core;

public struct PlaybackPosition
{
    public SongLocation Location;
    public long StartSample;
    public long EndSample;
    public int Channel;
    public int Slot;
    public byte State;

    /// <summary>
    /// Any nonzero State counts as enabled; only zero disables.
    /// </summary>
    public bool IsEnabled()
    {
        return State != 0;
    }
}

public struct TransportInfo
{
    public TransportPosition Position;
    public long Length;
    public double EndBeat;
    public double Pitch;
    public double Volume;
    public double StartBeat;
    public double Offset;
    public double Tail;
    private double _reserved;
    public int Section;
    public int Subdivision;
    public int Count;
    public long LoopCount;
    public long Marker;
    public PlaybackPosition LoopStartPoint;
    public PlaybackPosition LoopEndPoint;
    public LoopMode Mode;

    /// <summary>
    /// Beat span times Subdivision over four, truncated toward zero by the int cast; EndBeat 3,
    /// StartBeat 1 and Subdivision 8 give 2 * 8 / 4 = 4.
    /// </summary>
    public int ComputeBeatIndex()
    {
        return (int)((EndBeat - StartBeat) * Subdivision / 4d);
    }

    /// <summary>
    /// Shift binds tighter than |, so Section minus two sits above the low four bits holding the
    /// beat index; Section 3 with beat index 4 gives 1 &lt;&lt; 4 | 4 = 20.
    /// </summary>
    public int ComputeSlotIndex()
    {
        return (Section - 2) << 4 | ComputeBeatIndex();
    }
}

public struct PersistentKey
{
    public ulong LowKey;
    public ulong HighKey;
    public uint Revision;

    public void Save(BinaryWriter writer)
    {
        writer.Write(LowKey);
        writer.Write(HighKey);
        writer.Write(Revision);
    }

    /// <summary>
    /// Reads the fields in the order Save writes them, 20 bytes in all; changing one order without
    /// the other misreads every field after the change.
    /// </summary>
    public void Load(BinaryReader reader, int version)
    {
        LowKey = reader.ReadUInt64();
        HighKey = reader.ReadUInt64();
        Revision = reader.ReadUInt32();
    }
}

/// <summary>
/// Pack = 1 removes padding, so the fields sit back to back and the struct spans 16 bytes in a
/// 32-bit process and 20 in a 64-bit one, because Handle is pointer-sized.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct NativeHeader
{
    public byte TypeCode;
    public byte Version;
    public byte Reserved;
    public byte Padding;
    public uint Size;
    public nint Handle;
    public uint Checksum;
}

/// <summary>
/// Members carry explicit numbers, so reordering them does not change the stored values.
/// </summary>
public enum AudioDriverType : int
{
    Null = 0,
    OfflineRender = 1,
    Multi = 2,
    Asio = 3,
    WASAPIOut = 4,
}

public struct IndexedValue
{
    public int Index;
    public double Value;
}

public struct TimedRange
{
    public long Start;
    public int TrackIndex;
    public int ChannelIndex;
    public long Duration;
}

internal delegate void SongCallback(SongItem item);

internal delegate void StringPairAction([MarshalAs(UnmanagedType.LPWStr)] string first, [MarshalAs(UnmanagedType.LPWStr)] string second);

internal delegate bool HandlePredicate(nint handle);

internal delegate void BoolHandleAction(bool value, nint handle);

internal delegate void ItemHandler(TrackItem item);

internal delegate void IntAction(int value);

internal delegate void DriverNameAction(AudioDriverType driverType, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string description);

internal delegate void StringAction([MarshalAs(UnmanagedType.LPWStr)] string value);

internal delegate void IndexHandleAction(int index, nint handle);

internal delegate void IndexStringAction(int index, [MarshalAs(UnmanagedType.LPWStr)] string value);

internal delegate void SessionCallback(SessionItem session);

internal delegate void IndexHandleStringAction(int index, nint handle, [MarshalAs(UnmanagedType.LPWStr)] string value);

internal delegate void ResultCallback(ResultItem result);

internal delegate void IndexCallback(int index);
