/// <summary>
/// The status byte of a MIDI message: the channel messages with the channel in the low four bits
/// cleared, and the system messages. Some files name the same status differently (Controller,
/// PolyPressure or PolyAftertouch, PitchWheel); those names are kept as the same values.
/// </summary>
public enum MidiStatus : byte
{
    NoteOff = 0x80,
    NoteOn = 0x90,
    PolyKeyPressure = 0xA0,
    PolyPressure = PolyKeyPressure,
    PolyAftertouch = PolyKeyPressure,
    ControlChange = 0xB0,
    Controller = ControlChange,
    ProgramChange = 0xC0,
    ChannelPressure = 0xD0,
    PitchBend = 0xE0,
    PitchWheel = PitchBend,
    SysEx = 0xF0,
    MtcQuarterFrame = 0xF1,
    SongPosition = 0xF2,
    SongSelect = 0xF3,
    TuneRequest = 0xF6,
    EndOfSysEx = 0xF7,
    Clock = 0xF8,
    Tick = 0xF9,
    Start = 0xFA,
    Continue = 0xFB,
    Stop = 0xFC,
    ActiveSensing = 0xFE,
    Reset = 0xFF,
}
