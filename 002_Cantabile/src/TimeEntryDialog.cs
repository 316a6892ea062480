/*
 * Edits a marker's name, number, color and position in a dialog, filling each control from the
 * marker on construction and writing the values back when OK is pressed. The position goes through
 * the tempo map: it is shown as musical time in musical format and as whole seconds otherwise, and
 * converted back the same way. The text shown at construction is remembered, so an untouched
 * position is not converted back.
 */
using Cantabile;
using Topten.GuiKit;

public sealed class TimeEntryDialog : Dialog
{
    private NamedMarker m_Source;
    private TempoMap m_DataSource;
    private TimeFormat m_Format;
    private string m_InitialText;
    private TextField m_NameField;
    private IntegerField m_NumberField;
    private ColorComboBox m_ColorCombo;
    private ParsedTextField m_DurationField;
    public TimeEntryDialog(NamedMarker source, TempoMap db, TimeFormat format)
    {
        base.Title = Localizer.Translate("editsceneinfo", null);
        m_Source = source;
        m_DataSource = db;
        m_Format = format;
        base.Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10.0),
            Spacing = 8.0,
            InitSubViews = new View[]
            {
                new GridLayout
                {
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    ColumnSpacing = 5.0,
                    RowSpacing = 5.0,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("name", null)),
                        m_NameField = new TextField
                        {
                            Text = source.GetMarkerName()
                        },
                        new Label(Localizer.Translate("minlength", null)),
                        m_NumberField = new IntegerField
                        {
                            Width = AutoSize.FillParent,
                            MinValue = 0,
                            Value = source.GetNumber()
                        },
                        new Label(Localizer.Translate("color", null)),
                        m_ColorCombo = new ColorComboBox
                        {
                            SelectedItem = source.Color,
                            Width = AutoSize.FillParent
                        },
                        new Label(Localizer.Translate("duration", null)),
                        m_DurationField = new ParsedTextField(),
                    }
                },
                new OKCancelButtons(Orientation.Horizontal),
            }
        };
        // The position is shown as a musical position in musical mode, and as seconds
        // otherwise.
        if (format == TimeFormat.Musical)
        {
            m_DurationField.SetParsedValue(new ObjectOrNumber(db.PositionToMusicalTime(source.GetPosition())));
        }
        else
        {
            // Integer division truncates to whole seconds, so 2,750,000 microseconds shows as 2.
            m_DurationField.SetParsedValue(new ObjectOrNumber(db.PositionToMicroseconds(source.GetPosition()) / 1000000L));
        }
        m_InitialText = m_DurationField.Text;
    }
    protected override void OnOK()
    {
        // Only edited text is converted back; reapplying an unchanged display would replace the
        // position with its truncated whole-second value.
        if (m_InitialText != m_DurationField.Text)
        {
            if (m_DurationField.GetParsedValue().IsNumber)
            {
                // A number is read as seconds, so 2.5 becomes 2,500,000 microseconds; the cast to
                // long drops any fraction of a microsecond.
                m_Source.SetPosition(m_DataSource.MicrosecondsToPosition((long)(m_DurationField.GetParsedValue().Number * 1e6)));
            }
            else
            {
                // Any parsed value that is not a number is passed to the tempo map as a musical
                // time reference.
                m_Source.SetPosition(m_DataSource.MusicalTimeToPosition(m_DurationField.GetParsedValue().Reference));
            }
        }
        // Name, number and color are written back on every OK, whether or not they changed, before
        // the base dialog handling runs.
        m_Source.SetMarkerName(m_NameField.Text);
        m_Source.SetNumber(m_NumberField.Value);
        m_Source.Color = m_ColorCombo.SelectedItem;
        base.OnOK();
    }
}
