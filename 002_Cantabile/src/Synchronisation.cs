/// <summary>
/// Carries a snapshot of playback position, tempo, levels, bar shape and loop markers, and packs
/// the bar length together with an elapsed frame count.
/// </summary>
public struct StreamTiming
{
	public TimingHeader Header;
	public long Timestamp;

	public double CurrentPosition;
	public double LoopLength;
	public double TempoBpm;
	public double StartPosition;
	public double FadeLevel;
	public double VolumeLevel;

	private double reserved;

	public int BeatsPerBar;
	public int SubdivisionsPerBeat;
	public int ChannelCount;
	public long StartSample;
	public long EndSample;

	public LoopMarker InLoopMarker;
	public LoopMarker OutLoopMarker;
	public Cantabile.Core.LoopMode LoopMode;

	public int GetFrameCount()
	{
		return (int)((CurrentPosition - StartPosition) * SubdivisionsPerBeat / 4);
	}

	public int GetPackedState()
	{
		// Subtraction binds before the shift, so 4 beats per bar and 8 frames give (2 << 4) | 8 =
		// 40.
		return BeatsPerBar - 2 << 4 | GetFrameCount();
	}
}

public enum AudioDriverType
{
	Null = 0,
	OfflineRender,
	Multi,
	Asio,
	WASAPIOut,
}
