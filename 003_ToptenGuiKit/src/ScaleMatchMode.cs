/*
 * How a scale is matched: higher, lower, or closest.
 */
namespace Topten.GuiKit
{
    public enum ScaleMatchMode
    {
        Higher,
        Lower,
        Closest
    }
}
