namespace Topten.GuiKit;

/// <summary>
/// Represents a visual element that can be drawn to an DrawingContext
/// </summary>
public interface IDrawable
{
    /// <summary>
    /// Get the size in DIPs of this drawable, or null if variable size
    /// </summary>
    Size? PointSize { get; }
}

/// <summary>
/// Helper extension methods
/// </summary>
public static class IDrawableExtensions
{
    /// <summary>
    /// Drawables that aren't state sensitive never need a redraw when the state changes.
    /// </summary>
    public static bool DoesNeedRedraw(this IDrawable This, ControlState oldState, ControlState newState)
    {
        if (This is not IDrawableStateSensitive isss)
            return false;

        return isss.DoesNeedRedraw(oldState, newState);
    }
    /// <summary>
    /// Null means the drawable isn't tiled.
    /// </summary>
    public static SizeI? TryGetSizeInTiles(this IDrawable This)
    {
        if (This is IDrawableWithTiles tiles)
            return tiles.SizeInTiles;
        return null;
    }
}
