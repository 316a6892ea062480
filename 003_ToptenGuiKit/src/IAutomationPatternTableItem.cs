/*
 * Grid-item pattern extended with the cell's column and row header peers.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternTableItem : IAutomationPatternGridItem
    {
        AutomationPeer[] GetColumnHeaderItems();
        AutomationPeer[] GetRowHeaderItems();
    }
}
