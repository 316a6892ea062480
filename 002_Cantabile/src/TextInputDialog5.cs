/*
 * A dialog for editing a custom button's caption, tooltip title and tooltip description. It uses
 * three text fields in a two-column label and field grid, placed above OK and Cancel buttons. The
 * fields start from the given button, or empty when it is null, and ReadValues reads them back.
 */
using Topten.GuiKit;

internal sealed class TextInputDialog5 : Dialog
{
    private TextField _captionField;
    private TextField _tooltipTitleField;
    private TextField _tooltipDescriptionField;

    public TextInputDialog5(AudioMidiRack.CustomButton button)
    {
        Title = Localizer.Translate(StringDecoder.GetString(1410007696), null);

        // Each field is stored into its member inside the initializer so ReadValues can reach it
        // later. All three fields have a top margin of -3, and the caption field is narrower than
        // the two tooltip fields.
        var layout = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = new View[]
            {
                new GridLayout
                {
                    // Two wrap-content columns give one row per label and field pair, three rows
                    // in all.
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing = 5,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410007718), null)),
                        _captionField = new TextField
                        {
                            Text = button?.Caption,
                            MarginTop = -3,
                            Width = 60,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1410007728), null)),
                        _tooltipTitleField = new TextField
                        {
                            Text = button?.TooltipTitle,
                            MarginTop = -3,
                            Width = 280,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1410007754), null)),
                        _tooltipDescriptionField = new TextField
                        {
                            Text = button?.TooltipDescription,
                            MarginTop = -3,
                            Width = 280,
                        },
                    },
                },
                new OKCancelButtons(Orientation.Horizontal),
            },
        };

        Content = layout;
    }

    public AudioMidiRack.CustomButton ReadValues()
    {
        // This builds a new button rather than changing the one passed to the constructor, so the
        // caller decides whether to apply it.
        var button = new AudioMidiRack.CustomButton();
        button.Caption = _captionField.Text;
        button.TooltipTitle = _tooltipTitleField.Text;
        button.TooltipDescription = _tooltipDescriptionField.Text;
        return button;
    }
}
