/*
 * Accessibility grid pattern: row and column counts, and peer lookup by cell.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternGrid
    {
        int GetColumnCount();
        int GetRowCount();
        AutomationPeer GetItem(int row, int column);
    }
}
