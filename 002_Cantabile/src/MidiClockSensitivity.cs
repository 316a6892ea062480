/// <summary>
/// How quickly the tempo detected from an incoming MIDI clock follows changes: fast but unstable,
/// balanced, or slow but stable. Sensitive and Stable are the other names of the two ends.
/// </summary>
public enum MidiClockSensitivity
{
    Fast,
    Balanced,
    Slow,

    Sensitive = Fast,
    Stable = Slow,
}
