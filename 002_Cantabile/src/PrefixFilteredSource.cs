/*
 * Exposes a wired node's names and wiring positions to layout code. RackInputPorts nodes supply
 * MIDI and audio port names, and other nodes supply folder names. When filter is set, only names
 * starting with one of two fixed prefixes are returned. GetValue and SetValue read and write the
 * node's wiring position for each name.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class PrefixFilteredSource : ILayoutTarget
{
    WiredNodeBase _node;
    bool _filter;

    public PrefixFilteredSource(WiredNodeBase node, bool filter)
    {
        _node = node;
        _filter = filter;
    }

    public bool MatchesPrefix(string name)
    {
        return name.StartsWith(StringDecoder.GetString(1410069678)) || name.StartsWith(StringDecoder.GetString(1410069689));
    }

    public IEnumerable<string> GetSourceNames()
    {
        var names = _node is RackInputPorts ? _node.GetMidiPortNames(true) : _node.GetMidiFolderNames(true);
        // Filtering is lazy, so the prefix test runs each time the result is enumerated.
        if (_filter)
            return names.Where(x => MatchesPrefix(x));
        return names;
    }

    public IEnumerable<string> GetTargetNames()
    {
        var names = _node is RackInputPorts ? _node.GetAudioPortNames(true) : _node.GetAudioFolderNames(true);
        if (_filter)
            return names.Where(x => MatchesPrefix(x));
        return names;
    }

    public double GetValue(string name)
    {
        return _node.GetWiringPosition(name);
    }

    public void SetValue(string name, double value)
    {
        _node.SetWiringPosition(name, value);
    }
}
