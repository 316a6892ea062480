/*
 * Builds a vertical panel with a label above a channel-mask picker for a channel-select filter,
 * copying the filter's source channels into the picker on update and back when the picker reports
 * a change.
 */
using Topten.GuiKit;

public sealed class ChannelSettingsView2 : ViewUpdater
{
	ChannelSelectFilter _filter;
	ChannelMaskPicker _picker = null!;

	public ChannelSettingsView2(FilterItemBase item) : base(item)
	{
		_filter = (ChannelSelectFilter)item;
	}

	public override View CreateView()
	{
		var layout = new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
		};
		layout.InitSubViews = new View[]
		{
			new Label(Localizer.Translate(StringDecoder.GetString(1410020481), null)),
			_picker = new ChannelMaskPicker()
			{
				ChangedCallback = SafeApply,
			},
		};
		return layout;
	}

	protected override void UpdateView()
	{
		// The picker shows the filter's current mask, so changes made elsewhere appear here.
		_picker.SetChannelMask(_filter.SourceChannels);
	}

	protected override void ApplyChanges()
	{
		_filter.SourceChannels = _picker.GetChannelMask();
	}
}
