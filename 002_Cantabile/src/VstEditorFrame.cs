/*
 * Holds the value types, enum and native callback delegates used around an audio host: a
 * fixed-layout binary key record, a playback state that derives tick and key numbers from its
 * fields, and a host constructor that wraps a native ASIO instance.
 */
#nullable enable

using System;
using System.IO;
using System.Runtime.InteropServices;

public struct KeyBlock
{
	public ulong PrimaryId;
	public ulong SecondaryId;
	public uint Tag;

	public void WriteTo(BinaryWriter writer)
	{
		writer.Write(PrimaryId);
		writer.Write(SecondaryId);
		writer.Write(Tag);
	}

	/// <summary>
	/// Reads the fields in the order WriteTo writes them, 20 bytes in all; version is not read.
	/// </summary>
	public void ReadFrom(BinaryReader reader, int version)
	{
		PrimaryId = reader.ReadUInt64();
		SecondaryId = reader.ReadUInt64();
		Tag = reader.ReadUInt32();
	}
}

public struct PlaybackState
{
	public dje_zKELGASKEXBU2QDNWEYZ5RW34AL6F6ATNT2_ejd Transport;
	public long StartTicks;
	public double Position;
	public double Length;
	public double Tempo;
	public double Bpm;
	public double Offset;
	public double Scale;
	private double _reserved;
	public int Level;
	public int Resolution;
	public int Flags;
	public long LoopStart;
	public long LoopEnd;
	public long CueIn;
	public long CueOut;
	public int Count;

	public int ComputeTicks()
	{
		// Truncates toward zero; for example, Position 10, Bpm 2 and Resolution 8 give 8 * 8 / 4 =
		// 16.
		return (int)((Position - Bpm) * Resolution / 4d);
	}

	public int ComputeKey()
	{
		// Level 3 and ticks 5 give 16 | 5 = 21; ticks above 15 overlap the level bits.
		return ((Level - 2) << 4) | ComputeTicks();
	}
}

/// <summary>
/// Both strings are marshalled as UTF-16 pointers.
/// </summary>
internal delegate void TextCallback([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string value);

public enum AudioDriverKind
{
	Null,
	OfflineRender,
	Multi,
	Asio,
	WASAPIOut,
}

internal delegate void IntCallback(int value);

internal delegate void DriverEventCallback(AudioDriverKind kind, [MarshalAs(UnmanagedType.LPWStr)] string message, [MarshalAs(UnmanagedType.LPWStr)] string detail);

internal sealed partial class AudioHost : HostBase<AudioHost.AudioHostOptions>
{
	/// <summary>
	/// The native driver is created with an automatic sample rate and a zero pointer before nxz
	/// receives the options.
	/// </summary>
	public AudioHost(AudioHostOptions options)
		: base(AsioNative.Create(DriverSampleRate.Auto, IntPtr.Zero))
	{
		nxz(options);
	}
}
