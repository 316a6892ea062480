/*
 * Accessibility selection pattern: selected peers, plus multi-select and required-selection flags.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternSelection
    {
        bool GetCanSelectMultiple();
        bool GetIsSelectionRequired();
        AutomationPeer[] GetSelection();
    }
}
