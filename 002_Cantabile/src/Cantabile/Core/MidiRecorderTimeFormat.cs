namespace Cantabile.Core;

/// <summary>
/// How the recorder writes times into a MIDI file: real time (compatible or SMPTE), or musical
/// time, absolute or relative to the recording's start.
/// </summary>
public enum MidiRecorderTimeFormat
{
    RealtimeCompatible,
    RealtimeSmpte,
    MusicalAbsolute,
    MusicalRelative,
}
