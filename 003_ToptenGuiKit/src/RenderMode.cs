/*
 * Rendering modes: composited, direct, rasterized, or must rasterize.
 */
namespace Topten.GuiKit
{
    public enum RenderMode
    {
        Composited,
        Direct,
        Rasterized,
        MustRasterize
    }
}
