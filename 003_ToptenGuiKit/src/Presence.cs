/*
 * Absent, present directly, or present within a subview.
 */
namespace Topten.GuiKit
{
    public enum Presence
    {
        Absent,
        Present,
        PresentInSubview
    }
}
