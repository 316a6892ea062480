/*
 * Shows a hidden, clickable row made of a text label above a full-size button. Clicking the button
 * runs the debug command given to the constructor on the main window's command target, and the
 * title accessors read and write only the label.
 */
using Topten.GuiKit;

class CommandRow : Cantabile.ButtonFrame
{
    BoundTextView _infoField;
    Button _button;

    public CommandRow(string theme, string debugCommand, TooltipInfo tooltipInfo, KeyedValues tag)
    {
        // The row starts with Gone set, so it stays out of view until the caller clears this.
        Gone = true;
        MinWidth = 70;

        this.Width = 100;

        TooltipInfo = tooltipInfo;

        _infoField = new BoundTextView(null) { ThemeClass = StringDecoder.GetString(1410052082), Width = AutoSize.FillParent };
        _infoField.SetText(StringDecoder.GetString(1410068699));

        // The label comes first, so it sits above the button. The button is built with empty text
        // and shows only its theme.
        InitSubViews = new View[]        
        {
            _infoField,
            (_button = new Button(string.Empty)
            {
               ThemeClass = theme,
               Width = AutoSize.FillParent,
               Height = AutoSize.FillParent,
               TakesFocus = false,
               Click = ()=>
               {
                   // debugCommand is captured from the constructor and runs with a null argument
                   // on every click.
                   MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(debugCommand, null);
               },
               Tag = tag,
            })
        };
    }

    public string GetTitle()
    {
        return _infoField.GetText();
    }

    public void SetTitle(string value)
    {
        _infoField.SetText(value);
    }

    public Button GetActionButton()
    {
        return _button;
    }
}
