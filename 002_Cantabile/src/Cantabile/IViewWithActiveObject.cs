/*
 * Contract for a view that reports an active object and whether it monitors one.
 */
namespace Cantabile
{
    interface IViewWithActiveObject
    {
        bool MonitorsActiveObject { get; }
        object ActiveObject { get; }
    }
}
