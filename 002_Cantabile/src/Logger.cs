using System.Collections.Generic;

/// <summary>
/// The test harness's fault log, read and cleared through the control server's fault routes; there
/// is none (GetInstance is null) while no harness is active.
/// </summary>
internal sealed class Logger
{
    static Logger instance;

    readonly List<string> entries = new List<string>();
    bool enabled;

    public static Logger GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The entries logged so far, as a copy the caller can serialise.
    /// </summary>
    public object CreateReport()
    {
        lock (entries)
            return entries.ToArray();
    }

    public void ClearEntries()
    {
        lock (entries)
            entries.Clear();
    }

    /// <summary>
    /// Whether the native assert hook is available.
    /// </summary>
    public bool IsEnabled()
    {
        return enabled;
    }
}
