/*
 * Modal dialog with a label and one text field prefilled with the given text, null shown as empty;
 * OK is refused with an exception when the field is empty, and GetText reads the entry afterwards.
 */
using System;
using Topten.GuiKit;

internal sealed class TextInputDialog3 : Dialog

{
	private TextField textField;

	public TextInputDialog3(string text)
	{
		base.Title = Localizer.Translate(StringDecoder.GetString(1410008816));

		LinearLayout content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10.0),
			Spacing = 8.0
		};
		View[] subViews = new View[3];
		subViews[0] = new Label(Localizer.Translate(StringDecoder.GetString(1410021638)));
        subViews[1] = (textField = new TextField
        {
            Text = text ?? string.Empty,
            Width = 300.0,
            MarginTop = -3.0
        });
		subViews[2] = new OKCancelButtons();
		content.InitSubViews = subViews;
		base.Content = content;
	}

	public string GetText()
	{
		return textField.Text;
	}

	protected override void OnOK()
	{
		// Throwing here means base.OnOK is never reached for an empty entry.
		if (string.IsNullOrEmpty(GetText()))
		{
			throw new InvalidOperationException(Localizer.Translate(StringDecoder.GetString(1410021658)));
		}

		base.OnOK();
    }
}
