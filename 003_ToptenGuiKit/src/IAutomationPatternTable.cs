/*
 * Grid pattern extended with header peers and a layout direction.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternTable : IAutomationPatternGrid
    {
        GridLayoutDirection GetLayoutDirection();
        AutomationPeer[] GetColumnHeaders();
        AutomationPeer[] GetRowHeaders();
    }
}
