/*
 * Accessibility range pattern: a numeric value with minimum, maximum, small and large steps, and a
 * read-only flag.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternRangeValue
    {
        bool GetIsReadOnly();
        double GetLargeChange();
        double GetSmallChange();
        double GetMaximum();
        double GetMinimum();
        double GetValue();
        void SetValue(double value);
    }
}
