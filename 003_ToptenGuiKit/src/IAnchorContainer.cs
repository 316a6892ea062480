/*
 * Converts rectangles between screen and container coordinates, or into another window's
 * coordinates.
 */
namespace Topten.GuiKit
{
    public interface IAnchorContainer
    {
        Rectangle ScreenToContainer(Rectangle r);
        Rectangle ContainerToScreen(Rectangle r);
        Size ContainerSize { get; }
        Rectangle ConvertCoordsTo(WindowCore targetWindow, Rectangle rect);
    }
}
