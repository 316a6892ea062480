/*
 * A modal dialog with one numeric field set up from a binding source. The field takes its value
 * kind from the source and its minimum and maximum from the source's route, and it is marked
 * multi-valued. After the dialog closes, GetSliderValue reads the number from that field.
 */
using Topten.GuiKit;

internal sealed class RangeSliderDialog : Dialog
{
	NumericSpinTextField _valueField;

	public RangeSliderDialog(IBindingSource source)
	{
		Title = Localizer.Translate(StringDecoder.GetString2(1410007346), null);

		var field = new NumericSpinTextField();
		field.ConfigureKind(source.GetValueType());
		field.SetMultiValued(true);
		field.MinimumValue = source.GetRoute().Min;
		field.MaximumValue = source.GetRoute().Max;
		field.Width = 280;
		_valueField = field;

		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 8,
			InitSubViews =
			[
				new Label(Localizer.Translate(StringDecoder.GetString2(1410007378), null)),
				_valueField,
				new OKCancelButtons(Orientation.Horizontal),
			]
		};
	}

	protected override void OnOK()
	{
		base.OnOK();
	}

	public double GetSliderValue()
	{
		return _valueField.GetValue();
	}
}
