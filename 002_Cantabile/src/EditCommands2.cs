/*
 * Binds rack editing commands to the menu framework through attributes. Command methods perform
 * actions, CommandState methods tell the menu whether an item is disabled, enabled or checked, and
 * CommandText supplies a label. Every action goes through m_Dock, the host given to the
 * constructor or replaced later by SetHost. The commands open the rack editor, switch run mode,
 * embed or replace the rack, toggle the solo flags, and set the key range and transpose of the
 * first enabled route wired from the host. CreateMenu builds a short menu for node-tree and
 * aliased-channel instigators and the full editor menu for anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile;
using Cantabile.Racks;

sealed class EditCommands2 : MenuCommandDispatcher
{
    public EditCommands2(Func<RackTabsPanel> owner, RackHost2 parent = null)
    {
        // Registers this object itself as a command target of the dispatcher.
        AddTarget(this);
        // parent defaults to null. The command and state methods dereference m_Dock, so SetHost
        // must supply a host before they run if none was passed here.
        m_Dock = parent;
        // The owner is kept as a function and is called only when the editor command runs, so the
        // tabs panel is looked up at that moment.
        m_ownerFn = owner;
    }

    protected AudioMidiRack GetRack()
    {
        // Passes straight through to the host's editable rack, which can be null.
        return m_Dock.GetEditableRack();
    }

    public RackHost2 GetHost()
    {
        return m_Dock;
    }

    public void SetHost(RackHost2 value)
    {
        m_Dock = value;
    }

    [CommandText("edit.showEditor")]
    private string EditCommandText()
    {
        return Localizer.Translate("Rack Editor", null);
    }

    [CommandState("edit.showEditor")]
    private CommandState EditCommandState()
    {
        // The item is disabled whenever the host has no editable rack. EditCommand repeats the
        // same test before opening a tab.
        if (m_Dock.GetEditableRack() == null)
            return CommandState.Disabled;

        return CommandState.Normal;
    }

    [Command("edit.showEditor")]
    private void EditCommand()
    {
        if (m_Dock.GetEditableRack() == null)
            return;

        // The owner function is called here to get the tabs panel that receives the rack.
        m_ownerFn.Invoke().GetOrCreateRackTab(m_Dock.GetEditableRack(), RackViewMode.Any);
    }

    [CommandState("edit.runModeRunning")]
    private CommandState RunModeRunningCommandState()
    {
        // The item is checked only while the host is running with no load error. A load error
        // leaves both run-mode items unchecked, whatever mode is set.
        if (m_Dock.GetRunMode() != RunMode.Running || m_Dock.HasLoadError())
            return CommandState.Normal;
        return CommandState.Checked;
    }

    [CommandState("edit.runModeSuspended")]
    private CommandState RunModeSuspendedCommandState()
    {
        if (m_Dock.GetRunMode() != RunMode.Suspended || m_Dock.HasLoadError())
            return CommandState.Normal;
        return CommandState.Checked;
    }

    public void SetRunMode(RunMode mode)
    {
        // The mode is set first and the load error is read afterwards, so a failure that appears
        // on the switch is shown at once in an error box.
        m_Dock.SetRunMode(mode);
        if (m_Dock.HasLoadError())
        {
            MessageBox.Error(m_Dock.GetLoadError());
        }
    }

    [Command("edit.runModeRunning")]
    private void RunModeRunningCommand()
    {
        SetRunMode(RunMode.Running);
    }

    [Command("edit.runModeSuspended")]
    private void RunModeSuspendedCommand()
    {
        SetRunMode(RunMode.Suspended);
    }

    [CommandState("edit.embed")]
    private CommandState EmbedCommandState()
    {
        // Embedding is unavailable when the rack is embedded already and when there is no
        // editable rack, because it clones that rack.
        if (m_Dock.HasEmbeddedRack() || m_Dock.GetEditableRack() == null)
            return CommandState.Disabled;
        return CommandState.Enabled;
    }

    [Command("edit.embed")]
    private void EmbedCommand()
    {
        // Clone the current rack to swap in
        var NewRack = m_Dock.GetEditableRack().CloneRack();

        // Do the swap
        var savedLayout = MainWindow2.Instance.GetViewLayout().SaveState(string.Empty, false);
        // The view layout is saved before the replacement and restored after it. The lambda clears
        // the rack file and installs the clone as the embedded rack.
        m_Dock.ReplaceRack(false, () =>
        {
            m_Dock.SetRackFile(null);
            m_Dock.EmbeddedRack = NewRack;
        });
        MainWindow2.Instance.GetViewLayout().RestoreState(savedLayout);

        // Mark as modified
        m_Dock.GetDocument().GetUndoStack().RaiseChanged();

    }

    [CommandState("edit.replace")]
    private CommandState ReplaceCommandState()
    {
        // Disabled when there is no host, or when the host's document doesn't allow embedded
        // racks.
        if (m_Dock == null || !m_Dock.GetDocument().AllowsEmbeddedRacks())
            return CommandState.Disabled;
        return CommandState.Enabled;
    }

    [Command("edit.replace")]
    private void ReplaceCommand()
    {
        // If the document is itself an AudioMidiRack, the chosen folder is loaded into a new
        // embedded rack. Otherwise the folder becomes the host's rack file, after a duplicate
        // check.
        bool allowChangeMode = true;
        if (m_Dock.GetDocument() is AudioMidiRack)
            allowChangeMode = false;

        var dlg = new FolderChooserDialog();
        // Cancelling the folder dialog leaves everything unchanged.
        if (!dlg.DoModal())
            return;

        AudioMidiRack newRack = null;
        if (allowChangeMode)
        {
            // A folder the document already holds as an embedded rack is refused with an error, so
            // it is not loaded a second time.
            var dup = m_Dock.GetDocument().FindEmbeddedRack(dlg.GetSelectedFolder());
            if (dup != null)
            {
                MessageBox.Error(Localizer.Translate("The rack is already loaded in this song.", null));
                return;
            }
        }
        else
        {
            newRack = new AudioMidiRack();
            // The rack is loaded before ReplaceRack runs, so the lambda only swaps references.
            newRack.LoadFile(dlg.GetSelectedFolder(), null);
        }


        // Here true is passed, where EmbedCommand passes false. The lambda sets exactly one of the
        // rack file and the embedded rack and clears the other.
        m_Dock.ReplaceRack(true, () =>
        {
            if (newRack != null)
            {
                m_Dock.SetRackFile(null);
                m_Dock.EmbeddedRack = newRack;
            }
            else
            {
                m_Dock.SetRackFile(dlg.GetSelectedFolder());
                m_Dock.EmbeddedRack = null;
            }
        });

        // Raised after the swap so the document counts as modified, as in EmbedCommand.
        m_Dock.GetDocument().GetUndoStack().RaiseChanged();
    }

    [CommandState("edit.SoloControl")]
    public CommandState GetSoloControlState()
    {
        // Reports Checked while solo control is on and Enabled otherwise. ToggleSoloControl flips
        // the same host flag.
        if (!m_Dock.GetSoloControl())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("edit.SoloControl")]
    public void ToggleSoloControl()
    {
        m_Dock.SetSoloControl(!m_Dock.GetSoloControl());
    }

    [CommandState("edit.Solo")]
    public CommandState GetSoloState()
    {
        // Same toggle pattern as solo control, applied to the host's solo flag.
        if (!m_Dock.GetSolo())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("edit.Solo")]
    public void ToggleSolo()
    {
        m_Dock.SetSolo(!m_Dock.GetSolo());
    }

    /// <summary>
    /// Rack Editor Menu
    /// </summary>
    public override Menu CreateMenu(bool isContextMenu, object instigator = null)
    {
        // An instigator from a node tree gets a single Edit Rack item that passes the instigator
        // on as the item's parameter.
        if (instigator is INodeTree)
        {
            return new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate("Edit Rack...", null), StringDecoder.GetString(1410057984)) { Param=instigator }
                }
            };
        }

        // An aliased channel gets the same item plus one that opens the application view for the
        // channel cast to ISearchable. A channel that isn't ISearchable passes null there.
        if (instigator is IAliasedChannel)
        {
            return new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate("Edit Rack...", null), StringDecoder.GetString(1410057984)) { Param=instigator },
                    new MenuItem(Localizer.Translate("Select Rack File...", null), null) { Clicked = item => ApplicationView.ShowForSource(instigator as ISearchable) },
                }
            };
        }

        // Any other instigator, null included, gets the full editor menu. Its debug items and
        // their separators are hidden unless the Debug feature flag is enabled, and one item is
        // hidden unless Embedding is.
        return new Menu(null)
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409938285), null), StringDecoder.GetString(1409991087)),
                new MenuSeparator(),
                new Menu("Mode")
                {
                    InitItems = new MenuBase[]
                    {
                        new ListMenu<ISearchable>(Localizer.Translate("Running", null), Localizer.Translate("Compiled Source Code & Ready to Perform.", null), m_Dock) { ItemSelected = x => ApplicationView.ShowForSource(x), KeepEvenIfEmpty=true, PreferText=true},
                        new MenuSeparator() { Hidden=!AppEnvironment.IsFormatEnabled(FeatureFlag.Debug)},
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409952698), null), StringDecoder.GetString(1410056154)) { Hidden=!AppEnvironment.IsFormatEnabled(FeatureFlag.Debug)},
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409952723), null), StringDecoder.GetString(1410056179)) { Hidden=!AppEnvironment.IsFormatEnabled(FeatureFlag.Debug)},
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409992576), null), StringDecoder.GetString(1410055690)) { Hidden=!AppEnvironment.IsFormatEnabled(FeatureFlag.Debug)},
                        new MenuSeparator() { Hidden=!AppEnvironment.IsFormatEnabled(FeatureFlag.Debug)},
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409952746), null), StringDecoder.GetString(1410055713)) { Hidden=!AppEnvironment.IsFormatEnabled(FeatureFlag.Debug)},
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409992620), null), StringDecoder.GetString(1410055743)) { Hidden=!AppEnvironment.IsFormatEnabled(FeatureFlag.Debug)},
                    }
                },
                new MenuSeparator(),
                new MenuItem(Localizer.Translate("Customise...", null), StringDecoder.GetString(1409992675)),
                new MenuSeparator(),

                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409952257), null), StringDecoder.GetString(1409990735)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409952274), null), StringDecoder.GetString(1409990782)),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410071361), null), StringDecoder.GetString(1410057347)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057356), null), StringDecoder.GetString(1410057368)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057416), null), StringDecoder.GetString(1410057439)),

                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409938301), null), StringDecoder.GetString(1409991904)) { Hidden=!AppEnvironment.IsFormatEnabled(FeatureFlag.Embedding)},
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409938326), null), StringDecoder.GetString(1409991868)),
                new MenuSeparator(),
                new ColorMenu(m_Dock, null, false, null),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976518), null), StringDecoder.GetString(1410057984)),
            }
        };
    }

    public override void RefreshMenu()
    {
        // Holding Alt during a refresh runs one command instead of the other.
        if (Keyboard.IsKeyPressed(KeyCode.Alt))
            ExecuteCommand(StringDecoder.GetString(1409991127), null);
        else
            ExecuteCommand(StringDecoder.GetString(1409991087), null);
    }

    private IEnumerable<RoutableObject2> PluginControls
    {
        get
        {
            // Recomputed on every access from the document's wires that leave the host, and
            // nothing is cached.
            return m_Dock.GetDocument().EnumerateWiresFrom(m_Dock);
        }
    }

    private RouteConfig KeyRangeControl
    {
        get
        {
            // Takes the first enabled RouteConfig in wire order, or null if there is none. Every
            // key range and transpose command acts on this one route.
            var lst = PluginControls.OfType<RouteConfig>().Where(x => x.IsEnabled()).ToList();
            if (lst.Count == 0)
                return null;

            return lst[0];
        }
    }

    [Command("edit.SetKeyRange")]
    private void SetKeyRangeCommand()
    {
        var c=KeyRangeControl;
        c.SetKeyRangeVisible(true);
        // Keys 0 and 127 are the full MIDI range, so a range still covering all of it is replaced
        // with 48–72, two octaves, when first shown.
        if (c.KeyRangeMin == 0 && c.KeyRangeMax == 127)
        {
            c.KeyRangeMin = 48;
            c.KeyRangeMax = 72;
        }
        // The keyboard panel opens on the route only after its visibility and bounds have been
        // set.
        MainWindow2.Instance.GetKeyboardPanel().ShowForKeyRange(c);
    }

    [CommandState("edit.SetKeyRange")]
    private CommandState SetKeyRangeCommandState()
    {
        // Enabled exactly when KeyRangeControl would return a route.
        if (!PluginControls.OfType<RouteConfig>().Where(a => a.IsEnabled()).Any())
            return CommandState.Disabled;
        return CommandState.Enabled;
    }

    [Command("edit.ClearKeyRange")]
    private void ClearKeyRangeCommand()
    {
        var c = KeyRangeControl;
        if (c == null)
            return;
        // Restores the full 0–127 range and hides it. This is the state that
        // ClearKeyRangeCommandState treats as having nothing to clear.
        c.KeyRangeMin = 0;
        c.KeyRangeMax = 127;
        c.SetKeyRangeVisible(false);
    }

    [CommandState("edit.learnKeyRange")]
    [CommandState("edit.learnTranspose")]
    private CommandState LearnWidgetParamCommandState()
    {
        if (PluginControls.OfType<RouteConfig>().Where(a => a.IsEnabled()).Any())
            return CommandState.Enabled;
        return CommandState.Disabled;
    }

    [Command("edit.learnKeyRange")]
    private void LearnKeyRangeCommand()
    {
        var c = KeyRangeControl;
        if (c != null)
            new KeyRangeController(c);
    }
    [CommandState("edit.ClearKeyRange")]
    private CommandState ClearKeyRangeCommandState()
    {
        var lstWithKeyRange = PluginControls.OfType<RouteConfig>().Where(a => a.IsEnabled()).ToList();
        if (lstWithKeyRange.Count == 0)
            return CommandState.Disabled;
        // Disabled only when every enabled route has a hidden full range. A single route at 48–72,
        // or one with a visible range, keeps Clear enabled.
        if (lstWithKeyRange.All(x=>x.KeyRangeMin==0 && x.KeyRangeMax==127 && !x.IsKeyRangeVisible()))
            return CommandState.Disabled;
        return CommandState.Enabled;
    }


    [Command("edit.learnTranspose")]
    private void LearnTransposeCommand()
    {
        var c = KeyRangeControl;
        if (c != null)
            new TransposeDialog2(c);
    }

    [CommandState("edit.ClearTranspose")]
    private CommandState ClearTransposeCommandState()
    {
        var lstWithKeyRange = PluginControls.OfType<RouteConfig>().Where(a => a.IsEnabled()).ToList();
        if (lstWithKeyRange.Count == 0)
            return CommandState.Disabled;
        // For example, enabled routes with transposes of 0 and 12 keep Clear enabled, because not
        // all of them are 0.
        if (lstWithKeyRange.All(x => x.Transpose == 0))
            return CommandState.Disabled;
        return CommandState.Enabled;
    }

    [Command("edit.ClearTranspose")]
    private void ClearTransposeCommand()
    {
        var c = KeyRangeControl;
        // Resets the transpose of the first enabled route only.
        if (c != null)
            c.Transpose = 0;
    }

    [Command("edit.properties")]
    [Command("edit.rename")]
    void RenameCommand(string id, object param)
    {
        // Both ids share this handler. With a parameter it opens item properties for the editable
        // rack; with none it opens the document window for the host.
        if (param != null)
        {
            // When a parameter is given but there is no editable rack, nothing opens.
            if (m_Dock.GetEditableRack() != null)
            {
                var dlg = new ItemPropertiesWindow(m_Dock.GetEditableRack(), param);
                dlg.DoModal();
                return;
            }
        }
        else
        {
            var dlg = new DocumentWindow(m_Dock, null);
            dlg.DoModal();
        }
    }
    
    /// <summary>
    /// The host that every command and state method acts on; SetHost replaces it.
    /// </summary>
    private RackHost2 m_Dock;
    /// <summary>
    /// Called only by EditCommand, to get the tabs panel at that moment.
    /// </summary>
    private Func<RackTabsPanel> m_ownerFn;
}
