/*
 * View that handles zoom from the wheel at a point, or from two touches.
 */
namespace Topten.GuiKit
{
    public interface IViewWithCustomZoom
    {
        void OnWheelZoom(Vector pt, double direction);
        void OnTouchZoom(GesturePanZoom.TouchInfo ptA, GesturePanZoom.TouchInfo ptB);
    }
}
