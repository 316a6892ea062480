/*
 * Holds one port's settings, serialized by JsonKit under the keys port, events and overflow.
 */
using System.Collections.Generic;
using Topten.JsonKit;

internal sealed class PortEventSettings
{
    [Json("port")]
    public string Port;

    [Json("events")]
    public List<FrameRecord> Events;

    [Json("overflow")]
    public int Overflow;

    public PortEventSettings()
    {
    }
}
