/*
 * Edits a SysEx patcher item's decode and encode patterns through two text fields. Each field is
 * paired with a button whose popup menu is given a getter for that field. UpdateView copies the
 * item's patterns into the fields, and ApplyChanges copies them back; each field's TextChanged is
 * wired to SafeApply. Both paths end by rebuilding the two labels from the item's current decode
 * and encode text. CreateView must run before either path, since it fills the field and label
 * references they use.
 */
using Topten.GuiKit;

public sealed class PatternSettingsView : ViewUpdater
{
    SysexPatcherItem _item;
    TextField _decodeField;
    TextField _encodeField;
    Label _decodeLabel;
    Label _encodeLabel;

    public PatternSettingsView(FilterItemBase item) : base(item)
    {
        // Throws InvalidCastException unless the item is a SysexPatcherItem.
        _item = (SysexPatcherItem)item;
    }

    public override View CreateView()
    {
        // The assignments inside the initializer keep the labels and fields for the update and
        // apply paths. Both labels start with the same placeholder text until UpdateLabels
        // replaces it.
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                _decodeLabel = new Label(StringDecoder.GetString(1410052408))
                {
                    Width = AutoSize.FillParent,
                    MarginTop = 10,
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    Gravity = Gravity.LeftOrFill,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        _decodeField = new TextField()
                        {
                            Width = AutoSize.FillParent,
                            TextChanged = SafeApply,
                        },
                        new Button(StringDecoder.GetString(1410011404))
                        {
                            MinHeight = 22,
                            PopupMenu = new HelpMenu2(GetDecodeField),
                            PopupMenuAlignment = Gravity.Right,
                        },
                    },
                },
                _encodeLabel = new Label(StringDecoder.GetString(1410052408))
                {
                    Width = AutoSize.FillParent,
                    MarginTop = 10,
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    Gravity = Gravity.LeftOrFill,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        _encodeField = new TextField()
                        {
                            Width = AutoSize.FillParent,
                            TextChanged = SafeApply,
                        },
                        new Button(StringDecoder.GetString(1410011404))
                        {
                            MinHeight = 22,
                            PopupMenu = new HelpMenu2(GetEncodeField),
                            PopupMenuAlignment = Gravity.Right,
                        },
                    },
                },
            },
        };
    }

    protected override void UpdateView()
    {
        _encodeField.Text = _item.EncodePattern;
        _decodeField.Text = _item.DecodePattern;
        UpdateLabels();
    }

    protected override void ApplyChanges()
    {
        _item.DecodePattern = _decodeField.Text;
        _item.EncodePattern = _encodeField.Text;
        UpdateLabels();
    }

    // Show the current decode/encode text under each label
    void UpdateLabels()
    {
        // Each label is a translated heading, followed by a formatted suffix only when the item's
        // text is not null.
        string text = Localizer.Translate(StringDecoder.GetString(1410019008), null);
        if (_item.GetDecodeText() != null)
            text += string.Format(Localizer.Translate(StringDecoder.GetString(1410018955), null), _item.GetDecodeText());
        _decodeLabel.Text = text;

        text = Localizer.Translate(StringDecoder.GetString(1410019035), null);
        if (_item.GetEncodeText() != null)
            text += string.Format(Localizer.Translate(StringDecoder.GetString(1410018955), null), _item.GetEncodeText());
        _encodeLabel.Text = text;
    }

    public override void ApplyViewState(View view, MidiMessage message)
    {
        // Only defers to the base behaviour.
        base.ApplyViewState(view, message);
    }

    /// <summary>
    /// Handed to HelpMenu2 as a method rather than a field value, so the menu obtains the field by
    /// calling it.
    /// </summary>
    TextEditor GetDecodeField()
    {
        return _decodeField;
    }

    TextEditor GetEncodeField()
    {
        return _encodeField;
    }
}
