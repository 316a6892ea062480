/*
 * Supplies a virtual list's item count, and each item's view, size, header flag and automation
 * text by index.
 */
namespace Topten.GuiKit
{
    public interface IVirtualListProvider
    {
        void SetList(VirtualList list);
        int GetItemCount();
        View GetItemView(int item);
        Size GetItemSize(int item);
        bool IsHeaderItem(int index);
        string GetItemAutomationText(int item); 
    }
}
