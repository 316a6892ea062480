/*
 * Holds plugin reload requests while a nesting suspend count is above zero, keeping only the first
 * reason given for each host. Once the outermost Resume brings the count back to zero, it posts
 * them all through PostedCallback.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

static class CallbackDeferral
{
    static int s_suspendCount;
    static Dictionary<PluginHost, PluginInstance> s_pending = new Dictionary<PluginHost, PluginInstance>();

    public static bool IsSuspended()
    {
        return s_suspendCount > 0;
    }

    public static void Suspend()
    {
        s_suspendCount++;
    }

    public static void Resume()
    {
        // An unmatched Resume is ignored, so the count never goes below zero.
        if (s_suspendCount == 0)
            return;

        s_suspendCount--;
        if (s_suspendCount > 0 || s_pending.Count == 0)
            return;

        var pending = s_pending.ToList();
        s_pending.Clear();
        foreach (var entry in pending)
        {
            var host = entry.Key;
            var reason = entry.Value;
            PostedCallback.Invoke(() => host.OnPluginReloadRequested(reason));
        }
    }

    internal static void Defer(PluginHost host, PluginInstance reason)
    {
        s_pending.TryAdd(host, reason);
    }
}
