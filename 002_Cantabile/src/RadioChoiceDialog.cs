/*
 * Dialog that asks whether to insert at the bottom or at a given position. After the dialog
 * closes, the caller reads the choice through IsFirstChoiceSelected and the position through
 * GetNumericValue.
 */
using Topten.GuiKit;

public sealed class RadioChoiceDialog : Dialog
{
    RadioButton bottomRadioButton;
    PathEditor numPickAt;

    public RadioChoiceDialog(bool enableInsertAt, int defaultInsertAt)
    {
        Title = Localizer.Translate("Insert", null);
        Content = new LinearLayout(Orientation.Vertical) 
        { 
            Padding = new EdgeInsets(10),
            Spacing = 10,
            InitSubViews = new View[]
            {
                new LinearLayout(Orientation.Horizontal)
                {
                    // Makes the two radio buttons mutually exclusive. The Position button is
                    // disabled when positional insertion is not allowed.
                    IsRadioGroup = true,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        new TextView("Insert At:"),
                        bottomRadioButton = new RadioButton("Bottom") { Width = 50 },
                        new RadioButton("Position:") { Width = AutoSize.WrapContent, Enabled = enableInsertAt}
                    }
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Top,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        new Label("Position (1-based):"),
                        numPickAt = new PathEditor() { Width = 100 }
                    },
                },
                new OKCancelButtons(Orientation.Horizontal)
            }
        };

        // When positions are disabled, the editor shows 0 instead of the supplied default.
        numPickAt.WriteValue(enableInsertAt ? defaultInsertAt : 0);

        if (enableInsertAt)
        {
            // Index 1 selects the second button of the group, so IsFirstChoiceSelected returns
            // false unless the user switches to Bottom.
            bottomRadioButton.SelectedIndex = 1;
        }
        else
        {
            bottomRadioButton.SelectedIndex = 0;
        }
    }

    protected override void OnWillOpen()
    {
        // Focuses the position editor before the base opening logic runs.
        numPickAt.TakeFocus(false);
        base.OnWillOpen();
    }


    public bool IsFirstChoiceSelected()
    {
        return bottomRadioButton.SelectedIndex == 0;
    }

    public int GetNumericValue()
    {
        return numPickAt.ReadValue();
    }

    protected override void OnOK()
    {
        base.OnOK();
    }
}
