using Topten.GuiKit;

/// <summary>
/// Editor panel for a key range filter: the channels it applies to, the span of notes, the
/// transpose and new channel, and the notes-only, suppress and passthrough options.
/// </summary>
public sealed class MidiRemapView : ViewUpdater
{
	KeyRangeFilter _item;
	ChannelMaskPicker _channelMask;
	IntegerSpinnerField2 _keyRangeLow;
	IntegerSpinnerField2 _keyRangeHigh;
	NumericField _transpose;
	ChannelComboBox _newChannel;
	CheckBox _notesOnly;
	CheckBox _suppress;
	CheckBox _passthrough;

	public MidiRemapView(FilterItemBase item) : base(item)
	{
		_item = (KeyRangeFilter)item;
	}

	public override View CreateView()
	{
		return new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.ApplyToChannel"), null)),
				_channelMask = new ChannelMaskPicker() { ChangedCallback = SafeApply },
				new GridLayout()
				{
					MarginTop = 10,
					Columns = GridMetrics.Repeat(4, -2),
					ColumnSpacing = 10,
					RowSpacing = 5,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.KeyRange"), null)),
						_keyRangeLow = new IntegerSpinnerField2() { TextChanged = SafeApply },
						new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.To"), null)),
						_keyRangeHigh = new IntegerSpinnerField2() { TextChanged = SafeApply },

						new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.Transpose"), null)),
						_transpose = new NumericField() { Width = 160, TextChanged = SafeApply },
						new Label(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.Channel"), null)),
						_newChannel = new ChannelComboBox() { SelectionChanged = SafeApply },
					}
				},
				new LinearLayout(Orientation.Horizontal)
				{
					Spacing = 8,
					Height = -2,
					InitSubViews = new View[]
					{
						_notesOnly = new CheckBox(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.NotesOnly"), null)) { Click = SafeApply },
						_suppress = new CheckBox(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.Suppress"), null)) { Click = SafeApply },
						_passthrough = new CheckBox(Localizer.Translate(ResourceString.Placeholder("MidiRemapView.Passthrough"), null)) { Click = SafeApply },
					}
				},
			}
		};
	}

	protected override void UpdateView()
	{
		_channelMask.SetChannelMask(_item.ChannelMask);
		_keyRangeLow.SetIntValue(_item.KeyRangeLow);
		_keyRangeHigh.SetIntValue(_item.KeyRangeHigh);
		_transpose.SetValue(_item.Transpose);
		_newChannel.SelectedItem = _item.NewChannel;
		_notesOnly.Checked = _item.NotesOnly;
		_suppress.Checked = _item.SuppressOutOfRangeNotes;
		_passthrough.Checked = _item.PassthroughOriginalEvent;
	}

	/// <summary>
	/// The low and high keys are stored as entered; an inverted range is written back unchanged.
	/// </summary>
	protected override void ApplyChanges()
	{
		_item.ChannelMask = _channelMask.GetChannelMask();
		_item.KeyRangeLow = _keyRangeLow.ParseValue();
		_item.KeyRangeHigh = _keyRangeHigh.ParseValue();
		_item.Transpose = _transpose.GetValue();
		_item.NewChannel = _newChannel.SelectedItem;
		_item.NotesOnly = _notesOnly.Checked;
		_item.SuppressOutOfRangeNotes = _suppress.Checked;
		_item.PassthroughOriginalEvent = _passthrough.Checked;
	}
}
