/*
 * Lets the user edit a channel controller-mapping filter item through a form. CreateView builds
 * the controls and wires every change event to SafeApply. UpdateView copies the item's fields into
 * the controls, and ApplyChanges copies them all back. When the source or target controller kind
 * changes, the matching controller and min/max fields are first switched to that kind and then
 * applied. ApplyViewState sends the target controller and target range views past the base
 * handling.
 */
using Topten.GuiKit;
using Cantabile;
using Cantabile.Core;

public sealed class ControllerMappingEditor2 : ViewUpdater
{
	ChannelControllerMapFilterItem _item;
	ChannelMaskPicker _channelMask;
	ControllerKindComboBox _sourceKind;
	ControllerValueField _sourceController;
	ValueSpinnerField _sourceMin;
	ValueSpinnerField _sourceMax;
	ControllerKindComboBox _targetKind;
	ControllerValueField _targetController;
	ValueSpinnerField _targetMin;
	ValueSpinnerField _targetMax;
	ChannelComboBox _newChannel;
	CheckBox _duplicate;
	ComboBox<OutOfRangeMode> _outOfRangeMode;

	public ControllerMappingEditor2(FilterItemBase item) : base(item)
	{
		// The cast throws if the base item is not a ChannelControllerMapFilterItem.
		_item = (ChannelControllerMapFilterItem)item;
	}

	public override View CreateView()
	{
		// This field is created before the layout because the grid initializer inserts this
		// existing instance rather than constructing one. Only the target controller field is
		// allowed to be left unassigned.
		_targetController = new ControllerValueField() { TextChanged = SafeApply };
		_targetController.SetAllowUnassigned(true);

		// The grid has five columns. Its header row starts and ends with empty View cells. Each
		// following row is a label followed by the kind, controller, min and max controls, so each
		// row must list exactly five views or the cells shift.
		return new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(StringDecoder.GetString(1410019997), null)),
				_channelMask = new ChannelMaskPicker() { ChangedCallback = SafeApply },
				new GridLayout()
				{
					Columns = GridMetrics.Repeat(5, AutoSize.WrapContent),
					ColumnSpacing = 10,
					RowSpacing = 5,
					InitSubViews = new View[]
					{
						new View(),
						new TextView(Localizer.Translate(StringDecoder.GetString(1410020027), null)),
						new TextView(Localizer.Translate(StringDecoder.GetString(1410046677), null)),
						new TextView(Localizer.Translate(StringDecoder.GetString(1410020045), null)),
						new View(),

						new Label(Localizer.Translate(StringDecoder.GetString(1410020057), null)),
						_sourceKind = new ControllerKindComboBox() { SelectionChanged = OnSourceKindChanged },
						_sourceController = new ControllerValueField() { TextChanged = SafeApply },
						_sourceMin = new ValueSpinnerField() { TextChanged = SafeApply },
						_sourceMax = new ValueSpinnerField() { TextChanged = SafeApply },

						new Label(Localizer.Translate(StringDecoder.GetString(1410020068), null)),
						_targetKind = new ControllerKindComboBox()
						{
							SelectionChanged = () =>
							{
								// The min field is passed true and the max field false, the same
								// as in OnSourceKindChanged. The fields are switched before
								// SafeApply so the values read back are parsed for the new kind.
								_targetController.SetControllerKind(_targetKind.SelectedItem);
								_targetMin.SetControllerKind(_targetKind.SelectedItem, true);
								_targetMax.SetControllerKind(_targetKind.SelectedItem, false);
								SafeApply();
							},
						},
						_targetController,
						_targetMin = new ValueSpinnerField() { TextChanged = SafeApply },
						_targetMax = new ValueSpinnerField() { TextChanged = SafeApply },
					},
				},
				new LinearLayout(Orientation.Horizontal)
				{
					Gravity = Gravity.Left | Gravity.CenterVertical,
					Height = AutoSize.WrapContent,
					Spacing = 10,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(StringDecoder.GetString(1410020081), null)),
						_newChannel = new ChannelComboBox() { SelectionChanged = SafeApply },
						_duplicate = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410020613), null)) { Click = SafeApply },
						new Label(Localizer.Translate(StringDecoder.GetString(1410020635), null)),
						_outOfRangeMode = new OutOfRangeModeComboBox() { SelectionChanged = SafeApply },
					},
				},
			},
		};
	}

	protected override void UpdateView()
	{
		// Each field is given its controller kind before its value is written, so the value is
		// shown in that kind's format. Here the min/max flag is passed as null, unlike the
		// kind-change handlers.
		_channelMask.SetChannelMask(_item.ChannelMask);
		_sourceKind.SelectedItem = _item.SourceControllerKind;
		_sourceController.SetControllerKind(_item.SourceControllerKind);
		_sourceController.DisplayValue(_item.SourceController);
		_sourceMin.SetControllerKind(_item.SourceControllerKind, null);
		_sourceMin.WriteValue(_item.SourceValueMin);
		_sourceMax.SetControllerKind(_item.SourceControllerKind, null);
		_sourceMax.WriteValue(_item.SourceValueMax);
		_targetKind.SelectedItem = _item.TargetControllerKind;
		_targetController.SetControllerKind(_item.TargetControllerKind);
		_targetController.DisplayValue(_item.TargetController);
		_targetMin.SetControllerKind(_item.TargetControllerKind, null);
		_targetMin.WriteValue(_item.TargetValueMin);
		_targetMax.SetControllerKind(_item.TargetControllerKind, null);
		_targetMax.WriteValue(_item.TargetValueMax);
		_newChannel.SelectedItem = _item.NewChannel;
		_duplicate.Checked = _item.Duplicate;
		_outOfRangeMode.SelectedItem = _item.OutOfRangeMode;
	}

	/// <summary>
	/// Every control is read back on each call, whichever one triggered it.
	/// </summary>
	protected override void ApplyChanges()
	{
		_item.ChannelMask = _channelMask.GetChannelMask();
		_item.SourceControllerKind = _sourceKind.SelectedItem;
		_item.SourceController = _sourceController.ParseValue();
		_item.SourceValueMin = _sourceMin.ReadValue();
		_item.SourceValueMax = _sourceMax.ReadValue();
		_item.TargetControllerKind = _targetKind.SelectedItem;
		_item.TargetController = _targetController.ParseValue();
		_item.TargetValueMin = _targetMin.ReadValue();
		_item.TargetValueMax = _targetMax.ReadValue();
		_item.NewChannel = _newChannel.SelectedItem;
		_item.Duplicate = _duplicate.Checked;
		_item.OutOfRangeMode = _outOfRangeMode.SelectedItem;
	}

	public override void ApplyViewState(View view, MidiMessage message)
	{
		// Target controller, min and max views return without reaching the base implementation;
		// all other views go to base.ApplyViewState.
		if (view == _targetController || view == _targetMax || view == _targetMin)
			return;

		base.ApplyViewState(view, message);
	}

	void OnSourceKindChanged()
	{
		// Source-side counterpart of the target kind handler: it reconfigures the controller, min
		// and max fields, then applies.
		_sourceController.SetControllerKind(_sourceKind.SelectedItem);
		_sourceMin.SetControllerKind(_sourceKind.SelectedItem, true);
		_sourceMax.SetControllerKind(_sourceKind.SelectedItem, false);
		SafeApply();
	}

	/// <summary>
	/// Offers eleven controller kinds in a fixed order, with None last, and shows each one by its
	/// name from ChannelControllerMapFilterItem.
	/// </summary>
	public sealed class ControllerKindComboBox : ComboBox<ControllerKind>
	{
		public ControllerKindComboBox()
		{
			Items.AddRange(new ControllerKind[]
			{
				ControllerKind.CCCoarse,
				ControllerKind.CCFine,
				ControllerKind.NRPNCoarse,
				ControllerKind.NRPNFine,
				ControllerKind.RPNCoarse,
				ControllerKind.RPNFine,
				ControllerKind.ChannelPressure,
				ControllerKind.PitchBend,
				ControllerKind.ProgramNumber,
				ControllerKind.SongSelect,
				ControllerKind.None,
			});
		}

		protected override string OnFormatItem(ControllerKind kind)
		{
			return ChannelControllerMapFilterItem.GetControllerKindName(kind);
		}
	}
}
