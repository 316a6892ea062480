/*
 * A toggle button that, when pressed while already checked and while MainWindow2's
 * GetKeepSessionAlive setting is on, starts a timer that flips the checked state on each tick.
 * After ten ticks it settles checked with StateAlternate set. Releasing earlier stops the timer
 * and restores the checked state. OnControlStateChanged turns pressed-state changes into the down
 * and up handlers, _valueClickPending lets OnClick drop the click that ends such a press, and the
 * context menu toggles the setting.
 */
using Topten.GuiKit;

sealed class HoldToggleButton : CommandButton
{
    /// <summary>
    /// Last pressed state seen, so that each press and each release is handled once even when the
    /// control state changes for other reasons.
    /// </summary>
    bool _transitionChecked;
    bool _valueClickPending;
    Timer _triStateTimer;

    public HoldToggleButton()
        : base("State", "Off")
    {
    }

    protected override void OnControlStateChanged(ControlState oldState)
    {
        base.OnControlStateChanged(oldState);
        if (StatePressed != _transitionChecked)
        {
            _transitionChecked = StatePressed;

            if (StatePressed)
            {
                OnTouchedDown();
            }
            else
            {
                OnTouchedUp();
            }
        }
    }

    void OnTouchedDown()
    {
        if (!StateChecked)
            return;

        if (!MainWindow2.Instance.GetKeepSessionAlive())
            return;

        int count = 0;
        _triStateTimer = new Timer(0.1, () =>
        {
            // The tenth tick disposes the timer, forces checked plus alternate, and clears the
            // pending flag so that a later click reaches base.OnClick.
            StateChecked = !StateChecked;
            if (++count == 10)
            {
                _triStateTimer.Dispose();
                _triStateTimer = null;
                StateChecked = true;
                StateAlternate = true;
                _valueClickPending = false;
            }
        }, true);

        // Uncheck at once and mark a click as pending, so OnClick drops the next click instead of
        // toggling.
        StateChecked = false;
        _valueClickPending = true;
    }

    void OnTouchedUp()
    {
        // A release before the tenth tick stops the flashing and puts the check mark back on.
        if (_triStateTimer != null)
        {
            _triStateTimer.Dispose();
            _triStateTimer = null;
            StateChecked = true;
        }
        StateAlternate = false;
    }

    public override void OnClick()
    {
        if (_valueClickPending)
        {
            _valueClickPending = false;
            return;
        }
        base.OnClick();
    }

    protected override void OnContextMenu(PointerKind source, View view, Vector? where)
    {
        _valueClickPending = false;
        var menu = new Menu(null)
        {
            InitItems =
            [
                new MenuItem(Localizer.Translate("Reset All Color Overrides", null), "State"),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate("Use Tri-State Switch Buttons For Controller Bindings", null)) 
                {
                    Checked = MainWindow2.Instance.GetKeepSessionAlive(), 
                    Clicked = x =>
                    {
                        var main = MainWindow2.Instance;
                        main.SetKeepSessionAlive(!main.GetKeepSessionAlive());
                    }
                },
                new MenuSeparator(),
                new BindingMenuItem(),
            ]
        };

        TrackPopupMenu(menu, where ?? VisibleBounds.Center, source);
    }
}
