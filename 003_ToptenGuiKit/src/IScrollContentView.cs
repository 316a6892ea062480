/*
 * Scroll content told when a scroll starts and when it finishes.
 */
namespace Topten.GuiKit
{
    public interface IScrollContentView
    {
        void OnScrollStarted();
        void OnScrollFinished();
    }
}
