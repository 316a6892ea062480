/*
 * View that reports whether it has focus.
 */
namespace Topten.GuiKit
{
    interface IViewWithNativeHandle
    {
        bool DoesHaveFocus();
    }
}
