/*
 * Unprocessed mouse input: movement delta, wheel amount and button flags.
 */
namespace Topten.GuiKit
{
    public struct RawMouseEvent
    {
        public Vector Delta;
        public double Wheel;
        public MouseButtons Buttons;
    }
}
