/*
 * Layout direction; None is -1, so the zero default is Horizontal.
 */
namespace Topten.GuiKit
{
    public enum Orientation
    {
        Horizontal,
        Vertical,
        None = -1
    }
}
