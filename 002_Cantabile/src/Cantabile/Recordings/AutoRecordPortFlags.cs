using System;

namespace Cantabile.Recordings;

/// <summary>
/// Which kinds of port automatic recording records.
/// </summary>
[Flags]
public enum AutoRecordPortFlags
{
    MidiInput = 1,
    MidiOutput = 2,
    AudioInput = 4,
    AudioOutput = 8,
}
