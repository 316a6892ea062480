/// <summary>
/// Holds an item's position, timing and edge values, and derives a unit count and a packed value
/// from them.
/// </summary>
public struct LayoutMetrics
{
	public PositionInfo Position;
	public long Timestamp;
	public double Width;
	public double Height;
	public double Top;
	public double Left;
	public double Right;
	public double Bottom;
	private double _reserved;
	public int Depth;
	public int Channels;
	public int Count;
	public long StartOffset;
	public long EndOffset;
	public long Delay;
	public long Duration;
	public int Flags;
	public int ComputeUnits()
	{
		return (int)((Width - Left) * Channels / 4);
	}
	public int ComputePacked()
	{
		// Subtraction binds before shift: Depth 4 with 3 units gives 2<<4 | 3 = 35.
		return Depth - 2 << 4 | ComputeUnits();
	}
}
