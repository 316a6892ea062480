/*
 * Reports whether a change between two control states needs a redraw.
 */
namespace Topten.GuiKit
{
    public interface IDrawableStateSensitive
    {
        bool DoesNeedRedraw(ControlState oldState, ControlState newState);
    }
}
