/*
 * Pointer actions: hover, down, double, drag and up for each button, and cancel.
 */
namespace Topten.GuiKit
{
    public enum PointerEvent
    {
        Over,
        PrimaryDown,
        PrimaryDouble,
        AltDown,
        AltDouble,
        Drag,
        PrimaryUp,
        AltUp,
        Cancel,
    }
}
