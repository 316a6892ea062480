/*
 * Toggle pattern; GetToggle's nullable result allows a third state.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternToggle
    {
        bool? GetToggle();
        void Toggle();
    }
}
