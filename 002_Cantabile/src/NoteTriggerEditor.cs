/*
 * Edits a KeyRangeToNoteFilter: its channel mask, the low and high keys of the range, the target
 * note, and the retrigger and out-of-range suppression flags. Every control calls SafeApply on
 * change. UpdateView fills the controls from the filter, and ApplyChanges writes each parsed value
 * back in the same order.
 */
using System.Text;
using Topten.GuiKit;

public sealed class NoteTriggerEditor : ViewUpdater
{
	KeyRangeToNoteFilter filter;
	ChannelMaskPicker channelPicker;
	IntegerSpinnerField2 lowKeyField;
	IntegerSpinnerField2 highKeyField;
	IntegerSpinnerField2 targetNoteField;
	CheckBox retriggerableCheck;
	CheckBox suppressOutOfRangeCheck;
	public NoteTriggerEditor(FilterItemBase a) : base(a)
	{
		this.filter = (KeyRangeToNoteFilter)a;
	}
	public override View CreateView()
	{
		// The grid's six auto-sized columns hold the low label and field, the high label and
		// field, and a two-column spacer on the first row, so the target note label and field
		// start the second row.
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
				new GridLayout
				{
					MarginTop = 10,
					Columns = GridMetrics.Repeat(6, AutoSize.WrapContent),
					ColumnSpacing = 10,
					RowSpacing = 5,
					InitSubViews = new View[]
					{
						new Label(Localizer.Translate(StringDecoder.GetString(1410021321), null)),
						this.lowKeyField = new IntegerSpinnerField2
						{
							TextChanged = this.SafeApply
						},
						new Label(Localizer.Translate(StringDecoder.GetString(1410021343), null)),
						this.highKeyField = new IntegerSpinnerField2
						{
							TextChanged = this.SafeApply
						},
						new View()
						{
							ColumnSpan = 2
						},
						new Label(Localizer.Translate(StringDecoder.GetString(1410020976), null)),
						this.targetNoteField = new IntegerSpinnerField2
						{
							TextChanged = this.SafeApply
						}
					}
				},
				new LinearLayout(Orientation.Horizontal)
				{
					Spacing = 8,
					Height = AutoSize.WrapContent,
					InitSubViews = new View[]
					{
						this.retriggerableCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410020996), null))
						{
							// Both boxes apply on click rather than on a text change.
							Click = this.SafeApply
						},
						this.suppressOutOfRangeCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410020919), null))
						{
							Click = this.SafeApply
						}
					}
				}
			}
		};
	}
	protected override void UpdateView()
	{
		channelPicker.SetChannelMask(filter.ChannelMask);
		lowKeyField.SetIntValue(filter.KeyRangeLow);
		highKeyField.SetIntValue(filter.KeyRangeHigh);
		targetNoteField.SetIntValue(filter.TargetNote);
		retriggerableCheck.Checked = filter.Retriggerable;
		suppressOutOfRangeCheck.Checked = filter.SuppressOutOfRangeNotes;
	}
	protected override void ApplyChanges()
	{
		filter.ChannelMask = channelPicker.GetChannelMask();
		// Low and high are written independently, each parsed from its own field's current text.
		filter.KeyRangeLow = lowKeyField.ParseValue();
		filter.KeyRangeHigh = highKeyField.ParseValue();
		filter.TargetNote = targetNoteField.ParseValue();
		filter.Retriggerable = retriggerableCheck.Checked;
		filter.SuppressOutOfRangeNotes = suppressOutOfRangeCheck.Checked;
	}
}
