/*
 * Numbers five controller encodings from 0, so Absolute is the default.
 */
namespace Cantabile
{
    public enum ControllerEncoding
    {
        Absolute,
        AbsoluteWithJumpPrevention,
        RelativeMode1,
        RelativeMode2,
        RelativeMode3
    }
}
