/*
 * Label exposing the view it is associated with.
 */
namespace Topten.GuiKit
{
    public interface ILabel
    {
        View AssociatedControl { get; }
    }
}
