namespace Cantabile.Core
{
    /// <summary>
    /// The transport's stepped fast-forward and rewind modes (TransportController), speed 1 the
    /// smaller step. The musical modes step by measures and come first, ending with
    /// MusicalRewindSpeed1; the realtime modes step by milliseconds.
    /// </summary>
    public enum TransportPlayMode
    {
        Stop,
        MusicalFastForwardSpeed1,
        MusicalFastForwardSpeed2,
        MusicalRewindSpeed2,
        MusicalRewindSpeed1,
        RealtimeFastForwardSpeed1,
        RealtimeFastForwardSpeed2,
        RealtimeRewindSpeed2,
        RealtimeRewindSpeed1,
    }
}
