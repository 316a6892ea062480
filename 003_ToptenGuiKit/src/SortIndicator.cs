/*
 * Column sort state; None is zero and so the default.
 */
namespace Topten.GuiKit
{
    public enum SortIndicator
    {
        None,
        Ascending,
        Descending,
    }
}
