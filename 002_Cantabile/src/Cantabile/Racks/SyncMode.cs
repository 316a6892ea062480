using System.Xml.Serialization;
using Topten.RichTextKit.Utils;

namespace Cantabile.Racks;
///<summary>
/// Enumerates the different rack synchronization modes
///</summary>
public enum SyncMode : int
{
    /// <summary>
    /// Values are implicit, so the order fixes the integer value of each mode.
    /// </summary>
    None,               // Not sync'd
    Master,             // Rack or host is the master clock
    /// <summary>
    /// Unlike TransportSlaveMode.Realtime, the start position reported by MTC or MIDI clock may
    /// jump.
    /// </summary>
    SlaveRealtime,      // Sslaved to MTC or MIDI clock  (same as TransportSlaveMode.Realtime with the added realisation that MTC and MIDI clock may have discontinuous start positions)
    SlaveMusicalTime,   // Slaved to MTC or MIDI clock, offseted by the tempo meta event in the master rack's playlist  (same as TransportSlaveMode.MusicalTime with the added realisation that MTC and MIDI clock may have discontinuous start positions)
}
