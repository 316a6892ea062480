/*
 * Asks the user for a value in a single parsed text field, prefilled with the value passed in. An
 * extra button replaces the text with the transport's current song position. OK closes the dialog
 * only when the text parses; the caller then reads the result through GetValue.
 */
using Topten.GuiKit;

internal sealed partial class ValueEntryDialog : Dialog
{
    ParsedTextField valueField;

    public ValueEntryDialog(ObjectOrNumber value)
    {
        Title = Localizer.Translate(StringDecoder.GetString(1409994041), null);

        var buttons = new OKCancelButtons(Orientation.Horizontal);
        // The extra button goes first, then a spacer that fills the width, pushing OK and Cancel
        // to the right.
        buttons.SubViews.Insert(0, new Button(Localizer.Translate(StringDecoder.GetString(1409994074), null))
        {
            Click = OnExtraButtonClicked,
        });
        buttons.SubViews.Insert(1, new View() { Width = AutoSize.FillParent });

        var layout = new LinearLayout(Orientation.Vertical);
        layout.Padding = new EdgeInsets(10);
        layout.Spacing = 8;

        var label = new Label(Localizer.Translate(StringDecoder.GetString(1409994103), null));

        valueField = new ParsedTextField()
        {
            Width = 300,
            MarginTop = -3,
        };
        valueField.SetParsedValue(value);

        layout.InitSubViews = [
            label,
            valueField,
            new TextView(Localizer.Translate(StringDecoder.GetString(1409994124), null))
            {
                Width = AutoSize.FillParent,
            },
            buttons,
        ];

        Content = layout;
    }

    /// <summary>
    /// Fills the field with the transport's current position.
    /// </summary>
    void OnExtraButtonClicked()
    {
        valueField.SetParsedValue(new ObjectOrNumber(AppHost.GetInstance().GetTransport().GetSongPosition().position));
    }

    protected override void OnOK()
    {
        // On a parse failure an error is shown, focus returns to the field, and the dialog stays
        // open.
        if (!valueField.TryParseText())
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409993740), null));
            valueField.TakeFocus(false);
            return;
        }

        base.OnOK();
    }

    public ObjectOrNumber GetValue()
    {
        return valueField.GetParsedValue();
    }
}
