/*
 * Holds one MIDI event as a kind, two integer data fields, optional text and a flag. SysEx events
 * instead carry their dump as a string, with both data fields set to -1.
 */
using Cantabile.Core;

internal struct MidiCompositeEvent
{
    public MidiCompositeEventKind Kind;

    public int FirstData;

    public int SecondData;

    public string SysExData;

    public string Text;

    public bool IsFlagged;

    /// <summary>
    /// Kind None, with channel and value stored as the two data fields, and no text or flag.
    /// </summary>
    public MidiCompositeEvent(int channel, int value)
    {
        Kind = MidiCompositeEventKind.None;
        FirstData = channel;
        SecondData = value;
        IsFlagged = false;
        Text = null;
        SysExData = null;
    }

    public MidiCompositeEvent(MidiCompositeEventKind kind, int channel, int value, string text, bool isFlagged)
    {
        Kind = kind;
        FirstData = channel;
        SecondData = value;
        IsFlagged = isFlagged;
        Text = text;
        SysExData = null;
    }

    public MidiCompositeEvent(string syxexDump)
    {
        Kind = MidiCompositeEventKind.SysEx;
        FirstData = -1;
        SecondData = -1;
        IsFlagged = false;
        Text = null;
        SysExData = syxexDump;
    }
}
