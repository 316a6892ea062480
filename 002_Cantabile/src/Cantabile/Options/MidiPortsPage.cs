/*
 * Provides the options page where MIDI input and output ports are created, mapped to devices and
 * saved, together with the choice of MIDI clock devices and tempo detection responsiveness. The
 * page acts as the site for a MidiPortsEditor: the editor calls back through the ISite members to
 * get ports, create new ones and list assignable devices, while the page embeds the editor's
 * layout in its own. CreateLayout must run before OnDidLoad, because it assigns the clock list and
 * sensitivity combo that OnDidLoad fills from the environment. ApplyChanges validates names and
 * confirms the wavetable device first. It then swaps the editor's ports into the environment,
 * stores the clock settings and raises a ports-changed notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Dialogs;
using Cantabile.Ports;
using Cantabile.Core;
using Topten.GuiKit;
using Topten.JsonKit;


namespace Cantabile.Options
{
    class MidiPortsPage : OptionsPage, MidiPortsEditor.ISite
    {
        /// <summary>
        /// Set in CreateLayout from the environment's output ports as they were before editing.
        /// ApplyChanges uses it to warn only when the wavetable synth is newly chosen, not when it
        /// was already in use.
        /// </summary>
        private bool _didHaveMSWavetableSelected;

        public MidiPortsPage()
            : base(Translation.T("MIDI Ports"))
        {
        }

        public bool IsInternal { get { return false; } }

        public bool HasSources { get { return true; } }
        public bool HasTargets { get { return true; } }
        /// <summary>
        /// Defaults are offered for input ports only: the result is true for a source and false for
        /// a target.
        /// </summary>
        public bool HasDefaults(bool source) { return source; }
        public bool HasAliases { get { return true; } }
        public bool HasAssignments { get { return true; } }
        public bool HasEnabled { get { return true; } }
        /// <summary>
        /// Returns clones of the environment's input ports followed by clones of its output ports.
        /// ApplyChanges later replaces the environment's lists with whatever ports the editor
        /// holds.
        /// </summary>
        public IEnumerable<IMidiPort> GetPorts()
        {
            return CantabileApp.Instance.Environment.MidiInputPorts.Select(x => x.Clone<EnvironmentMidiInputPort>())
                .Concat<IMidiPort>(CantabileApp.Instance.Environment.MidiOutputPorts.Select(x => x.Clone<EnvironmentMidiOutputPort>()));
        }

        public IMidiPort CreatePort(bool source)
        {
            if (source)
                return new EnvironmentMidiInputPort();
            else
                return new EnvironmentMidiOutputPort();
        }

        /// <summary>
        /// Assignable items are the device names found by discovery. GetAssignableItemName returns
        /// them unchanged, so a device's name serves as both its id and its label.
        /// </summary>
        public IEnumerable<string> GetAssignableItems(bool source)
        {
            if (source)
                return MidiDeviceIn.DiscoverAll();
            else
                return MidiDeviceOut.DiscoverAll();
        }

        public string GetAssignableItemName(bool source, string id)
        {
            return id;
        }

        public string ClipboardFormatName
        {
            get { return "EnvironmentMidiPorts"; }
        }

        public Type PortType
        {
            get { return typeof(EnvironmentMidiPort); }
        }

        private MidiPortsEditor _editor = new MidiPortsEditor();

        public override void OnDidLoad()
        {
            var env = CantabileApp.Instance.Environment;

            _editor.InitLayout(null);

            var inDevs = env.MidiInputClockDevices;
            var outDevs = env.MidiOutputClockDevices;
            // Each discovered device becomes an entry, checked if its name is already in the
            // environment's clock list for that direction. Output devices that match the wavetable
            // test are left out.
            var items = MidiDeviceIn.DiscoverAll().Select(x => new MidiClockDevice(true, x, inDevs.Contains(x)))
                .Concat(MidiDeviceOut.DiscoverAll().Where(x => !IsMsWavetableSynth(x)).Select(x => new MidiClockDevice(false, x, outDevs.Contains(x))))
                .ToList();
            // Saved clock devices that discovery no longer reports are added back as checked and
            // Missing. They stay selected, so ApplyChanges writes them back instead of dropping
            // them. Example: a saved input 'Pedal' that isn't plugged in appears as 'in: Pedal
            // (Disconnected)'.
            items.AddRange(inDevs.Where(x => !items.Any(y => y.Input && y.Name == x)).Select(x => new MidiClockDevice(true, x, true) { Missing = true }));
            items.AddRange(outDevs.Where(x => !items.Any(y => !y.Input && y.Name == x)).Select(x => new MidiClockDevice(false, x, true) { Missing = true }));

            // OrderBy(!Input) sorts false before true, so all inputs come first, and each group is
            // in alphabetical order by name.
            _clockList.Items.AddRange(items.OrderBy(x => !x.Input).ThenBy(x => x.Name));

            _midiClockSensitivity.SelectedItem = env.MidiClockSensitivity;
        }

        ListBox<MidiClockDevice> _clockList;
        ComboBox<MidiClockSensitivity> _midiClockSensitivity;

        /// <summary>
        /// One row of the clock list: its direction, the device name, its check state (read and
        /// written by the list's check callbacks) and whether discovery failed to report the
        /// device.
        /// </summary>
        private class MidiClockDevice
        {
            public MidiClockDevice(bool input, string name, bool selected)
            {
                Input = input;
                Name = name;
                Selected = selected;
            }

            public bool Input;
            public string Name;
            public bool Selected;
            public bool Missing;
        }


        const float ColumnWidth = 140;
        /// <summary>
        /// 2 × 140 + 5 = 285, which is two columns plus a 5-unit gap.
        /// </summary>
        const float DoubleColumnWidth = 2 * ColumnWidth + 5;

        public override View CreateLayout()
        {
            var layout= new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                Spacing = 5,
                InitSubViews =
                {
                    new OutsetTitleLabel(Translation.T("MIDI Ports")),
                    _editor.CreateLayout(this),
                    new WizardTipLabel(Translation.T(
@"Similarly to audio ports, here you can create MIDI ports and map them to your
external MIDI devices.  Right click to create simple assignments.")) { Gone = !OptionsDialog.WizardMode },


                    new LinearLayout(Orientation.Vertical)
                    {
                        Spacing=5,
                        Gone = OptionsDialog.WizardMode || !Edition.Has(Feature.MtC),

                        InitSubViews = 
                        {
                            new OutsetTitleLabel(Translation.T("MIDI Clock")),
                            new Label(Translation.T("Select the MIDI devices that should send/receive MIDI &clock:")),
                            _clockList = new ListBox<MidiClockDevice>()
                            {
                                Width = -1,
                                Height = -1,

                                FormatItem = (item) => string.Format("{0}: {1}{2}", item.Input ? Translation.T("in") : Translation.T("out"), item.Name, item.Missing ? Translation.T(" (Disconnected)") : ""),
                                GetItemCheck = x => x.Selected,
                                SetItemCheck = (item, value) => item.Selected = value,
                            },
                            new LinearLayout(Orientation.Horizontal)
                            {
                                Spacing=5,
                                Width = -1,
                                Height = -2,
                                MarginTop=3,
                                Gravity = Gravity.Top | Gravity.Left,
                                InitSubViews = 
                                {
                                    new Label(Translation.T("Tempo Detection &Responsiveness:")),
                                    _midiClockSensitivity=new ComboBox<MidiClockSensitivity>()
                                     {
                                         FormatItem = (x) => 
                                         {
                                             // Only the three loaded values have display text; any
                                             // other value throws InvalidOperationException.
                                             switch(x)
                                             {
                                                 case MidiClockSensitivity.Fast:
                                                     return Translation.T("Fast (but unstable)");

                                                 case MidiClockSensitivity.Balanced:
                                                     return Translation.T("Balanced");

                                                 case MidiClockSensitivity.Slow:
                                                     return Translation.T("Slow (but stable)");

                                                default:
                                                    throw new InvalidOperationException();
                                             }
                                         },

                                         LoadItems = { MidiClockSensitivity.Fast, MidiClockSensitivity.Balanced, MidiClockSensitivity.Slow },
                                         SelectedItem=MidiClockSensitivity.Balanced,
                                     },
                                }
                            }
                        }
                    }
                }
            };

            _didHaveMSWavetableSelected = CantabileApp.Instance.Environment.MidiOutputPorts.Any(x => x.MidiDevices.Any(y => IsMsWavetableSynth(y)));

            return layout;
        }

        /// <summary>
        /// Yields the port's main name followed by each alias, so CheckNames treats names and
        /// aliases as a single pool.
        /// </summary>
        private IEnumerable<string> AllNamesForPort(EnvironmentMidiPort port)
        {
            yield return port.Name;
            foreach (var n in port.AliasNames)
                yield return n;
        }

        /// <summary>
        /// Only enabled ports count. Names are grouped by exact string equality, and the first
        /// group with a second member is reported. Example: with enabled inputs 'Keys' and 'Pads',
        /// where 'Pads' has the alias 'Keys', the error says the input port name 'Keys' is used
        /// multiple times; if 'Pads' were disabled there would be no error. Inputs and outputs are
        /// checked in separate calls, so an input and an output may share a name.
        /// </summary>
        private void CheckNames(bool input, IEnumerable<EnvironmentMidiPort> ports)
        {
            var duplicateName = ports.Where(x => x.Enabled)
                .SelectMany(x => AllNamesForPort(x))
                .GroupBy(x => x)
                .Where(x => x.Skip(1).Any())
                .FirstOrDefault();

            if (duplicateName != null)
                throw new ValidationError(string.Format(Translation.T("The {0} port name '{1}' is used multiple times"), input ? Translation.T("input") : Translation.T("output"), duplicateName.First()));
        }

        private static bool IsMsWavetableSynth(string s)
        {
            // Both substrings must appear, matched case-sensitively, and the spaces around GS are
            // part of the match.
            return s.Contains("Microsoft") && s.Contains(" GS ");
        }

        /// <summary>
        /// Every step that can throw runs before the environment is touched: a ValidationError, or
        /// an OperationCanceledException when the user answers no. A rejected apply therefore
        /// leaves the saved settings as they were.
        /// </summary>
        public override void ApplyChanges()
        {
            // Check for duplicate names
            CheckNames(true, _editor.GetPorts().OfType<EnvironmentMidiInputPort>());
            CheckNames(false, _editor.GetPorts().OfType<EnvironmentMidiOutputPort>());

            // Check for MS GS Wavetable Synth
            if (!_didHaveMSWavetableSelected)
            {
                if (_editor.GetPorts().OfType<EnvironmentMidiOutputPort>().Any(x => x.MidiDevices.Any(y => IsMsWavetableSynth(y))))
                {
                    if (!MessageBox.PromptYesNo(Translation.T(
@"You've selected the Microsoft GS Wavetable Synth device.

This device is not recommended due to poor performance and known conflicts with some audio drivers.

Are you sure you want to use this device?")))
                        throw new OperationCanceledException();
                }
            }
                

            // Ports are unloaded before their lists are replaced and loaded again afterwards, so
            // loading works only from the complete new lists.
            var env = CantabileApp.Instance.Environment;

            // Unload ports
            env.OnUnloadMidiPorts();

            // Save ports
            env.MidiInputPorts.Clear();
            env.MidiInputPorts.AddRange(_editor.GetPorts().OfType<EnvironmentMidiInputPort>());
            env.MidiOutputPorts.Clear();
            env.MidiOutputPorts.AddRange(_editor.GetPorts().OfType<EnvironmentMidiOutputPort>());

            // Load ports
            env.OnLoadMidiPorts();

            // Save the clock device settings
            env.MidiInputClockDevices.Clear();
            env.MidiOutputClockDevices.Clear();

            // Only checked rows are stored, split by direction. This includes Missing rows, so
            // disconnected devices stay selected.
            foreach (var i in _clockList.Items.Where(x => x.Selected))
            {
                if (i.Input)
                    env.MidiInputClockDevices.Add(i.Name);
                else
                    env.MidiOutputClockDevices.Add(i.Name);
            }

            env.MidiClockSensitivity = _midiClockSensitivity.SelectedItem;

            // Raised last, after ports, clock devices and sensitivity are all stored.
            CantabileApp.Instance.FirePortsChanged();
        }
    }
}
