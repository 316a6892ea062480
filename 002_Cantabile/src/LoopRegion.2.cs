/// <summary>
/// Describes a loop region
/// </summary>
public struct LoopRegion
{
	/// <summary>
	/// The anchor of the region
	/// </summary>
	public LoopAnchor Anchor;

	/// <summary>
	/// The first position, in ticks
	/// </summary>
	public long FirstTicks;

	/// <summary>
	/// The last position, in ticks
	/// </summary>
	public long LastTicks;

	/// <summary>
	/// The first bar
	/// </summary>
	public int FirstBar;

	/// <summary>
	/// The last bar
	/// </summary>
	public int LastBar;

	/// <summary>
	/// Non-zero when the region is enabled
	/// </summary>
	public byte EnabledFlag;

	/// <summary>
	/// Any non-zero byte counts as enabled, not just 1, so a value read from elsewhere needs no
	/// normalising.
	/// </summary>
	public bool IsEnabled()
	{
		return EnabledFlag != 0;
	}
}
