/*
 * Cursor shapes. Invalid is -1, so the zero default is Arrow, and the later members count up from
 * there in order.
 */
namespace Topten.GuiKit
{
    public enum CursorKind
    {
        Invalid = -1,
        Arrow,
        ResizeLeftRight,
        ResizeUpDown,
        Wait,
        Move,
        None,
        IBeam,
        ResizeAll,
        Hand,
        NoSmoking,
        CrossHair,
        ResizeColumn,
        ResizeRow,
        ResizeHiddenColumn,
        ResizeHiddenRow,
        FakeTouch,
        ResizeNWSE,
        ResizeNESW,
        Rotate,
    }
}
