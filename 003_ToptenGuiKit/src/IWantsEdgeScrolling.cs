/*
 * Reports through one property whether a view wants edge scrolling.
 */
namespace Topten.GuiKit
{
    interface IWantsEdgeScrolling
    {
        bool WantsEdgeScrolling { get; }
    }
}
