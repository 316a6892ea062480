/*
 * Holds one shared string constant, a space followed by a bullet.
 */
namespace Cantabile
{
    public static class Constants
    {
        public const string ModifiedSuffix = " •";

    }
}
