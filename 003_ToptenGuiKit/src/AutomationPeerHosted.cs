/*
 * Answers the hosted parts of a UI Automation element (focus, screen bounds, fragment root and
 * runtime id) from the view host and bounds that a subclass supplies through GetHost and
 * GetBounds. Bounds are snapped to the host's DPI scale, converted to Win32 pixels and then mapped
 * from client to screen coordinates. With no host, the bounds are an empty rectangle and both root
 * providers are null.
 */
using Topten.GuiKit.Primitives;
using Topten.GuiKit.Interop;
using UIA = Topten.GuiKit.Interop.UIAutomation;

namespace Topten.GuiKit
{
    /// <summary>
    /// Base class for automation peers that live inside a view host
    /// </summary>
    public abstract class AutomationPeerHosted : AutomationPeer
    {
        /// <summary>
        /// Zero means not yet assigned; the first GetRuntimeId call takes the next value of the
        /// static counter and keeps it, so the id stays the same for the life of this peer.
        /// </summary>
        int _runtimeId;
        static int _nextRuntimeId = 1;

        public AutomationPeerHosted()
        {
        }

        protected abstract ViewHost GetHost();

        protected abstract Rectangle GetBounds();

        protected override bool GetHasFocus()
        {
            // Compares identity with the host's automation focus; with no host,
            // ReferenceEquals(null, this) gives false.
            return ReferenceEquals(GetHost()?.GetAutomationFocus(), this);
        }

        protected override string GetFrameworkId()
        {
            return "GuiKit";
        }

        public override UIA.Rectangle BoundingRectangle
        {
            get
            {
                var host = GetHost();
                if (host == null)
                    return default;

                var scale = (double)host.DpiScale;
                var rc = GeometryUtils.ToWin32(GetBounds().Snap(scale), scale);
                WinApi.ClientToScreen(host.Handle, ref rc);
                return new UIA.Rectangle(rc.Left, rc.Top, rc.Width, rc.Height);
            }
        }

        public override UIA.IRawElementProviderFragmentRoot FragmentRoot => GetHost()?.AutomationPeer;

        public override UIA.IRawElementProviderSimple HostRawElementProvider => GetHost()?.AutomationPeer;

        public override int[] GetRuntimeId()
        {
            if (_runtimeId == 0)
                _runtimeId = _nextRuntimeId++;

            // 3 = UiaAppendRuntimeId
            return new int[] { 3, _runtimeId };
        }
    }
}
