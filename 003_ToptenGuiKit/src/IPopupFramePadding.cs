/*
 * Popup frame padding for a scale factor, plus a point hit-test.
 */
namespace Topten.GuiKit
{
    interface IPopupFramePadding
    {
        double GetPadding(ScaleFactor dpi);
        bool Contains(Vector pt);
    }
}
