/*
 * Keyboard hook scope: none, application or system; None is the default.
 */
namespace Topten.GuiKit
{
    public enum KeyboardHookKind
    {
        None,
        Application,
        System,
    }
}
