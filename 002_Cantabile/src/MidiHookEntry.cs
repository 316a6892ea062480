/*
 * JSON-mapped description of one MIDI hook: the event fields to match (channel, kind, controller,
 * value or sysex bytes), a routing mode and two sort keys. GetKind rejects an entry that has
 * neither a kind nor sysex data.
 */
using System;
using Cantabile.Core;
using Cantabile.Utils;
using Topten.JsonKit;

internal sealed class MidiHookEntry
{
    [Json("channel")]
    public int Channel;

    [Json("kind")]
    public MidiCompositeEventKind Kind;

    [Json("controller")]
    public int Controller;

    [Json("value")]
    public int Value;

    [Json("routingMode")]
    public MidiHookRoutingMode RoutingMode;

    [Json("sortOrder1")]
    public int PrimarySortOrder;

    [Json("sortOrder2")]
    public int SecondarySortOrder;

    [Json("sysexData")]
    public byte[] SysexData;

    public MidiCompositeEventKind GetKind()
    {
        // Kind None is accepted, and returned as None, when SysexData is present.
        if (Kind == MidiCompositeEventKind.None && SysexData == null)
            throw new InvalidOperationException(Strings.ErrorMessage_InvalidCompositeEventMessage);

        return Kind;
    }
}
