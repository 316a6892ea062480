using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;


class RackBundle
{
    /// <summary>
    /// Gathers each rack once, in first-visit order, including racks nested through RackHost2
    /// objects; null entries are ignored.
    /// </summary>
    public static RackBundle CollectRacks(IEnumerable<RackDocument> entrypoints)
    {
        var seen = new HashSet<RackDocument>();
        var racks = new RackBundle();

        foreach (var rack in entrypoints)
        {
            AddRack(rack, seen, racks);
        }

        return racks;
    }
    // Add a rack object and all of it's children to the list of racks
    static void AddRack(RackDocument rack, HashSet<RackDocument> seen, RackBundle racks)
    {
        if (rack == null)
            return;

        // Already seen this one?
        if (!seen.Add(rack))
            return;

        // Add it
        racks.Racks.Add(RackState2.FromRack(rack));

        // Recurse
        foreach (var c in rack.GetObjects().OfType<RackHost2>())
        {
            AddRack(c.GetRack(), seen, racks);
        }
    }


    [JsonAttribute("racks")]
    public List<RackState2> Racks = new List<RackState2>();
}
