/*
 * Prompts for a whole number in a modal dialog. The title serves as both the window caption and
 * part of the prompt. OnOK keeps the dialog open until the field holds a valid number, and
 * GetValue reads the number after it closes.
 */
using Topten.GuiKit;

sealed class IntegerInputDialog : Dialog
{
    public IntegerInputDialog(int value, string title)
    {
        Title = title;

        _numberField = new IntegerTextField
        {
            Width = 230,
            MarginTop = -3
        };
        _numberField.SetNumber(value);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = [
                new Label(string.Format(Localizer.Translate("Assign command to {0}:", null), Title)),
                _numberField,
                new TextView(Localizer.Translate("(to specify the command manually, close this dialog and use the command editor)", null)){ Width=AutoSize.FillParent},
                new OKCancelButtons(Orientation.Horizontal),
                ],
        };
    }

    IntegerTextField _numberField;

    protected override void OnOK()
    {
        // Returning before base.OnOK keeps the dialog open after the error message.
        if (!_numberField.IsValidNumber())
        {
            MessageBox.Error(string.Format(Localizer.Translate("You must pick a command for the {0}", null), Title.ToLower()));
            return;
        }

        base.OnOK();
    }

    public int GetValue()
    {
        return _numberField.GetNumber();
    }
}
