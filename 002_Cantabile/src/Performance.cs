/*
 * Holds transport and song position values; TransportState derives a beat count and packs it with
 * the bar index, and StateSnapshot writes and reads its fields in one fixed order.
 */
using System.IO;
using Cantabile.Core;

public struct TransportState
{
	public TempoMap Map;
	public long Timestamp;
	public double LoopStart;
	public double LoopEnd;
	public double Tempo;
	public double ReferenceTime;
	public double SwingAmount;
	public double Gain;
	private double _reserved;

	public int BarIndex;
	public int BeatsPerBar;
	public int Channel;
	public long Length;
	public long Offset;
	public SongPosition PunchIn;
	public SongPosition PunchOut;
	public LoopMode LoopMode;

	public int GetBeatCount()
	{
		// The cast truncates toward zero; for example LoopStart 10, ReferenceTime 2 and
		// BeatsPerBar 4 give 8 * 4 / 4 = 8.
		return (int)((LoopStart - ReferenceTime) * BeatsPerBar / 4d);
	}

	public int GetPackedState()
	{
		// Subtraction binds before the shift, so BarIndex 3 and beat count 5 give 1 << 4 | 5 = 21.
		return BarIndex - 2 << 4 | GetBeatCount();
	}
}

public struct StateSnapshot
{
	public ulong LowBits;
	public ulong HighBits;
	public uint Checksum;

	public void WriteTo(BinaryWriter wtr)
	{
		wtr.Write(LowBits);
		wtr.Write(HighBits);
		wtr.Write(Checksum);
	}

	public void ReadFrom(BinaryReader rdr, int fileFormatVersion)
	{
		// Reads in the same order WriteTo writes: 8, 8, then 4 bytes.
		LowBits = rdr.ReadUInt64();
		HighBits = rdr.ReadUInt64();
		Checksum = rdr.ReadUInt32();
	}
}

public struct SongPosition
{
	public MusicalTime Position;
	public long StartSample;
	public long EndSample;
	public int Bar;
	public int Beat;
	public byte Flags;

	public bool IsSet()
	{
		return Flags != 0;
	}
}
