/*
 * Accessibility selection-item pattern: query the selection, select, add to it, or remove from it.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternSelectionItem
    {
        bool GetIsSelected();
        AutomationPeer GetContainer();
        void AddToSelection();
        void RemoveFromSelection();
        void Select();
    }
}
