/*
 * One scroll axis: settable position, total range, page size and line size.
 */
namespace Topten.GuiKit
{
    public interface IAutomationPatternScrollbar
    {
        double GetPosition();
        void SetPosition(double value);
        double GetRange();
        double GetPageSize();
        double GetLineSize();
    }
}
