/*
 * Receives animation timer callbacks through one parameterless method.
 */
namespace Topten.GuiKit
{
    public interface IAnimationTimerListener
    {
        void OnAnimationTimer();
    }
}
