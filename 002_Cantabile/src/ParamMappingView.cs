using System.Linq;
using Topten.GuiKit;
using Cantabile.Core;

/// <summary>
/// Editor panel for a parameter automation filter: the channels it applies to, the source
/// controller and its value range, and the target parameter with its range from 0 to 1.
/// </summary>
public sealed class ParamMappingView : ViewUpdater
{
	ParameterAutomationFilterItem _item;
	ChannelMaskPicker _channelMask;
	ControllerValueField _sourceController;
	ValueSpinnerField _sourceMin;
	ValueSpinnerField _sourceMax;
	ComboBox<long> _param;
	DoubleField _paramMin;
	DoubleField _paramMax;

	public ParamMappingView(FilterItemBase item) : base(item)
	{
		_item = (ParameterAutomationFilterItem)item;
	}

	public override View CreateView()
	{
		// Without an automation target every field is disabled and the parameter list stays empty.
		var target = host.GetParent().GetAutomationTarget();

		var root = new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.ApplyToChannel"), null)),
				_channelMask = new ChannelMaskPicker() { ChangedCallback = SafeApply },
				new GridLayout()
				{
					Columns = GridMetrics.Repeat(6, -2),
					ColumnSpacing = 5,
					RowSpacing = 5,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.SourceController"), null)),
						_sourceController = new ControllerValueField() { TextChanged = SafeApply },
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.Range"), null)),
						_sourceMin = new ValueSpinnerField() { TextChanged = SafeApply, Width = 55 },
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.To"), null)),
						_sourceMax = new ValueSpinnerField() { TextChanged = SafeApply, Width = 55 },

						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.TargetParameter"), null)),
						_param = new ComboBox<long>()
						{
							SelectionChanged = SafeApply,
							FormatItem = (id) => target.GetLabel(id),
						},
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.Range"), null)),
						_paramMin = new DoubleField() { TextChanged = SafeApply, Step = 0.01, MinValue = 0, MaxValue = 1, Width = 55 },
						new Label(Localizer.Translate(ResourceString.Placeholder("ParamMappingView.To"), null)),
						_paramMax = new DoubleField() { TextChanged = SafeApply, Step = 0.01, MinValue = 0, MaxValue = 1, Width = 55 },
					},
				},
			},
		};

		if (target == null)
		{
			foreach (var v in root.AllSubViews(false))
				v.Enabled = false;
		}
		else
		{
			_param.Items.AddRange(target.GetLabels().Select(x => x.Key));
		}

		return root;
	}

	protected override void UpdateView()
	{
		_channelMask.SetChannelMask(_item.ChannelMask);
		_sourceController.DisplayValue(_item.SourceController);
		_sourceMin.WriteValue(_item.SourceMin);
		_sourceMax.WriteValue(_item.SourceMax);
		_param.SelectedItem = _item.Param;
		_paramMin.Value = _item.ParamMin;
		_paramMax.Value = _item.ParamMax;
	}

	protected override void ApplyChanges()
	{
		_item.ChannelMask = _channelMask.GetChannelMask();
		_item.SourceController = _sourceController.ParseValue();
		_item.SourceMin = _sourceMin.ReadValue();
		_item.SourceMax = _sourceMax.ReadValue();
		_item.Param = _param.SelectedItem;
		// The fields hold doubles and the item floats.
		_item.ParamMin = (float)_paramMin.Value;
		_item.ParamMax = (float)_paramMax.Value;
	}

	/// <summary>
	/// A range field takes a controller message's value only when it comes from the chosen
	/// source controller; the base handling still runs.
	/// </summary>
	public override void ApplyViewState(View view, MidiMessage message)
	{
		if ((view == _sourceMin || view == _sourceMax) && message.IsControlChange() && message.RequireControllerNumber() == _sourceController.ParseValue())
		{
			((ValueSpinnerField)view).WriteValue(message.GetData2Value());
		}

		base.ApplyViewState(view, message);
	}
}
