/*
 * Drop target callbacks: enter and over return a DragAction, leave returns nothing, and drop
 * returns a bool.
 */
namespace Topten.GuiKit.DataTransfer
{
    public interface IDropHandler
    {
        DragAction OnDragEnter(IDragOperation op);
        DragAction OnDragOver(IDragOperation op);
        void OnDragLeave();
        bool OnDrop(IDragOperation op);
    }
}
