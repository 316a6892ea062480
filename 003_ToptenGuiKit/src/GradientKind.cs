/*
 * Gradient shapes; None is zero and so the default.
 */
namespace Topten.GuiKit
{
    public enum GradientKind
    {
        None,
        Vertical,
        Horizontal,
        Radial
    }
}
