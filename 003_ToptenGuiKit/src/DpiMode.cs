namespace Topten.GuiKit
{
    /// <summary>
    /// How display scaling is applied to windows.
    /// </summary>
    public enum DpiMode
    {
        Standard,
        System,
        Window,

        /// <summary>
        /// Per-monitor scaling of the first kind, which the toolkit neither reports nor sets
        /// </summary>
        PerMonitor,

        // Other names used for the same modes
        PerMonitorV2 = Window,
    }
}
