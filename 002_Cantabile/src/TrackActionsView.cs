/*
 * Builds one row of controls for a binding slot. The row has an activity indicator, enable,
 * settings, direction and invoke buttons, and drop-downs for source, target, mapper and name, each
 * of which opens RackStatusDialog with a different ActivationMode. Bind attaches the change and
 * update handlers and fills the row through RefreshView, which reads every shown value from the
 * slot, and OnRetireView detaches them. Clicks write back to the slot or open dialogs and menus,
 * and commands go through one dispatcher.
 */
using System.Linq;
using Cantabile;
using Topten.GuiKit;

public sealed class TrackActionsView : ThemedControl, IProvideCommandTarget, IBooleanState
{
    private CommandDispatcher _commandDispatcher;
    private BindingSlot _binding;
    private TriStateIndicatorView _activityIndicator;
    private IconButton _enableButton;
    private IconButton _settingsButton;
    private IconButton _directionButton;
    private IconButton _invokeButton;
    private DropDownButton _sourceButton;
    private DropDownButton _mapperButton;
    private DropDownButton _targetButton;
    private DropDownButton _nameButton;

    public TrackActionsView() : base(StringDecoder.GetString(1410058185))
    {
        // The dispatcher is built over this view, and GetCommandTarget returns it for every
        // command name.
        _commandDispatcher = new CommandDispatcher(this);

        _sourceButton = new DropDownButton(string.Empty)
        {
            Id = StringDecoder.GetString(1410070932),
            InternalId = 8,
            ContextMenu = CreateMenu,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410070951), null), Localizer.Translate(StringDecoder.GetString(1410070962), null)),
            PointerLock = MainWindow2.Instance.TryReleasePointerLock,
        };
        // Each drop-down gets SetClickSuppressed(true) and then its own Click handler. Only the
        // source button also has a ContextMenu, which is built by CreateMenu.
        _sourceButton.SetClickSuppressed(true);
        _sourceButton.Click = OnSourceClicked;

        _targetButton = new DropDownButton(string.Empty)
        {
            Id = StringDecoder.GetString(1410070561),
            InternalId = 9,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057555), null), Localizer.Translate(StringDecoder.GetString(1410070572), null)),
            PointerLock = MainWindow2.Instance.TryReleasePointerLock,
        };
        _targetButton.SetClickSuppressed(true);
        _targetButton.Click = OnTargetClicked;

        _mapperButton = new DropDownButton(string.Empty)
        {
            Id = StringDecoder.GetString(1410070651),
            InternalId = 10,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410070661), null), Localizer.Translate(StringDecoder.GetString(1410070679), null)),
            PointerLock = MainWindow2.Instance.TryReleasePointerLock,
        };
        _mapperButton.SetClickSuppressed(true);
        // The mapper button uses RackJumps, while source uses Rack, target uses RackSets and name
        // uses RackNotes.
        _mapperButton.Click = () => RackStatusDialog.Show(_binding, ActivationMode.RackJumps);

        _nameButton = new DropDownButton(string.Empty)
        {
            Id = StringDecoder.GetString(1410057718),
            InternalId = 17,
        };
        _nameButton.SetClickSuppressed(true);
        _nameButton.Click = OnNameClicked;
        _nameButton.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057224), null), Localizer.Translate(StringDecoder.GetString(1410057241), null));
        _nameButton.PointerLock = MainWindow2.Instance.TryReleasePointerLock;

        // The icon strip comes first, then the drop-downs in source, target, mapper, name order.
        // The settings button is marked Gone unless the AdvancedBindings flag is enabled. The
        // invoke button's popup tracking calls ShowBindingMenu with true.
        InitSubViews = new View[] {
            new LinearLayout(Orientation.Horizontal) {
                Gravity = Gravity.LeftOrFill,
                InitSubViews = new View[] {
                    new PassThroughView(),
                    _activityIndicator = new TriStateIndicatorView() {
                        Id = StringDecoder.GetString(1410058208),
                        MarginLeft = 22,
                    },
                    _enableButton = new IconButton(StringDecoder.GetString(1410057594)) {
                        Id = StringDecoder.GetString(1410058232),
                        InternalId = 3,
                        Click = OnToggleEnabled,
                        TakesFocusOnClick = false,
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                    _settingsButton = new IconButton(StringDecoder.GetString(1410057740)) {
                        Id = StringDecoder.GetString(1410057770),
                        InternalId = 5,
                        Click = OnOpenSettings,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057789), null), Localizer.Translate(StringDecoder.GetString(1410057800), null)),
                        Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.AdvancedBindings),
                        TakesFocusOnClick = false,
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                    _directionButton = new IconButton(StringDecoder.GetString(1410057863)) {
                        Id = StringDecoder.GetString(1410057886),
                        InternalId = 6,
                        Click = OnToggleDirection,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057905), null), Localizer.Translate(StringDecoder.GetString(1410057929), null)),
                        TakesFocusOnClick = false,
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                    _invokeButton = new IconButton(StringDecoder.GetString(1410070805)) {
                        Id = StringDecoder.GetString(1410070824),
                        InternalId = 7,
                        Click = InvokeBinding,
                        TrackPopup = () => BindingMenus.ShowBindingMenu(_binding, _invokeButton, true),
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410070854), null), Localizer.Translate(StringDecoder.GetString(1410070875), null)),
                        TakesFocusOnClick = false,
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                },
            },
            _sourceButton,
            _targetButton,
            _mapperButton,
            _nameButton,
        };
    }

    public override string OnGetClassName()
    {
        return StringDecoder.GetString(1410070736);
    }

    protected override void OnRetireView()
    {
        // Handlers are removed from the current slot before it is dropped, and only when a slot is
        // bound, so an unbound view skips this step.
        if (_binding != null)
        {
            _binding.RemoveChangedHandler(RefreshView);
            _binding.RemoveUpdatedHandler(OnBindingUpdated);
            _binding = null;
        }
        base.OnRetireView();
    }

    /// <summary>
    /// Attaches to the given slot and refreshes at once. RefreshView and the click handlers
    /// dereference _binding, so Bind must run before any of them.
    /// </summary>
    public void Bind(BindingSlot binding)
    {
        _binding = binding;
        _binding.AddChangedHandler(RefreshView);
        _binding.AddUpdatedHandler(OnBindingUpdated);
        RefreshView();
    }

    private void OnBindingUpdated()
    {
        // Update events only record a Triggered state on the indicator. The rest of the row is
        // refreshed on change events through RefreshView.
        _activityIndicator.RecordStateChange(IndicatorState.Triggered);
    }

    public void RefreshView()
    {
        // The settings button is checked when the slot has a delay. Invoke is enabled only while
        // the status is Ok, and the enable button shows an error state only for status Error.
        _settingsButton.StateChecked = _binding.HasDelay();
        _invokeButton.Enabled = _binding.GetStatus() == ObjectStatus.Ok;
        _sourceButton.Text = _binding.DescribeSource();
        _mapperButton.Text = _binding.DescribeMapper();
        _targetButton.Text = _binding.DescribeTarget();
        // A null or empty title falls back to fixed text.
        _nameButton.Text = string.IsNullOrEmpty(_binding.GetTitle()) ? StringDecoder.GetString(1410057326) : _binding.GetTitle();
        // The row is highlighted when the slot is not runnable.
        SetHighlighted(!_binding.IsRunnable());
        SetBackgroundColor(_binding.Color);
        _enableButton.StateChecked = _binding.IsEnabled();
        _enableButton.StateError = _binding.GetStatus() == ObjectStatus.Error;
        // A None direction hides the button; otherwise the button is checked only for On.
        _directionButton.Hidden = _binding.GetDirection() == ToggleState.None;
        _directionButton.StateChecked = _binding.GetDirection() == ToggleState.On;

        // The error text stays empty unless the slot has a last error. In that case the error is
        // formatted into a line, which then goes into the enable button's tooltip body.
        string error = string.Empty;
        if (_binding.GetLastError() != null)
        {
            error = string.Format(Localizer.Translate(StringDecoder.GetString(1410070758), null), _binding.GetLastError());
        }
        _enableButton.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057632), null), string.Format(Localizer.Translate(StringDecoder.GetString(1410071298), null), error));
    }

    private Menu CreateMenu()
    {
        // The menu order is Properties, then a colour menu for this slot, then five fixed command
        // items, then a move menu given a one-element sequence that holds only this slot.
        var menu = new Menu(null);
        menu.InitItems = new MenuBase[] {
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410071343), null), null) {
                Clicked = OnProperties,
            },
            new MenuSeparator(),
            new ColorMenu(_binding, null, false, null),
            new MenuSeparator(),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410071361), null), StringDecoder.GetString(1410057347)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057356), null), StringDecoder.GetString(1410057368)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
            new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057416), null), StringDecoder.GetString(1410057439)),
            new MoveItemsMenu(_binding.GetRack(), Enumerable.Repeat(_binding, 1)),
        };
        return menu;
    }

    bool IBooleanState.IsReady()
    {
        // Always reports not ready, while GetState returns the bound slot itself.
        return false;
    }

    object IBooleanState.GetState()
    {
        return _binding;
    }

    /// <summary>
    /// Tagged with the command name tools.invokeBinding, and also set as the invoke button's Click
    /// handler.
    /// </summary>
    [Command("tools.invokeBinding")]
    private void InvokeBinding()
    {
        // Passes false here, whereas the button's popup tracking shows the same menu with true.
        BindingMenus.ShowBindingMenu(_binding, _invokeButton, false);
    }

    ICommandTarget IProvideCommandTarget.GetCommandTarget(string name)
    {
        return _commandDispatcher;
    }

    private void OnOpenSettings()
    {
        var dialog = new BindingSettingsDialog(_binding);
        dialog.DoModal();
    }

    private void OnToggleDirection()
    {
        // Off becomes On, and any other state, including None, becomes Off.
        _binding.SetDirection(_binding.GetDirection() == ToggleState.Off ? ToggleState.On : ToggleState.Off);
    }

    private void OnToggleEnabled()
    {
        _binding.SetEnabled(!_binding.IsEnabled());
    }

    private void OnSourceClicked()
    {
        RackStatusDialog.Show(_binding, ActivationMode.Rack);
    }

    private void OnTargetClicked()
    {
        RackStatusDialog.Show(_binding, ActivationMode.RackSets);
    }

    private void OnNameClicked()
    {
        RackStatusDialog.Show(_binding, ActivationMode.RackNotes);
    }

    private void OnProperties(MenuItem item)
    {
        // Opens the status dialog in General mode; the MenuItem argument is not used.
        RackStatusDialog.Show(_binding, ActivationMode.General);
    }
}
