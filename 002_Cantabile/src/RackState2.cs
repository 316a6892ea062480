/*
 * Builds a JSON-serializable snapshot of a rack. FromRack copies the rack's display path and
 * processing flag, counts its links, lists each link's session key in sorted order, and adds one
 * SessionInfo per wire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

internal sealed class RackState2
{
    [Json("rack")]
    public string Rack;

    [Json("started")]
    public bool Started;

    [Json("zombieRoutes")]
    public int ZombieRoutes;

    [Json("zombies")]
    public List<string> Zombies = new List<string>();

    [Json("routes")]
    public List<SessionInfo> Routes = new List<SessionInfo>();

    public static RackState2 FromRack(RackDocument rack)
    {
        var state = new RackState2
        {
            Rack = rack.GetDisplayFilePath(),
            Started = rack.IsProcessing(),
            ZombieRoutes = rack.GetLinks().Count,
        };
        // Sorting the keys keeps the list in the same order whatever order GetLinks returns them
        // in.
        state.Zombies = rack.GetLinks().Select(x => SessionInfo.BuildSessionKey(x.GetState())).Order().ToList();
        state.Routes = rack.EnumerateAllWires().Select(SessionInfo.FromSession).ToList();
        return state;
    }
}
