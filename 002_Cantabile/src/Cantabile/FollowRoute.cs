/*
 * Steps one hop through the routing graph in either direction. Forward goes from a route to the
 * object it targets, or from an object to its first route. Reverse goes from a route to its owning
 * object, or from an object to an enabled source route, asking the user to pick one when several
 * exist.
 */
using System.Linq;
using Cantabile.Racks;
using Cantabile.Dialogs;

namespace Cantabile
{
    internal static class FollowRoute
    {
        public static object FollowRouteForward(object from)
        {
            var route = from as Route;
            if (route != null)
            {
                return route.Owner.Owner.FindObject(route.TargetKind, route.TargetName);
            }

            var ro = from as RoutableObject;
            if (ro != null && ro.Routes.Count > 0)
            {
                // Only the first route is followed; an object with no routes yields null.
                return ro.Routes[0];
            }

            return null;
        }

        public static object FollowRouteReverse(object from)
        {
            var route = from as Route;
            if (route != null)
            {
                return route.Owner;
            }

            var ro = from as RoutableObject;
            if (ro != null)
            {
                // Find sources
                var sources = ro.Owner.FindSourceRoutesForObject(ro).Where(x => x.Enabled).ToList();
                if (sources.Count == 0)
                    return null;
                if (sources.Count == 1)
                    return sources[0];

                // Choose one?
                var dlg = new ChooseRouteDialog(sources);
                if (dlg.DoModal())
                    return dlg.Selection;
            }

            return null;
        }

    }
}
