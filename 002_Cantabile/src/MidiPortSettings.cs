/*
 * JSON-mapped settings for a MIDI port: a source track, a port name and a private filter reached
 * through GetMidiFilter.
 */
using Topten.JsonKit;

public sealed class MidiPortSettings
{
    [Json("sourceTrack")]
    public int SourceTrack;

    [Json("portName")]
    public string PortName;

    [Json("midiFilter", KeepInstance = true)]
    private MidiFilter _filter = new MidiFilter();

    public MidiPortSettings()
    {
    }

    public MidiFilter GetMidiFilter() { return _filter; }
}
