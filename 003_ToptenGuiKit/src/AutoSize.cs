/*
 * Negative marker values for size fields: FillParent is -1, WrapContent is -2.
 */
namespace Topten.GuiKit
{
    public static class AutoSize
    {
        public const double FillParent = -1;
        public const double WrapContent = -2;
    }
}
