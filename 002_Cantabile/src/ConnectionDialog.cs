/*
 * A dialog that edits a RangeSpec's start and end through two parsed text fields, seeded from the
 * range it is given. OK closes the dialog only when both fields parse. GetResult then builds a new
 * RangeSpec from the parsed values. A reset button sits ahead of the OK and Cancel buttons.
 */
using Topten.GuiKit;

sealed partial class ConnectionDialog : Dialog
{
    ParsedTextField _startField;
    ParsedTextField _endField;

    public ConnectionDialog(RangeSpec range)
    {
        Title = Localizer.Translate(StringDecoder.GetString(1409994041), null);

        var buttons = new OKCancelButtons(Orientation.Horizontal);
        buttons.SubViews.Insert(0, new Button(Localizer.Translate(StringDecoder.GetString(1409994074), null))
        {
            // With TakesFocusOnClick off, clicking reset leaves focus where it was.
            Click = OnReset,
            TakesFocusOnClick = false,
        });
        // Inserted at index 1, right after the reset button at 0, so this spacer separates reset
        // from OK and Cancel.
        buttons.SubViews.Insert(1, new View() { Width = -1 });

        _startField = new ParsedTextField() { Width = 300, MarginTop = -3 };
        _startField.SetParsedValue(range.Start);

        _endField = new ParsedTextField() { Width = 300, MarginTop = -3 };
        _endField.SetParsedValue(range.End);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            IsLocalFocusContainer = true,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1409993790), null)),
                _startField,
                new Label(Localizer.Translate(StringDecoder.GetString(1409993821), null)),
                _endField,
                new TextView(Localizer.Translate(StringDecoder.GetString(1409994124), null)) { Width = -1 },
                buttons,
            },
        };
    }

    protected override void OnOK()
    {
        // The start field is checked first. On failure the error is shown, focus moves to the bad
        // field, and base.OnOK is skipped, so the dialog stays open.
        if (!_startField.TryParseText())
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409993740), null));
            _startField.TakeFocus(false);
            return;
        }

        if (!_endField.TryParseText())
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409993740), null));
            _endField.TakeFocus(false);
            return;
        }

        base.OnOK();
    }

    /// <summary>
    /// Reads both parsed values; OnOK confirms that both fields parse before the dialog closes.
    /// </summary>
    public RangeSpec GetResult()
    {
        return new RangeSpec()
        {
            Start = _startField.GetParsedValue(),
            End = _endField.GetParsedValue(),
        };
    }
}
