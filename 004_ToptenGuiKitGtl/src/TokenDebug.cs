/*
 * Holds a single process-wide static boolean flag, which defaults to false.
 */
namespace Topten.GuiKit.Gtl
{
    public class TokenDebug
    {
        public static bool LogTokens;
    }
}
