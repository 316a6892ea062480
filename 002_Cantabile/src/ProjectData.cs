/*
 * Holds a project's routable objects and top-level source routes, both loaded from JSON into the
 * existing list instances. PropagateRename retargets every route aimed at an object and only then
 * renames the object. ValidateIds filters saved states across every source bundle that
 * AllSourceBundles yields. OnJsonLoaded refreshes clips in embedded racks once loading finishes.
 */
using Cantabile.Racks;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

public sealed class ProjectData : IJsonLoaded
{
    [Json("objects", KeepInstance = true)]
    public List<RoutableObject> objects = new List<RoutableObject>();

    [Json("sourceRoutes", KeepInstance = true)]
    public List<RouteInfo> sourceRoutes = new List<RouteInfo>();

    public RoutableObject FindObject(RoutableObjectKind kind, string name)
    {
        // Returns the first object matching both kind and exact name, or null if none does.
        return objects.FirstOrDefault(x => x.GetObjectKind() == kind && x.GetName() == name);
    }

    public void PropagateRename(RoutableObject obj, string newName)
    {
        // The old name is read first because both route filters below match against it, and
        // SetName at the end replaces it.
        var oldName = obj.GetName();

        // Retarget all routes that point at the renamed object
        foreach (var route in objects.SelectMany(x => x.GetRoutes()).Where(x => x.GetTargetKind() == obj.GetObjectKind() && x.GetTargetName() == oldName))
        {
            route.TryRetarget(obj.GetObjectKind(), oldName, newName);
        }

        foreach (var route in sourceRoutes.Where(x => x.Route.GetTargetKind() == obj.GetObjectKind() && x.Route.GetTargetName() == oldName))
        {
            route.Route.TryRetarget(obj.GetObjectKind(), oldName, newName);
        }

        // The renamed object's own outgoing routes are told the new name.
        foreach (var route in obj.GetRoutes())
        {
            route.OnRouteNameChanged(newName);
        }

        obj.SetName(newName);
    }

    public void ValidateIds(HashSet<long> ids)
    {
        // Every source bundle, meaning objects, their outgoing routes and the top-level source
        // routes, keeps only the saved states whose ids are in the given set.
        EnumerableExtensions2.ForEachItem(AllSourceBundles(), x => x.GetSequence().ReplaceAll(ids));
    }

    public void OnJsonLoaded(IJsonReader reader)
    {
        foreach (var i in objects)
        {
            // Only hosts that report an embedded rack get their clips refreshed.
            if (i is RackHost2 host && host.HasEmbeddedRack())
            {
                host.EmbeddedRack.GetBindingManager().RefreshClips();
            }
        }
    }

    private IEnumerable<ISourceBundle> AllSourceBundles()
    {
        // An object that is itself a source bundle is yielded here and its routes again in the
        // next loop.
        foreach (var i in objects.OfType<ISourceBundle>())
        {
            yield return i;
        }

        foreach (var i in objects)
        {
            // Object routes are cast rather than filtered, so each one must implement
            // ISourceBundle.
            foreach (var j in i.GetRoutes())
                yield return (ISourceBundle)j;
        }

        foreach (var i in sourceRoutes.Select(x => x.Route).OfType<ISourceBundle>())
        {
            yield return i;
        }
    }

    [Json("originalInstanceID")]
    public string OriginalInstanceID
    {
        get;
        set;
    }
}
