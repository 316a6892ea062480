/*
 * Draws a horizontal level meter with one bar per audio channel, a slower-falling peak marker on
 * each bar, scale tick marks and a latched clip state. On each animation tick, OnAnimationTimer
 * reads the current samples from the source buffer and maps them through the shared scale config.
 * It then feeds them to each MeterChannel, which decays the bar and marker levels by growing
 * velocities. A redraw is requested only when a bar or marker would land on a different pixel than
 * it did at the last draw. The static shared scale is pushed to every live instance through a
 * weak-reference list.
 */
using System.Collections.Generic;

#nullable enable


using Topten.GuiKit;

sealed class MeterView : View
{
    public MeterView()
    {
	ThemeClass = "Cantabile.VuMeter2";
	RenderMode = RenderMode.Direct;
	WantsAnimationTimer = true;
	Height = AutoSize.WrapContent;
    // Registering here lets SetSharedScale reach this view later without the list keeping it
    // alive.
    instances.Add(this);
	ApplyScale(sharedScale);
    }
    static WeakReferenceList<MeterView> instances = new WeakReferenceList<MeterView>();

    private static UiScaleConfig? sharedScale;
    private IAudioBuffer? buffer;

    public IAudioBuffer? GetSource()
    {
	return buffer;
    }

    /// <summary>
    /// Passing the current buffer again returns early, so that buffer is not stopped and restarted;
    /// otherwise the old buffer is stopped before the new one is started.
    /// </summary>
    public void SetSource(IAudioBuffer? value)
    {
	if (ReferenceEquals(buffer, value))
	    return;
	if (buffer != null)
	    buffer.Stop();
	buffer = value;
	if (buffer != null)
	{
	    buffer.Start();
	    ResizeChannels(buffer.GetSamples().Length);
	}
	ResizeChannels(0);
	ResetClip();
    }

    /// <summary>
    /// int.MaxValue means every buffer channel gets its own row unless a limit is set.
    /// </summary>
    private int channelLimit = int.MaxValue;

    public int GetChannelLimit()
    {
	return channelLimit;
    }

    /// <summary>
    /// The channel array itself is only rebuilt on the next animation tick, when the count check in
    /// OnAnimationTimer sees the change.
    /// </summary>
    public void SetChannelLimit(int value)
    {
	channelLimit = value;
	InvalidateMeasure();
    }

    public static UiScaleConfig GetSharedScale()
    {
	return sharedScale;
    }

    public static void SetSharedScale(UiScaleConfig value)
    {
	sharedScale = value;
	foreach (MeterView o in instances.Enumerate())
	    o.ApplyScale(sharedScale);
    }

    private MeterView.MeterChannel[] channels = new MeterView.MeterChannel[2];

    public int GetChannelCount()
    {
	return channels.Length;
    }

    private void ResizeChannels(int count)
    {
	channels = new MeterView.MeterChannel[count];
	Invalidate();
	InvalidateMeasure();
    }

    private List<MeterView.TickMark> ticks = new List<MeterView.TickMark>();

    /// <summary>
    /// Hot bounds default to 0.8 and 1.0 unless the MainModeTicks group overrides them, and they
    /// are converted through ScaleMin at the end.
    /// </summary>
    private void ApplyScale(UiScaleConfig config)
    {
	scale = config;
	hotStart = 0.8d;
	hotEnd = 1.0d;
	ticks.Clear();
    UiScaleConfig.TickGroup r;
	if (config.UiKinds.TryGetValue("MainModeTicks", out r))
	{
	    foreach (UiScaleConfig.TickEntry b in r.Ticks)
	    {
		switch (b.Kind)
		{
		case UiScaleConfig.UITickKind.major:
		case UiScaleConfig.UITickKind.minor:
		    double o = config.ScaleMin(b.rawValue);
		    // Ticks that scale to 0 or 1 or beyond are dropped, so none is drawn on the meter's
		    // edges.
		    if (o > 0 && o < 1)
		    {
			ticks.Add(new MeterView.TickMark { Position = o, IsMajor = b.Kind == UiScaleConfig.UITickKind.major, });
		    }
		    break;
		case UiScaleConfig.UITickKind.hotStart:
		    hotStart = b.rawValue;
		    break;
		case UiScaleConfig.UITickKind.hotEnd:
		    hotEnd = b.rawValue;
		    break;
		case UiScaleConfig.UITickKind.clipIndicator:
		    // clipLevel stays unscaled because OnAnimationTimer compares it against raw samples.
		    clipLevel = b.rawValue;
		    break;
		}
	    }
	}
	hotStart = scale.ScaleMin(hotStart);
	hotEnd = scale.ScaleMin(hotEnd);
    }

    /// <summary>
    /// redrawPending stays set until OnDraw clears it, so repeated requests within one frame cause
    /// a single Invalidate.
    /// </summary>
    private void RequestRedraw()
    {
	if (!redrawPending)
	{
	    redrawPending = true;
	    Invalidate();
	}
    }
    private double clipLevel;
    private double hotStart;
    private double hotEnd;

    private UiScaleConfig? scale;

    private void UpdateChannel(int channel, double level)
    {
	if (level < 0)
	    level = 0;
	if (level > 1)
	    level = 1;
	if (channels[channel].SetTarget(this, level))
	    RequestRedraw();
    }

    /// <summary>
    /// 4 is subtracted to match the 2-unit inset that OnDraw applies on each side.
    /// </summary>
    private double LevelToPixels(double level)
    {
	double width = (ContentBounds.Width - 4);
	if (level > 1)
	    level = 1;
	return width * level;
    }

    private bool redrawPending;
    private MeterView.ThemeData theme;

    protected override void OnDraw(DrawingContext dc)
    {
	redrawPending = false;
	base.OnDraw(dc);
	Rectangle row = ContentBounds.ApplyInsets(new EdgeInsets(2));
	Rectangle content = row;
	// Rows are separated by 1-unit gaps; for example, a height of 20 with 2 channels gives (20 -
	// 1) / 2 = 9.5 per row.
	double rowHeight = (row.Height - (channels.Length - 1)) / channels.Length;

	row.Height = rowHeight;
	double lineWidth = DpiContent.ToPoints(1);
	for (int index = 0; index < channels.Length; ++index)
	{
	    double markerX = LevelToPixels(channels[index].markerLevel);
	    channels[index].markerPixels = markerX;
	    double level = channels[index].barLevel;
	    double barWidth = LevelToPixels(level);
	    channels[index].barPixels = barWidth;
	    Rectangle bar = row;
	    bar.Width = barWidth;

	    var color = theme.IndicatorColorCold;
	    // Between hotStart and hotEnd, the hot color is blended in with alpha proportional to the
	    // position; with bounds 0.8 and 1.0, level 0.9 gives (0.1 / 0.2) * 255 = 127.
	    if (level >= hotStart)
	    {
		if (level > hotEnd)
		    color = theme.IndicatorColorHot;
		else
		{
		    var color2 = new Color(theme.IndicatorColorHot, (byte)((level - hotStart) / (hotEnd - hotStart) * 255d));
		    color = Color.Blend(color, color2);
		}
	    }
	    dc.FillRectangle(bar, color);

	    // When the marker sits exactly at the bar's end on an odd coordinate, it is moved one unit
	    // right.
	    if (markerX == barWidth && markerX % 2 == 1)
		++markerX;
	    dc.FillRectangle(new Rectangle(2 + markerX, row.Top, lineWidth, rowHeight), theme.IndicatorColorHot);
	    row.Top += rowHeight + 1;
	}
	for (int index = 0; index < ticks.Count; ++index)
	{
	    MeterView.TickMark tick = ticks[index];
	    double tickX = LevelToPixels(tick.Position);
	    if (tick.IsMajor)
	    {
		dc.FillRectangle(new Rectangle(2 + tickX, content.Top, lineWidth, content.Height), theme.MajorTickColor);
	    }
	    else
	    {
		// Minor ticks are half the content height, centred vertically.
		dc.FillRectangle(new Rectangle(2 + tickX, (content.Top + content.Bottom) / 2 - content.Height / 4, lineWidth, content.Height / 2), theme.MinorTickColor);
	    }
	}
    }

    private uint clipTick;
    private bool clipLatched;

    private void ResetClip()
    {
	StateChecked = false;
	clipLatched = false;
    }

    /// <summary>
    /// A clip latches the checked state, which clears only after more than 5000 timer ticks pass
    /// without a new clip.
    /// </summary>
    private void UpdateClip(bool clipped)
    {
	if (clipped)
	{
	    StateChecked = true;
	    clipLatched = true;
	    clipTick = AnimationTimer.TickID;
	}
	else
	{
	    if (!clipLatched)
		return;
	    // Unsigned subtraction wraps, so the elapsed count stays correct when TickID overflows.
	    if (AnimationTimer.TickID - clipTick <= 5000U)
		return;
	    StateChecked = false;
	    clipLatched = false;
	}
    }

    protected override void OnAnimationTimer()
    {
	bool hit = true;

	if (buffer != null)
	{
	    float[] samples = buffer.GetSamples();
	    int count = global::System.Math.Min(samples.Length, GetChannelLimit());
	    if (count != channels.Length)
	    {
		// On a count change, this tick only rebuilds the channels and reads no samples.
		ResizeChannels(count);
		InvalidateMeasure();
		ResetClip();
	    }
	    else
	    {
		bool clipped = false;

		for (int index = 0; index < channels.Length; ++index)
		{
		    double sample = samples[index];
		    if (sample > clipLevel)
			clipped |= hit;
		    // The last displayed channel takes the peak of all remaining samples; with 6 samples
		    // and a limit of 2, channel 1 shows the maximum of samples 1 to 5.
		    if (index < GetChannelLimit() - 1)
		    {
			UpdateChannel(index, this.scale.ScaleMin(sample));
			continue;
		    }
		    double peak = samples[index];
		    // This inner loop advances index to samples.Length, which also ends the outer loop.
		    while (++index < samples.Length)
		    {
			double next = samples[index];
			if (next > peak)
			    peak = next;
		    }
		    UpdateChannel(GetChannelLimit() - 1, this.scale.ScaleMin(peak));
		}
		UpdateClip(clipped);
	    }
	}
	else
	{
	    if (channels.Length != 0)
	    {
		ResizeChannels(0);
		ResetClip();
	    }
	}
	// Every channel is animated each tick, even when no buffer is set.
	bool moving = false;

	int i = 0;
    while (i < channels.Length)
    {
	    moving |= channels[i].Animate(this);
	    ++i;
	}

	if (!moving)
	    return;
	RequestRedraw();
    }

    protected override SizeI OnMeasureContent(ScaleFactor dpiScale, MeasureKind kind, int availableWidth,
	int availableHeight)
    {
	// Height is 2 units of padding on each side, 4 per channel and 1 per gap; for 2 channels that
	// is 4 + 8 + 1 = 13 before DPI scaling.
	return dpiScale.ToPixels(new Size(100, 4 + GetChannelCount() * (4) + (GetChannelCount()-1)));
    }

    protected override void OnLoadTheme()
    {
	base.OnLoadTheme();
	theme = GetThemeClass<MeterView.ThemeData>();
	Background = theme.Frame;
    }

    private sealed class ThemeData
    {
	public Color IndicatorColorCold = Color.White;
	public Color IndicatorColorHot = Color.Black;
	public Color MajorTickColor = Color.White;
	public Color MinorTickColor = Color.White;
	public IDrawable? Frame = null;
    }

#nullable enable
    private struct MeterChannel
    {
	public double targetLevel;
	public double barLevel;
	public double markerLevel;
	public double barPixels;
	public double markerPixels;
	public double barVelocity;
	public double markerVelocity;

	public bool Animate(MeterView view)
	{
	    // Each level falls by its velocity and never below its floor, the target for the bar and
	    // the bar for the marker. The bar's velocity drops by 0.0006 per tick, so after n ticks it
	    // has fallen 0.0006 * n(n-1)/2.
	    barLevel += barVelocity;
	    if (barLevel < targetLevel)
		barLevel = targetLevel;
	    markerLevel += markerVelocity;
	    if (markerLevel < barLevel)
		markerLevel = barLevel;
	    barVelocity -= 0.0006;
	    markerVelocity -= 0.0003;
	    return HasChanged(view);
	}

	public bool SetTarget(MeterView view, double offHoldValue)
	{
	    // A rising level jumps both the bar and the marker up at once and resets their fall speed,
	    // while a falling level only lowers the target the bar decays toward.
	    targetLevel = offHoldValue;

	    if (offHoldValue > barLevel)
	    {
		barLevel = offHoldValue;
		barVelocity = 0.0f;
	    }

	    if (offHoldValue > markerLevel)
	    {
		markerLevel = offHoldValue;
		markerVelocity = 0.0f;
	    }
	    return HasChanged(view);
	}

	/// <summary>
	/// The comparison is against the pixels recorded in the last OnDraw, so sub-pixel movement does
	/// not trigger a redraw.
	/// </summary>
	private bool HasChanged(MeterView view)
	{
	    return view.LevelToPixels(barLevel) != barPixels || view.LevelToPixels(markerLevel) != markerPixels;
	}
    }
    private sealed class TickMark
    {
	public double Position;
	public bool IsMajor;
    }
}
