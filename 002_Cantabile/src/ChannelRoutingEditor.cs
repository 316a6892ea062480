using Topten.GuiKit;

/// <summary>
/// Editor panel for a channel map filter: the source and the target channel masks.
/// </summary>
public sealed class ChannelRoutingEditor : ViewUpdater
{
	ChannelMapFilterItem _item;
	ChannelMaskPicker _sourceChannels;
	ChannelMaskPicker _targetChannels;

	public ChannelRoutingEditor(FilterItemBase item) : base(item)
	{
		_item = (ChannelMapFilterItem)item;
	}

	public override View CreateView()
	{
		return new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(ResourceString.Placeholder("ChannelRoutingEditor.SourceChannel"), null)),
				_sourceChannels = new ChannelMaskPicker() { ChangedCallback = SafeApply },
				new Label(Localizer.Translate(ResourceString.Placeholder("ChannelRoutingEditor.TargetChannel"), null)),
				_targetChannels = new ChannelMaskPicker() { ChangedCallback = SafeApply },
			}
		};
	}

	protected override void UpdateView()
	{
		_sourceChannels.SetChannelMask(_item.SourceChannels);
		_targetChannels.SetChannelMask(_item.TargetChannels);
	}

	protected override void ApplyChanges()
	{
		_item.SourceChannels = _sourceChannels.GetChannelMask();
		_item.TargetChannels = _targetChannels.GetChannelMask();
	}

	public override void ApplyViewState(View view, MidiMessage message)
	{
		// Incoming MIDI picks the source channel only; the target is chosen by hand.
		if (view == _targetChannels)
			return;

		base.ApplyViewState(view, message);
	}
}
