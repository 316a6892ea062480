/*
 * Single-item moves between indices, with separate WillMove and DidMove notifications.
 */
namespace Topten.GuiKit
{
    public interface IVirtualListProviderWithSimpleMoveSupport
    {
        void WillMove();
        void DidMove();
        bool CanMove(int from, int to);
        void Move(int from, int to);
    }
}
