/*
 * Popup window with an optional owner popup. It hit-tests screen points against itself and its
 * anchor rectangle, shows and hides, cancels mode, and takes activation, key, pointer, wheel and
 * hover calls.
 */
namespace Topten.GuiKit
{
    public interface ITrackablePopupWindow
    {
        ITrackablePopupWindow Owner { get; }
        bool Contains(ScreenCoord coord);
        bool IsInAnchorRect(ScreenCoord coord);
        void CancelMode();
        void Show();
        void Hide();
        void OnDeactivate();
        void OnActivate();
        void OnKey(Key key);
        void OnPointer(PointerEvent pev, int pointerId, ScreenCoord coord);
        void OnWheel(ScreenCoord coord, Vector wheel);
        void OnMouseEnterLeave(bool enter);
    }
}
