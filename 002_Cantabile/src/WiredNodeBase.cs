/*
 * Base for routable nodes that are never resizable and carry two JSON-serialized values: free-text
 * user notes and per-port wiring positions.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Topten.JsonKit;

public abstract class WiredNodeBase : RoutableObject
{
    public WiredNodeBase(string name)
    {
        SetName(name);

        WiringPositionX = 180;
    }

    public override bool IsResizable()
    {
        return false;
    }

    public string GetUserNotes()
    {
        return _userNotes;
    }

    public void SetUserNotes(string value)
    {
        _userNotes = value;
        // Only the notes setter calls Notify; SetWiringPosition stores silently.
        Notify();
    }

    [Json("userNotes")]
    string _userNotes;

    public double GetWiringPosition(string portName)
    {
        // Ports with no stored entry read as 0, the same as an explicit 0.
        if (_portWiringPositions.TryGetValue(portName, out var position))
            return position;
        else
            return 0;
    }

    public void SetWiringPosition(string id, double value)
    {
        _portWiringPositions[id] = value;
    }

    [Json("portWiringPositions")]
    Dictionary<string, double> _portWiringPositions = new();
}
