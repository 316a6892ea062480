/*
 * Returns a drawable based on this one, in a new color.
 */
namespace Topten.GuiKit
{
    public interface IDrawableRecolor
    {
        IDrawable Recolor(Color newColor);
    }
}
