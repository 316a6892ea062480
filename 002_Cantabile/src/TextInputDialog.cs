/*
 * Modal dialog asking for one line of text, prefilled with the given string; GetText reads the
 * field.
 */
using System.Text;
using Topten.GuiKit;

sealed class TextInputDialog  : Dialog
{
    TextField Input;
    string OriginalText;

    public TextInputDialog(string originalString)
    {
        Title = Localizer.Translate(StringDecoder.GetString(1410057224), null);
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews =
            [
                new Label(Localizer.Translate(StringDecoder.GetString(1409994445), null)),
                Input = new TextField()
                {
                     Text = originalString,
                     Width = 300,
                     MarginTop = -3
                },
                new OKCancelButtons(Orientation.Horizontal)
            ]
        };

        // Kept so OnOK can tell whether the text changed.
        OriginalText = originalString;
    }

    public string GetText()
    {
        return Input.Text;
    }

    protected override void OnOK() 
    {
        // Unchanged text ends the dialog with a false result instead of running the base OK
        // handling.
        if (Input.Text==OriginalText)
        {
            EndModal(false);
            return;
        }

        base.OnOK();
    }
}
