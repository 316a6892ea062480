/*
 * A menu item titled with a node's name that keeps the node so GetPlugin can return it.
 */
using Topten.GuiKit;

public sealed class PluginMenuItem : MenuItem
{
    private ConfigurableNode _plugin;

    public PluginMenuItem(ConfigurableNode plugin)
        : base(plugin.GetName3(), null)
    {
        _plugin = plugin;
    }

    public ConfigurableNode GetPlugin()
    {
        return _plugin;
    }
}
