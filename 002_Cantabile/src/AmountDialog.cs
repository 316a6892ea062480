/*
 * Dialog that asks for a whole number: it shows a translated title and prompt above an integer
 * field prefilled with the given amount and set to a minimum of zero, followed by OK and Cancel
 * buttons.
 */
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

sealed class AmountDialog : Dialog {
    IntegerField amountField;
    public AmountDialog(int amount) {
        this.Title = Localizer.Translate(StringDecoder.GetString(1410008935), null);
        Content = new LinearLayout(Orientation.Vertical) {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = [
                new Label(Localizer.Translate(StringDecoder.GetString(1410008950), null)),
                amountField = new IntegerField {
                    Value = amount,
                    Width = 200,
                    MarginTop = -3,
                    MinValue = 0
                },
                new OKCancelButtons(),
            ]
        };
    }

    /// <summary>
    /// Returns whatever the field holds at the moment of the call, including any edits the user
    /// made.
    /// </summary>
    public int GetAmount() {
        return this.amountField.Value;
    }
}
