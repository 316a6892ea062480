using Topten.GuiKit;

/// <summary>
/// A LinearLayout containing a TextField and a button
/// the latter of which shows a context menu of special tags
/// </summary>
public sealed class PathPicker : LinearLayout, IOptionBound
{
    public PathPicker(object target, System.Reflection.PropertyInfo property, SourceLineAttribute attribute) : base(Orientation.Horizontal)
    {
        // The store of keys is looked up on the target under the property's key.
        _store = JsonPropertyReader.ReadJsonObject<IKeyValueStore>(target, property, attribute);
        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;
        Spacing = 5;
        InitSubViews = new View[]
        {
            _text = new TextField() { Width = AutoSize.FillParent, TextChanged = PushText },
            _button = new Button(StringDecoder.GetString(1410011404))
            {
                MinHeight = 22,
                Height = AutoSize.FillParent,
                PopupMenuAlignment = Gravity.Right,
                ProvidePopupMenu = GetMenu,
            },
        };
        Refresh();
    }

    /// <summary>
    /// Generate the popup menu
    /// </summary>
    /// <returns></returns>
    Menu GetMenu()
    {
        // A ConfigurationException2 from the store is swallowed, leaving a partial or empty menu.
        var menu=new Menu();
        try
        {
            foreach (var item in _store.GetEntries())
            {
                // An entry whose text is "-" becomes a separator; any other entry stores its key
                // in Tag for the click handler.
                if (item.Item2=="-")
                    menu.Items.Add(new MenuSeparator());
                else
                    menu.Items.Add(new MenuItem(item.Item2) { Tag = item.Item1, Clicked = OnMenuItemClicked });
            }
        }
        catch (ConfigurationException2)
        {
        }

        // An empty menu gets one disabled item so the popup is never blank.
        if (menu.Items.Count == 0)
            menu.Items.Add(new MenuItem(Localizer.Translate("clickalicious_plugin_state_required", null)){ Enabled = false } );
        return menu;
    }

    // Update controls
    public void Refresh()
    {
        // The flag stops re-entry while the text and the store update each other.
        if (!_suspendEvents)
        {
            _suspendEvents = true;
            _text.Text = _store.GetKeyName();
            _suspendEvents = false;
        }
    }

    // Push Changes
    protected void PushText()
    {
        if (!_suspendEvents)
        {
            _suspendEvents = true;
            _store.SetKeyName(_text.Text);
            _suspendEvents = false;
        }
    }

    // On menu item clicked
    void OnMenuItemClicked(MenuItem item)
    {
        // Setting the text inserts the chosen key, replacing what was typed.
        _text.Text=(string)item.Tag;
    }

    IKeyValueStore _store;
    TextField _text;
    Button _button;
    bool _suspendEvents;
}
