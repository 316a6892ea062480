/*
 * Declares the structs, cdecl callback delegates and enum used at the boundary with native code.
 * Sequential layout keeps each struct's field order and sizes in step with the native side, and
 * string parameters marshal as UTF-16 pointers. SongPosition also derives a beat index and a
 * packed bar/beat code from its own fields. BinaryRecord writes and reads its three fields in a
 * fixed order, so Save and Load must change together.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The layout is sequential, so reordering, adding or removing any field shifts the offsets the
/// native side reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct SongPosition {
	public dje_zAMK8UUXBRRGUBXLWU6B8GT9U2MTPBWFGQ3_ejd Signature;

	public long Tick;

	public double BeatPosition;

	public double Tempo;

	public double TimePosition;

	public double LoopStartBeat;

	public double LoopEndBeat;

	public double PunchInBeat;

	/// <summary>
	/// It is private, but it still takes eight bytes in the layout, which keeps the later fields at
	/// their offsets.
	/// </summary>
	double Reserved;

	public int Bar;

	public int BeatsPerBar;

	public int Subdivision;

	public long SampleOffset;

	public long SampleCount;

	public dje_zJGHCVN9TC4BRJKV8KRXUYYXZEZLDLTTYB3_ejd LoopStartPosition;

	public dje_zJGHCVN9TC4BRJKV8KRXUYYXZEZLDLTTYB3_ejd LoopEndPosition;

	public Cantabile.Core.LoopMode LoopMode;

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
public int GetBeat()
	{
		// The distance from the loop start in beats is scaled by BeatsPerBar/4 and then truncated
		// toward zero. For example, BeatPosition 10, LoopStartBeat 2 and BeatsPerBar 4 give 8. A
		// BeatsPerBar of 0 gives 0, and positions before the loop start give negatives.
		return (int)((BeatPosition - LoopStartBeat) * (double)BeatsPerBar / 4.0);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
public int Encode()
	{
		// Subtraction binds tighter than the shift, and the shift binds tighter than the OR, so
		// this is ((Bar-2)<<4)|beat. For example, Bar 3 with beat 5 gives 16|5 = 21. The beat
		// stays in the low four bits only while it is 0 to 15.
		return (Bar - 2 << 4) | GetBeat();
	}
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct BinaryRecord {
	public ulong FirstId;

	public ulong SecondId;

	public uint Flags;

	/// <summary>
	/// Writes 8+8+4 = 20 bytes in field order, and Load reads them back in the same order.
	/// </summary>
	public void Save(System.IO.BinaryWriter writer)
	{
		writer.Write(FirstId);
		writer.Write(SecondId);
		writer.Write(Flags);
	}

	/// <summary>
	/// The int parameter is ignored. A stream shorter than 20 bytes makes the BinaryReader throw at
	/// the end of the stream.
	/// </summary>
	public void Load(System.IO.BinaryReader reader, int _)
	{
		FirstId = reader.ReadUInt64();
		SecondId = reader.ReadUInt64();
		Flags = reader.ReadUInt32();
	}
}

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void StringCallback([MarshalAs(UnmanagedType.LPWStr)] string _);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void IntStringCallback(int _, [MarshalAs(UnmanagedType.LPWStr)] string __);

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct IndexedValue {
	public int Index;

	public double Value;
}

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void IntPtrStringCallback(int _, IntPtr __, [MarshalAs(UnmanagedType.LPWStr)] string ___);

/// <summary>
/// Pack = 1 removes all padding, so Length directly follows Handle and there is no trailing
/// padding.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct dje_z9CBECD3AHV4XB2PFL45SYBQJT2CQBTABLTD43GGJ_ejd {
	public byte Type;

	public byte Subtype;

	public byte Extra;

	public byte Reserved;

	public uint Size;

	public IntPtr Handle;

	public uint Length;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct TimedRecord {
	public long StartTime;

	public int FirstValue;

	public int SecondValue;

	public long Duration;
}

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void DataCallback(bvb _);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ItemCallback(afp _);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void EventCallback(ye _);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ContextStringsCallback(AudioDriverType _, [MarshalAs(UnmanagedType.LPWStr)] string __, [MarshalAs(UnmanagedType.LPWStr)] string ___, [MarshalAs(UnmanagedType.LPWStr)] string ____);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void BoolPtrCallback(bool _, IntPtr __);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void StateCallback(bye _);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void StringPairCallback([MarshalAs(UnmanagedType.LPWStr)] string _, [MarshalAs(UnmanagedType.LPWStr)] string __);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void RecordCallback(dkb _);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void IntCallback(int _);

public enum AudioDriverType {
	Null = 0,
	OfflineRender = 1,
	Multi = 2,
	Asio = 3,
	WASAPIOut = 4
}

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void IntPtrCallback(int _, IntPtr __);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void ControlCallback(btn _);
