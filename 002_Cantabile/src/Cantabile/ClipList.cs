/*
 * Builds a snapshot of routable objects from a rack document: each item's plugin data is synced
 * first, each item is paired with its index in the document's object list, and wires whose route
 * has no pending target change are optionally kept.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cantabile;

internal sealed class ClipList : RouteListSync
{
    public ClipList(RackDocument document, IEnumerable<RoutableObject> items, bool includeRoutes) : base(false)
    {
        EnumerableExtensions2.ForEachItem(items, DisposeItem);
        if (items != null) {
            // Each pair's key is the item's position in the document's object list at construction
            // time, so it reflects the order before any later edits.
            routeEntries = items.Select(item => new KeyValuePair<int, RoutableObject>(document.GetObjects().IndexOf(item), item)).ToList();
        }
        if (includeRoutes) {
            pendingRoutes = document.EnumerateWiresOf(items).Where(IsUnrouted).ToList();
        }
    }

    private static void DisposeItem(RoutableObject item) => item.SyncPluginData();

    private static bool IsUnrouted(RouteInfo info) => !info.Route.HasPendingTargetChange();
}
