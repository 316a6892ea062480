/*
 * Contract for a view that supplies a rack as its binding location.
 */
using Cantabile.Racks;

namespace Cantabile
{
    interface IViewWithBindingLocation
    {
        RackBase GetBindingLocation();
    }
}
