/*
 * Routes edit commands and builds the context menu for one rack host inside a song or a rack.
 * Every handler reads the current _rackHost, which comes from the constructor or the RackHost
 * setter. The racks container is fetched through the supplied delegate each time an editor is
 * opened. Key range and transpose commands work on the enabled MIDI routes feeding the host, and
 * the first of these is edited when a single route is needed. Embedding and replacing swap the
 * host's rack through ReloadRack and then clear the owner's undo history.
 */
using System;
using Topten.GuiKit;
using System.Linq;
using Topten.JsonKit;
using Cantabile.SongViewControls;
using Cantabile.Racks;
using System.Collections.Generic;

namespace Cantabile
{
    internal class RackHostCommandDispatcher : BaseRackPortsCommandTarget
    {
        /// <summary>
        /// The host every command acts on; it can be swapped through the RackHost property, and all
        /// handlers read it at call time rather than capturing it.
        /// </summary>
        RackHost _rackHost;
        /// <summary>
        /// Invoked on each editor command instead of storing a container reference.
        /// </summary>
        Func<RacksContainer> _provideRacksContainer;

        public RackHostCommandDispatcher(Func<RacksContainer> ProvideRackContainer, RackHost rackHost=null)
        {
            _rackHost = rackHost;
            _provideRacksContainer = ProvideRackContainer;
        }

        /// <summary>
        /// Feeds the inherited port commands with the host's current rack, so those commands
        /// disable themselves while the host has no rack loaded.
        /// </summary>
        protected override Rack ResolveRack()
        {
            return _rackHost.Rack;
        }

        public RackHost RackHost
        {
            get { return _rackHost; }
            set { _rackHost = value; }
        }

        [CommandText("edit.showEditor")]
        string onCommandEditorText()
        {
            return Translation.T("Ed&it Rack...");
        }


        [CommandState("edit.showEditor")]
        CommandState onCommandStateNeedsRackHost()
        {
            // A host that is not available for routing disables the editor command; otherwise None
            // is returned rather than Available.
            if (!_rackHost.IsAvailableForRouting)
                return CommandState.Disabled;
            return CommandState.None;
        }



        [Command("edit.showEditor")]
        void onCommandRackHostEditor()
        {
            // Ignore for empty rack
            if (_rackHost.Rack == null)
                return;

            // A host owned by another rack is opened with PushRackBase, while one owned by
            // anything else, such as a song, is opened with ShowRack.
            if (_rackHost.Owner is Rack)
            {
                _provideRacksContainer().PushRackBase(_rackHost.Rack);
            }
            else
            {
                _provideRacksContainer().ShowRack(_rackHost.Rack);
            }
        }

        [CommandState("edit.runModeRunning")]
        CommandState onCommandStateRunModeRunning()
        {
            // Ticked only when the host is Running and has not failed, so a failed host ticks
            // neither run-mode item.
            if (_rackHost.RunMode != RunMode.Running || _rackHost.IsFailed)
                return CommandState.None;
            return CommandState.Ticked;
        }

        [CommandState("edit.runModeSuspended")]
        CommandState onCommandStateRunModeSuspended()
        {
            if (_rackHost.RunMode != RunMode.Suspended || _rackHost.IsFailed)
                return CommandState.None;
            return CommandState.Ticked;
        }

        /// <summary>
        /// IsFailed is checked after the mode is assigned, so a failure present once the change is
        /// made is reported with the host's own message.
        /// </summary>
        public void SetRunMode(RunMode mode)
        {
            _rackHost.RunMode = mode;
            if (_rackHost.IsFailed)
            {
                MessageBox.Error(_rackHost.FailedMessage);
            }
        }

        [Command("edit.runModeRunning")]
        void OnCommandRunModeRunning()
        {
            SetRunMode(RunMode.Running);
        }

        [Command("edit.runModeSuspended")]
        void OnCommandRunModeSuspended()
        {
            SetRunMode(RunMode.Suspended);
        }



        [Command("edit.rackPrimaryView")]
        void OnRackPrimaryView()
        {
            _rackHost.PrimaryView = !_rackHost.PrimaryView;
        }

        [CommandState("edit.rackPrimaryView")]
        CommandState OnRackPrimaryViewState()
        {
            // The menu item for this state exists only for song-owned hosts; see GetContextMenu.
            return _rackHost.PrimaryView ? CommandState.Ticked : CommandState.Available;
        }




        [CommandState("edit.embed")]
        CommandState OnEmbedState()
        {
            // Embedding is offered only for a host that has a rack and is not already embedded.
            return _rackHost.IsEmbedded || _rackHost.Rack == null ? CommandState.Disabled : CommandState.Available;
        }

        [Command("edit.embed")]
        void OnEmbed()
        {
            // Lets the rack prepare for saving under its own file name before it is serialized.
            _rackHost.Rack.OnWillSave(_rackHost.Rack.FileName);
            // Formatting and then parsing the JSON yields a separate Rack instance instead of
            // sharing the loaded one.
            var json = Json.Format(_rackHost.Rack);
            var rackClone = Json.Parse<Rack>(json);
            // The clone is finished as if loaded, but with the owner's file name rather than the
            // rack's own.
            rackClone.OnDidLoad((_rackHost.Owner as RackBase).FileName);
            // The callback clears RackFile and installs the clone as EmbeddedRack, so the host no
            // longer points at the external file.
            _rackHost.ReloadRack(false, () =>
            {
                _rackHost.RackFile = null;
                _rackHost.EmbeddedRack = rackClone;
            });

            // Can't undo this op, so clear all undo data
            ((RackBase)_rackHost.Owner).UndoManager.Clear();
        }

        [CommandState("edit.replace")]
        CommandState OnReplaceState()
        {
            // Disabled when there is no host or when its owner cannot host linked racks.
            if (_rackHost == null || !_rackHost.Owner.CanHostLinkedRacks)
                return CommandState.Disabled;

            return CommandState.Available;
        }

        [Command("edit.replace")]
        void OnReplace()
        {
            // Get the file
            var dlg = new ChooseRackDialog();
            // Cancelling the file dialog leaves the host unchanged.
            if (!dlg.DoModal())
                return;

            // Check it's not already this rack
            if ((_rackHost.Owner as RackBase).FindRackHost(dlg.SelectedFile)!=null)
            {
                MessageBox.Error("Can't insert the same rack twice");
                return;
            }

            // Replace it
            _rackHost.ReloadRack(true, () =>
            {
                _rackHost.RackFile = dlg.SelectedFile;
                _rackHost.EmbeddedRack = null;
            });
            ((RackBase)_rackHost.Owner).UndoManager.Clear();
        }


        [CommandState("edit.SoloControl")]
        public CommandState onSoloControlState()
        {
            return _rackHost.SoloControl ? CommandState.Ticked : CommandState.Available;
        }

        [Command("edit.SoloControl")]
        public void onSoloControl()
        {
            // Toggles the flag; onSoloControlState shows it ticked while it is set.
            _rackHost.SoloControl = !_rackHost.SoloControl;
        }

        [CommandState("edit.Solo")]
        public CommandState onSoloState()
        {
            return _rackHost.Solo ? CommandState.Ticked : CommandState.Available;
        }

        [Command("edit.Solo")]
        public void onSolo()
        {
            // Toggles solo; onSoloState reflects the new value.
            _rackHost.Solo = !_rackHost.Solo;
        }

        public override Menu GetContextMenu()
        {
            // Items carry only command ids, so their enabled and ticked states come from the
            // attributed state methods above. Key range and transpose items are hidden when the
            // edition lacks MIDI routing, and Use Different Rack is hidden when it lacks rack
            // files.
            var menu = new Menu()
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Translation.T("Edit Rack"), "edit.showEditor"),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("Rack &Audio Ports..."), "edit.audioPorts"),
                    new MenuItem(Translation.T("Rack MIDI P&orts..."), "edit.midiPorts"),
                    new MenuSeparator(),
                    new ChooseObjectMenu<IObjectWithMidiMonitor>(Translation.T("MIDI Mo&nitor"), Translation.T("No MIDI Ports"), _rackHost)
                    {
                        ItemSelected = (item)=>MidiMonitorWindow.Show(item),
                        KeepEvenIfEmpty = true,
                        IsContextMenu = true,
                    },
                    new MenuSeparator(),
                    new MenuItem(Translation.T("&Running"), "edit.runModeRunning"),
                    new MenuItem(Translation.T("&Suspended"), "edit.runModeSuspended"),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("Solo Control"), "edit.SoloControl"),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("Convert to E&mbedded Rack..."), "edit.embed"),
                    new MenuItem(Translation.T("Use Di&fferent Rack..."), "edit.replace") { Hidden = !Edition.Has(Feature.RackFiles) },
                    new MenuSeparator(),
                    new MenuItem(Translation.T("Set Key Range..."), "edit.SetKeyRange") { Hidden=!Edition.Has(Feature.MidiRouting) },
                    new MenuItem(Translation.T("Learn Key Range..."), "edit.learnKeyRange") { Hidden = !Edition.Has(Feature.MidiRouting) },
                    new MenuItem(Translation.T("Clear Key Range"), "edit.ClearKeyRange") { Hidden = !Edition.Has(Feature.MidiRouting) },
                    new MenuSeparator(),
                    new MenuItem(Translation.T("Learn Transpose..."), "edit.learnTranspose") { Hidden = !Edition.Has(Feature.MidiRouting) },
                    new MenuItem(Translation.T("Clear Transpose"), "edit.ClearTranspose") { Hidden = !Edition.Has(Feature.MidiRouting) },
                    new MenuSeparator(),

                    new ColorMenu(_rackHost),
                    new MenuSeparator(),

                    new MenuItem(Translation.T("C&ut"), "edit.cut"),
                    new MenuItem(Translation.T("&Copy"), "edit.copy"),
                    new MenuItem(Translation.T("&Paste"), "edit.paste"),
                    new MenuItem(Translation.T("&Delete"), "edit.delete"),
                    new MenuSeparator(),

                    new MenuItem(Translation.T("Re&name..."), "edit.rename"),
                }
            };

            // Worked example: index 5 is the MIDI Monitor submenu, so inserting at 6 and then 7
            // places a new separator and Primary View directly after it, ahead of the original
            // separator that now sits at 8.
            if (_rackHost.Owner is Song)
            {
                menu.Items.Insert(6, new MenuSeparator());
                menu.Items.Insert(7, new MenuItem(Translation.T("&Primary View"), "edit.rackPrimaryView"));
            }


            return menu;
        }

        public override void InvokePrimaryAction()
        {
            // 18 = Alt key
            if (Keyboard.IsKeyPressed(18))
            {
                // Alt held runs edit.parameters instead of opening the rack editor.
                ExecuteCommand("edit.parameters");
            }
            else
            {
                ExecuteCommand("edit.showEditor");
            }
        }


        /// <summary>
        /// Routes the owner reports as sources for this host; re-queried on every access, so each
        /// state check sees the current routing.
        /// </summary>
        IEnumerable<Route> SourceRoutes => _rackHost.Owner.FindSourceRoutesForObject(_rackHost);

        /// <summary>
        /// Returns the first enabled MIDI route, or null when there is none. For example, with a
        /// disabled route followed by two enabled ones, the second route in the source list is
        /// returned.
        /// </summary>
        MidiRoute ChooseMidiRoute()
        {
            var routes = SourceRoutes.OfType<MidiRoute>().Where(x=>x.Enabled).ToList();
            if (routes.Count == 0)
                return null;
            else
                return routes[0];
        }


        [Command("edit.SetKeyRange")]
        void onSetKeyRange()
        {
            var route = ChooseMidiRoute();
            // Marks the route so its key range is shown, then hands it to the main window's
            // keyboard panel for editing; the state method enables this only when an enabled MIDI
            // route exists.
            route.ShowKeyRange = true;

            var mw = MainWindow.Instance;
            mw.KeyboardPanel.EditKeyRange(route);
        }

        [CommandState("edit.SetKeyRange")]
        CommandState onSetKeyRangeState()
        {
            return SourceRoutes.OfType<MidiRoute>().Where(x => x.Enabled).Any() ? CommandState.Available : CommandState.Disabled;
        }

        
        [Command("edit.ClearKeyRange")]
        void onClearKeyRange()
        {
            var route = ChooseMidiRoute();
            if (route == null)
                return;

            // 0 to 127 spans every MIDI note number, so the route no longer filters by key.
            route.KeyRangeMin = 0;
            route.KeyRangeMax = 127;
        }

        [CommandState("edit.learnKeyRange", "edit.learnTranspose")]
        CommandState onLearnCommandState()
        {
            return SourceRoutes.OfType<MidiRoute>().Where(x => x.Enabled).Any() ? CommandState.Available : CommandState.Disabled;
        }

        [Command("edit.learnKeyRange")]
        void onLearnKeyRange()
        {
            var route = ChooseMidiRoute();
            if (route != null)
                new Dialogs.LearnKeyRangePopup(route);
        }

        [CommandState("edit.ClearKeyRange")]
        CommandState onClearKeyRangeState()
        {
            var routes = SourceRoutes.OfType<MidiRoute>().Where(x => x.Enabled).ToList();
            if (routes.Count == 0)
                return CommandState.Disabled;

            // If every enabled route already spans 0 to 127 there is nothing to clear, although
            // the command itself resets only the route ChooseMidiRoute returns.
            if (routes.All(x=>x.KeyRangeMin == 0 && x.KeyRangeMax == 127))
                return CommandState.Disabled;

            return CommandState.Available;
        }


        [Command("edit.learnTranspose")]
        void onLearnTranspose()
        {
            var route = ChooseMidiRoute();
            if (route != null)
                new Dialogs.LearnTransposePopup(route);
        }

        [CommandState("edit.ClearTranspose")]
        CommandState onClearTransposeState()
        {
            var routes = SourceRoutes.OfType<MidiRoute>().Where(x => x.Enabled).ToList();
            if (routes.Count == 0)
                return CommandState.Disabled;

            // Likewise disabled when no enabled route has a transpose set; clearing acts on the
            // first enabled route only.
            if (routes.All(x => x.Transpose == 0))
                return CommandState.Disabled;

            return CommandState.Available;
        }

        [Command("edit.ClearTranspose")]
        void onClearTranspose()
        {
            var route = ChooseMidiRoute();
            if (route == null)
                return;

            // A transpose of zero leaves notes unshifted.
            route.Transpose = 0;
        }

    }
}
