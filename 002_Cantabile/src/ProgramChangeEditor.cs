/*
 * Edits program-change settings with a channel mask, source and target program fields and a target
 * channel. Every control's change calls SafeApply. UpdateView pushes the settings into the
 * controls, and ApplyChanges writes all four back.
 */
using Topten.GuiKit;

public sealed class ProgramChangeEditor : ViewUpdater
{
	ProgramChangeSettings _settings;
	ChannelMaskPicker _channelMask;
	PathEditor _sourceProgram;
	PathEditor _targetProgram;
	ChannelComboBox _targetChannel;

	public ProgramChangeEditor(FilterItemBase item) : base(item)
	{
		// The cast throws if the item is not a ProgramChangeSettings.
		_settings = (ProgramChangeSettings)item;
	}

	public override View CreateView()
	{
		// The picker is built before the layout so multi-select can be turned on, which allows
		// more than one channel.
		_channelMask = new ChannelMaskPicker() { ChangedCallback = SafeApply };
		_channelMask.SetMultiSelect(true);

		// The grid has two columns, so each label must be followed directly by its editor.
		return new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
				_channelMask,
				new GridLayout()
				{
					Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
					ColumnSpacing = 10,
					RowSpacing = 5,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(StringDecoder.GetString(1410018593), null)),
						_sourceProgram = new PathEditor() { TextChanged = SafeApply },
						new Label(Localizer.Translate(StringDecoder.GetString(1410018618), null)),
						_targetProgram = new PathEditor() { TextChanged = SafeApply },
						new Label(Localizer.Translate(StringDecoder.GetString(1410020394), null)),
						_targetChannel = new ChannelComboBox() { SelectionChanged = SafeApply },
					},
				},
			},
		};
	}

	protected override void UpdateView()
	{
		_channelMask.SetChannelMask(_settings.ChannelMask);
		_sourceProgram.Value = _settings.SourceProgram;
		_targetProgram.Value = _settings.TargetProgram;
		_targetChannel.SelectedItem = _settings.TargetChannel;
	}

	/// <summary>
	/// All four settings are overwritten on every call, whichever control changed.
	/// </summary>
	protected override void ApplyChanges()
	{
		_settings.ChannelMask = _channelMask.GetChannelMask();
		_settings.SourceProgram = _sourceProgram.Value;
		_settings.TargetProgram = _targetProgram.Value;
		_settings.TargetChannel = _targetChannel.SelectedItem;
	}
}
