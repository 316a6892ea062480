/*
 * Supplies the automation peer to use as a view's parent.
 */
namespace Topten.GuiKit
{
    public interface IAutomationParentProvider
    {
        AutomationPeer GetAutomationParent(View view);
    }
}
