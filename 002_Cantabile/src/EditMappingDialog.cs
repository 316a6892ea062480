/*
 * Builds a form for editing a mapping's name, number, color, enabled flag and auto flag, and
 * checks it when OK is pressed. Callers fill the controls through the Set methods, read them back
 * through the Get methods, and must assign Confirmed. OnOK calls Confirmed once the name check
 * passes, and base.OnOK runs only if Confirmed returns without throwing.
 */
using System;
using Topten.GuiKit;

public sealed class EditMappingDialog : Dialog
{
    /// <summary>
    /// Invoked from OnOK after the name check. If it is null or throws, the exception is caught
    /// there, shown as an error, and base.OnOK is skipped.
    /// </summary>
    public Action Confirmed;

    private TextField m_nameField;
    private PathEditor m_numberEditor;
    private CheckBox m_enabledCheckBox;
    private CheckBox m_autoCheckBox;
    private ColorComboBox m_colorComboBox;

    public EditMappingDialog(bool isNew)
    {
        // The title is the only thing that depends on isNew; every other part of the dialog is
        // built the same way.
        Title = isNew
            ? Localizer.Translate(StringDecoder.GetString(1409992953), null)
            : Localizer.Translate(StringDecoder.GetString(1409992928), null);

        m_nameField = new TextField()
        {
            MinWidth = 240,
        };

        m_numberEditor = new PathEditor();
        m_numberEditor.SetWideRange(false);
        m_numberEditor.Width = AutoSize.FillParent;

        m_colorComboBox = new ColorComboBox()
        {
            Width = AutoSize.FillParent,
        };

        // Two wrap-content columns pair each label with the control listed right after it in
        // InitSubViews.
        var grid = new GridLayout()
        {
            Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
            ColumnSpacing = 5,
            RowSpacing = 5,
            Height = AutoSize.WrapContent,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1410012568), null)),
                m_nameField,
                new Label(Localizer.Translate(StringDecoder.GetString(1409993481), null)),
                m_numberEditor,
                new Label(Localizer.Translate(StringDecoder.GetString(1410023208), null)),
                m_colorComboBox,
            },
        };

        m_enabledCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409993507), null))
        {
            MarginTop = 3,
        };

        m_autoCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409993545), null))
        {
            // The negative top margin offsets the layout's 5-unit spacing, so this check box sits
            // directly under the enabled one.
            MarginTop = -5,
        };

        var layout = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 5,
            InitSubViews = new View[]
            {
                grid,
                m_enabledCheckBox,
                m_autoCheckBox,
                new OKCancelButtons(Orientation.Horizontal),
            },
        };

        Content = layout;
    }

    protected override void OnOK()
    {
        try
        {
            // A blank or whitespace-only name is rejected by throwing, so it is reported through
            // the same catch as any failure in Confirmed or base.OnOK.
            if (string.IsNullOrWhiteSpace(GetName()))
                throw new InvalidOperationException(StringDecoder.GetString(1410021658));

            Confirmed();
            base.OnOK();
        }
        catch (Exception x)
        {
            // Focus returns to the name field for every error, not only for name errors, before
            // the message box appears.
            m_nameField.TakeFocus(false);
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409993563), null), x);
        }
    }

    public string GetName()
    {
        return m_nameField.Text;
    }

    public void SetName(string value)
    {
        m_nameField.Text = value;
    }

    public int GetNumber()
    {
        return m_numberEditor.ReadValue();
    }

    public void SetNumber(int value)
    {
        m_numberEditor.WriteValue(value);
    }

    public bool GetEnabled()
    {
        return m_enabledCheckBox.Checked;
    }

    public void SetEnabled(bool value)
    {
        m_enabledCheckBox.Checked = value;
    }

    public bool GetAutoFlag()
    {
        return m_autoCheckBox.Checked;
    }

    public void SetAutoFlag(bool value)
    {
        m_autoCheckBox.Checked = value;
    }

    public Cantabile.BasicColor GetColor()
    {
        return m_colorComboBox.SelectedItem;
    }

    public void SetColor(Cantabile.BasicColor value)
    {
        m_colorComboBox.SelectedItem = value;
    }
}
