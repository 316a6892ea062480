/*
 * Accessibility value pattern: read or write a string, with a read-only flag.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternValue
    {
        string GetValue();
        void SetValue(string value);
        bool GetIsReadOnly();
    }
}
