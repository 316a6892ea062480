/*
 * A JSON-serialized record for one port, holding its name, an in-use flag and a Late value.
 */
using Topten.JsonKit;

internal sealed class PortSettings
{
    [Json("port")]
    public string Port;

    [Json("inUse")]
    public bool InUse;

    [Json("late")]
    public int Late;
}
