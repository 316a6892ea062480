/*
 * Routes commands for one media player. The constructor registers the object as its own target, so
 * methods tagged with Command, CommandState and CommandText attributes answer command names such
 * as "edit.showEditor". Most commands and their enabled state depend on the edition having the
 * ViewPlayer feature, and file settings also need a selected file. GetContextMenu builds a menu of
 * those command names plus inline items that set sync mode and the MIDI reset flag directly. An
 * opening hook adds external tools matched to the selected file's type. InvokePrimaryAction
 * chooses between the playlist editor and file settings based on the Alt key.
 */
using Cantabile;
using Cantabile.Core;
using Cantabile.Dialogs;
using Cantabile.Racks;
using Cantabile.Racks.Meters;
using Cantabile.Tabs;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile
{
    internal class MediaPlayerCommandDispatcher : RoutableObjectCommandDispatcher
    {
        /// <summary>
        /// The player every handler acts on; the constructor accepts null, but most handlers
        /// dereference it unchecked, so it must be set first.
        /// </summary>
        MediaPlayer _mediaPlayer;

        public MediaPlayerCommandDispatcher(MediaPlayer mediaPlayer = null)
        {
            _mediaPlayer = mediaPlayer;
            // Registering itself lets the attribute-tagged methods below receive the commands
            // dispatched to this object.
            AddTarget(this);
        }

        public MediaPlayer MediaPlayer
        {
            get { return _mediaPlayer; }
            set
            {
                _mediaPlayer = value;
            }
        }

        [Command("edit.audioPorts")]
        void onCommandMediaPlayerAudioPorts()
        {
            var dlg = new MediaPlayerAudioPortsDialog(_mediaPlayer);
            dlg.DoModal();
        }

        [Command("edit.midiPorts")]
        void onCommandMediaPlayerMidiPorts()
        {
            var dlg = new MediaPlayerMidiPortsDialog(_mediaPlayer);
            dlg.DoModal();
        }



        /// <summary>
        /// Supplies no text when the edition lacks the player view feature; otherwise supplies the
        /// playlist editor label.
        /// </summary>
        [CommandText("edit.showEditor")]
        string onCommandEditorText()
        {
            if (!Edition.Has(Feature.ViewPlayer))
                return null;

            return "Playlist Ed&itor...";
        }

        /// <summary>
        /// One state handler serves four commands, disabling all of them whenever the edition lacks
        /// the player view feature.
        /// </summary>
        [CommandState("edit.showEditor")]
        [CommandState("edit.preset")]
        [CommandState("edit.audioPorts")]
        [CommandState("edit.midiPorts")]
        CommandState onCheckFeatureSUpported()
        {
            if (!Edition.Has(Feature.ViewPlayer))
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [Command("edit.showEditor")]
        void onCommandEditor()
        {
            // Repeats the feature check so a direct invocation cannot open the editor even when
            // the command's state would be disabled.
            if (!Edition.Has(Feature.ViewPlayer))
                return;
            
            var dlg = new MediaPlayerDialog(_mediaPlayer);
            dlg.DoModal();
        }

        [Command("edit.preset")]
        [Command("edit.parameters")]
        public void onEditCurrentFile()
        {
            if (_mediaPlayer.SelectedFile == null)
                return;

            // Clone the file and edit
            var clonedFile = Topten.JsonKit.Json.Clone(_mediaPlayer.SelectedFile);
            // The dialog edits the clone, so a cancelled dialog leaves the player's selected file
            // untouched.
            var dlg = new MediaFileDialog(_mediaPlayer, clonedFile);
            if (dlg.DoModal())
            {
                // Only a true result from the dialog swaps the edited clone in for the selected
                // file.
                _mediaPlayer.ReplaceSelectedFile(clonedFile);
            }

        }

        [CommandState("edit.preset")]
        [CommandState("edit.parameters")]
        CommandState onCommandStateCurrentFIle()
        {
            if (!Edition.Has(Feature.ViewPlayer))
                return CommandState.Disabled;
            // Also disabled with nothing selected, because onEditCurrentFile needs a selected file
            // to clone.
            if (_mediaPlayer.SelectedFile == null)
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [CommandText("edit.parameters")]
        string onCurrentFileCommandText()
        {
            return Translation.T("Current &File Settings...");
        }


        [CommandState("edit.SoloControl")]
        public CommandState onSoloControlState()
        {
            // The state mirrors the flag: Ticked when solo control is on, plain Enabled when it is
            // off.
            if (!_mediaPlayer.SoloControl)
                return CommandState.Enabled;
            else
            {
                return CommandState.Ticked;
            }
        }

        [Command("edit.SoloControl")]
        public void onSoloControl()
        {
            // Flips the flag, so the state handler above reports the opposite tick on its next
            // query.
            _mediaPlayer.SoloControl = !_mediaPlayer.SoloControl;
        }

        [CommandState("edit.Solo")]
        public CommandState onSoloState()
        {
            if (!_mediaPlayer.Solo)
                return CommandState.Enabled;
            else
            {
                return CommandState.Ticked;
            }
        }

        [Command("edit.Solo")]
        public void onSolo()
        {
            // Flips solo the same way, and onSoloState reflects the new value.
            _mediaPlayer.Solo = !_mediaPlayer.Solo;
        }

        [Command("edit.reload")]
        public void onReload()
        {
            var file = _mediaPlayer.SelectedFile;
            if (file != null)
            {
                // Deselects the file by setting index -1 while its peaks file is deleted, then
                // restores the saved index; for example index 3 becomes -1 and then 3 again.
                // Nothing happens when no file is selected.
                var savedIndex = _mediaPlayer.SelectedFileIndex;
                _mediaPlayer.SelectedFileIndex = -1;
                MediaContentRenderer.DeletePeaksFile(file.FileName);
                _mediaPlayer.SelectedFileIndex = savedIndex;
            }
        }

        public override Menu GetContextMenu()
        {
            // The sync mode is read once, when the menu is built, and drives both the submenu
            // title and the check marks.
            var syncMode = _mediaPlayer.SyncMode;
            // "None" remains the label for SyncMode.None and for any mode the switch below does
            // not list.
            var syncModeText = Translation.T("None");
            switch (syncMode)
            {
                case SyncMode.SyncMaster:
                    syncModeText = Translation.T("Master");
                    break;
                case SyncMode.SyncMusical:
                    syncModeText = Translation.T("Musical");
                    break;
                case SyncMode.SyncRealtime:
                    syncModeText = Translation.T("Realtime");
                    break;
            }
            var m = new Menu();
            // Assigned inside the item array and later used by the opening hook as the point where
            // external tools are inserted.
            MenuSeparator toolInsertPos;

            m.InitItems = new MenuBase[]
            {
                new MenuItem(Translation.T("Ed&it Playlist...")) { Command = "edit.showEditor" },
                new MenuItem(Translation.T("Edit Current &File Settings...")) { Command = "edit.preset", },
                new MenuSeparator(),
                new Menu(string.Format(Translation.T("&Sync Mode ({0})"), syncModeText))
                {
                    // Each item is checked against the captured mode and sets the player's mode
                    // directly when clicked; the Master item is hidden unless the player's owner
                    // is a song.
                    InitItems = new MenuBase[]
                    {
                                new MenuItem(Translation.T("&None"))
                                {
                                    Checked = syncMode == SyncMode.None,
                                    Clicked = (mi) =>
                                    {
                                        _mediaPlayer.SyncMode = SyncMode.None;
                                    }
                                },
                                new MenuItem(Translation.T("&Master"))
                                {
                                    Checked = syncMode == SyncMode.SyncMaster,
                                    Clicked = (mi) =>
                                    {
                                        _mediaPlayer.SyncMode = SyncMode.SyncMaster;
                                    },
                                    Hidden = !_mediaPlayer.Owner.IsSong,
                                },
                                new MenuItem(Translation.T("Slave (&Realtime)"))
                                {
                                    Checked = syncMode == SyncMode.SyncRealtime,
                                    Clicked = (mi) =>
                                    {
                                        _mediaPlayer.SyncMode = SyncMode.SyncRealtime;
                                    }
                                },
                                new MenuItem(Translation.T("Slave (M&usical)"))
                                {
                                    Checked = syncMode == SyncMode.SyncMusical,
                                    Clicked = (mi) =>
                                    {
                                        _mediaPlayer.SyncMode = SyncMode.SyncMusical;
                                    }
                                },
                    }
                },
                new MenuItem(Translation.T("R&eset MIDI at start of file"))
                {
                    Checked =  _mediaPlayer.ResetControllers,
                    Clicked = (mi) =>
                    {
                        // Toggles the reset flag; the check mark shown is the value read when the
                        // menu was built.
                        _mediaPlayer.ResetControllers=!_mediaPlayer.ResetControllers;
                    }
                },

                new MenuSeparator(),
                new MenuItem(Translation.T("Solo Control")) { Command = "edit.SoloControl" },

                new MenuSeparator(),
                new MenuItem(Translation.T("&Audio Ports...")) {  Command="edit.audioPorts" },
                new MenuItem(Translation.T("&MIDI Ports...")) { Command = "edit.midiPorts" },
                new MenuSeparator(),
                new ChooseObjectMenu<IObjectWithMidiMonitor>(Translation.T("MIDI Mo&nitor"), Translation.T("No suitable object selected"), _mediaPlayer)
                    {
                        ItemSelected = (item) =>
                        {
                            MidiMonitorWindow.Show(item);
                        },

                        KeepEvenIfEmpty = true,
                        IsContextMenu = true,
                    },
                toolInsertPos = new MenuSeparator(),
                new ColorMenu(_mediaPlayer),
                new MenuSeparator(),
                new MenuItem(Translation.T("C&ut")) { Command = "edit.cut", },
                new MenuItem(Translation.T("&Copy")) { Command = "edit.copy", },
                new MenuItem(Translation.T("&Paste")) { Command = "edit.paste", },
                new MenuItem(Translation.T("&Delete")) { Command = "edit.delete", },
                new MenuSeparator(),
                new MenuItem(Translation.T("Re&name...")) { Command = "edit.rename", },
                new MenuSeparator(),
                new MenuItem(Translation.T("Reload")) { Command = "edit.reload", },
            };

            // Runs at every opening, so the tool list follows the file selected at that moment
            // rather than when the menu was built.
            m.MenuOpening = (m) =>
            {
                // With no player or no selected file the type stays None, and the filter below
                // then passes no tools.
                MediaFileType fileType = MediaFileType.None;
                if (_mediaPlayer!=null && _mediaPlayer.SelectedFile!=null)
                {
                    fileType = MediaPlayer.DetermineMediaFileType(_mediaPlayer.SelectedFile.FileName);
                }
                // A tool is kept only if flagged for the file's type: ShowOnAudioFiles for audio
                // and ShowOnMidiFiles for MIDI.
                ExternalTool.UpdateMenu(m, toolInsertPos, MainWindow.Instance.ExternalTools.Where(x => (fileType == MediaFileType.Audio && x.ShowOnAudioFiles) || (fileType == MediaFileType.Midi && x.ShowOnMidiFiles)  ));
            };

            return m;
        }

        public override void InvokePrimaryAction()
        {
            // Holding Alt opens the current file's settings; otherwise the playlist editor opens.
            if (Keyboard.IsKeyPressed(KeyCode.Alt))
            {
                ExecuteCommand("edit.parameters");
                return;
            }
            ExecuteCommand("edit.showEditor");
        }

    }
}
