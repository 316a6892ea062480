/*
 * Edits the two channel masks of a voice allocator filter through two pickers. The first picker
 * selects one channel, and the second selects any number of target channels. CreateView must run
 * first, because UpdateView copies the filter's masks into the pickers and ApplyChanges copies
 * them back. A click on either picker reaches SafeApply through its ChangedCallback.
 */
using Topten.GuiKit;

public sealed class ChannelMaskPage : ViewUpdater
{
	VoiceAllocatorFilter _filter;
	ChannelMaskPicker _channelMask;
	ChannelMaskPicker _targetChannelMask;

	public ChannelMaskPage(FilterItemBase filter)
		: base(filter)
	{
		_filter = (VoiceAllocatorFilter)filter;
	}

	public override View CreateView()
	{
		_channelMask = new ChannelMaskPicker()
		{
			ChangedCallback = SafeApply,
		};
		// The mode is set before any value, because each mode setter resets the picker. With All
		// disallowed in single-select mode, only the Zero button shows.
		_channelMask.SetMultiSelect(false);
		_channelMask.SetAllowsAll(false);

		_targetChannelMask = new ChannelMaskPicker()
		{
			ChangedCallback = SafeApply,
		};
		_targetChannelMask.SetMultiSelect(true);
		_targetChannelMask.SetAllowsAll(false);

		return new LinearLayout(Orientation.Vertical)
		{
			Spacing=5,
			InitSubViews=
			[
				new Label(Cantabile.Locale.VST3RoutingDlgHeading),
				_channelMask,

				new Label(Cantabile.Locale.VST3RoutingDlgExtraOutputsLabel),
				_targetChannelMask,
			]
		};
	}

	protected override void UpdateView()
	{
		_channelMask.SetChannelMask(_filter.ChannelMask);
		_targetChannelMask.SetChannelMask(_filter.TargetChannelMask);
	}

	protected override void ApplyChanges()
	{
		_filter.ChannelMask = _channelMask.GetChannelMask();
		_filter.TargetChannelMask = _targetChannelMask.GetChannelMask();
	}

	public override void ApplyViewState(View source, MidiMessage args)
	{
		// Events from the target picker stop here and never reach the base handling; events from
		// the source picker still do.
		if (source==_targetChannelMask)
			return;
		base.ApplyViewState(source, args);
	}
}
