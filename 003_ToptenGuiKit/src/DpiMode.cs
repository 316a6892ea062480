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
    }
}
