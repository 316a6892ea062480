/*
 * Touch phases, including PreUp before Up and hover Enter/Leave.
 */
namespace Topten.GuiKit
{
    public enum TouchState
    {
        None,
        Down,
        Move,
        PreUp,
        Up,
        Cancelled,
        Enter,
        Leave,
    }
}
