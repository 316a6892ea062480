namespace Cantabile.Core
{
    /// <summary>
    /// Whether a transport is playing (TransportController.GetTransportState and the bindings and
    /// views that follow it).
    /// </summary>
    public enum TransportState
    {
        Stopped,
        Playing,
        Paused,
        Stopping,
    }
}
