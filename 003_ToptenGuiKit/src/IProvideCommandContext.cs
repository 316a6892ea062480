/*
 * Supplies a string naming an object's command context.
 */
namespace Topten.GuiKit
{
    public interface IProvideCommandContext
    {
        string GetCommandContext();
    }
}
