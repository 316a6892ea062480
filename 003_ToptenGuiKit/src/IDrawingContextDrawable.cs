/*
 * Drawable that paints into a drawing context within a rectangle.
 */
namespace Topten.GuiKit
{
    public interface IDrawingContextDrawable : IDrawable
    {
        void Draw(DrawingContext context, Rectangle rect, DrawableOptions options);
    }
}
