/*
 * Numbers trigger event kinds from 0, listing song events before rack events.
 */
using Topten.JsonKit;

namespace Cantabile.Triggers
{
    /// <summary>
    /// When deserializing, JsonKit maps unrecognised names to None instead of failing.
    /// </summary>
    [JsonUnknown(TriggerEventKind.None)]
    public enum TriggerEventKind
    {
        None,

        // Song events
		SongStart,
		SongStop,
		SongStateLoad,
		SongStateUnload,
		TransportPlay,
		TransportPause,
		TransportResume,
		TransportStop,
		TransportPlayOrResume,
		TransportStopOrPause,
		CustomEvent,

        _SongLoad,

		// Rack events
		RackStart,
		RackStop,
		RackStateLoad,
		RackStateUnload,
    }
}
