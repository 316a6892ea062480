/*
 * Accessibility scroll pattern exposing a horizontal and a vertical scrollbar pattern.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternScroll
    {
        IAutomationPatternScrollbar GetHorizontalScroller();
        IAutomationPatternScrollbar GetVerticalScroller();
    }
}
