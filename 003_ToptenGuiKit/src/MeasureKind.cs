/*
 * Which size a measurement asks for: minimum, preferred or maximum.
 */
namespace Topten.GuiKit
{
    public enum MeasureKind
    {
        Minimum,
        Preferred,
        Maximum
    }
}
