/*
 * Window display states, with Restore separate from Normal.
 */
namespace Topten.GuiKit
{
    public enum WindowState
    {
        Maximized,
        Minimized,
        Normal,
        Restore
    }
}
