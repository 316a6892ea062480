/*
 * Accessibility grid-item pattern: a cell's row, column, their spans, and its grid.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternGridItem
    {
        int GetColumn();
        int GetColumnSpan();
        AutomationPeer GetContainingGrid();
        int GetRow();
        int GetRowSpan();
    }
}
