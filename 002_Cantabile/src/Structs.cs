/*
 * Holds plain data structs with no methods, some of them shaped for native marshalling. In every
 * one, default(...) leaves each number zero, each bool false and each string or object null.
 * MidiEventPacket fixes its layout explicitly, while PluginInfoRecord and NamedIdentifier mark
 * their strings for UTF-8 pointer marshalling.
 */
using System;
using System.Runtime.InteropServices;

internal struct ParameterRange
{
    public double Minimum;
    public double Maximum;
    public double DefaultValue;
    public double Step;
    public double Scale;
    public double Offset;
    public double LowerBound;
    public double UpperBound;
    public int StepCount;
    public int Index;
    public int Flags;
    public int Count;
    public int Width;
    public int Height;
}

public struct SongPosition
{
    public long SamplePosition;
    public int Bar;
    public int Beat;
    public int Tick;
    public int Subdivision;
}

/// <summary>
/// Pack = 1 removes padding, so the four bytes sit at offsets 0-3 and Payload starts at 4. In a
/// 64-bit process Length is at 12, Timestamp at 16 and the size is 20; in a 32-bit process they are
/// 8, 12 and 16. PackedHeaderCallback receives the struct by value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MidiEventPacket
{
    public byte Status;
    public byte Channel;
    public byte Data1;
    public byte Data2;
    public nint Payload;
    public uint Length;
    public uint Timestamp;
}

internal struct TransportTiming
{
    public long StartTime;
    public long EndTime;
    public long Duration;
    public long LoopStart;
    public long LoopEnd;
    public long Position;
    public long Length;
    public int Channel;
    public int Velocity;
    public int Note;
    public int Flags;
}

internal struct AudioChunkInfo
{
    public long Position;
    public int Channels;
    public int BitsPerSample;
    public long ChunkLength;
}

internal struct SlotDescriptor
{
    public long Id;
    public int Index;
    public TileSize Target;
    public double Value;
}

internal struct StereoGain
{
    public float Left;
    public float Right;
}

internal struct ProcessingState
{
    public bool IsPlaying;
    public bool IsRecording;
    public bool HasClock;
    public bool IsSoloed;
    public SongPosition Position;
    public bool IsLooping;
    public long Length;
}

internal struct PluginInfoRecord
{
    public Guid Uid;
    /// <summary>
    /// The string fields make the struct non-blittable, so marshalling converts each field to a
    /// UTF-8 pointer instead of pinning the struct.
    /// </summary>
    [MarshalAs(UnmanagedType.LPUTF8Str)]
    public string Name;
    [MarshalAs(UnmanagedType.LPUTF8Str)]
    public string Vendor;
    [MarshalAs(UnmanagedType.LPUTF8Str)]
    public string Category;
    [MarshalAs(UnmanagedType.LPUTF8Str)]
    public string Path;
    [MarshalAs(UnmanagedType.LPUTF8Str)]
    public string Version;
}

internal struct ParameterSnapshot2
{
    public object Value;
    public double Timestamp;
    public bool IsValid;
}

public struct NamedIdentifier
{
    public uint Id;
    [MarshalAs(UnmanagedType.LPUTF8Str)]
    public string Name;
}

internal struct TimeSpanPoint
{
    public double Time;
    public int Major;
    public int Minor;
    public int Offset;
}
