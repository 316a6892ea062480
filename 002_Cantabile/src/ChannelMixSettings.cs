/*
 * Serializable mix assignment for one channel: a channel name, a level, and pan and fade
 * placements, each mapped to a JSON key by its attribute.
 */
using Cantabile;
using Topten.JsonKit;

public sealed class ChannelMixSettings : AssignmentRecord
{
	private string assignedChannel;
	private float mixLevel;
	private PanPlacement panPlacement;
	private FadePlacement fadePlacement;

	public ChannelMixSettings()
	{
		// New instances start at level 1, while the placements keep their enum defaults.
		MixLevel = 1;
	}

	[JsonAttribute("assignedChannel")]
	public string AssignedChannel
	{
		get => assignedChannel;
		set => assignedChannel = value;
	}

	[JsonAttribute("mixLevel")]
	public float MixLevel
	{
		get => mixLevel;
		set => mixLevel = value;
	}

	[JsonAttribute("panPlacement")]
	public PanPlacement PanPlacement
	{
		get => panPlacement;
		set => panPlacement = value;
	}

	[JsonAttribute("fadePlacement")]
	public FadePlacement FadePlacement
	{
		get => fadePlacement;
		set => fadePlacement = value;
	}
}
