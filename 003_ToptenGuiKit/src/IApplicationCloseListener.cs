/*
 * Listener asked CanClose and told OnClose about application closing.
 */
namespace Topten.GuiKit
{
    public interface IApplicationCloseListener
    {
        bool CanClose();
        void OnClose();
    }
}
