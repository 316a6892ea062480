/*
 * View visibility states; Visible is zero and so the default.
 */
namespace Topten.GuiKit
{
    public enum Visibility
    {
        Visible,
        Invisible,
        Gone,
        ExcludeFromLayout
    }
}
