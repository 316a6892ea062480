/*
 * Abstract command dispatcher that subclasses extend with menu creation, for context use or not,
 * and a menu refresh.
 */
using Topten.GuiKit;

public abstract class MenuCommandDispatcher : CommandDispatcher
{
    public abstract Menu CreateMenu(bool forContext, object target);

    public abstract void RefreshMenu();

    protected MenuCommandDispatcher()
    {
    }
}
