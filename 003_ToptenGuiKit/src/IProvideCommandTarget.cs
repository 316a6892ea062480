/*
 * Supplies the command target for a given command id.
 */
namespace Topten.GuiKit
{
    public interface IProvideCommandTarget
    {
        ICommandTarget GetCommandTarget(string id);
    }
}
