/*
 * Pairs a virtual list item index with its integer rectangle.
 */
namespace Topten.GuiKit
{
    public struct VirtualListItemLayout
    {
        public int item;
        public RectangleI position;
    }
}
