/*
 * Gives command state and menu text, and runs commands, by string id.
 */
namespace Topten.GuiKit
{
    public interface ICommandTarget
    {
        CommandState GetCommandState(string id);
        bool ExecuteCommand(string id, object param);
        string GetCommandMenuText(string id);
    }
}
