/*
 * Turns typed keys into quick actions: a number is typed, then a command letter or the Enter,
 * Space or Tab key applies it. The action can load a song, state or preset, send a MIDI message
 * through the onscreen keyboard device, or change the channel, CC number, velocity, tempo or time
 * signature. OnKeyEvent sends each key to the handler for the current mode (Inactive, Active or
 * TextFilter). The CurrentMode setter clears the input and ends any text-filter callback when the
 * mode returns to Inactive. Text, placeholder, channel, CC and velocity are published as scope
 * variables, and every setter sends a change notice so views showing them refresh. Each command
 * clears the input and returns to Inactive afterwards, even when it fails.
 */
using Cantabile.Core;
using Cantabile.Gui;
using Cantabile.Racks;
using Cantabile.SetLists;
using Topten.GuiKit;
using Cantabile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;
using Cantabile.Bindable;
using System.Reflection;

namespace Cantabile
{
    /// <summary>
    /// The quick controller lets the user trigger quick edits of songs,
    /// presets etc...
    /// </summary>
    public class QuickController
    {
        /// <summary>
        /// The registered variables are lambdas, so they read the current values each time they are
        /// evaluated. The placeholder variable yields the placeholder only while the text is empty,
        /// and the channel is shown 1-based. The Enter, Space and Tab defaults set here are
        /// JSON-mapped properties.
        /// </summary>
        public QuickController(VariableScope vr)
        {
            // Store
            _vr = vr;

            // Register
            _vr.Register("QuickControllerText", () => Text);
            _vr.Register("QuickControllerPlaceholder", () => string.IsNullOrEmpty(_text) ? Placeholder : "");
            _vr.Register("QuickControllerMidiChannel", () => (MidiChannel + 1).ToString());
            _vr.Register("QuickControllerCCNumber", () => CCNumber.ToString());
            _vr.Register("QuickControllerNoteVelocity", () => NoteVelocity.ToString());

            // Set the defaults
            EnterKeyCommand = Command.AssignValue;
            SpaceKeyCommand = Command.LoadSong;
            TabKeyCommand = Command.RepeatLastCommand;
            ShowMenu = true;
        }

        /// <summary>
        /// Key-up events are ignored. When the handler for the current mode returns true, the key
        /// is cancelled. A false result lets the key pass on to other handlers.
        /// </summary>
        public void OnKeyEvent(Key key)
        {
            // Disabled?
            if (!Edition.Has(Feature.QuickController))
                return;

            // Skip repeats
            if (key.EventKind == KeyEventKind.Up)
                return;

            // Run down current mode
            switch (_currentMode)
            {
                case Mode.Active:
                    if (OnKeyEventActive(key))
                        key.Cancel();
                    break;

                case Mode.Inactive:
                    if (OnKeyEventInactive(key))
                        key.Cancel();
                    break;

                case Mode.TextFilter:
                    if (OnKeyEventTextFilter(key))
                        key.Cancel();
                    break;
            }
        }

        [Obfuscation(Exclude = true, ApplyToMembers = true)]
        public enum Command
        {
            None,
            RepeatLastCommand,
            AssignValue,
            LoadSong,
            LoadState,
            LoadPreset,
            InvokeCustomTriggers,
            SetMidiChannel,
            SendProgramChange,
            SendCCButton,
            ToggleCCSwitch,
            SetCCNumber,
            SendCCValue,
            SetNoteVelocity,
            SendNoteOn,
            SendNoteOff,
            SendPitchBend,
            SendChannelPressure,
            SetTempo,
            SetTimeSignature,
            SendSongSelect,
        }

        public class CommandInfo
        {
            public CommandInfo(Command command, char key, string name)
            {
                Command = command;
                Key = key;
                Name = name;
            }

            public Command Command;
            public char Key;
            public string Name;
        }

        // All available commands
        private static CommandInfo[] _commands;
        /// <summary>
        /// Built on the first read and cached in a static field. Commands the current edition lacks
        /// are removed at that point, so the edition check runs only once. Key letters are
        /// uppercase, and the key handlers uppercase typed characters before looking them up here.
        /// </summary>
        public static CommandInfo[] Commands
        {
            get
            {
                if (_commands == null)
                {
                    var temp = new List<CommandInfo>()
                    {
                        new CommandInfo(Command.None, '\xff', "None".T()),
                        new CommandInfo(Command.RepeatLastCommand, 'Q', "Repeat Last".T()),
                        new CommandInfo(Command.AssignValue, 'A', "Assign Value".T()),
                        new CommandInfo(Command.LoadSong, 'S', "Load Song".T()),
                        new CommandInfo(Command.LoadState, 'T', "Load State".T()),
                        new CommandInfo(Command.LoadPreset, 'U', "Load Plugin Preset".T()),
                        new CommandInfo(Command.InvokeCustomTriggers, 'G', "Invoke Triggers".T()),
                        new CommandInfo(Command.SetMidiChannel, 'M', "Set MIDI Channel".T()),
                        new CommandInfo(Command.SendProgramChange, 'P', "Send Program Change".T()),
                        new CommandInfo(Command.SendCCButton, 'B', "Send CC (Push)".T()),
                        new CommandInfo(Command.ToggleCCSwitch, 'W', "Send CC (Toggle)".T()),
                        new CommandInfo(Command.SetCCNumber, 'C', "Set CC Number".T()),
                        new CommandInfo(Command.SendCCValue, 'V', "Send CC Value".T()),
                        new CommandInfo(Command.SetNoteVelocity, 'L', "Set Note Velocity".T()),
                        new CommandInfo(Command.SendNoteOn, 'N', "Send Note On".T()),
                        new CommandInfo(Command.SendNoteOff, 'O', "Send Note Off".T()),
                        new CommandInfo(Command.SendPitchBend, 'H', "Send Pitch Bend".T()),
                        new CommandInfo(Command.SendChannelPressure, 'R', "Send Channel Pressure".T()),
                        new CommandInfo(Command.SendSongSelect, 'D', "Send Song Select".T()),
                        new CommandInfo(Command.SetTempo, 'E', "Set Tempo".T()),
                        new CommandInfo(Command.SetTimeSignature, 'I', "Set Time Signature".T()),
                    };

                    if (!Edition.Has(Feature.CustomTriggers))
                    {
                        temp.RemoveAll(x => x.Command == Command.InvokeCustomTriggers);
                    }

                    if (!Edition.Has(Feature.StateSwitching))
                    {
                        temp.RemoveAll(x => x.Command == Command.LoadState);
                    }

                    _commands = temp.ToArray();
                }

                return _commands;
            }
        }


        /// <summary>
        /// In Active mode the text is a number being typed. Escape leaves the mode. Backspace
        /// deletes one character, but when only one character is left it leaves the mode instead of
        /// emptying the text. Enter, Space and Tab run their configured commands.
        /// </summary>
        public bool OnKeyEventActive(Key key)
        {
            if (key.EventKind == KeyEventKind.Down)
            {
                // Handle special keys
                switch (key.KeyCode)
                {
                    case VK.ESCAPE:
                        CurrentMode = Mode.Inactive;
                        return true;

                    case VK.BACK:
                        if (Text.Length > 1)
                        {
                            Text = Text.Substring(0, Text.Length - 1);
                        }
                        else
                        {
                            CurrentMode = Mode.Inactive;
                        }
                        return true;

                    case VK.RETURN:
                        InvokeCommand(EnterKeyCommand);
                        return true;

                    case VK.SPACE:
                        InvokeCommand(SpaceKeyCommand);
                        return true;

                    case VK.TAB:
                        InvokeCommand(TabKeyCommand);
                        return true;
                }
            }

            // A character event always returns true here, even when it is not recognised, so stray
            // letters are swallowed and not passed on while a number is being typed. Alt or Ctrl
            // combinations are let through so menu accelerators still work.
            if (key.EventKind == KeyEventKind.Char)
            {
                if (!string.IsNullOrEmpty(key.Characters))
                {
                    // Handle menu accelerators
                    if (Keyboard.IsKeyPressed(VK.MENU) || Keyboard.IsKeyPressed(VK.CONTROL))
                        return false;

                    char ch = char.ToUpperInvariant(key.Characters[0]);
                    // A lone "0" is replaced rather than added to. Entering Active mode puts "0"
                    // in an empty text, so typing 5 then gives "5", not "05".
                    if (ch >= '0' && ch <= '9')
                    {
                        if (Text == "0")
                            Text = ch.ToString();
                        else
                            Text += ch.ToString();
                        return true;
                    }

                    // Punctuation is checked before command letters, so these four characters
                    // always go into the text as separators or signs.
                    if (ch == '.' || ch == '-' || ch == '/' || ch == ',')
                    {
                        Text += ch.ToString();
                        return true;
                    }

                    CommandInfo commandInfo = Commands.FirstOrDefault(x => x.Key == ch);
                    if (commandInfo != null)
                    {
                        InvokeCommand(commandInfo.Command);
                        return true;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// In Inactive mode, only a digit, '-' or '.' starts entry ('/' and ',' do not). The key is
        /// ignored while the onscreen keyboard shows any focus presence other than Absent. The text
        /// is set before the mode changes to Active, so Active does not add its own "0".
        /// </summary>
        public bool OnKeyEventInactive(Key key)
        {
            if (!string.IsNullOrEmpty(key.Characters))
            {
                // Handle menu accelerators
                if (Keyboard.IsKeyPressed(VK.MENU) || Keyboard.IsKeyPressed(VK.CONTROL))
                    return false;

                char ch = char.ToUpperInvariant(key.Characters[0]);
                if ((ch >= '0' && ch <= '9') || ch == '-' || ch == '.')
                {
                    // Bail if there's something in the on-screen keyboard
                    if (MainWindow.Instance.KeyboardPanel.Keyboard.ActiveFocusPresence != Presence.Absent)
                        return false;

                    if (Text == "0")
                        Text = ch.ToString();
                    else
                        Text += ch.ToString();
                    CurrentMode = Mode.Active;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// In TextFilter mode, each printable character is appended and passed live to the filter
        /// handler through the Text setter. Enter and control characters (code below 32) return
        /// false so they reach the normal handlers.
        /// </summary>
        public bool OnKeyEventTextFilter(Key key)
        {
            if (key.EventKind == KeyEventKind.Down)
            {
                switch (key.KeyCode)
                {
                    case VK.ESCAPE:
                    case VK.CONTROL:
                    case VK.MENU:
                        // The handler is saved first because switching to Inactive clears it and
                        // calls it with null. The saved copy is then called with a fixed marker
                        // string. So on Escape, Ctrl or Alt the handler receives null and then
                        // that marker.
                        var filterHandler = _textFilterHandler;
                        CurrentMode = Mode.Inactive;
                        filterHandler?.Invoke("\x1b");
                        return true;

                    case VK.BACK:
                        // Unlike Active mode, the text may be deleted down to empty here. Only a
                        // Backspace on an already empty text leaves the mode.
                        if (Text.Length > 0)
                        {
                            Text = Text.Substring(0, Text.Length - 1);
                        }
                        else
                        {
                            CurrentMode = Mode.Inactive;
                        }
                        return true;

                    case VK.RETURN:
                        return false;

                    default:
                        return false;
                }
            }

            if (key.EventKind == KeyEventKind.Char)
            {
                if (key.Characters.Length > 0 && key.Characters[0] < 32)
                    return false;

                if (!string.IsNullOrEmpty(key.Characters))
                {
                    // Handle menu accelerators
                    if (Keyboard.IsKeyPressed(VK.MENU) || Keyboard.IsKeyPressed(VK.CONTROL))
                        return false;

                    Text += key.Characters;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Parses the typed text with optional bounds. When this is called from a command, any
        /// exception it raises is caught in InvokeCommand and shown as an error status.
        /// </summary>
        public int IntArg(int? min, int? max)
        {
            return IntegerText.Parse(Text, min, max);
        }

        public double DoubleArg(int? min, int? max)
        {
            return DoubleText.Parse(Text, min, max);
        }

        /// <summary>
        /// On success and on failure alike, the mode returns to Inactive and the text is cleared. A
        /// failure is also logged, and its message is shown as an error status.
        /// </summary>
        public void InvokeCommand(Command cmd)
        {
            try
            {
                InvokeCommandInternal(cmd);
                CurrentMode = Mode.Inactive;
                Text = "";
            }
            catch (Exception x)
            {
                Log.Exception($"Error invoking quick controller command '{cmd}'", x);
                CurrentMode = Mode.Inactive;
                Text = "";
                WriteError(x.Message);
            }
        }

        void WriteError(string str)
        {
            CantabileApp.Instance.Environment.WriteStatusText(str, LogLevel.Error);
        }

        void WriteStatus(string str)
        {
            CantabileApp.Instance.Environment.WriteStatusText(str, LogLevel.Normal);
        }

        /// <summary>
        /// Returns the current value of a "set" command in the form the user types it (the channel
        /// 1-based), or an empty string for other commands.
        /// </summary>
        public string ValueForCommand(Command cmd)
        {
            switch (cmd)
            {
                case Command.SetCCNumber:
                    return CCNumber.ToString();

                case Command.SetMidiChannel:
                    return (MidiChannel + 1).ToString();

                case Command.SetNoteVelocity:
                    return NoteVelocity.ToString();

                default:
                    return "";
            }
        }

        /// <summary>
        /// RepeatLastCommand is swapped for the stored command. Every other command, None and
        /// AssignValue included, becomes the new last command. An early return in a case below
        /// skips the Invoked notification at the end.
        /// </summary>
        void InvokeCommandInternal(Command cmd)
        {
            if (cmd == Command.RepeatLastCommand)
            {
                cmd = _lastCommand;
            }
            else
            {
                _lastCommand = cmd;
            }
                
            switch (cmd)
            {
                // Assign value to selected option
                case Command.AssignValue:
                    // When no AssignValue delegate is set, nothing happens. An error appears only
                    // when the delegate returns false.
                    if (AssignValue != null)
                    {
                        if (!AssignValue(Text))
                        {
                            WriteError("No suitable selection".T());
                        }
                    }
                    break;

                // Load Song
                case Command.LoadSong:
                    {
                        // A negative result from the parse ends the command silently, with no
                        // status text. The first song in the set list with that program number is
                        // loaded.
                        var program = ProgramNumber.Parse(Text);
                        if (program < 0)
                            return;

                        var setList = CantabileApp.Instance.SetList;
                        if (setList != null)
                        {
                            var song = setList.JustSongs.FirstOrDefault(x => x.ProgramNumber == program);
                            if (song != null)
                            {
                                setList.LoadSongInteractive(SwitchSongReason.QuickController, song, DelayLoadMode.Immediate, "(first)");
                                WriteStatus(string.Format("Loaded {0}: {1}".T(), ProgramNumber.Format(program), song.Name));
                                return;
                            }
                        }

                        WriteError(string.Format("Song {0} not found".T(), ProgramNumber.Format(program)));
                    }
                    break;

                // Load State
                case Command.LoadState:
                    {
                        var program = ProgramNumber.Parse(Text);
                        if (program < 0)
                            return;

                        var song = CantabileApp.Instance.Song;
                        if (song != null)
                        {
                            var state = song.States.FirstOrDefault(x => x.ProgramNumber == program);
                            if (state != null)
                            {
                                song.LoadStateInteractive(state, DelayLoadMode.Immediate);
                                WriteStatus(string.Format("Loaded {0}: {1}".T(), ProgramNumber.Format(program), state.Name));
                                return;
                            }
                        }

                        WriteError(string.Format("State {0} not found".T(), ProgramNumber.Format(program)));
                    }
                    break;

                // Load Plugin Preset
                case Command.LoadPreset:
                    {
                        // The user types a 1-based number. For example, "3" becomes index 2, which
                        // must be below PresetCount. The status line adds
                        // ProgramNumber.BaseProgram back to show the number.
                        var preset = IntArg(1, null) - 1;

                        var obj = CantabileApp.Instance.ProvideSelectedObject() as IObjectWithPresets;
                        if (obj == null)
                        {
                            WriteError("No suitable selection".T());
                            return;
                        }

                        if (preset < 0 || preset >= obj.PresetCount)
                        {
                            WriteError("Invalid preset number".T());
                            return;
                        }

                        obj.SelectedPreset = preset;
                        WriteStatus(string.Format("Loaded preset {0}: {1}".T(), preset + ProgramNumber.BaseProgram, obj.GetPresetName(preset)));
                    }
                    break;

                case Command.InvokeCustomTriggers:
                    {
                        var index = IntArg(0, 0x1fffff);
                        CantabileApp.Instance.BroadcastTrigger(Triggers.InvokeName, 2, false, index);
                        WriteStatus(string.Format("Invoked custom triggers #{0}".T(), index));
                    }
                    break;

                // Set MIDI Channel
                case Command.SetMidiChannel:
                    // The user types 1 to 16, and the value is stored 0 to 15. For example, "10"
                    // is stored as 9 and shown again as "MIDI Channel 10".
                    MidiChannel = IntArg(1, 16) - 1;
                    WriteStatus(string.Format("MIDI Channel {0} Selected".T(), MidiChannel + 1));
                    break;

                // Send Program Change
                case Command.SendProgramChange:
                    {
                        // Each byte of the parsed value is sent only if it is not 0x80. The high
                        // byte goes out as CC 0, the middle byte as CC 32 and the low byte as a
                        // program change, each spaced 20 ms after the last one sent. For example,
                        // 0x00800005 skips CC 0, sends CC 32 = 0 at t, and sends program 5 at
                        // t+20.
                        var pn = ProgramMask.Parse(Text);
                        uint time = CoreEngine.SystemTimeMS() + 0;
                        if ((pn & 0x00ff0000) != 0x00800000)
                        {
                            Inject(MidiEvent.MakeController(MidiChannel, 0, (pn >> 16) & 0x7f, time));
                            time += 20;
                        }

                        if ((pn & 0x0000ff00) != 0x00008000)
                        {
                            Inject(MidiEvent.MakeController(MidiChannel, 32, (pn >> 8) & 0x7f, time));
                            time += 20;
                        }

                        if ((pn & 0x000000ff) != 0x00000080)
                        {
                            Inject(MidiEvent.MakeProgramChange(MidiChannel, pn & 0x7f, time));
                        }


                        WriteStatus(string.Format("Sent program change {0}".T(), ProgramMask.Format(pn, true)));
                    }
                    break;

                // Send CC Button
                case Command.SendCCButton:
                    {
                        // Sends value 127 and then value 0 on the same CC 20 ms later, so the CC
                        // acts as a momentary button press.
                        var cc = IntArg(0, 127);
                        uint time = CoreEngine.SystemTimeMS() + 0;
                        Inject(MidiEvent.MakeController(MidiChannel, cc, 127, time));

                        time += 20;
                        Inject(MidiEvent.MakeController(MidiChannel, cc, 0, time));

                        WriteStatus(string.Format("Sent CC Button {0}".T(), cc));
                    }
                    break;

                case Command.ToggleCCSwitch:
                    {
                        // Switch states are kept per channel and CC, with the channel in the upper
                        // bits. For example, channel index 2 and CC 64 give key 0x20040. A missing
                        // entry reads as false, so the first toggle sends 127.
                        var cc = IntArg(0, 127);
                        var key = (MidiChannel << 16) | cc;
                        bool value;
                        _switchValues.TryGetValue(key, out value);
                        value = !value;
                        _switchValues[key] = value;
                        Inject(MidiEvent.MakeController(MidiChannel, cc, value ? 127 : 0, 0));
                        WriteStatus(string.Format("Switched CC {0} {1}".T(), cc, value ? "On".T() : "Off".T()));
                    }
                    break;

                // Set CC Number
                case Command.SetCCNumber:
                    CCNumber = IntArg(0, 127);
                    WriteStatus(string.Format("CC {0} Selected".T(), CCNumber));
                    break;

                // Send CC Value
                case Command.SendCCValue:
                    {
                        // Sends the typed value to the CC number chosen earlier with SetCCNumber,
                        // on the current channel.
                        var value = IntArg(0, 127);
                        Inject(MidiEvent.MakeController(MidiChannel, CCNumber, value, 0));
                        WriteStatus(string.Format("Sent {0} to CC {1}".T(), value, CCNumber));
                    }
                    break;

                // Set Note Velocity
                case Command.SetNoteVelocity:
                    // The lower bound is 1, so the stored velocity used by SendNoteOn is never 0.
                    NoteVelocity = IntArg(1, 127);
                    WriteStatus(string.Format("Note velocity {0}".T(), NoteVelocity));
                    break;

                // Send Note On
                case Command.SendNoteOn:
                    {
                        var note = IntArg(0, 127);
                        Inject(MidiEvent.MakeNoteOn(MidiChannel, note, NoteVelocity, 0));
                        WriteStatus(string.Format("Sent note {0} @ {1}".T(), MusicalNote.Format(note), NoteVelocity));
                    }
                    break;

                // Send Note Off
                case Command.SendNoteOff:
                    {
                        var note = IntArg(0, 127);
                        Inject(MidiEvent.MakeNoteOff(MidiChannel, note, 0));
                        WriteStatus(string.Format("Sent note off {0}".T(), MusicalNote.Format(note)));
                    }
                    break;

                // Send Pitch Bend
                case Command.SendPitchBend:
                    {
                        // Accepts the full 14-bit pitch-bend range, 0 to 16383, which always fits
                        // in the short it is cast to.
                        var value = IntArg(0, 16383);
                        Inject(MidiEvent.MakePitchBend(MidiChannel, (short)value, 0));
                        WriteStatus(string.Format("Sent pitch bend {0}".T(), value));
                    }
                    break;

                // Send Channel Pressure
                case Command.SendChannelPressure:
                    {
                        var value = IntArg(0, 127);
                        Inject(MidiEvent.MakeChannelPressure(MidiChannel, value, 0));
                        WriteStatus(string.Format("Sent channel pressure {0}".T(), value));
                    }
                    break;

                // Send Song Select
                case Command.SendSongSelect:
                    {
                        var song = IntArg(0, 127);
                        Inject(MidiEvent.MakeSongSelect(song, 0));
                        WriteStatus(string.Format("Sent Song Select {0}".T(), song));
                    }
                    break;

                case Command.SetTempo:
                    {
                        // Does nothing when no song is loaded. The tempo is parsed as a decimal
                        // number from 30 to 300.
                        var song = CantabileApp.Instance.Song;
                        if (song != null)
                        {
                            song.Metronome.Tempo = DoubleArg(30, 300);
                        }

                    }
                    break;

                case Command.SetTimeSignature:
                    {
                        var song = CantabileApp.Instance.Song;
                        if (song != null)
                        {
                            // An invalid signature throws here, and InvokeCommand shows the
                            // message as an error status.
                            var ts = TimeSignature.ParseJson(Text);
                            if (!ts.Valid)
                                throw new FormatException("Invalid time signature".T());
                            song.Metronome.TimeSignature = ts;
                        }

                    }
                    break;
            }

            Invoked?.Invoke();
        }

        /// <summary>
        /// If the onscreen keyboard device has no injector, the event is not sent.
        /// </summary>
        void Inject(MidiEvent e)
        {
            CantabileApp.Instance.Environment.OnscreenKeyboardDevice.Injector?.Inject(e);
        }


        // How to repeat last command
        Command _lastCommand = Command.None;

        // Variable scope
        VariableScope _vr;

        // Assign value delegate
        public Func<string, bool> AssignValue;

        // Current input state
        Mode _currentMode;
        /// <summary>
        /// The setter does nothing without the QuickController feature or when the value is
        /// unchanged. To switch between two non-Inactive modes, it first sets Inactive recursively.
        /// That clears the text and placeholder, hides the number pad, ends the filter handler, and
        /// raises ModeChanged before the new mode is applied.
        /// </summary>
        public Mode CurrentMode
        {
            get { return _currentMode; }
            set
            {
                if (!Edition.Has(Feature.QuickController))
                    return;

                if (_currentMode == value)
                    return;

                if (_currentMode != Mode.Inactive && value != Mode.Inactive)
                    CurrentMode = Mode.Inactive;

                _currentMode = value;
                switch (_currentMode)
                {
                    case Mode.Active:
                        if (Text == "")
                            Text = "0";
                        break;

                    case Mode.Inactive:
                        Placeholder = "";
                        Text = "";
                        ShowNumberPad = false;
                        // The handler field is cleared before the handler is called with null, so
                        // any text change during that call does not reach it again.
                        var endedHandler = _textFilterHandler;
                        _textFilterHandler = null;
                        endedHandler?.Invoke(null);
                        break;

                    case Mode.TextFilter:
                        Text = "";
                        break;
                }

                ModeChanged?.Invoke();
            }
        }

        public bool ShowNumberPad
        {
            get;
            set;
        }

        // Placeholder text is shown when the input's cleared; 
        // typically the name of the currently selected row.
        string _placeholder = "";
        /// <summary>
        /// Changing the placeholder publishes a change to the placeholder variable. The equality
        /// check comes before the edition check.
        /// </summary>
        public string Placeholder
        {
            get { return _placeholder; }
            set
            { 
                if (_placeholder == value)
                    return;

                if (!Edition.Has(Feature.QuickController))
                    return;

                _placeholder = value;
                _vr.VariableChanged("QuickControllerPlaceholder");
            }
        }

        // The input buffer
        string _text = "";
        /// <summary>
        /// When the text goes from empty to non-empty or back, the placeholder variable also
        /// changes, since it shows only while the text is empty. Every change is sent to the active
        /// text-filter handler, so filtering updates with each keystroke.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value)
                    return;

                if (!Edition.Has(Feature.QuickController))
                    return;

                bool placeholderChanged = string.IsNullOrEmpty(_text) != string.IsNullOrEmpty(value);

                _text = value;
                _vr.VariableChanged("QuickControllerText");

                if (placeholderChanged)
                {
                    _vr.VariableChanged("QuickControllerPlaceholder");
                }

                _textFilterHandler?.Invoke(_text);
            }
        }

        public event Action ModeChanged;
        public event Action MidiChannelChanged;
        public event Action Invoked;

        int _midiChannel;
        /// <summary>
        /// Stored 0-based. A change updates the scope variable and raises MidiChannelChanged.
        /// </summary>
        public int MidiChannel
        {
            get { return _midiChannel; }
            set 
            { 
                if (_midiChannel == value) 
                    return;

                _midiChannel = value;
                _vr.VariableChanged("QuickControllerMidiChannel");
                MidiChannelChanged?.Invoke();
            }
        }

        int _ccNumber;
        public int CCNumber
        {
            get { return _ccNumber; }
            set
            {
                if (_ccNumber == value) 
                    return;

                _ccNumber = value;
                _vr.VariableChanged("QuickControllerCCNumber");
            }
        }

        /// <summary>
        /// Starts at 127, so notes sent before any SetNoteVelocity play at full velocity.
        /// </summary>
        int _noteVelocity = 127;
        public int NoteVelocity
        {
            get { return _noteVelocity; }
            set
            {
                if (_noteVelocity == value) 
                    return;

                _noteVelocity = value;
                _vr.VariableChanged("QuickControllerNoteVelocity");
            }
        }

        [Json("quickControllerEnterKey")]
        public Command EnterKeyCommand
        {
            get;
            set;
        }

        [Json("quickControllerSpaceKey")]
        public Command SpaceKeyCommand
        {
            get;
            set;
        }

        [Json("quickControllerTabKey")]
        public Command TabKeyCommand
        {
            get;
            set;
        }

        [Json("quickControllerShowMenu")]
        public bool ShowMenu
        {
            get;
            set;
        }

        // Text filter mode
        Action<string> _textFilterHandler;
        /// <summary>
        /// The mode is forced to Inactive first, which ends and notifies any earlier handler. The
        /// placeholder is set only after that step, because Inactive clears it, and the new handler
        /// is attached before TextFilter mode begins.
        /// </summary>
        public void EnterText(Action<string> handler, string placeholder)
        {
            CurrentMode = Mode.Inactive;
            Placeholder = placeholder;
            _textFilterHandler = handler;
            CurrentMode = Mode.TextFilter;
        }

        public enum Mode
        {
            Inactive,
            Active,
            TextFilter,
        }

        /// <summary>
        /// Holds the last on/off state sent by ToggleCCSwitch for each channel and CC pair.
        /// </summary>
        Dictionary<int, bool> _switchValues = new Dictionary<int, bool>();
    }
}
