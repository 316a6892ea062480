using Cantabile.Core;

/// <summary>
/// A struct that contains the current transport position and timing configuration
/// </summary>
public struct TransportPosition
{
	/// <summary>
	/// The time base the position is measured from
	/// </summary>
	public TimeBase Origin;

	/// <summary>
	/// The position in ticks
	/// </summary>
	public long Ticks;

	/// <summary>
	/// The position in beats
	/// </summary>
	public double Beat;

	/// <summary>
	/// The fractional part of the current beat
	/// </summary>
	public double BeatFraction;

	/// <summary>
	/// The current tempo
	/// </summary>
	public double Tempo;

	/// <summary>
	/// The beat position at which the current bar starts
	/// </summary>
	public double BarStart;

	/// <summary>
	/// The offset of the current bar
	/// </summary>
	public double BarOffset;

	/// <summary>
	/// The position in seconds
	/// </summary>
	public double Seconds;

	private double _cachedValue;

	/// <summary>
	/// The note value of the time signature
	/// </summary>
	public int NoteValue;

	/// <summary>
	/// The number of beats in each bar
	/// </summary>
	public int BeatsPerBar;

	/// <summary>
	/// The beat subdivision
	/// </summary>
	public int Subdivision;

	/// <summary>
	/// Start position, in samples
	/// </summary>
	public long SampleStart;

	/// <summary>
	/// Length, in samples
	/// </summary>
	public long SampleLength;

	/// <summary>
	/// The loop start region
	/// </summary>
	public LoopRegion LoopStart;

	/// <summary>
	/// The loop end region
	/// </summary>
	public LoopRegion LoopEnd;

	/// <summary>
	/// Transport loop mode
	/// </summary>
	public LoopMode LoopMode;

	/// <summary>
	/// The offset of the current beat within the bar
	/// </summary>
	public int GetBeatOffset()
	{
		// Subtracts the bar start, scales by BeatsPerBar/4 and truncates toward zero. For example,
		// Beat 6 with BarStart 4 and 4 beats per bar gives 2, and with 3 beats per bar 1.5
		// truncates to 1.
		return (int)((Beat - BarStart) * BeatsPerBar / 4d);
	}

	/// <summary>
	/// The note value and beat offset packed into a single value
	/// </summary>
	public int GetPackedPosition()
	{
		// Subtraction binds before the shift and the shift before the OR, so this is ((NoteValue -
		// 2) << 4) | offset. NoteValue 4 with offset 2 gives 32 | 2 = 34. Offsets outside 0 to 15
		// spill into the note value bits.
		return NoteValue - 2 << 4 | GetBeatOffset();
	}
}
