/*
 * Numbers four switch modes from 0, so Normal is the default value.
 */
namespace Cantabile.Core
{
    public enum SwitchMode
    {
        Normal,
        Inverted,
        AutoRepeatFast,
        AutoRepeatSlow,
    }
}
