/*
 * Lays out a name-editing dialog with a label, a text field filled with the given name, and a
 * button whose popup menu works on that field, followed by OK and Cancel. GetName reads the field
 * text.
 */
using Topten.GuiKit;

public sealed class NameEditDialog : Dialog
{
    private TextField _nameField;

    public NameEditDialog(string name)
    {
        Title = Localizer.Translate(StringDecoder.GetString(1410049123), null);

        // GetEditor is handed to CreateTitledMenu as a delegate that returns the text field.
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = new View[] {
                new Label(Localizer.Translate(StringDecoder.GetString(1410014972), null)),
                new LinearLayout(Orientation.Horizontal) {
                    Spacing = 5,
                    InitSubViews = new View[] {
                        _nameField = new TextField() {
                            Text = name,
                            Width = 260,
                        },
                        new Button(StringDecoder.GetString(1410011404)) {
                            GravityOverride = Gravity.Top,
                            PopupMenu = EditorMenu2.CreateTitledMenu(GetEditor, null),
                            PopupMenuAlignment = Gravity.Right,
                        },
                    },
                },
                new OKCancelButtons(Orientation.Horizontal),
            },
        };
    }

    public string GetName()
    {
        // Returns the field's current text, so it includes any edits made while the dialog was
        // shown.
        return _nameField.Text;
    }

    private TextEditor GetEditor()
    {
        return _nameField;
    }
}
