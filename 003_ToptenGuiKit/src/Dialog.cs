namespace Topten.GuiKit
{
    /// <summary>
    /// A window type for modal dialogs
    /// </summary>
    public class Dialog : Window
    {
        public Dialog()
        {
            // Dialogs cannot be minimised or resized.
            CanMinimize = false;
            Resizeable = false;
        }
    }
}
