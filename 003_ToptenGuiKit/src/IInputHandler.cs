/*
 * Input handler for keys, pointers, wheel, hover enter or leave, and cancel mode. The key, pointer
 * and wheel handlers return a bool.
 */
namespace Topten.GuiKit
{
    public interface IInputHandler
    {
        bool OnKeyEvent(Key key);
        bool OnPointerEvent(PointerEvent pev, int pointerId, ScreenCoord coord);
        bool OnWheelEvent(ScreenCoord coord, Vector wheel);
        void OnMouseEnterLeave(bool enter);
        void OnCancelMode();
    }
}
