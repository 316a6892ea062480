/*
 * Lifecycle states of an animation; Invalid is zero and so the default.
 */
namespace Topten.GuiKit
{
    public enum AnimationState
    {
        Invalid,
        Paused,
        Running,
        Cancelled,
        Finished,
    }
}
