/// <summary>
/// The kind of a media file: audio, MIDI, or not one the media player plays.
/// </summary>
public enum MediaKind
{
    Unknown,
    Audio,
    Midi,
}
