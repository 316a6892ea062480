/*
 * Device kind behind pointer input; None is zero and the default.
 */
namespace Topten.GuiKit
{
    public enum PointerKind
    {
        None,
        Mouse,
        Pen,
        Touch,
        Other
    }
}
