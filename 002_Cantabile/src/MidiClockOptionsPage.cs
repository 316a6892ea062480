/*
 * Builds an options page for MIDI clock and MTC settings and copies those settings between its
 * controls and the AppHost instance. CreateLayout creates the controls and assigns the fields, so
 * the fields stay null until it has run. OnDidLoad then fills the controls from the host, and
 * ApplyChanges writes them back. Port rows come from LoadPorts, which merges the host's current
 * ports with the saved name lists, and on apply the checked rows become the new lists. The first
 * list holds both input and output rows for clock, told apart by PortItem.isInput, while the
 * second holds output rows for MTC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Core;
using Topten.GuiKit;

internal sealed class MidiClockOptionsPage : OptionsPage
{
    /// <summary>
    /// Holds clock rows for input and output ports together, and ApplyChanges routes each checked
    /// row by its isInput flag.
    /// </summary>
    ListBox<PortItem> _inputsPortList;
    /// <summary>
    /// Holds output port rows for MTC only.
    /// </summary>
    ListBox<PortItem> _outputsPortList;
    ComboBox<MidiClockSensitivity> _clockSensitivity;
    /// <summary>
    /// Mirrors the host's MidiClockIgnoreStartIfAlreadyPlaying value: it is read in OnDidLoad and
    /// written in ApplyChanges.
    /// </summary>
    CheckBox _sequencerClockForDrums;
    /// <summary>
    /// Mirrors the host's MidiClockWhileStopped value: it is read in OnDidLoad and written in
    /// ApplyChanges.
    /// </summary>
    CheckBox _sendDrumClockToAllOutputs;
    /// <summary>
    /// Bound to the host's MTC frame rate format in OnDidLoad and ApplyChanges, and it offers only
    /// the values 0, 1 and 3.
    /// </summary>
    ComboBox<int> _portRefreshInterval;

    public MidiClockOptionsPage() : base(Localizer.Translate(StringDecoder.GetString(1409942203), null))
    {
    }

    /// <summary>
    /// One row in a port list. The list boxes read and write isChecked through their item-check
    /// callbacks, and ApplyChanges saves name for each checked row.
    /// </summary>
    sealed class PortItem
    {
        public bool isInput;
        public string name;
        public bool isChecked;
        /// <summary>
        /// Set only for saved names that matched no current port name or alias, and FormatItem adds
        /// an extra marker to such rows.
        /// </summary>
        public bool isCustom;
        public PortItem(bool isInput, string name, bool isChecked)
        {
            this.isInput = isInput;
            this.name = name;
            this.isChecked = isChecked;
        }
    }

    /// <summary>
    /// Fills the page from the host, so applying it unchanged keeps the saved clock and MTC ports
    /// checked and the other settings as they were.
    /// </summary>
    public override void OnDidLoad()
    {
        base.OnDidLoad();
        var host = AppHost.GetInstance();
        // Input and output ports, each checked against its own saved clock list, share one list,
        // and the output rows follow the input rows.
        _inputsPortList.Items.AddRange(LoadPorts(true, host.GetMidiInputPorts(), host.GetMidiInputClockDevices())
            .Concat(LoadPorts(false, host.GetMidiOutputPorts(), host.GetMidiOutputClockDevices())));
        _outputsPortList.Items.AddRange(LoadPorts(false, host.GetMidiOutputPorts(), host.GetMidiOutputMtcDevices()));
        // The host's value replaces the Balanced default set in CreateLayout.
        _clockSensitivity.SelectedItem = host.GetMidiClockSensitivity();
        _sequencerClockForDrums.Checked = host.GetMidiClockIgnoreStartIfAlreadyPlaying();
        _sendDrumClockToAllOutputs.Checked = host.GetMidiClockWhileStopped();
        _portRefreshInterval.SelectedItem = host.GetMidiMtcFrameRateFormat();
    }

    public override void OnDidAppear()
    {
        base.OnDidAppear();
    }

    public override View CreateLayout()
    {
        var panel = new LinearLayout(Orientation.Vertical);
        panel.Padding = new EdgeInsets(20, -5, 10, 10);
        panel.Spacing = 5;

        panel.InitSubViews = new View[]
        {
            new OffsetLabel(Localizer.Translate(StringDecoder.GetString(1409959343), null)),
            new Label(Localizer.Translate(StringDecoder.GetString(1409942219), null)),
            _inputsPortList = new ListBox<PortItem>()
            {
                Width = AutoSize.FillParent,
                Height = AutoSize.FillParent,
                FormatItem = a => string.Format(StringDecoder.GetString(1410009128),
                    a.isInput ? Localizer.Translate(StringDecoder.GetString(1410047746), null) : Localizer.Translate(StringDecoder.GetString(1410047787), null),
                    a.name,
                    a.isCustom ? Localizer.Translate(StringDecoder.GetString(1409942090), null) : string.Empty),
                GetItemCheck = a => a.isChecked,
                SetItemCheck = (a, c) => a.isChecked = c,
            },
            new LinearLayout(Orientation.Horizontal)
            {
                Spacing = 5,
                Width = AutoSize.FillParent,
                Height = AutoSize.WrapContent,
                MarginTop = 3,
                Gravity = Gravity.Top,
                InitSubViews = new View[]
                {
                    new Label(Localizer.Translate(StringDecoder.GetString(1409942799), null)),
                    _clockSensitivity = new ComboBox<MidiClockSensitivity>
                    {
                        FormatItem = a =>
                        {
                            // Only the three listed values have labels, and any other value throws
                            // InvalidOperationException, so LoadItems and this switch must change
                            // together.
                            switch (a)
                            {
                                case MidiClockSensitivity.Sensitive:
                                    return Localizer.Translate(StringDecoder.GetString(1409942108), null);

                                case MidiClockSensitivity.Balanced:
                                    return Localizer.Translate(StringDecoder.GetString(1409941538), null);

                                case MidiClockSensitivity.Stable:
                                    return Localizer.Translate(StringDecoder.GetString(1409942138), null);
                            }

                            throw new InvalidOperationException();
                        },
                        LoadItems = new MidiClockSensitivity[]
                        {
                                    MidiClockSensitivity.Sensitive,
                                    MidiClockSensitivity.Balanced,
                                    MidiClockSensitivity.Stable,
                        },
                        SelectedItem = MidiClockSensitivity.Balanced,
                    },
                }
            },

            _sequencerClockForDrums = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409942832), null)),
            _sendDrumClockToAllOutputs = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409942878), null)),

            new OffsetLabel(Localizer.Translate(StringDecoder.GetString(1409942931), null)),
            new Label(Localizer.Translate(StringDecoder.GetString(1409942952), null)),
            _outputsPortList = new ListBox<PortItem>()
            {
                Width = AutoSize.FillParent,
                Height = AutoSize.FillParent,
                FormatItem = a => string.Format(StringDecoder.GetString(1410009128),
                    a.isInput ? Localizer.Translate(StringDecoder.GetString(1410047746), null) : Localizer.Translate(StringDecoder.GetString(1410047787), null),
                    a.name,
                    a.isCustom ? Localizer.Translate(StringDecoder.GetString(1409942090), null) : string.Empty),
                GetItemCheck = a => a.isChecked,
                SetItemCheck = (a, c) => a.isChecked = c,
            },
            new LinearLayout(Orientation.Horizontal)
            {
                Spacing = 5,
                Width = AutoSize.FillParent,
                Height = AutoSize.WrapContent,
                MarginTop = 3,
                Gravity = Gravity.Top,
                InitSubViews = new View[]
                {
                    new Label(Localizer.Translate(StringDecoder.GetString(1409943026), null)),
                    _portRefreshInterval = new ComboBox<int>()
                    {
                        FormatItem = a =>
                        {
                            // Labels exist only for 0, 1 and 3, the same values as LoadItems, and
                            // any other value throws InvalidOperationException.
                            switch (a)
                            {
                                case 0:
                                    return Localizer.Translate(StringDecoder.GetString(1409942162), null);

                                case 1:
                                    return Localizer.Translate(StringDecoder.GetString(1409942173), null);

                                case 3:
                                    return Localizer.Translate(StringDecoder.GetString(1409942184), null);
                            }

                            throw new InvalidOperationException();
                        },
                        LoadItems = new int[]
                        {
                            0,
                            1,
                            3,
                        },
                    },
                },
            },
        };

        return panel;
    }

    /// <summary>
    /// A row for each name and alias of the ports, reserved names left out, checked when the saved
    /// set holds it; a saved name that no port has follows as a custom row.
    /// </summary>
    List<PortItem> LoadPorts(bool isInput, IEnumerable<MidiDeviceBase> ports, List<string> saved)
    {
        // Each port contributes its name and then its aliases. Names matching IsReservedName are
        // dropped, and Distinct keeps the first occurrence, so a name shared by two ports yields
        // one row.
        var names = ports.SelectMany(x => GetDeviceNames(x)).Where(x => !IsReservedName(x)).Distinct().ToList();
        // Example: ports A (alias B) and C with saved [B, X] give rows A unchecked, B checked, C
        // unchecked, then X checked and custom. Matching uses case-sensitive string equality, and
        // Except also removes duplicates within saved. A saved reserved name is not in names, so
        // it comes back as a custom row.
        return names.Select(x => new PortItem(isInput, x, saved.Contains(x)))
            .Concat(saved.Except(names).Select(x => new PortItem(isInput, x, true) { isCustom = true })).ToList();
    }

    IEnumerable<string> GetDeviceNames(MidiDeviceBase device)
    {
        // The primary name comes first, so it precedes the aliases in the row order.
        yield return device.GetName();

        foreach (var alias in device.SplitAliases())
        {
            yield return alias;
        }
    }

    public static bool IsReservedName(string name)
    {
        // Both substrings must appear, in any order or position; one alone does not make the name
        // reserved.
        return name.Contains(StringDecoder.GetString(1409942364)) && name.Contains(StringDecoder.GetString(1409942380));
    }

    public override void ApplyChanges()
    {
        var host = AppHost.GetInstance();
        // The saved clock lists are cleared and rebuilt from the checked rows, so unchecking any
        // row, custom ones included, drops that name on apply.
        host.GetMidiInputClockDevices().Clear();
        host.GetMidiOutputClockDevices().Clear();
        foreach (var item in _inputsPortList.Items.Where(a => a.isChecked))
        {
            if (item.isInput)
                host.GetMidiInputClockDevices().Add(item.name);
            else
                host.GetMidiOutputClockDevices().Add(item.name);
        }

        host.SetMidiClockSensitivity(_clockSensitivity.SelectedItem);
        host.SetMidiClockIgnoreStartIfAlreadyPlaying(_sequencerClockForDrums.Checked);
        host.SetMidiClockWhileStopped(_sendDrumClockToAllOutputs.Checked);

        // MTC outputs are rebuilt the same way from the second list, whose rows are all outputs.
        host.GetMidiOutputMtcDevices().Clear();
        foreach (var item in _outputsPortList.Items.Where(a => a.isChecked))
        {
            host.GetMidiOutputMtcDevices().Add(item.name);
        }

        host.SetMidiMtcFrameRateFormat(_portRefreshInterval.SelectedItem);
    }
}
