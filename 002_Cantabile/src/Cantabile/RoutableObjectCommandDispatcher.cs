/*
 * Adds a context menu and a primary action to every routable-object command dispatcher.
 */
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

namespace Cantabile
{
    public abstract class RoutableObjectCommandDispatcher : CommandDispatcher
    {
        public abstract Menu GetContextMenu();
        public abstract void InvokePrimaryAction();
    }
}
