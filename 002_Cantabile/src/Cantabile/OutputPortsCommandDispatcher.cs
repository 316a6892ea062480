/*
 * Builds the right-click menu for a set of external output ports and resolves the rack that owns
 * them, for the shared rack-ports command target base class. When a rack owns the ports, the menu
 * begins with rack audio and MIDI port commands, followed by a MIDI monitor chooser and a colour
 * menu. For any other owner only the chooser and colour menu appear. The provider must be assigned
 * through the constructor or Provider before GetContextMenu or ResolveRack runs, since both read
 * its Owner unchecked.
 */
using Cantabile;
using Cantabile.CommandHandlers;
using Cantabile.Dialogs;
using Cantabile.Racks;
using DarkView;
using Topten.GuiKit;

namespace Cantabile
{
    internal class OutputPortsCommandDispatcher : BaseRackPortsCommandTarget
    {
        /// <summary>
        /// Output ports whose owner sets the menu layout and the resolved rack; null until
        /// assigned.
        /// </summary>
        ExternalOutputPorts _provider;

        public OutputPortsCommandDispatcher(ExternalOutputPorts obj = null)
        {
            _provider = obj;
        }

        public ExternalOutputPorts Provider
        {
            get { return _provider; }
            set
            {
                _provider = value;
            }
        }

        public override Menu GetContextMenu()
        {
            // Rack-owned ports add entries that pass their command names through the MenuItem
            // constructor, leaving execution to whatever target handles those names.
            if (_provider.Owner.IsRack)
            {
                return new Menu()
                {
                    InitItems = new MenuBase[]
                    {
                            new MenuItem(Translation.T("Rack &Audio Ports..."), "edit.audioPorts"),
                            new MenuItem(Translation.T("Rack MIDI P&orts..."), "edit.midiPorts"),
                            new MenuSeparator(),
                            new ChooseObjectMenu<IObjectWithMidiMonitor>(Translation.T("MIDI Mo&nitor"), Translation.T("No MIDI Ports"), _provider)
                            {
                                ItemSelected = (item) =>
                                {
                                    // Opens a monitor window for the chosen port-bearing object;
                                    // the chooser stays visible with "No MIDI Ports" when there
                                    // are no candidates.
                                    MidiMonitorWindow.Show(item);
                                },

                                KeepEvenIfEmpty = true,
                                IsContextMenu = true,
                            },
                            new MenuSeparator(),
                            new ColorMenu(_provider),
                    }
                };
            }
            else
            {
                // Outputs owned by anything other than a rack get no port-editing entries.
                return new Menu()
                {
                    InitItems = new MenuBase[]
                    {
                            new ChooseObjectMenu<IObjectWithMidiMonitor>(Translation.T("MIDI Mo&nitor"), Translation.T("No MIDI Ports"), _provider)
                            {
                                ItemSelected = (item) =>
                                {
                                    MidiMonitorWindow.Show(item);
                                },

                                KeepEvenIfEmpty = true,
                                IsContextMenu = true,
                            },
                            new MenuSeparator(),
                            new ColorMenu(_provider),
                    }
                };
            }

        }

        protected override Rack ResolveRack()
        {
            // Null when the owner is not a Rack, as the "as" cast gives.
            return _provider.Owner as Rack;
        }

        /// <summary>
        /// Empty, so activating these ports does nothing.
        /// </summary>
        public override void InvokePrimaryAction()
        {
        }

    }

}
