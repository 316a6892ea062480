/*
 * Binds a text field both ways to a string property that reflection finds on a given object.
 * Refresh copies the property into the field, and each edit copies the field text back into the
 * property. The shared _updatingView flag stops either direction from re-entering the other while
 * it is writing. A popup menu button stays hidden until a menu is set, and an EditorMenu is given
 * the text field as the editor it acts on.
 */
using System.Reflection;
using System.Text;
using Topten.GuiKit;

public sealed class BoundTextFieldRow : LinearLayout, IOptionBound
{
    public BoundTextFieldRow(object obj, PropertyInfo pi) : base(Orientation.Horizontal)
    {
        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;
        Spacing = 5;
        InitSubViews = new View[]
        {
            (_textField = new TextField() { Width = AutoSize.FillParent, TextChanged = OnTextChanged }),
            (_menuButton = new Button(StringDecoder.GetString(1410011404))
            {
                MinHeight = 22,
                Height = AutoSize.FillParent,
                PopupMenuAlignment = Gravity.Right,
                Gone = true
            })
        };
        _obj = obj;
        _pi = pi;
        Refresh();
    }

    TextField _textField;
    Button _menuButton;
    object _obj;
    PropertyInfo _pi;
    bool _updatingView;

    public Menu GetPopupMenu()
    {
        return _menuButton.PopupMenu;
    }

    public void SetPopupMenu(Menu value)
    {
        _menuButton.PopupMenu = value;
        // Passing null hides the button again, so the row never shows a button with no menu.
        _menuButton.Gone = (value == null);
        if (value is EditorMenu item)
            item.SetEditorProvider(GetTextEditor);
    }

    public void Refresh()
    {
        if (_updatingView)
            return;
        _updatingView = true;
        // The property value is cast to string, so a property of another type throws here.
        _textField.Text = (string)_pi.GetValue(_obj);
        _updatingView = false;
    }

    protected void OnTextChanged()
    {
        if (_updatingView)
            return;
        _updatingView = true;
        // Setting the property may cause a Refresh, which the flag turns into a no-op so the field
        // text being typed is not overwritten.
        _pi.SetValue(_obj, _textField.Text);
        _updatingView = false;
    }

    TextEditor GetTextEditor() => _textField;
}
