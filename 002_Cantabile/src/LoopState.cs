/// <summary>
/// Holds a loop's positions, tempo, bounds and markers. Bar count is (CurrentPosition − LoopStart)
/// × Resolution / 4, truncated: position 10, start 2 and resolution 4 give 8. The encoded state is
/// Flags − 2 shifted left four bits, ORed with that count.
/// </summary>
public struct LoopState
{
	public SyncPoint Sync;
	public long Timestamp;
	public double CurrentPosition;
	public double Tempo;
	public double LoopEnd;
	public double LoopStart;
	public double Offset;
	public double Latency;
	private double _reserved;
	public int Flags;
	public int Resolution;
	public int Index;
	public long StartTicks;
	public long EndTicks;
	public Marker StartMarker;
	public Marker EndMarker;
	public Cantabile.Core.LoopMode LoopMode;
	public int ComputeBarCount()
	{
		return (int)((CurrentPosition - LoopStart) * Resolution / 4d);
	}
	public int ComputeEncodedState()
	{
		return Flags - 2 << 4 | ComputeBarCount();
	}
}
