/*
 * An item's place in a set: index, count, type and state.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternSetItem
    {
        string GetItemState();
        string GetItemType();
        int GetItemIndex();
        int GetSetCount();
    }
}
