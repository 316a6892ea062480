/*
 * Contract for a view that supplies a binding target as a string name.
 */
using Cantabile.Racks;

namespace Cantabile
{
    interface IViewWithBindingTarget
    {
        string GetBindingTargetName();
    }
}
