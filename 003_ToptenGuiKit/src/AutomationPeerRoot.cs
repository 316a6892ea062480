using System.Runtime.InteropServices;
using UIA = Topten.GuiKit.Interop.UIAutomation;

namespace Topten.GuiKit
{
    /// <summary>
    /// Base class for the root automation peer of a host window
    /// </summary>
    [ComVisible(true)]
    public abstract class AutomationPeerRoot : AutomationPeer, UIA.IRawElementProviderFragmentRoot, UIA.IRawElementProviderFragment, UIA.IRawElementProviderSimple
    {
        /// <summary>
        /// UI Automation event id for a focus change.
        /// </summary>
        const int UIA_AutomationFocusChangedEventId = 20005;

        public AutomationPeerRoot()
        {
        }

        public abstract UIA.IRawElementProviderFragment ElementProviderFromPoint(double x, double y);

        public abstract UIA.IRawElementProviderFragment GetFocus();

        /// <summary>
        /// Notifies automation clients that focus has moved
        /// </summary>
        public void FireFocusChange(AutomationPeer newFocus)
        {
            impl_FireFocusChange(newFocus);
        }

        void impl_FireFocusChange(AutomationPeer newFocus)
        {
            // A null focus target raises no event.
            if (newFocus == null)
                return;

            UIA.Api.UiaRaiseAutomationEvent(newFocus, UIA_AutomationFocusChangedEventId);
        }
    }
}
