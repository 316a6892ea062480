/*
 * Turns typed keystrokes into short numeric commands that load songs, states or presets, set tempo
 * or time signature, or inject MIDI messages into the on-screen keyboard device. HandleKey routes
 * each key by the current InputMode to one of three handlers. Digits typed while Inactive start
 * the entry text and switch to Active. Enter, Space, Tab or a letter shortcut then runs a Command
 * through Execute, which returns to Inactive and clears the text whether the command succeeds or
 * throws. Entry text, fallback text, MIDI channel, CC number and velocity are published to a
 * SystemVariableStore through registered getters, and their setters notify the store on change.
 * BeginTextEntry opens a Display session instead, which streams typed text to a caller's callback
 * until the mode leaves Display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed partial class QuickController
{
    /// <summary>
    /// Store that the constructor registers the five display getters with; setters notify it under
    /// the same names.
    /// </summary>
    private SystemVariableStore _variables; // Model
    /// <summary>
    /// Last command run other than RepeatLastCommand. It starts as None, so repeating before
    /// anything has run matches no command case but still raises CommandExecuted.
    /// </summary>
    private QuickController.Command _lastCommand; // LastCommand
    /// <summary>
    /// AssignValue calls this with the raw entry text, and a false result shows a warning; while
    /// null, AssignValue only raises CommandExecuted.
    /// </summary>
    public Func<string, bool> ValueAssigner; // AssignCallback
    /// <summary>
    /// Read and written only through IsSuppressed and SetSuppressed; entering Inactive resets it to
    /// false.
    /// </summary>
    private bool _suppressed;
    /// <summary>
    /// Starts as Inactive, the enum's first value.
    /// </summary>
    private QuickController.InputMode _mode; // Mode
    /// <summary>
    /// Last on/off state per controller for ToggleCCSwitch, keyed by the channel shifted left 16
    /// bits OR'd with the controller number; a missing key reads as false.
    /// </summary>
    private Dictionary<int, bool> _toggleStates = new Dictionary<int, bool>();
    /// <summary>
    /// Raised at the end of each SetMode call that changes the mode, so a switch between two
    /// non-Inactive modes raises it twice.
    /// </summary>
    public PrioritizedEvent ModeChanged = new PrioritizedEvent();
    /// <summary>
    /// Raised at the end of ExecuteCore only by paths that reach its final line; branches that
    /// return early skip it.
    /// </summary>
    public PrioritizedEvent CommandExecuted = new PrioritizedEvent();
    /// <summary>
    /// SetMidiChannel stores the typed number minus one; displays and reports add one back.
    /// </summary>
    private int _midiChannel;
    /// <summary>
    /// Controller number that SendCCValue sends to, set by SetCCNumber.
    /// </summary>
    private int _ccNumber;
    /// <summary>
    /// Text typed so far; cleared whenever the controller enters Inactive or Display.
    /// </summary>
    private string _entryText = string.Empty;
    /// <summary>
    /// Prompt shown while the entry text is empty; set by BeginTextEntry and cleared on entering
    /// Inactive.
    /// </summary>
    private string _fallbackText = string.Empty;
    /// <summary>
    /// Raised by SetMidiChannel2 only when the channel actually changes.
    /// </summary>
    public PrioritizedEvent ChannelChanged = new PrioritizedEvent();
    /// <summary>
    /// Velocity used by SendNoteOn; starts at 127, and SetNoteVelocity asks PromptInt for 1 to 127.
    /// </summary>
    private int _noteVelocity = 127;
    /// <summary>
    /// Display-session callback: SetEntryText passes it each new entry text, and entering Inactive
    /// detaches it and calls it with null.
    /// </summary>
    private Action<string> _textEntryCallback; // DisplayAssignCallback

    /// <summary>
    /// Registers one getter per displayed value under the name its setter later passes to
    /// NotifyChanged, then sets the default bindings: Enter assigns the value, Space loads a song,
    /// Tab repeats the last command, and the menu is shown.
    /// </summary>
    public QuickController(SystemVariableStore a)
    {
        _variables = a;
        // Register display getters
        _variables.Register(StringDecoder.GetString(1409940330), GetEntryTextValue);
        _variables.Register(StringDecoder.GetString(1409940352), GetPromptValue);
        _variables.Register(StringDecoder.GetString(1409940391), GetChannelValue);
        // CC number as plain decimal text with no offset, unlike the channel getter, which adds
        // one.
        _variables.Register(StringDecoder.GetString(1409940422), () => GetCcNumber().ToString());
        _variables.Register(StringDecoder.GetString(1409940448), GetVelocityValue);
        // Constructor defaults
        EnterKeyCommand = Command.AssignValue;
        SpaceKeyCommand = Command.LoadSong;
        TabKeyCommand = Command.RepeatLastCommand;
        ShowMenu = true;
    }

    /// <summary>
    /// Ignores every key while the quick-controller feature is off and ignores key releases. A
    /// handler that returns true cancels the key so it goes no further.
    /// </summary>
    public void HandleKey(Key a)
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.QuickController)) return; // has quick controller
        if (a.EventKind == KeyEventKind.Release) return;
        // Inactive routes to HandleDigitEntryKey, which can start an entry; Active routes to
        // HandleIdleKey, which edits the entry and runs commands; Display feeds text to a caller.
        switch (_mode)
        {
            case InputMode.Active: if (HandleIdleKey(a)) a.Cancel(); return;
            case InputMode.Inactive: if (HandleDigitEntryKey(a)) a.Cancel(); return;
            case InputMode.Display: if (HandleTextEntryKey(a)) a.Cancel(); return;
        }
    }

    /// <summary>
    /// Handles keys while a number is being typed. Press events cover Escape, Backspace and the
    /// three bindable keys. Character events add digits or number punctuation, or run a letter
    /// shortcut. Every character event is reported as handled except when Alt or Control is held,
    /// so those combinations pass on to other handlers.
    /// </summary>
    public bool HandleIdleKey(Key k)
    {
        // KeyDown: special keys
        if (k.EventKind == KeyEventKind.Press)
        {
            switch (k.KeyCode)
            {
                case KeyCode.Escape:
                    SetMode(InputMode.Inactive); return true;
                case KeyCode.Backspace:
                    // Backspace removes the last character while more than one remains; on the
                    // last one it leaves entry mode, which clears the text. Example: "12" becomes
                    // "1", and a second Backspace ends the entry.
                    if (GetEntryText().Length > 1) SetEntryText(GetEntryText().Substring(0, GetEntryText().Length - 1));
                    else SetMode(InputMode.Inactive);
                    return true;
                case KeyCode.Return:
                    Execute(EnterKeyCommand); return true;
                case KeyCode.Space:
                    Execute(SpaceKeyCommand); return true;
                case KeyCode.Tab:
                    Execute(TabKeyCommand); return true;
            }
        }
        // KeyPress: character input
        if (k.EventKind == KeyEventKind.Characters)
        {
            if (!string.IsNullOrEmpty(k.Characters))
            {
                if (Keyboard.IsKeyPressed(KeyCode.Alt) || Keyboard.IsKeyPressed(KeyCode.Control)) return false;
                // Uppercasing lets lowercase letters match the uppercase shortcut keys in the
                // command table; only the first character of the event is examined.
                char c = char.ToUpperInvariant(k.Characters[0]);
                // Number input: continue argument
                if (c >= '0' && c <= '9')
                {
                    // While the text still equals the placeholder that SetMode inserts when Active
                    // starts empty, a digit replaces it instead of being appended.
                    if (GetEntryText() == StringDecoder.GetString(1410058902)) SetEntryText(c.ToString());
                    else SetEntryText(GetEntryText() + c);
                    return true;
                }
                // Number punctuation
                if (c == '.' || c == '-' || c == '/' || c == ',')
                {
                    // Punctuation is appended unchanged, so values such as 120.5 reach the
                    // command's parser as typed.
                    SetEntryText(GetEntryText() + c);
                    return true;
                }
                // Command shortcut
                var match = GetCommandTable().FirstOrDefault(x => x.KeyChar == c);
                if (match != null)
                {
                    Execute(match.Action);
                    return true;
                }
            }
            // A character that is neither a number character nor a shortcut is still swallowed so
            // it does not reach other handlers.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs while Inactive and checks only the typed characters, not the event kind. A digit, minus
    /// or point starts an entry unless Alt or Control is held, a text field has focus, or the
    /// on-screen keyboard panel reports a focus presence other than Absent. Other characters are
    /// left alone.
    /// </summary>
    public bool HandleDigitEntryKey(Key k)
    {
        if (!string.IsNullOrEmpty(k.Characters))
        {
            if (Keyboard.IsKeyPressed(KeyCode.Alt) || Keyboard.IsKeyPressed(KeyCode.Control)) return false;
            if (Application.IsTextFieldFocused) return false;
            char c = char.ToUpperInvariant(k.Characters[0]);
            // Number input: activate and start character entry
            if (c >= '0' && c <= '9' || c == '-' || c == '.')
            {
                if (MainWindow2.Instance.GetKeyboardPanel().GetKeyboard().ActiveFocusPresence != Presence.Absent) return false;
                // The text is written before switching to Active, so SetMode sees it non-empty and
                // inserts no placeholder; the typed character becomes the start of the entry.
                if (GetEntryText() == StringDecoder.GetString(1410058902)) SetEntryText(c.ToString());
                else SetEntryText(GetEntryText() + c);
                SetMode(InputMode.Active);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Display-mode handler that appends typed characters through SetEntryText, which forwards them
    /// to the session callback. Escape, Control or Alt aborts, Backspace edits, and Return is left
    /// unhandled so it passes on.
    /// </summary>
    public bool HandleTextEntryKey(Key k)
    {
        // KeyDown: minimal
        if (k.EventKind == KeyEventKind.Press)
        {
            switch (k.KeyCode)
            {
                case KeyCode.Control: case KeyCode.Alt:
                case KeyCode.Escape:
                    // The callback is copied first because SetMode(Inactive) clears the field and
                    // calls it with null; the copy then gets a second call with a fixed string.
                    var callback = _textEntryCallback;
                    SetMode(InputMode.Inactive);
                    callback?.Invoke(StringDecoder.GetString(1409939974));
                    return true;
                case KeyCode.Backspace:
                    // Unlike in Active mode, Backspace here can remove the last character; only
                    // Backspace on already empty text ends the session.
                    if (GetEntryText().Length > 0) SetEntryText(GetEntryText().Substring(0, GetEntryText().Length - 1));
                    else SetMode(InputMode.Inactive);
                    return true;
                case KeyCode.Return:
                    return false;
            }
        }
        // KeyPress: passthrough
        if (k.EventKind == KeyEventKind.Characters)
        {
            // Control characters below space, such as those Return or Tab produce, are not
            // appended and pass on.
            if (k.Characters.Length > 0 && k.Characters[0] < ' ') return false;
            if (!string.IsNullOrEmpty(k.Characters))
            {
                if (Keyboard.IsKeyPressed(KeyCode.Alt) || Keyboard.IsKeyPressed(KeyCode.Control)) return false;
                // The whole Characters string is appended with its case kept, not just its first
                // character.
                SetEntryText(GetEntryText() + k.Characters);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Parses the entry text with RangeParser using bounds a and b; each command passes the range
    /// it accepts, for example 0 and 127 for MIDI data bytes.
    /// </summary>
    public int PromptInt(int? a, int? b)
    {
        return RangeParser.ParseIntInRange(GetEntryText(), a, b);
    }
    /// <summary>
    /// Fractional counterpart of PromptInt; SetTempo uses it with bounds 30 and 300.
    /// </summary>
    public double PromptDouble(int? a, int? b)
    {
        return DoubleRangeParser.ParseRangedDouble(GetEntryText(), a, b);
    }

    /// <summary>
    /// Runs a command and then ends the entry. Any exception from the command is logged together
    /// with the command name, and its message is shown as a warning, so a failed command does not
    /// leave the entry open.
    /// </summary>
    public void Execute(Command command)
    {
        try
        {
            ExecuteCore(command);
            // Entering Inactive already clears the text; the following SetEntryText covers the
            // case where the mode was already Inactive and SetMode returned early.
            SetMode(InputMode.Inactive);
            SetEntryText(string.Empty);
        }
        catch (Exception e)
        {
            AppLogger.LogError($"{StringDecoder.GetString(1409939982)}{command}{StringDecoder.GetString(1410061592)}", e);
            SetMode(InputMode.Inactive);
            SetEntryText(string.Empty);
            ShowWarning(e.Message);
        }
    }

    /// <summary>
    /// Shows the message through the host's status display at warning level.
    /// </summary>
    private void ShowWarning(string a) // Fail
    {
        AppHost.GetInstance().ShowStatus(a, LogLevel.Warning);
    }
    /// <summary>
    /// Shows the message through the host's status display at info level.
    /// </summary>
    private void ShowInfo(string a) // Report
    {
        AppHost.GetInstance().ShowStatus(a, LogLevel.Info);
    }
    /// <summary>
    /// Current value text for the commands that hold a setting; the channel is shown one-based, and
    /// every other command yields an empty string.
    /// </summary>
    public string GetCommandValueText(Command a)
    {
        switch (a)
        {
            case Command.SetCCNumber: return GetCcNumber().ToString();
            case Command.SetMidiChannel: return (GetMidiChannel() + 1).ToString();
            case Command.SetNoteVelocity: return GetNoteVelocity().ToString();
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Performs one command using the entry text as its argument. RepeatLastCommand is replaced by
    /// the last other command before the switch, so it never records itself. None and any value
    /// without a case fall straight through to CommandExecuted.
    /// </summary>
    private void ExecuteCore(Command a)
    {
        if (a == Command.RepeatLastCommand) a = _lastCommand;
        else _lastCommand = a;
        switch (a)
        {
            case Command.AssignValue:
                if (ValueAssigner != null)
                {
                    // A false result shows a translated warning, but the entry still ends through
                    // Execute.
                    if (!ValueAssigner(GetEntryText())) ShowWarning(Localizer.Translate(StringDecoder.GetString(1409940030), null));
                }
                break;
            case Command.LoadSong:
                {
                    // A negative parse result ends the command silently. Otherwise the current
                    // rack's tracks are searched for a banked program number equal to the index,
                    // and the first match loads immediately. Both the silent exit and a successful
                    // load return early, skipping CommandExecuted.
                    int songIndex = ProgramNumbers.Parse(GetEntryText());
                    if (songIndex < 0) return;
                    var playlist = AppHost.GetInstance().GetCurrentRack();
                    if (playlist != null)
                    {
                        var song = playlist.GetTracks().FirstOrDefault(s => s.GetBankedProgramNumber() == songIndex);
                        if (song != null)
                        {
                            playlist.LoadTrack(LoadTarget.Song, song, LoadMode.Instant, StringDecoder.GetString(1410044173), null);
                            ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940058), null), ProgramNumbers.Format(songIndex), song.GetSongName()));
                            return;
                        }
                    }
                    // Reached when there is no current rack or no track with that number; this
                    // path breaks and so raises CommandExecuted.
                    ShowWarning(string.Format(Localizer.Translate(StringDecoder.GetString(1409940076), null), ProgramNumbers.Format(songIndex)));
                    break;
                }
            case Command.LoadState:
                {
                    int stateIndex = ProgramNumbers.Parse(GetEntryText());
                    if (stateIndex < 0) return;
                    var engine = AppHost.GetInstance().GetCurrentSong();
                    if (engine != null)
                    {
                        // Same lookup as LoadSong, over the current song's states instead of the
                        // rack's tracks.
                        var state = engine.GetStateList().FirstOrDefault(st => st.GetBankedProgramNumber() == stateIndex);
                        if (state != null)
                        {
                            engine.LoadState(state, LoadMode.Instant, null);
                            ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940058), null), ProgramNumbers.Format(stateIndex), state.GetName()));
                            return;
                        }
                    }
                    ShowWarning(string.Format(Localizer.Translate(StringDecoder.GetString(1409940107), null), ProgramNumbers.Format(stateIndex)));
                    break;
                }
            case Command.LoadPreset:
                {
                    // The typed number is one-based; subtracting one gives the index passed to the
                    // list, and the report adds OneBasedValueFormatter.DisplayOffset back.
                    // Example: typing 3 selects index 2.
                    int igIndex = PromptInt(1, null) - 1;
                    var ig = AppHost.GetInstance().CurrentSelectionProvider() as IIndexedList;
                    // Without a selection provider that implements IIndexedList nothing is
                    // selected, and the return skips CommandExecuted.
                    if (ig == null) { ShowWarning(Localizer.Translate(StringDecoder.GetString(1409940030), null)); return; }
                    if (igIndex < 0 || igIndex >= ig.GetCurrentIndex()) { ShowWarning(Localizer.Translate(StringDecoder.GetString(1409940129), null)); return; }
                    ig.SetCurrentIndex(igIndex);
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940157), null), igIndex + OneBasedValueFormatter.DisplayOffset, ig.GetItemLabel(igIndex)));
                    break;
                }
            case Command.InvokeCustomTriggers:
                {
                    // Accepts 0 to 0x1FFFFF (2097151) and passes the number unchanged to
                    // FireUserTrigger.
                    int mask = PromptInt(0, 0x1FFFFF);
                    AppHost.GetInstance().FireUserTrigger(mask);
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940184), null), mask));
                    break;
                }
            case Command.SetMidiChannel:
                // Typing 1 to 16 stores channel 0 to 15; typing 10 stores 9, and the report adds
                // one to show 10 again.
                SetMidiChannel2(PromptInt(1, 16) - 1);
                ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940221), null), GetMidiChannel() + 1));
                break;
            case Command.SendProgramChange:
                {
                    // The parsed value packs three bytes: bits 16-23 go to CC 0 (bank select MSB),
                    // bits 8-15 to CC 32 (bank select LSB) and bits 0-7 to the program change. A
                    // byte equal to 0x80 skips its message, and each sent value is masked to 7
                    // bits.
                    int programNumber = ProgramNumberText.ParseProgram(GetEntryText());
                    uint time = Clock.GetTickCount();
                    // Example: 0x050380 sends CC 0 with value 5 and CC 32 with value 3, and skips
                    // the program change because its low byte is 0x80.
                    if ((programNumber & 0xFF0000) != 8388608)
                    {
                        SendMidiMessage(MidiMessage.CreateControlChange(GetMidiChannel(), 0, programNumber >> 16 & 0x7f, time));
                        // Each following message is stamped 20 ticks after the previous one, so
                        // the bank selects are timed ahead of the program change.
                        time += 20u;
                    }
                    if ((programNumber & 0x00FF00) != 32768)
                    {
                        SendMidiMessage(MidiMessage.CreateControlChange(GetMidiChannel(), 32, programNumber >> 8 & 0x7f, time));
                        time += 20u;
                    }
                    if ((programNumber & 0x0000FF) != 128)
                    {
                        SendMidiMessage(MidiMessage.CreateProgramChange(GetMidiChannel(), programNumber & 0x7f, time));
                    }
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940765), null), ProgramNumberText.FormatProgram(programNumber, true)));
                    break;
                }
            case Command.SendCCButton:
                {
                    // Sends value 127 and then 0 on the same controller 20 ticks later, like a
                    // button press and release.
                    int controller = PromptInt(0, 127);
                    uint time = Clock.GetTickCount();
                    SendMidiMessage(MidiMessage.CreateControlChange(GetMidiChannel(), controller, 127, time));
                    time += 20u;
                    SendMidiMessage(MidiMessage.CreateControlChange(GetMidiChannel(), controller, 0, time));
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940799), null), controller));
                    break;
                }
            case Command.ToggleCCSwitch:
                {
                    // The toggle key joins channel and controller; stored channel 2 with
                    // controller 64 gives 0x20040. The first use of a key sends 127, the next
                    // sends 0, and so on.
                    int pk = PromptInt(0, 0x7F); int cv = GetMidiChannel() << 16 | pk;
                    _toggleStates.TryGetValue(cv, out bool toggle); toggle = !toggle; _toggleStates[cv] = toggle;
                    SendMidiMessage(MidiMessage.CreateControlChange(GetMidiChannel(), pk, toggle ? 127 : 0, 0)); ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940822), null), pk, toggle ? Localizer.Translate(StringDecoder.GetString(1410013782), null) : Localizer.Translate(StringDecoder.GetString(1409940844), null)));
                    break;
                }
            case Command.SetCCNumber:
                // Only stores the number; SendCCValue later sends values to it on the current
                // channel.
                SetCcNumber(PromptInt(0, 127));
                ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940858), null), GetCcNumber()));
                break;
            case Command.SendCCValue:
                {
                    int ccValue = PromptInt(0, 127);
                    SendMidiMessage(MidiMessage.CreateControlChange(GetMidiChannel(), GetCcNumber(), ccValue, 0));
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940876), null), ccValue, GetCcNumber()));
                    break;
                }
            case Command.SetNoteVelocity:
                // Velocity is asked for in the range 1 to 127, so zero cannot be stored through
                // this command.
                SetNoteVelocity2(PromptInt(1, 127));
                ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940907), null), GetNoteVelocity()));
                break;
            case Command.SendNoteOn:
                {
                    int noteNumber = PromptInt(0, 127);
                    SendMidiMessage(MidiMessage.CreateNoteOn(GetMidiChannel(), noteNumber, GetNoteVelocity(), 0));
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940931), null), NoteNumbers.FormatNote(noteNumber), GetNoteVelocity()));
                    break;
                }
            case Command.SendNoteOff:
                {
                    int noteNumber = PromptInt(0, 127);
                    SendMidiMessage(MidiMessage.CreateNoteOnDefaultVelocity(GetMidiChannel(), noteNumber, 0));
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940953), null), NoteNumbers.FormatNote(noteNumber))); break;
                }
            case Command.SendPitchBend:
                {
                    // 0 to 16383 is the 14-bit MIDI pitch-bend span, and values in this range fit
                    // in a short.
                    int pitchBend = PromptInt(0, 16383);
                    SendMidiMessage(MidiMessage.CreatePitchBend(GetMidiChannel(), (short)pitchBend, 0));
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940977), null), pitchBend));
                    break;
                }
            case Command.SendChannelPressure:
                {
                    int pressure = PromptInt(0, 127);
                    SendMidiMessage(MidiMessage.CreateChannelPressure(GetMidiChannel(), pressure, 0));
                    ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940495), null), pressure));
                    break;
                }
            case Command.SendSongSelect:
                {
                    // Song Select is a MIDI system message, so no channel is passed.
                    int songNumber = PromptInt(0, 127);
                    SendMidiMessage(MidiMessage.CreateSongSelect(songNumber, 0)); ShowInfo(string.Format(Localizer.Translate(StringDecoder.GetString(1409940527), null), songNumber)); break;
                }
            case Command.SetTempo:
                {
                    // With no current song the entry text is neither parsed nor applied, yet the
                    // command completes and raises CommandExecuted.
                    var engine = AppHost.GetInstance().GetCurrentSong();
                    if (engine != null)
                    {
                        engine.Metronome.SetTempo(PromptDouble(30, 300));
                    }
                    break;
                }
            case Command.SetTimeSignature:
                {
                    var engine = AppHost.GetInstance().GetCurrentSong();
                    if (engine != null)
                    {
                        var ts = TileSize.ParseJson(GetEntryText());
                        // The FormatException is caught by Execute, which shows its translated
                        // message as a warning.
                        if (!ts.IsValid()) throw new FormatException(Localizer.Translate(StringDecoder.GetString(1410022503), null));
                        engine.Metronome.TimeSignature = ts;
                    }
                    break;
                }
        }
        CommandExecuted.Invoke(); // CommandExecuted raised
    }

    public bool IsSuppressed() { return _suppressed; }
    public void SetSuppressed(bool a) { _suppressed = a; }

    public InputMode GetMode() { return _mode; } // Mode

    /// <summary>
    /// Does nothing while the feature is off or when the requested mode equals the current one.
    /// </summary>
    public void SetMode(InputMode a)
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.QuickController)) return; // has quick controller
        if (_mode == a) return;
        // Reset other modes
        if (_mode != InputMode.Inactive && a != InputMode.Inactive) SetMode(InputMode.Inactive);
        _mode = a;
        switch (_mode)
        {
            case InputMode.Active:
                // An Active session that starts with empty text gets the placeholder, which the
                // digit handlers replace on the first digit.
                if (GetEntryText() == string.Empty) SetEntryText(StringDecoder.GetString(1410058902));
                break;
            case InputMode.Inactive:
                // SetEntryText here still reaches a Display callback, so the session sees the
                // cleared text before its final null.
                SetFallbackText(string.Empty); SetEntryText(string.Empty); SetSuppressed(false);
                var endedCallback = _textEntryCallback;
                // The field is cleared before the call, so a SetEntryText made inside the callback
                // does not reach it again.
                _textEntryCallback = null;
                endedCallback?.Invoke(null);
                break;
            case InputMode.Display:
                // Display starts with empty text, so GetPromptValue shows the fallback prompt.
                SetEntryText(string.Empty);
                break;
        }
        ModeChanged.Invoke(); // ModeChanged raised
    }

    // DisplayPrompt
    public string GetFallbackText() { return _fallbackText; }
    /// <summary>
    /// Changing the fallback notifies the prompt variable, whose getter also depends on the entry
    /// text.
    /// </summary>
    public void SetFallbackText(string a)
    {
        if (_fallbackText == a) return;
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.QuickController)) return; // has quick controller
        _fallbackText = a;
        _variables.NotifyChanged(StringDecoder.GetString(1409940352)); // ui updated
    }

    // Argument
    public string GetEntryText() { return _entryText; }
    /// <summary>
    /// Every change notifies the entry-text variable and is forwarded to the Display callback when
    /// one is set.
    /// </summary>
    public void SetEntryText(string value)
    {
        if (_entryText == value) return;
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.QuickController)) return; // has quick controller
        // A change between empty and non-empty also notifies the prompt variable, because
        // GetPromptValue shows the fallback only while the text is empty. Null and empty count the
        // same, so null to "" is not a change of emptiness.
        bool emptinessChanged = !(string.IsNullOrEmpty(_entryText) == string.IsNullOrEmpty(value));
        _entryText = value;
        _variables.NotifyChanged(StringDecoder.GetString(1409940330)); // ui updated
        if (emptinessChanged) _variables.NotifyChanged(StringDecoder.GetString(1409940352)); // ui updated
        _textEntryCallback?.Invoke(_entryText);
    }

    // MidiChannel
    public int GetMidiChannel() { return _midiChannel; }
    /// <summary>
    /// No range check is made here; ExecuteCore passes the typed channel minus one.
    /// </summary>
    public void SetMidiChannel2(int a)
    {
        if (_midiChannel == a) return;
        _midiChannel = a;
        _variables.NotifyChanged(StringDecoder.GetString(1409940391)); // ui updated
        ChannelChanged.Invoke(); // ChannelChanged raised
    }

    // CCNumber
    public int GetCcNumber() { return _ccNumber; }
    /// <summary>
    /// Stored as given; ExecuteCore asks PromptInt for 0 to 127 before calling this.
    /// </summary>
    public void SetCcNumber(int a)
    {
        if (_ccNumber == a) return;
        _ccNumber = a;
        _variables.NotifyChanged(StringDecoder.GetString(1409940422)); // ui updated
    }

    // NoteVelocity
    public int GetNoteVelocity() { return _noteVelocity; }
    /// <summary>
    /// Stored as given; ExecuteCore asks PromptInt for 1 to 127 before calling this.
    /// </summary>
    public void SetNoteVelocity2(int a)
    {
        if (_noteVelocity == a) return;
        _noteVelocity = a;
        _variables.NotifyChanged(StringDecoder.GetString(1409940448)); // ui updated
    }

    // Persistent commands properties
    [Json("quickControllerEnterKey")]
    public Command EnterKeyCommand { get; set; }

    /// <summary>
    /// Like EnterKeyCommand, marked for JsonKit under the name in its attribute; the constructor
    /// supplies the default.
    /// </summary>
    [Json("quickControllerSpaceKey")]
    public Command SpaceKeyCommand { get; set; }

    [Json("quickControllerTabKey")]
    public Command TabKeyCommand { get; set; }

    [Json("quickControllerShowMenu")]
    public bool ShowMenu { get; set; }

    // DisplayAssign
    public void BeginTextEntry(Action<string> a, string b)
    {
        // Ends any running session first, so the previous callback receives its null before the
        // new one is installed; the fallback is set while Inactive, and Display then clears the
        // entry text.
        SetMode(InputMode.Inactive);
        SetFallbackText(b);
        _textEntryCallback = a;
        SetMode(InputMode.Display);
    }

    // CommandDef inner class
    public sealed class CommandBinding
    {
        public Command Action; // Command
        /// <summary>
        /// Compared with the uppercased first typed character; the lowercase 'ÿ' given to None can
        /// never equal an uppercased character, so no key selects None.
        /// </summary>
        public char KeyChar;     // Shortcut
        public string Label;   // Description
        public CommandBinding(Command command, char keyChar, string label) { Action = command; KeyChar = keyChar; Label = label; }
    }

    /// <summary>
    /// Built on first use and shared by all instances, so the feature flags are read only once, at
    /// that time.
    /// </summary>
    private static CommandBinding[] _commandTable;
    public static CommandBinding[] GetCommandTable()
    {
        if (_commandTable == null)
        {
            // Base list
            var list = new List<CommandBinding>
            {
                new CommandBinding(Command.None, 'ÿ', Localizer.Translate(StringDecoder.GetString(1410071402), null)),
                new CommandBinding(Command.RepeatLastCommand, 'Q', Localizer.Translate(StringDecoder.GetString(1409940548), null)),
                new CommandBinding(Command.AssignValue, 'A', Localizer.Translate(StringDecoder.GetString(1409940570), null)),
                new CommandBinding(Command.LoadSong, 'S', Localizer.Translate(StringDecoder.GetString(1409940591), null)),
                new CommandBinding(Command.LoadState, 'T', Localizer.Translate(StringDecoder.GetString(1409940607), null)),
                new CommandBinding(Command.LoadPreset, 'U', Localizer.Translate(StringDecoder.GetString(1409940622), null)),
                new CommandBinding(Command.InvokeCustomTriggers, 'G', Localizer.Translate(StringDecoder.GetString(1409940645), null)),
                new CommandBinding(Command.SetMidiChannel, 'M', Localizer.Translate(StringDecoder.GetString(1409940671), null)),
                new CommandBinding(Command.SendProgramChange, 'P', Localizer.Translate(StringDecoder.GetString(1409940688), null)),
                new CommandBinding(Command.SendCCButton, 'B', Localizer.Translate(StringDecoder.GetString(1409940718), null)),
                new CommandBinding(Command.ToggleCCSwitch, 'W', Localizer.Translate(StringDecoder.GetString(1409941249), null)),
                new CommandBinding(Command.SetCCNumber, 'C', Localizer.Translate(StringDecoder.GetString(1409941274), null)),
                new CommandBinding(Command.SendCCValue, 'V', Localizer.Translate(StringDecoder.GetString(1409941294), null)),
                new CommandBinding(Command.SetNoteVelocity, 'L', Localizer.Translate(StringDecoder.GetString(1409941314), null)),
                new CommandBinding(Command.SendNoteOn, 'N', Localizer.Translate(StringDecoder.GetString(1409941338), null)),
                new CommandBinding(Command.SendNoteOff, 'O', Localizer.Translate(StringDecoder.GetString(1409941359), null)),
                new CommandBinding(Command.SendPitchBend, 'H', Localizer.Translate(StringDecoder.GetString(1409941379), null)),
                new CommandBinding(Command.SendChannelPressure, 'R', Localizer.Translate(StringDecoder.GetString(1409941397), null)),
                new CommandBinding(Command.SendSongSelect, 'D', Localizer.Translate(StringDecoder.GetString(1409941425), null)),
                new CommandBinding(Command.SetTempo, 'E', Localizer.Translate(StringDecoder.GetString(1409941450), null)),
                new CommandBinding(Command.SetTimeSignature, 'I', Localizer.Translate(StringDecoder.GetString(1409941466), null))
            };
            // Feature filter
            if (!AppEnvironment.IsFormatEnabled(FeatureFlag.CustomTriggers)) list.RemoveAll(x => x.Action == Command.InvokeCustomTriggers);
            // Removing an entry also removes its shortcut, since HandleIdleKey looks shortcuts up
            // in this table.
            if (!AppEnvironment.IsFormatEnabled(FeatureFlag.RackStates)) list.RemoveAll(x => x.Action == Command.LoadState);
            _commandTable = list.ToArray();
        }
        return _commandTable;
    }

    // Sent messages go into the on-screen keyboard device, as if from a MIDI keyboard
    void SendMidiMessage(MidiMessage message)
    {
        AppHost.GetInstance().GetExtension<OnscreenKeyboardDevice>(null).Injector.SendMessage(message);
    }

    // Display getters
    private object GetEntryTextValue() => GetEntryText();
    /// <summary>
    /// Blank while anything is typed; otherwise the fallback text.
    /// </summary>
    private object GetPromptValue() => !string.IsNullOrEmpty(_entryText) ? string.Empty : GetFallbackText();
    /// <summary>
    /// One-based for display; the stored channel is zero-based.
    /// </summary>
    private object GetChannelValue() => (GetMidiChannel() + 1).ToString();
    private object GetVelocityValue() => GetNoteVelocity().ToString();

    // Inactive: no entry; Active: a number is being typed; Display: text entry for a caller
    public enum InputMode
    {
        Inactive,
        Active,
        Display,
    }

    /// <summary>
    /// Declaration order differs from the command table's order; shortcuts and labels come from
    /// GetCommandTable, not from enum positions.
    /// </summary>
    public enum Command
    {
        /// <summary>
        /// None has no case in ExecuteCore, so running it only raises CommandExecuted.
        /// </summary>
        None, RepeatLastCommand, AssignValue, LoadSong, LoadState, LoadPreset,
        InvokeCustomTriggers, SetMidiChannel, SendProgramChange, SendCCButton,
        ToggleCCSwitch, SetCCNumber, SendCCValue, SetNoteVelocity, SendNoteOn,
        SendNoteOff, SendPitchBend, SendChannelPressure, SetTempo, SetTimeSignature,
        SendSongSelect
    }
}
