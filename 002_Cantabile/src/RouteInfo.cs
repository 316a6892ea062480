/*
 * Describes a routable object's place on its route: the route's name and kind, the object itself,
 * and its index in the route's wire list.
 */
using System;
using Cantabile.Racks;
using Topten.JsonKit;

public sealed class RouteInfo
{
    public RouteInfo(RoutableObject2 source)
    {
        SourceName = source.GetRoute()?.GetName();
        SourceKind = source.GetRoute()?.GetObjectKind() ?? default;
        Route = source;
        if (source.GetRoute() != null)
        {
            SetRouteIndex(source.GetRoute().GetWires().IndexOf(source));
        }
        else
        {
            // -1 marks an object with no route; IndexOf also yields -1 when the object is not in
            // the wire list.
            SetRouteIndex(-1);
        }
    }

    public RouteInfo()
    {
        SetRouteIndex(-1);
    }

    int _routeIndex;

    internal int GetRouteIndex()
    {
        return _routeIndex;
    }

    internal void SetRouteIndex(int value)
    {
        _routeIndex = value;
    }

    // For serialization
    [JsonAttribute("sourceName")]
    public string SourceName { get; set; }

    [JsonAttribute("sourceKind")]
    public RoutableObjectKind SourceKind { get; set; }

    [JsonAttribute("route")]
    public RoutableObject2 Route { get; set; }
}
