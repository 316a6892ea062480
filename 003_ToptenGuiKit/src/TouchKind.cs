/*
 * Input source kinds, with left and right mouse kept apart.
 */
namespace Topten.GuiKit
{
    public enum TouchKind
    {
        MouseOver,
        LeftMouse, 
        RightMouse,
        Touch,
        Pen,
    }
}
