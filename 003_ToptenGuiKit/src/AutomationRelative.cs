/*
 * Directions for moving from one automation element to a related one.
 */
namespace Topten.GuiKit
{
    public enum AutomationRelative
    {
        FirstChild,
        LastChild,
        NextSibling,
        PreviousSibling,
        Parent,
    }
}
