/*
 * Handles the menu commands of one media player rack through methods marked with command, state
 * and text attributes, and builds the rack's context menus. The constructor registers this
 * instance as a target of its own dispatcher, and every handler acts on _rack, which SetRack can
 * replace. The editor commands are hidden while the media player editor feature is off. CreateMenu
 * returns a short menu for node trees or aliased channels and the full rack menu for anything
 * else. In the full menu, external tool entries are inserted each time it opens, according to the
 * kind of the selected file.
 */
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile.Racks;

//-------------------------------------
// Commands and context menu for a media player rack
sealed class MediaPlayerCommands : MenuCommandDispatcher
{
    /// <summary>
    /// The constructor accepts null, but most handlers dereference this without a check, so a rack
    /// must be set before commands run.
    /// </summary>
    MediaPlayerRack _rack;

    public MediaPlayerCommands(MediaPlayerRack rack = null)
    {
        _rack = rack;
        AddTarget(this);
    }

    public MediaPlayerRack GetRack()
    {
        return _rack;
    }

    public void SetRack(MediaPlayerRack rack)
    {
        _rack = rack;
    }

    /// <summary>
    /// While the editor feature is off no text is supplied.
    /// </summary>
    [CommandText("edit.showEditor")]
    string GetShowEditorText()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayerEditor))
            return null;
        return StringDecoder.GetString(1409962117);
    }

    /// <summary>
    /// One state method serves four command ids: hidden while the editor feature is off, enabled
    /// otherwise.
    /// </summary>
    [CommandState("edit.showEditor")]
    [CommandState("edit.preset")]
    [CommandState("edit.audioPorts")]
    [CommandState("edit.midiPorts")]
    CommandState GetShowEditorState()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayerEditor))
            return CommandState.Hidden;
        return CommandState.Enabled;
    }

    [Command("edit.showEditor")]
    void ShowEditor()
    {
        // The flag is checked again so the command does nothing if it is invoked while the feature
        // is off.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayerEditor))
            return;
        var dlg = new PlaylistEditorDialog(_rack);
        dlg.DoModal();
    }

    /// <summary>
    /// Edits a clone of the selected track, so cancelling the dialog leaves the rack's track
    /// unchanged. The copy replaces the selected file only when DoModal returns true.
    /// </summary>
    [Command("edit.preset")]
    [Command("edit.parameters")]
    public void EditPreset()
    {
        if (_rack.GetSelectedFile() == null)
            return;

        var track = Json.Clone<MediaTrack>(_rack.GetSelectedFile());
        var dlg = new PortEditorDialog(_rack, track);
        if (dlg.DoModal())
        {
            _rack.ReplaceSelectedFile(track);
        }
    }

    /// <summary>
    /// Hidden while the editor feature is off or no file is selected.
    /// </summary>
    [CommandState("edit.preset")]
    [CommandState("edit.parameters")]
    CommandState GetEditPresetState()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayerEditor))
            return CommandState.Hidden;
        if (_rack.GetSelectedFile() == null)
            return CommandState.Hidden;
        return CommandState.Enabled;
    }

    [CommandText("edit.parameters")]
    string GetEditParametersText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409962147), null);
    }

    /// <summary>
    /// Shown as checked while the rack's IsEnabled is true; the toggle writes the opposite value
    /// through SetSoloControlOn.
    /// </summary>
    [CommandState("edit.SoloControl")]
    public CommandState GetSoloControlState()
    {
        if (!_rack.IsEnabled())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("edit.SoloControl")]
    public void ToggleSoloControl()
    {
        _rack.SetSoloControlOn(!_rack.IsEnabled());
    }

    /// <summary>
    /// Checked follows IsSelected, and the toggle below flips it.
    /// </summary>
    [CommandState("edit.Solo")]
    public CommandState GetSoloState()
    {
        if (!_rack.IsSelected())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("edit.Solo")]
    public void ToggleSolo()
    {
        _rack.SetSelected(!_rack.IsSelected());
    }

    /// <summary>
    /// Sets the selection to -1 and then back to the same index, so the same file is selected
    /// again; the window title is set to its file name in between. Nothing happens without a
    /// selected file.
    /// </summary>
    [Command("edit.reload")]
    public void ReloadPlugin()
    {
        var file = _rack.GetSelectedFile();
        if (file != null)
        {
            int index = _rack.GetSelectedFileIndex();
            _rack.SetSelectedFileIndex(-1);
            NativeWindow.SetTitle(file.GetFileName());
            _rack.SetSelectedFileIndex(index);
        }
    }

    /// <summary>
    /// Node trees get one item whose command receives the tree as Param. Aliased channels get that
    /// item plus one that opens the channel in the application view. Any other item, including
    /// null, gets the full rack menu.
    /// </summary>
    public override Menu CreateMenu(bool popup, object item = null)
    {
        if (item is INodeTree)
        {
            return new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409962179), null), StringDecoder.GetString(1410057984))
                    {
                        Param = item,
                    },
                },
            };
        }

        if (item is IAliasedChannel)
        {
            return new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409962179), null), StringDecoder.GetString(1410057984))
                    {
                        Param = item,
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002563), null), null)
                    {
                        Clicked = m => ApplicationView.ShowForSource(item as ISearchable),
                    },
                },
            };
        }

        // The translated default is kept for any mode other than the three named ones, such as
        // None; the chosen text fills the placeholder in the sync submenu's title.
        var syncMode = _rack.GetSyncMode();
        string syncText = Localizer.Translate(StringDecoder.GetString(1410071402), null);
        switch (syncMode)
        {
            case MediaPlayerSyncMode.Master:
                syncText = Localizer.Translate(StringDecoder.GetString(1410019684), null);
                break;
            case MediaPlayerSyncMode.SlaveMusicalTime:
                syncText = Localizer.Translate(StringDecoder.GetString(1409962196), null);
                break;
            case MediaPlayerSyncMode.SlaveRealtime:
                syncText = Localizer.Translate(StringDecoder.GetString(1409962214), null);
                break;
        }

        // Kept so the opening handler can insert the external tool entries at this position.
        MenuSeparator separator;
        var menu = new Menu(null)
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409962231), null), StringDecoder.GetString(1409991087)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409962767), null), StringDecoder.GetString(1409991258)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409962802), null), StringDecoder.GetString(1409962813)),
                new MenuSeparator(),
                new Menu(string.Format(Localizer.Translate(StringDecoder.GetString(1409962835), null), syncText))
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1410012925), null), null)
                        {
                            Checked = syncMode == MediaPlayerSyncMode.None,
                            Clicked = m => _rack.SetSyncMode(MediaPlayerSyncMode.None),
                        },
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409962852), null), null)
                        {
                            // Master is hidden unless the rack's host is a song. Each mode item is
                            // checked when it matches the mode read when the menu was built.
                            Checked = syncMode == MediaPlayerSyncMode.Master,
                            Clicked = m => _rack.SetSyncMode(MediaPlayerSyncMode.Master),
                            Hidden = !_rack.GetHost().IsSong(),
                        },
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409962870), null), null)
                        {
                            Checked = syncMode == MediaPlayerSyncMode.SlaveRealtime,
                            Clicked = m => _rack.SetSyncMode(MediaPlayerSyncMode.SlaveRealtime),
                        },
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1409962894), null), null)
                        {
                            Checked = syncMode == MediaPlayerSyncMode.SlaveMusicalTime,
                            Clicked = m => _rack.SetSyncMode(MediaPlayerSyncMode.SlaveMusicalTime),
                        },
                    },
                },
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409992692), null), StringDecoder.GetString(1409992675)),
                new MenuSeparator(),
                new ListMenu<ISearchable>(Localizer.Translate(StringDecoder.GetString(1409962919), null), Localizer.Translate(StringDecoder.GetString(1409974978), null), _rack)
                {
                    // Lists the rack's searchable entries in sorted order. Picking one opens it in
                    // the application view, and the submenu stays even when it has no entries.
                    ItemSelected = x => ApplicationView.ShowForSource(x),
                    KeepEvenIfEmpty = true,
                    Sorted = true,
                },
                separator = new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410071361), null), StringDecoder.GetString(1410057347)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057356), null), StringDecoder.GetString(1410057368)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057416), null), StringDecoder.GetString(1410057439)),
                new MenuSeparator(),
                new ColorMenu(_rack, null, false, null),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057458), null), StringDecoder.GetString(1410057984)),
            },
        };

        // Runs on every opening, so the tools match the file selected at that moment. With no rack
        // or no selected file the kind stays Unknown, and no tool matches, because both conditions
        // require Audio or Midi.
        menu.MenuOpening = m =>
        {
            var fileKind = MediaKind.Unknown;
            if (_rack != null && _rack.GetSelectedFile() != null)
                fileKind = MediaPlayerRack.GetMediaKind(_rack.GetSelectedFile().GetFileName());

            ToolMenuEntry.InsertIntoMenu((Menu)m, separator, MainWindow2.Instance.ExternalTools.Where(x =>
                fileKind == MediaKind.Audio && x.ShowOnAudioFiles || fileKind == MediaKind.Midi && x.ShowOnMidiFiles));
        };

        return menu;
    }

    public override void RefreshMenu()
    {
        // Executes a different command while Alt is held down.
        if (Keyboard.IsKeyPressed(KeyCode.Alt))
        {
            // Alt is read at the moment of the call.
            ExecuteCommand(StringDecoder.GetString(1409991127), null);
            return;
        }
        // Same command id as the first item of the full menu.
        ExecuteCommand(StringDecoder.GetString(1409991087), null);
    }

    // The player's audio and MIDI ports are pages of its properties dialog.
    [Command("edit.properties")]
    [Command("edit.rename")]
    [Command("edit.audioPorts")]
    [Command("edit.midiPorts")]
    void EditProperties()
    {
        // The dialog's result is not used.
        var dlg = new ItemEditor(_rack, null);
        dlg.DoModal();
    }
}
