/*
 * Automation visibility states; Visible is zero, so it is the default.
 */
namespace Topten.GuiKit
{
    public enum AutomationVisibility
    {
        Visible,
        Collapsed,
        Hidden
    }
}
