/// <summary>
/// The kinds of metronome click sound a SignalSpec describes, read by name from settings: a
/// constant level, a sine tone, silence, or a sample from a wave file.
/// </summary>
enum WaveKind
{
    Dc,
    Sine,
    Silence,
    Wav,
}
