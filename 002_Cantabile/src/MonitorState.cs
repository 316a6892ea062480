/// <summary>
/// TryStart always calls Stop first; then, only when a listen port is set, it enables device
/// logging, installs a ConnectionRegistry observer and creates the event hub. Stop reverses logging
/// and the observer.
/// </summary>
static class MonitorState
{
    public static bool TryStart(AppHost host, CommandLineOptions options)
    {
        Stop();

        if(!options.HasListenPort())
            return false;

        AudioDevice.SetLogEnabled(true);
        PluginHost.HostObserver = new ConnectionRegistry();

        VariableEventHub.Create(host, 2, 2);
        return true;
    }

    public static void Stop()
    {
        AudioDevice.SetLogEnabled(false);

        (PluginHost.HostObserver as ConnectionRegistry)?.DisconnectAll();
        PluginHost.HostObserver = null;
    }
}
