using System.Linq;

/// <summary>
/// Dispatches route and wire editing commands for one current item, held in _current and
/// replaceable through SetCurrentItem, and registers itself as the command target. Command methods
/// carry out the actions, and CommandState methods decide whether each command is hidden, supported
/// or checked. Route-only commands first check that _current is a RouteConfig; otherwise they do
/// nothing or hide. CreateMenu picks one of two menus shared across all instances. Renaming goes
/// through the item's document, and ValidateName rejects duplicate names.
/// </summary>
internal sealed class MidiRouteCommands : MenuCommandDispatcher
{
    /// <summary>
    /// Called when a binding is created, so the browser view is looked up at that moment and not
    /// when this object is built.
    /// </summary>
    private System.Func<SplitRackView> _focusedBrowserWindow;
    private RoutableObject2 _current;

    public MidiRouteCommands(System.Func<SplitRackView> focusedBrowserWindow, RoutableObject2 bnd = null)
    {
        _focusedBrowserWindow = focusedBrowserWindow;

        _current = bnd;

        AddTarget(this);
    }

    public RoutableObject2 GetCurrentItem()
    {
        return _current;
    }
    /// <summary>
    /// Commands read _current when they run, so a new value affects the next command and the next
    /// state query.
    /// </summary>
    public void SetCurrentItem(RoutableObject2 value)
    {
        _current = value;
    }

    [Topten.GuiKit.Command("edit.midiRouteSettings")]
    public void EditMidiRouteSettings()
    {
        if (!(_current is RouteConfig route))
            return;
        MidiRouteDialog.Show(route);
    }

    [Topten.GuiKit.CommandState("edit.midiRouteSettings")]
    private Topten.GuiKit.CommandState GetMidiRouteSettingsState()
    {
        // Always reports the command as supported, and adds the Hidden flag when the item is not a
        // route.
        return Topten.GuiKit.CommandState.Supported | (!(_current is RouteConfig) ? Topten.GuiKit.CommandState.Hidden : 0);
    }

    [Topten.GuiKit.Command("edit.properties")]
    [Topten.GuiKit.Command("edit.rename")]
    private void Rename()
    {
        // The dialog starts from the current name and checks input with ValidateName. Like
        // ToggleEnabled, GetEnabledState and CreateBinding, this needs _current to be set.
        var dlg = new TextInputDialog4(StringDecoder.GetString(1409934587), _current.GetName(), ValidateName);
        dlg.SetConfirmed(true);
        // Cancelling leaves the name unchanged. A confirmed name is applied through the owning
        // document's RenameWire, not on the item directly.
        if (!dlg.DoModal())
            return;
        _current.GetRoute().GetDocument().RenameWire(_current, dlg.GetResultText());
    }

    [Topten.GuiKit.Command("edit.SetKeyRange")]
    private void SetKeyRange()
    {
        if (!(_current is RouteConfig bnd))
            return;
        // A range covering the full 0 to 127 is replaced by a starting range of 48 to 72
        // before it is shown for editing.
        if (bnd.KeyRangeMin == 0 && bnd.KeyRangeMax == 127)
        {
            bnd.KeyRangeMin = 48;
            bnd.KeyRangeMax = 72;
        }
        // Makes the range visible, then opens the keyboard panel on this route so the range can be
        // edited.
        bnd.SetKeyRangeVisible(true);
        MainWindow2.Instance.GetKeyboardPanel().ShowForKeyRange(bnd);
    }

    [Topten.GuiKit.CommandState("edit.SetKeyRange")]
    private Topten.GuiKit.CommandState GetSetKeyRangeState()
    {
        // Hidden for anything other than an enabled route.
        if (!(_current is RouteConfig bnd))
            return Topten.GuiKit.CommandState.Hidden;
        if (!bnd.IsEnabled())
            return Topten.GuiKit.CommandState.Hidden;
        return Topten.GuiKit.CommandState.Supported;
    }

    [Topten.GuiKit.Command("edit.ClearKeyRange")]
    private void ClearKeyRange()
    {
        if (!(_current is RouteConfig bnd))
            return;
        // Restoring 0 to 127 and hiding the range puts the route in the exact state where
        // GetClearKeyRangeState hides this command. It is also the state where SetKeyRange next
        // substitutes 48 to 72.
        bnd.KeyRangeMin = 0;
        bnd.KeyRangeMax = 127;
        bnd.SetKeyRangeVisible(false);
    }

    [Topten.GuiKit.CommandState("edit.ClearKeyRange")]
    private Topten.GuiKit.CommandState GetClearKeyRangeState()
    {
        if (!(_current is RouteConfig bnd))
            return Topten.GuiKit.CommandState.Hidden;
        // A full range that is still shown counts as clearable, so this command can hide it.
        if (bnd.KeyRangeMin == 0 && bnd.KeyRangeMax == 127 && !bnd.IsKeyRangeVisible())
            return Topten.GuiKit.CommandState.Hidden;
        return Topten.GuiKit.CommandState.Supported;
    }

    [Topten.GuiKit.CommandState("edit.incrementFine")]
    [Topten.GuiKit.CommandState("edit.decrementFine")]
    [Topten.GuiKit.CommandState("edit.incrementCoarse")]
    [Topten.GuiKit.CommandState("edit.decrementCoarse")]
    private Topten.GuiKit.CommandState GetAdjustTransposeState()
    {
        // Covers all four transpose step commands. Only the two fine commands get their text from
        // the CommandText methods below.
        return _current is RouteConfig ? Topten.GuiKit.CommandState.Supported : Topten.GuiKit.CommandState.Hidden;
    }

    [Topten.GuiKit.CommandText("edit.incrementFine")]
    private string GetIncrementFineText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409911111), null);
    }
    [Topten.GuiKit.CommandText("edit.decrementFine")]
    private string GetDecrementFineText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409911133), null);
    }

    [Topten.GuiKit.Command("edit.incrementFine")]
    [Topten.GuiKit.Command("edit.decrementFine")]
    [Topten.GuiKit.Command("edit.incrementCoarse")]
    [Topten.GuiKit.Command("edit.decrementCoarse")]
    private void AdjustTranspose(string cmd)
    {
        if (!(_current is RouteConfig bnd))
            return;
        // The command name selects a step of +1, -1, +12 or -12. Any other name leaves change at
        // 0, so Transpose stays as it was.
        int change = 0;
        if (cmd == StringDecoder.GetString(1410041378))
            change = +1;
        else if (cmd == StringDecoder.GetString(1410041401))
            change = -1;
        else if (cmd == StringDecoder.GetString(1409991476))
            change = +12;
        else if (cmd == StringDecoder.GetString(1409991528))
            change = -12;
        // The step is added directly: a Transpose of 5 stepped by +12 becomes 17, and -20 stepped
        // by -12 becomes -32.
        bnd.Transpose += change;
    }

    [Topten.GuiKit.Command("insert.createBinding")]
    public void CreateBinding()
    {
        // An unnamed item must be named first. The user is asked, and the rename dialog runs.
        // Binding creation stops on a No answer, or if the name is still empty afterwards.
        if (string.IsNullOrEmpty(_current.GetName()))
        {
            var view = Topten.GuiKit.View.LastClickedView;
            if (!Topten.GuiKit.MessageBox.PromptYesNo(Localizer.Translate(StringDecoder.GetString(1409911163), null)))
            {
                return;
            }
            Rename();
            if (string.IsNullOrEmpty(_current.GetName()))
                return;
            // LastClickedView is captured before the prompt and the rename dialog and put back
            // afterwards. This way the browser's CreateBinding sees the view that was clicked
            // before them.
            Topten.GuiKit.View.LastClickedView = view;
        }

        // Reached directly when the item already has a name.
        _focusedBrowserWindow().CreateBinding();
    }

    [Topten.GuiKit.CommandState("edit.learnKeyRange")]
    [Topten.GuiKit.CommandState("edit.learnTranspose")]
    private Topten.GuiKit.CommandState GetLearnState()
    {
        return (_current is RouteConfig) ? Topten.GuiKit.CommandState.Supported : Topten.GuiKit.CommandState.Hidden;
    }

    [Topten.GuiKit.Command("edit.learnKeyRange")]
    private void LearnKeyRange()
    {
        if (_current is RouteConfig route)
        {
            // Constructing the controller is the whole action; the new object is not kept here.
            new KeyRangeController(route);
        }
    }

    [Topten.GuiKit.Command("edit.learnTranspose")]
    private void LearnTranspose()
    {
        if (_current is RouteConfig route)
        {
            new TransposeDialog2(route);
        }
    }

    [Topten.GuiKit.CommandState("edit.ClearTranspose")]
    private Topten.GuiKit.CommandState GetClearTransposeState()
    {
        // Shown only when there is a transpose to clear.
        if (_current is RouteConfig route && route.Transpose != 0)
            return Topten.GuiKit.CommandState.Supported;
        return Topten.GuiKit.CommandState.Hidden;
    }

    [Topten.GuiKit.Command("edit.ClearTranspose")]
    private void ClearTranspose()
    {
        if (_current is RouteConfig route)
        {
            // After this, GetClearTransposeState hides the command until Transpose changes again.
            route.Transpose = 0;
        }
    }

    [Topten.GuiKit.Command("edit.enabled")]
    private void ToggleEnabled()
    {
        // Flips the enabled flag, which GetEnabledState shows as a checked item while enabled.
        // Disabling a route also hides the set key range command through GetSetKeyRangeState.
        _current.SetEnabled(!_current.IsEnabled());
    }

    [Topten.GuiKit.CommandState("edit.enabled")]
    private Topten.GuiKit.CommandState GetEnabledState()
    {
        return _current.IsEnabled() ? Topten.GuiKit.CommandState.Checked : Topten.GuiKit.CommandState.Supported;
    }

    /// <summary>
    /// Both menus are static, so each is built once and shared by every instance. The feature-flag
    /// Hidden values are read only at that first build.
    /// </summary>
    static Topten.GuiKit.Menu s_defaultMenu;
    static Topten.GuiKit.Menu s_routeMenu;
    public override Topten.GuiKit.Menu CreateMenu(bool isTouchBar, object args = null)
    {
        // Routes get the longer menu, whose entries are partly gated by the CanLearnMidi and
        // KeyRanges feature flags. Every other item gets the shorter menu.
        if (_current is RouteConfig)
        {
            s_routeMenu ??= new Topten.GuiKit.Menu()
            {
                InitItems = new Topten.GuiKit.MenuBase[]
                {
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410012977), null), StringDecoder.GetString(1409910785)),
                    new Topten.GuiKit.MenuSeparator(),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410015253), null), StringDecoder.GetString(1410056112)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.CanLearnMidi) },
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1409910806), null), StringDecoder.GetString(1409990678)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1409999121), null), StringDecoder.GetString(1409928963)),
                    new Topten.GuiKit.MenuSeparator(),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1409952698), null), StringDecoder.GetString(1410056154)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.KeyRanges) },
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1409952723), null), StringDecoder.GetString(1410056179)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.KeyRanges) },
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1409992576), null), StringDecoder.GetString(1410055690)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.KeyRanges) },
                    new Topten.GuiKit.MenuSeparator(),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1409952746), null), StringDecoder.GetString(1410055713)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.KeyRanges) },
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1409992620), null), StringDecoder.GetString(1410055743)) { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.KeyRanges) },
                    new Topten.GuiKit.MenuSeparator() { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.KeyRanges) },
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410071361), null), StringDecoder.GetString(1410057347)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410057356), null), StringDecoder.GetString(1410057368)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410057416), null), StringDecoder.GetString(1410057439)),
                }
            };
            // Command filtering runs on the shared route menu at every request. The default menu
            // is returned without it.
            Topten.GuiKit.CommandAuth.FilterMenu(s_routeMenu);
            return s_routeMenu;
        }
        else
        {
            return s_defaultMenu ??= new Topten.GuiKit.Menu()
            {
                InitItems = new Topten.GuiKit.MenuBase[]
                {
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410012977), null), StringDecoder.GetString(1409910785)),
                    new Topten.GuiKit.MenuSeparator(),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410071361), null), StringDecoder.GetString(1410057347)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410057356), null), StringDecoder.GetString(1410057368)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
                    new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410057416), null), StringDecoder.GetString(1410057439)),
                }
            };
        }
    }

    public override void RefreshMenu()
    {
        // For a route, a menu refresh opens the route settings dialog through
        // EditMidiRouteSettings; for anything else it does nothing.
        if (_current is RouteConfig)
        {
            EditMidiRouteSettings();
        }
    }

    private void ValidateName(string value)
    {
        // An empty name is not rejected here.
        if (string.IsNullOrEmpty(value))
            return;

        // Searches every route of every object in the document for another route with exactly the
        // same name. The item itself is skipped, so keeping its current name passes. Example: with
        // routes A and B, renaming A to B throws, but renaming A to A does not.
        if (_current.GetRoute().GetDocument().GetObjects().SelectMany(x => x.GetRoutes()).Any(x => x != _current && x.GetName() == value))
        {
            throw new Topten.GuiKit.ValidationError(string.Format(StringDecoder.GetString(1409910832), value), null);
        }
    }
}
