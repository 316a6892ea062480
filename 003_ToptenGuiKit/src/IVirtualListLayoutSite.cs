/*
 * Host services for a virtual list layout: provider, pixel scale, visible bounds, available size
 * in pixels, item measuring, and requests to update content size, position items or reload data.
 */
namespace Topten.GuiKit
{
    public interface IVirtualListLayoutSite
    {
        void UpdateContentSize();

        void PositionItems();

        void ReloadData();

        IVirtualListProvider Provider { get; }

        ScaleFactor PixelScale { get; }

        RectangleI VisibleBoundsPixels { get; }

        SizeI AvailableContentSizePixels { get; }

        Size MeasureItem(int item);
    }
}
