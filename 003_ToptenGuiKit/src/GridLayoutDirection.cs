/*
 * Order in which grid cells are filled: across first, or down first.
 */
namespace Topten.GuiKit
{
    public enum GridLayoutDirection
    {
        AcrossThenDown,
        DownThenAcross
    }
}
