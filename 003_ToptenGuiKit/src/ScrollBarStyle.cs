/*
 * Scrollbar choices: none, shown, automatic, or panel buttons.
 */
namespace Topten.GuiKit
{
    public enum ScrollBarStyle
    {
        None,
        Show,
        Automatic,
        PanelButtons,
    }
    
}
