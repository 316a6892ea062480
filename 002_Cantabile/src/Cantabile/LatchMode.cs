/*
 * Declares a three-member enumeration whose values default to 0, 1 and 2.
 */
using System.Linq.Expressions;

namespace Cantabile
{
    public enum LatchMode
    {
        On,
        Off,
        Toggle
    }
}
