/// <summary>
/// Wraps one MIDI message as a time-range item, reporting its timestamp as the current time and
/// supplying a channel label and short and long localized descriptions. Accepts decides whether a
/// later message counts as the same kind of event. The paired flag is set from outside and only
/// changes the wording of note-on text.
/// </summary>
sealed class MidiEventKey : TimeRangeItem
{
    private MidiMessage _message;
    private bool _paired;

    public MidiEventKey(MidiMessage message)
    {
        _message = message;
    }

    public bool IsPaired()
    {
        return _paired;
    }

    public void SetPaired(bool value)
    {
        _paired = value;
    }

    public MidiMessage GetMessage()
    {
        return _message;
    }

    public override bool Accepts(MidiMessage message)
    {
        // Status is compared whole, so the channel must match as well as the message kind.
        if (message.Status != _message.Status)
            return false;

        // Controllers also need the same controller number, while program change, channel pressure
        // and pitch bend match on status alone; every other kind, notes included, is never
        // accepted.
        switch (message.GetStatusKind())
        {
            case MidiStatus.Controller:
                return message.Data1 == _message.Data1;

            case MidiStatus.ProgramChange:
            case MidiStatus.ChannelPressure:
            case MidiStatus.PitchBend:
                return true;
        }

        return false;
    }

    public override uint GetCurrentTime()
    {
        return _message.Timestamp;
    }

    public override string GetLabel()
    {
        // A high nibble of 0xF marks a system message, which carries no channel.
        bool isSystem = (_message.Status & 0xF0) == 0xF0;
        if (isSystem)
            return Strings.MidiEventKey_SystemLabel;

        // Channels are shown one-based, so channel 0 is labelled 1.
        return (_message.GetChannel() + 1).ToString();
    }

    public override string GetDescription()
    {
        string T(string text) => Localizer.Translate(text, null);

        switch (_message.GetStatusKind())
        {
            case MidiStatus.NoteOn:
                // A note-on with velocity zero gets its own text, since MIDI treats it as a
                // note-off.
                if (_message.GetData2Value() == 0)
                    return T(Strings.MidiEventKey_NoteOnZeroVelocity);
                return IsPaired() ? T(Strings.MidiEventKey_NoteOn) : T(Strings.MidiEventKey_NoteOnUnpaired);

            case MidiStatus.NoteOff:
                return T(Strings.MidiEventKey_NoteOff);

            case MidiStatus.PolyPressure:
                return T(Strings.MidiEventKey_PolyPressure);

            case MidiStatus.Controller:
            {
                int controller = _message.RequireControllerNumber();
                string controllerName = MidiMessage.GetControllerName(controller);
                // When the number has no known name, only the number is shown.
                if (string.IsNullOrEmpty(controllerName))
                    return string.Format(T(Strings.MidiEventKey_ControllerNumber), controller);
                return string.Format(T(Strings.MidiEventKey_ControllerNamed), controller, controllerName);
            }

            case MidiStatus.ProgramChange:
                return T(Strings.MidiEventKey_ProgramChange);

            case MidiStatus.ChannelPressure:
                return T(Strings.MidiEventKey_ChannelPressure);

            case MidiStatus.PitchBend:
                return T(Strings.MidiEventKey_PitchBend);

            case MidiStatus.SysEx:
                return T(Strings.MidiEventKey_SysEx);

            case MidiStatus.MtcQuarterFrame:
                return T(Strings.MidiEventKey_QuarterFrame);

            case MidiStatus.SongPosition:
                return T(Strings.MidiEventKey_SongPosition);

            case MidiStatus.SongSelect:
                return T(Strings.MidiEventKey_SongSelect);

            case MidiStatus.TuneRequest:
                return T(Strings.MidiEventKey_TuneRequest);

            case MidiStatus.EndOfSysEx:
                return T(Strings.MidiEventKey_EndOfSysEx);

            case MidiStatus.Clock:
                return T(Strings.MidiEventKey_Clock);

            case MidiStatus.Tick:
                return T(Strings.MidiEventKey_Tick);

            case MidiStatus.Start:
                return T(Strings.MidiEventKey_Start);

            case MidiStatus.Continue:
                return T(Strings.MidiEventKey_Continue);

            case MidiStatus.Stop:
                return T(Strings.MidiEventKey_Stop);

            case MidiStatus.ActiveSensing:
                return T(Strings.MidiEventKey_ActiveSensing);

            case MidiStatus.Reset:
                return T(Strings.MidiEventKey_Reset);
        }

        // Statuses outside the switch show their raw status value.
        return string.Format(Strings.MidiEventKey_UnknownStatus, _message.Status);
    }

    /// <summary>
    /// Notes show number, name and velocity; other kinds show their value, or the raw bytes.
    /// </summary>
    public override string GetLongDescription()
    {
        switch (_message.GetStatusKind())
        {
            case MidiStatus.NoteOff:
            case MidiStatus.NoteOn:
            case MidiStatus.PolyPressure:
                // Output has the note number, its name in parentheses, then the second data byte
                // after @.
                return string.Format("{0} ({1}) @ {2}", _message.GetData1Value(), NoteNumbers.FormatNote(_message.GetData1Value()), _message.GetData2Value());
            case MidiStatus.Controller:
                return string.Format("{0}", _message.GetControllerValue());
            case MidiStatus.ProgramChange:
                return ProgramNumbers.Format(_message.GetProgramNumber());
            case MidiStatus.ChannelPressure:
            case MidiStatus.SongSelect:
                // Channel pressure and song select both carry their value in the first data byte.
                return string.Format("{0}", _message.Data1);
            case MidiStatus.PitchBend:
                return string.Format("{0}", _message.GetPitchBendValue());
            case MidiStatus.SysEx:
                // A sysex without data shows the literal text null.
                if (_message.SysExData != null)
                    return string.Format("sysex[{0}] {1}", _message.SysExData.Length, MidiMessage.FormatBytes(_message.SysExData));
                return "null";
        }

        // Any kind not handled above prints its status and three data fields.
        return string.Format("{0} {1} {2} {3}", _message.Status, _message.Data1, _message.Data2, _message.Data3);
    }
}
