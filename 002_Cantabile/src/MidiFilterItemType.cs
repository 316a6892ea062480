namespace Cantabile.Core;

/// <summary>
/// The kinds of MIDI filter item, in the order the filter item classes were added; the JSON of a
/// filter names each item by its kind.
/// </summary>
public enum MidiFilterItemType
{
    CCMap,
    VelocityCurve,
    ChannelMap,
    Transpose,
    ParameterAutomation,
    NoteAsController,
    CCToNote,
    Split,
    ChannelSelect,
    SuppressEvents,
    ButtonBank,
    KeyRange,
    VelocityGate,
    PitchedVelocityRamp,
    CCLatch,
    CCToProgramMap,
    AfterTouchToController,
    HuiSwitchDecoder,
    ProgramMap,
    Sostenuto,
    SysexEncoder,
    SysexDecoder,
    KeyRangeToNote,
    StickyNote,
    SysexPatcher,
    VoiceAllocator,
    NoteMap,
    ControllerToSwitch,
    NoteToProgram,
    NoteOnDeduper,
    NoteOffConverter,
    NoteRouter,
}
