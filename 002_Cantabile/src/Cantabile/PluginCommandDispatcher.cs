/*
 * Connects command ids from menus and shortcuts to actions on one plugin. The constructor
 * registers the instance as its own target, so methods tagged [Command] run an action and methods
 * tagged [CommandState] report Disabled, Enabled, Normal or Checked for the same id. Nearly every
 * handler reads the shared _plugin field, so Plugin must be set before any command or state query
 * is dispatched. GetContextMenu builds the right-click menu from those same ids, and
 * InvokePrimaryAction picks between the editor and parameter commands. The key range and transpose
 * commands act on the first enabled MIDI route that feeds the plugin.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Core;
using Cantabile.Racks;
using Cantabile.Dialogs;
using Cantabile.Plugins;
using System.Collections.Generic;

namespace Cantabile
{
    class PluginCommandDispatcher : RoutableObjectCommandDispatcher
    {
        /// <summary>
        /// The plugin may be omitted here and assigned later through Plugin. Handlers dereference
        /// _plugin directly, so it has to be non-null by the time any command or state query
        /// reaches this object.
        /// </summary>
        public PluginCommandDispatcher(Plugin plugin = null)
        {
            _plugin = plugin;
            // Registering itself as a target is what lets the dispatcher find the attribute-tagged
            // handler methods below.
            AddTarget(this);
        }

        public Plugin Plugin
        {
            get { return _plugin; }
            set { _plugin = value; }
        }

        [CommandText("edit.showEditor")]
        string onCommandEditorText()
        {
            return "Plugin Ed&itor...";
        }

        [CommandState("edit.showEditor")]
        [CommandState("edit.parameters")]
        [CommandState("edit.audioPorts")]
        CommandState onCommandStateNeedsPlugin()
        {
            // This one state method serves three commands, which are all disabled while the plugin
            // is not available for routing.
            if (!_plugin.IsAvailableForRouting)
                return CommandState.Disabled;
            return CommandState.Normal;
        }

        [CommandState("edit.runModeRunning")]
        CommandState onCommandStateRunModeRunning()
        {
            // The item is checked only when the run mode matches and the plugin has not failed. A
            // failed plugin therefore shows none of the three run-mode items as checked.
            if (_plugin.RunMode != RunMode.Processing || _plugin.IsFailed)
                return CommandState.Normal;
            return CommandState.Checked;
        }

        [CommandState("edit.runModeSuspended")]
        CommandState onCommandStateRunModeSuspended()
        {
            if (_plugin.RunMode != RunMode.Suspended || _plugin.IsFailed)
                return CommandState.Normal;
            return CommandState.Checked;
        }

        [CommandState("edit.runModeUnloaded")]
        CommandState onCommandStateRunModeUnloaded()
        {
            if (_plugin.RunMode != RunMode.Unloaded || _plugin.IsFailed)
                return CommandState.Normal;
            return CommandState.Checked;
        }

        [CommandState("edit.switchPresetOnProgramChange")]
        CommandState onCommandStateSwitchPresetOnProgramChange()
        {
            if (_plugin.SwitchPresetOnProgramChange)
                return CommandState.Checked;
            return CommandState.Normal;
        }

        [Command("edit.switchPresetOnProgramChange")]
        void onCommandSwitchPresetOnProgramChange()
        {
            _plugin.SwitchPresetOnProgramChange = !_plugin.SwitchPresetOnProgramChange;
        }



        [Command("edit.showEditor")]
        void onCommandPluginEditor()
        {
            // The same call serves edit.parameters below with true, so the flag is the only
            // difference between the two commands.
            CantabileApp.Instance.OpenPluginEditor(_plugin, false);
        }

        [Command("edit.parameters")]
        void onCommandPluginParameters()
        {
            CantabileApp.Instance.OpenPluginEditor(_plugin, true);
        }

        [Command("edit.audioPorts")]
        void onCommandPluginAudioPorts()
        {
            PluginPortsDialog dlg = new PluginPortsDialog(_plugin);
            dlg.DoModal();
        }

        public void SetRunMode(RunMode mode)
        {
            // The failure check comes after the assignment, so a mode change that leaves the
            // plugin failed reports the plugin's own message as an error.
            _plugin.RunMode = mode;
            if (_plugin.IsFailed)
            {
                MessageBox.Error(_plugin.FailedMessage);
            }

        }

        [Command("edit.runModeRunning")]
        void OnCommandRunModeRunning()
        {
            SetRunMode(RunMode.Processing);
        }

        [Command("edit.runModeSuspended")]
        void OnCommandRunModeSuspended()
        {
            SetRunMode(RunMode.Suspended);
        }

        [Command("edit.runModeUnloaded")]
        void OnCommandRunModeUnloaded()
        {
            SetRunMode(RunMode.Unloaded);
        }

        [Command("edit.replace")]
        void OnReplacePlugin()
        {
            try
            {
                // Replace the plugin

                var dlg = new PluginSelectorDialog(CantabileApp.Instance.PluginDatabase);
                // The current plugin is preselected in the dialog. Cancelling returns before
                // anything is captured or changed.
                dlg.SetInitialSelection(_plugin.PluginId);
                if (!dlg.DoModal())
                    return;

                // Store old channel counts
                int oic = _plugin.PluginInputChannelCount;
                int ooc = _plugin.PluginOutputChannelCount;

                _plugin.ReplacePlugin(dlg.SelectedFile);

                // When the plugin has failed, only the failure is shown and the channel count
                // comparison is skipped.
                if (_plugin.IsFailed)
                {
                    MessageBox.Warning(_plugin.FailedMessage);
                }
                else
                {
                    // If channel counts are different, tell the user to setup the ports
                    if (oic != _plugin.PluginInputChannelCount || ooc != _plugin.PluginOutputChannelCount)
                    {
                        MessageBox.Warning(Translation.T("The newly selected plugin has a different number of input or output channels.  " +
                                                                            "You may need to adjust the port configurations for the plugin via Edit -> Audio Ports"));
                    }
                }

                // Setting the selection to null and then back to the same plugin makes it a real
                // change of selection. Anything driven by the selection then sees the replaced
                // plugin.
                MainWindow.Instance.SetSelection(null);
                MainWindow.Instance.SetSelection(_plugin);
            }
            catch (Exception x)
            {
                // Any exception skips the selection reset. It is logged and its message is shown
                // to the user.
                Log.Exception("Error replacing plugin", x);
                MessageBox.Error(x.Message);
            }

        }

        [CommandState("edit.upgrade")]
        CommandState OnUpgradePluginState()
        {
            // The command is enabled only when a host exists and the plugin database has an entry
            // found by the host's UpgradeIDs.
            if (_plugin.PluginHost == null)
                return CommandState.Disabled;

            string upgradeIds = _plugin.PluginHost.UpgradeIDs;
            var pi = CantabileApp.Instance.PluginDatabase.FindById(upgradeIds);
            if (pi == null)
                return CommandState.Disabled;

            return CommandState.Enabled;
        }

        [Command("edit.upgrade")]
        void OnUpgradePlugin()
        {
            try
            {
                // Get the upgrade guid
                string upgradeIds = _plugin.PluginHost.UpgradeIDs;
                // This repeats the lookup from the state handler. If nothing is found, the user is
                // told so and the plugin is left unchanged.
                var pi = CantabileApp.Instance.PluginDatabase.FindById(upgradeIds);
                if (pi == null)
                {
                    MessageBox.Information("There are no available upgrades for this plugin");
                    return;
                }

                // Store old channel counts
                int oic = _plugin.PluginInputChannelCount;
                int ooc = _plugin.PluginOutputChannelCount;

                // The upgrade goes to the id of the database entry that was found, not to the raw
                // UpgradeIDs string.
                _plugin.UpgradeTo(pi.Id);

                if (_plugin.IsFailed)
                {
                    MessageBox.Warning(_plugin.FailedMessage);
                }
                else
                {
                    // If channel counts are different, tell the user to setup the ports
                    if (oic != _plugin.PluginInputChannelCount || ooc != _plugin.PluginOutputChannelCount)
                    {
                        MessageBox.Warning(Translation.T("The newly selected plugin has a different number of input or output channels.  " +
                                                                            "You may need to adjust the port configurations for the plugin via Edit -> Audio Ports"));
                    }
                }

                MainWindow.Instance.SetSelection(null);
                MainWindow.Instance.SetSelection(_plugin);
            }
            catch (Exception x)
            {
                Log.Exception("Error replacing plugin", x);
                MessageBox.Error(x.Message);
            }
        }

        [Command("view.compatibility")]
        public void OnEditCompatibility()
        {
            // A null PluginInfo means the plugin has no database entry, and compatibility settings
            // are stored per database entry.
            var pluginInfo = _plugin.PluginInfo;
            if (pluginInfo == null)
            {
                MessageBox.Information(Translation.T("The compatibility settings for this plugin can't be set because the plugin wasn't found in the plugin database"));
                return;
            }

            // The dialog takes a list, so the single entry is wrapped in one.
            var list = new List<PluginInfo>();
            list.Add(pluginInfo);
            var dlg = new PluginCompatibilityDialog(CantabileApp.Instance.PluginDatabase, list);
            dlg.DoModal();
        }


        [Command("view.information")]
        public void OnViewInformation()
        {
            string strMessage;

            PluginInfo pluginInfo = _plugin.PluginInfo;

            // There are three cases. With a loaded host, the details come from the host. With
            // neither a host nor a database entry, only the plugin's stored path and id are shown,
            // plus "Unknown plugin". Otherwise the details come from the database entry.
            if (_plugin.PluginHost!= null)
            {
                PluginHost ph = _plugin.PluginHost;
                strMessage = string.Format(Translation.T("Plugin Path: {0}\nPlugin ID: {1}\nTechnology: {2}\nIs Bridged: {3}\n"),
                        ph.Path, ph.PluginID, ph.Technology.ToString().ToUpperInvariant(), ph.IsBridged);
            }
            else if (pluginInfo == null)
            {
                strMessage = string.Format(Translation.T("Plugin Path: {0}\nPlugin ID: {1}"), _plugin.PluginPath, _plugin.PluginId);
                strMessage += Translation.T("\nUnknown plugin");
            }
            else
            {
                strMessage = string.Format(Translation.T("Plugin Path: {0}\nPlugin ID: {1}\nTechnology: {2}\n"),
                        pluginInfo.Path, pluginInfo.Id, pluginInfo.Technology);
            }

            // The database details are appended whenever an entry exists. The first and third
            // formats end in a newline, so the Caps line starts on its own line.
            if (pluginInfo!=null)
            {
                strMessage += string.Format(Translation.T("Caps: {0}\nVendor: {1}\nName: {2}\nVersion: {3}\nProduct: {4}"),
                    pluginInfo.Capabilities, pluginInfo.Vendor, pluginInfo.Name, pluginInfo.Version, pluginInfo.Product);
            }

            // The upscaling line appears only in per-monitor DPI mode and only when a host exists.
            if (SystemMetrics.DpiMode == DpiMode.PerMonitorAware)
            {
                if (_plugin.PluginHost != null)
                {
                    // A clear lowest bit (value 1) in CompatibilityFlags reads as upscaling
                    // enabled, and a set bit reads as disabled.
                    if ((_plugin.PluginHost.CompatibilityFlags & 1u) == 0)
                    {
                        strMessage += Translation.T("\nGUI Upscaling: Enabled");
                    }
                    else
                    {
                        strMessage += Translation.T("\nGUI Upscaling: Disabled");
                    }
                }
            }

            MessageBox.Information(strMessage);
        }


        [CommandState("edit.SoloControl")]
        public CommandState onSoloControlState()
        {
            // Unlike the run-mode items, these toggles report Enabled rather than Normal when they
            // are off.
            if (!_plugin.SoloControl)
                return CommandState.Enabled;
            return CommandState.Checked;
        }
        [Command("edit.SoloControl")]
        public void onSoloControl()
        {
            _plugin.SoloControl = !_plugin.SoloControl;
        }


        [CommandState("edit.Solo")]
        public CommandState onSoloState()
        {
            if (!_plugin.Solo)
                return CommandState.Enabled;
            return CommandState.Checked;
        }
        [Command("edit.Solo")]
        public void onSolo()
        {
            _plugin.Solo = !_plugin.Solo;
        }



        [Command("edit.trimPluginOfUnusedPorts")]
        void OnTrimPorts()
        {
            // The predicate limits the search to this plugin's ports within its owning rack. If
            // the owner is not a RackBase, the cast passes null.
            var unused = RackTrimming.FindUnusedPorts(_plugin.Owner as RackBase, o => o == _plugin);
            if (unused.Count == 0)
            {
                MessageBox.Show(Translation.T("No unused plugins ports"), MessageBox.Button.Ok, MessageBox.Icon.Information);
                return;
            }

            // The dialog receives the same rack and the list of unused ports that was found, so it
            // works only on those ports.
            var dlg = new TrimPluginPortsDialog(_plugin.Owner as RackBase, unused);
            dlg.DoModal();
        }

        [Command("edit.enableMidiPassthroughPort")]
        void OnEnableMidiPassthroughPort()
        {
            _plugin.MidiPassthrough = !_plugin.MidiPassthrough;
        }

        [CommandState("edit.enableMidiPassthroughPort")]
        CommandState OnUpdateEnableMidiPassthroughPort()
        {
            if (_plugin.MidiPassthrough)
                return CommandState.Checked;
            return CommandState.Enabled;
        }


        public override Menu GetContextMenu()
        {
            Menu menu = new Menu();
            // Items given a command id take their enabled or checked state from the handlers in
            // this class. Items with a Clicked lambda run their code directly instead. The
            // key-range separators share the same Hidden test so that no stray separators appear
            // when the feature is absent.
            menu.InitItems = new MenuBase[] {
                new MenuItem(Translation.T("Plugin Ed&itor..."), "edit.showEditor"),
                new MenuItem(Translation.T("Plugin P&arameters..."), "edit.parameters"),
                new MenuItem(Translation.T("Replace Plu&gin..."), "edit.replace"),
                new MenuItem(Translation.T("Upgrade Plugin..."), "edit.upgrade"),
                new MenuSeparator(),
                new MenuItem(Translation.T("&Running"), "edit.runModeRunning"),
                new MenuItem(Translation.T("&Suspended"), "edit.runModeSuspended"),
                new MenuItem(Translation.T("Un&loaded"), "edit.runModeUnloaded"),
                new MenuSeparator(),
                new MenuItem(Translation.T("Solo Control"), "edit.SoloControl"),
                new MenuItem(Translation.T("Flus&h tail sounds on suspend"))
                {
                    Checked = _plugin.ShouldFlushTailSounds,
                    Clicked = (mi) =>
                    {
                        // The lambda toggles the flag directly, with no command id and no state
                        // handler involved.
                        _plugin.ShouldFlushTailSounds = !_plugin.ShouldFlushTailSounds;
                    }
                },
                new MenuItem(Translation.T("Change Preset M&odel..."), "edit.changePresetModel"),
                new MenuItem(Translation.T("&Enable MIDI Passthrough Port"), "edit.enableMidiPassthroughPort"),

                new MenuSeparator(),
                new MenuItem(Translation.T("Set Key Range..."), "edit.SetKeyRange") {  Hidden = !Edition.Has(Feature.KeyRange)  },
                new MenuItem(Translation.T("Learn Key Range..."), "edit.learnKeyRange") {  Hidden = !Edition.Has(Feature.KeyRange)  },
                new MenuItem(Translation.T("Clear Key Range"), "edit.ClearKeyRange") {  Hidden = !Edition.Has(Feature.KeyRange)  },
                new MenuSeparator() {  Hidden = !Edition.Has(Feature.KeyRange)  },
                new MenuItem(Translation.T("Learn Transpose..."), "edit.learnTranspose") {  Hidden = !Edition.Has(Feature.KeyRange)  },
                new MenuItem(Translation.T("Clear Transpose"), "edit.ClearTranspose") {  Hidden = !Edition.Has(Feature.KeyRange)  },
                new MenuSeparator() {  Hidden = !Edition.Has(Feature.KeyRange)  },

                new MenuItem(Translation.T("MIDI &Filters..."), "edit.midiFilters") {  Hidden = !Edition.Has(Feature.MidiFilters)  },
                new ChooseObjectMenu<IObjectWithMidiMonitor>(Translation.T("MIDI Mo&nitor"), Translation.T("No suitable object selected"), _plugin)
                {
                    ItemSelected = (item)=>
                    {
                        // The chosen object is opened in the MIDI monitor window. KeepEvenIfEmpty
                        // keeps the submenu in place even when there are no candidates.
                        MidiMonitorWindow.Show(item);
                    },
                    KeepEvenIfEmpty = true,
                    IsContextMenu = true,
                },
                new MenuSeparator(),
                new MenuItem(Translation.T("A&udio Ports..."), "edit.audioPorts"),
                new MenuItem(Translation.T("Trim Unused Ports..."), "edit.trimPluginOfUnusedPorts"),
                new MenuItem(Translation.T("Map All Channels...")) { Clicked=(mi)=>OnMapAllChannels() },
                new MenuSeparator(),
                new ColorMenu(_plugin),
                new MenuSeparator(),
                new MenuItem(Translation.T("Cu&t"), "edit.cut"),
                new MenuItem(Translation.T("&Copy"), "edit.copy"),
                new MenuItem(Translation.T("&Paste"), "edit.paste"),
                new MenuItem(Translation.T("&Delete"), "edit.delete"),
                new MenuSeparator(),
                new MenuItem(Translation.T("Re&name..."), "edit.rename"),

                new MenuSeparator(),
                new MenuItem(Translation.T("Plugin Infor&mation..."), "view.information"),
                new MenuItem(Translation.T("Compatibility Settings..."), "view.compatibility"),
            };

            return menu;
        }

        void OnMapAllChannels()
        {
            // Without a host there are no plugin channels to build ports from, so the command does
            // nothing.
            if (_plugin.PluginHost == null)
                return;

            // The ports are materialised with ToList so that the count shown in the prompt matches
            // the list that is assigned. For example, 3 ports reads "with 3 new ports" and 1 port
            // reads "with 1 new port".
            var ports = PortBuilder.CreatePortsForPlugin(_plugin.PluginHost, false).ToList();
            if (!MessageBox.PromptYesNo(string.Format(
                Translation.T("Are you sure you want to replace the current audio port assignments with {0} new {1} mapping all of the plugins audio channels?"),
                ports.Count,
                ports.Count == 1 ? Translation.T("port") : Translation.T("ports"))))
            {
                return;
            }
            // The whole existing port assignment is replaced only after the user confirms.
            _plugin.AudioPorts = ports;
        }

        public override void InvokePrimaryAction()
        {
            // Holding Alt while triggering the primary action opens the parameters view instead of
            // the plugin editor.
            if (Keyboard.IsKeyPressed(18 /* VK_MENU (Alt) */))
                ExecuteCommand("edit.parameters", null);
            else
                ExecuteCommand("edit.showEditor", null);
        }

        [Command("edit.changePresetModel")]
        void onChangePresetModel()
        {
            if (_plugin.PluginHost!=null)
            {
                // The dialog opens only when a host exists, which matches the state handler below.
                var dlg = new PresetModelDialog(_plugin);
                dlg.DoModal();
            }
        }

        [CommandState("edit.changePresetModel")]
        CommandState onChangePresetModelCommandState()
        {
            if (_plugin.PluginHost == null)
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        IEnumerable<Route> SourceRoutes
        {
            // The routes are re-queried from the owner on each access, so each state check sees
            // the current routing.
            get { return _plugin.Owner.FindSourceRoutesForObject(_plugin); }
        }

        MidiRoute ChooseMidiRoute()
        {
            // Only enabled MIDI routes count. The first one in the owner's order is chosen, and
            // null is returned when there are none.
            var routes = SourceRoutes.OfType<MidiRoute>().Where(x=>x.Enabled).ToList();
            if (routes.Count==0)
                return null;
            return routes[0];
        }


        [Command("edit.SetKeyRange")]
        void onSetKeyRange()
        {
            var route = ChooseMidiRoute();
            // The state handler disables this command when no enabled MIDI route exists, so a
            // route is expected to be found here.
            route.ShowKeyRange = true;
            MainWindow.Instance.GetKeyboardPanel().ShowForKeyRange(route);
        }

        [CommandState("edit.SetKeyRange")]
        CommandState onSetKeyRangeState()
        {
            if (!SourceRoutes.OfType<MidiRoute>().Where(x => x.Enabled).Any())
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [Command("edit.ClearKeyRange")]
        void onClearKeyRange()
        {
            var route = ChooseMidiRoute();
            if (route == null)
                return;
            // Resetting to 0–127 covers the full MIDI note range, which is what "no key range"
            // means here.
            route.KeyRangeMin = 0;
            route.KeyRangeMax = 127;
        }

        [CommandState("edit.learnKeyRange")]
        [CommandState("edit.learnTranspose")]
        CommandState onLearnCommandState()
        {
            if (!SourceRoutes.OfType<MidiRoute>().Where(x => x.Enabled).Any())
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [Command("edit.learnKeyRange")]
        void onLearnKeyRange()
        {
            var route = ChooseMidiRoute();
            // The popup is given the chosen route, and no route means no popup.
            if (route!=null)
                new LearnKeyRangePopup(route);
        }

        [CommandState("edit.ClearKeyRange")]
        CommandState onClearKeyRangeState()
        {
            var routes = SourceRoutes.OfType<MidiRoute>().Where(x => x.Enabled).ToList();
            if (routes.Count == 0)
                return CommandState.Disabled;

            // The command is disabled when every enabled route already spans 0–127. For example,
            // one route limited to 36–96 enables it, while onClearKeyRange resets only the first
            // route that ChooseMidiRoute returns.
            if (routes.All(x => x.KeyRangeMin == 0 && x.KeyRangeMax == 127))
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [Command("edit.learnTranspose")]
        void onLearnTranspose()
        {
            var route = ChooseMidiRoute();
            if (route != null)
                new LearnTransposePopup(route);
        }

        [CommandState("edit.ClearTranspose")]
        CommandState onClearTransposeState()
        {
            var routes = SourceRoutes.OfType<MidiRoute>().Where(x => x.Enabled).ToList();
            if (routes.Count == 0)
                return CommandState.Disabled;

            // The command is enabled only when some enabled route has a non-zero transpose. The
            // clear action then resets only the first route.
            if (routes.All(x => x.Transpose== 0))
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [Command("edit.ClearTranspose")]
        void onClearTranspose()
        {
            var route = ChooseMidiRoute();
            if (route != null)
                route.Transpose = 0;
        }

        /// <summary>
        /// This is the plugin that every handler and menu item in this class acts on. It is set by
        /// the constructor or through the Plugin property.
        /// </summary>
        Plugin _plugin;
    }
}

#pragma warning restore
