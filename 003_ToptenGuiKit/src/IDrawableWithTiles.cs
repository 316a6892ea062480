namespace Topten.GuiKit
{
    /// <summary>
    /// A drawable made of a grid of tiles, one of which is drawn at a time
    /// (see <see cref="DrawableOptions"/>)
    /// </summary>
    public interface IDrawableWithTiles
    {
        /// <summary>
        /// Tiles across and down, or null if not tiled
        /// </summary>
        SizeI? SizeInTiles { get; }
    }
}
