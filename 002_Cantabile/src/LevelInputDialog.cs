/*
 * Asks for a latency threshold in samples: the constructor seeds a NumericField2 with the given
 * value, and OnOK shows an error and returns early, without calling base.OnOK, when TryReadValue
 * fails.
 */
using Topten.GuiKit;

#nullable enable

sealed class LevelInputDialog : Dialog
{
    private NumericField2 _edInstrument;

    /// <summary>
    /// The option argument is passed unchanged to the NumericField2 constructor.
    /// </summary>
    public LevelInputDialog(int samples, bool option)
    {
        Title = "Multiplied Latency Warning";

        _edInstrument = new NumericField2(option);
        _edInstrument.WriteValue(samples);
        _edInstrument.Width = 300;
        _edInstrument.MarginTop = -3;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews =
            [
                new Label(Localizer.Translate("Amount of latency to allow before issuing warning:", null)),
                _edInstrument,
                new TextView(Localizer.Translate("A warning will be displayed if the processing load is greater than 98% and the driver reports a latency lower than this before compensation.\n\nThis is because a latency multiplication factor greater than 1 (used by XO and similar plugins) can result in audible dropouts when the processing load is high.", null))
                {
                    Width = AutoSize.FillParent,
                },
                new OKCancelButtons(Orientation.Horizontal)
            ]
        };
    }

    public int GetLevel()
    {
        // Reads the field again instead of caching, so it returns whatever the field holds when
        // called.
        return _edInstrument.ReadValue();
    }

    protected override void OnOK()
    {
        if (!_edInstrument.TryReadValue())
        {
            MessageBox.Error(Localizer.Translate("The latency amount must be an integer number of samples between 1 and 99999", null));
            return;
        }

        base.OnOK();
    }
}
