/*
 * Contract for a view that exposes its selection as one object or many.
 */
using System.Collections.Generic;

namespace Cantabile
{
    public interface IRoutingPanelView
    {
        IEnumerable<object> SelectedObjects { get; }
        object SelectedObject { get; }
    }
}
