/*
 * Header strip for a ConfigurableNode, made of an expand toggle, a tri-state indicator, an enable
 * button, a name drop-down with a context menu and a notes button. Bind stores the node,
 * subscribes UpdateUI and OnExpandedChanged to it and refreshes at once, and OnRetireView removes
 * both handlers. Bind has to run before the panel is shown or clicked, since UpdateUI and the
 * click and command handlers use _node without a null check. Commands reach the panel through a
 * CommandDispatcher built over the panel itself.
 */
using Topten.GuiKit;

public sealed class MainPanel : ThemedControl, IProvideCommandTarget, IBooleanState
{
    ViewSelectButton _expandButton;
    DropDownButton _nameButton;
    DropDownButton _notesButton;
    ConfigurableNode _node;
    TriStateIndicatorView _indicator;
    IconButton _enableButton;
    CommandDispatcher _cmdTarget;

    public MainPanel() : base(StringDecoder.GetString(1410057566))
    {
        _cmdTarget = new CommandDispatcher(this);

        // Fields are assigned inside the initializer so that they refer to the subviews actually
        // placed in the layout.
        InitSubViews =
        [
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                InitSubViews =
                [
                    new PassThroughView(),
                    _expandButton = new ViewSelectButton(),
                    _indicator = new TriStateIndicatorView(),
                    _enableButton = new IconButton(StringDecoder.GetString(1410057594))
                    {
                        Id = StringDecoder.GetString(1410057619),
                        InternalId = 3,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057632), null), Localizer.Translate(StringDecoder.GetString(1410057650), null)),
                        Click = EnableButton_Clicked,
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                ]
            },
            _nameButton = new DropDownButton(string.Empty)
            {
                Id = StringDecoder.GetString(1410057692),
                Width = AutoSize.FillParent,
                InternalId = 8,
                ContextMenu = NameMenuGenerator,
            },
            new View()
            {
                ColumnSpan = 2,
            },
            _notesButton = new DropDownButton(string.Empty)
            {
                Id = StringDecoder.GetString(1410057718),
                InternalId = 17,
                Click = Notes_Clicked,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057224), null), Localizer.Translate(StringDecoder.GetString(1410057241), null)),
                PointerLock = MainWindow2.Instance.TryReleasePointerLock,
            },
        ];
    }

    public override string OnGetClassName() => StringDecoder.GetString(1410057294);
    /// <summary>
    /// Always reports not ready.
    /// </summary>
    public bool IsReady() => false;
    /// <summary>
    /// Exposes the bound node, which is null before Bind.
    /// </summary>
    public object GetState() => _node;

    /// <summary>
    /// The same dispatcher is returned whatever the command name.
    /// </summary>
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string command) => _cmdTarget;

    private void UpdateUI()
    {
        // Rebuilds all displayed state from the node on every change. The name shows the item
        // count between two fixed strings, and empty notes show a placeholder.
        SetBackgroundColor(_node.GetSlotColor());
        _expandButton.StateChecked = _node.IsExpanded();
        _enableButton.StateChecked = _node.IsEnabled();
        _nameButton.Text = _node.GetName3() + StringDecoder.GetString(1410057319) + _node.GetItemCount() + StringDecoder.GetString(1410061852);
        _notesButton.Text = string.IsNullOrEmpty(_node.GetUserNotes()) ? StringDecoder.GetString(1410057326) : _node.GetUserNotes();
    }

    public void Bind(ConfigurableNode node)
    {
        _node = node;
        _node.AddChangedHandler(UpdateUI);
        _node.AddExpandedHandler(OnExpandedChanged);
        // The first refresh makes the view match the node before any change event arrives.
        UpdateUI();
    }

    protected override void OnRetireView()
    {
        if (_node != null)
        {
            _node.RemoveChangedHandler(UpdateUI);
            _node.RemoveExpandedHandler(OnExpandedChanged);
        }
        base.OnRetireView();
    }

    private void OnExpandedChanged(bool expanded)
    {
        // Expanding and collapsing both just flash the indicator; the new flag is not used here.
        _indicator.RecordStateChange(IndicatorState.Flash);
    }

    Menu NameMenuGenerator()
    {
        // The menu is built each time it is requested, so the color menu wraps the node bound at
        // that moment.
        return new Menu(null)
        {
            InitItems =
            [
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057334), null), StringDecoder.GetString(1410057347)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057356), null), StringDecoder.GetString(1410057368)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057416), null), StringDecoder.GetString(1410057439)),
                new MenuSeparator(),
                new ColorMenu(_node, null, false, null),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057458), null), StringDecoder.GetString(1410057984)),
            ]
        };
    }

    /// <summary>
    /// Both commands open the same rename dialog.
    /// </summary>
    [Command("edit.properties")]
    [Command("edit.rename")]
    void DoProperties()
    {
        // Create a rename dialog populated with the current name
        var dlg = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1410058010), null), _node.GetName3(), (x) => { });

        dlg.SetConfirmed(false);

        // Show it and return if cancelled
        if (!dlg.DoModal())
            return;

        // Update the name
        _node.GetOwner().RenameTrack(_node, dlg.GetResultText());
    }

    void EnableButton_Clicked()
    {
        _node.SetEnabled(!_node.IsEnabled());
    }

    void Notes_Clicked()
    {
        var dlg = new TextInputDialog(_node.GetUserNotes());
        // Cancelling leaves the notes untouched, while confirming empty text clears them and
        // brings back the placeholder.
        if (dlg.DoModal())
        {
            _node.SetUserNotes(dlg.GetText());
        }
    }
}
