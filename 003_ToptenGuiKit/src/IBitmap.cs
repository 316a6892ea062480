/*
 * Image with a size in points that yields a bitmap for a DPI scale.
 */
namespace Topten.GuiKit
{
    public interface IBitmap
    {
        Size PointSize { get; }
        Bitmap GetBitmap(double dpiScale);
    }
}
