/*
 * Three pointer lock states with the default values 0, 1 and 2, in the order Disabled,
 * DisabledOne, Enabled.
 */
namespace Cantabile
{
    public enum PointerLockState
    {
        Disabled,
        DisabledOne,
        Enabled,
    }

}
