/*
 * View told, through one callback, when its clipped bounds change.
 */
namespace Topten.GuiKit
{
    interface IViewWithClippedBounds
    {
        void OnClippedBoundsChanged();
    }
}
