/*
 * Accessibility invoke pattern: trigger the action and report its accelerator key text.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternInvoke
    {
        string GetAcceleratorKey();
        void Invoke();
    }
}
