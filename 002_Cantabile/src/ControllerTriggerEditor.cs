/*
 * Edits a CcLatchFilter through a vertical form holding a channel mask, source and target
 * controllers, target values text and an edge-triggered box. UpdateView copies the filter into the
 * controls, and ApplyChanges copies every control back. Each control calls SafeApply when it
 * changes.
 */
using System.Text;
using Topten.GuiKit;

public sealed class ControllerTriggerEditor : ViewUpdater
{
	CcLatchFilter filter;
	ChannelMaskPicker channelPicker;
	ControllerValueField sourceField;
	ControllerValueField targetField;
	CheckBox edgeTriggeredCheck;
	TextField targetValuesField;
	public ControllerTriggerEditor(FilterItemBase item) : base(item)
	{
		this.filter = (CcLatchFilter)item;
	}
	public override View CreateView()
	{
		// The target field is built ahead of the layout so it can be set to allow an unassigned
		// controller before it is placed beside its label.
		this.targetField = new ControllerValueField();
		this.targetField.SetAllowUnassigned(true);
		this.targetField.TextChanged = this.SafeApply;
		return new LinearLayout(Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews = new View[]
			{
				new Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
				this.channelPicker = new ChannelMaskPicker
				{
					ChangedCallback = this.SafeApply
				},
				new LinearLayout(Orientation.Horizontal)
				{
					MarginTop = 5,
					Gravity = Gravity.Baseline,
					Spacing = 10,
					Height = AutoSize.WrapContent,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(StringDecoder.GetString(1410019870), null)),
						this.sourceField = new ControllerValueField
						{
							TextChanged = this.SafeApply
						},
						new Label(Localizer.Translate(StringDecoder.GetString(1410020222), null)),
						this.targetField,
					}
				},
				new Label(Localizer.Translate(StringDecoder.GetString(1410019892), null)),
				this.targetValuesField = new TextField
				{
					Width = 400,
					TextChanged = this.SafeApply
				},
				this.edgeTriggeredCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410019979), null))
				{
					// The box applies on click, while the text fields apply on every text change.
					Click = this.SafeApply
				},
			}
		};
	}
	protected override void UpdateView()
	{
		channelPicker.SetChannelMask(filter.ChannelMask);
		sourceField.DisplayValue(filter.SourceController);
		targetField.DisplayValue(filter.TargetController);
		edgeTriggeredCheck.Checked = filter.EdgeTriggered;
		targetValuesField.Text = filter.TargetValues;
	}
	protected override void ApplyChanges()
	{
		// The order of writes mirrors UpdateView; each call parses the current text, so a
		// half-typed value is applied as parsed.
		filter.ChannelMask = channelPicker.GetChannelMask();
		filter.SourceController = sourceField.ParseValue();
		filter.TargetController = targetField.ParseValue();
		filter.EdgeTriggered = edgeTriggeredCheck.Checked;
		filter.TargetValues = targetValuesField.Text;
	}
	public override void ApplyViewState(View view, MidiMessage message)
	{
		// Incoming MIDI messages are never applied to the target field; every other view goes to
		// the base handling.
		if (view == targetField)
		{
			return;
		}
		base.ApplyViewState(view, message);
	}
}
