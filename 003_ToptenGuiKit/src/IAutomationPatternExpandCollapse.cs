/*
 * Accessibility expand/collapse pattern: two actions and a query of the current state.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternExpandCollapse
    {
        void Expand();
        void Collapse();
        bool GetIsExpanded();
    }
}
