/*
 * Two JSON-mapped types: a named item holding a list of channel routes, and an entry of index,
 * type and title.
 */
using System.Collections.Generic;
using Topten.JsonKit;

public sealed class AssignmentsSettings : NamedItem2
{
    [Json("assignments", KeepInstance = true)]
    public List<ChannelRoute> assignments = new();
}

internal sealed class TitledIndexEntry
{
    [Json("index")]
    public int index;

    [Json("type")]
    public string type;

    [Json("title")]
    public string title;
}
