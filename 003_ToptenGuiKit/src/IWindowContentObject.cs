/*
 * Object that creates its own window client for display in a window.
 */
namespace Topten.GuiKit
{
    public interface IWindowContentObject
    {
        IWindowClient CreateWindowClient();
    }
}
