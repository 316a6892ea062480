using System;
using System.Collections.Generic;
using System.Linq;
using UIA = Topten.GuiKit.Interop.UIAutomation;

namespace Topten.GuiKit
{
    public partial class ViewHost
    {
        /// <summary>
        /// The automation peer the window's peer hangs under (eg: the combo box a popup belongs to)
        /// </summary>
        public AutomationPeer AutomationParent { get; set; }

        /// <summary>
        /// Created when a client first asks for AutomationPeer; while null, no focus events are
        /// worth raising.
        /// </summary>
        HostAutomationPeer _automationPeer;

        /// <summary>
        /// The root automation peer of the window
        /// </summary>
        public AutomationPeerRoot AutomationPeer => _automationPeer ??= new HostAutomationPeer(this);

        /// <summary>
        /// The automation peer with the focus
        /// </summary>
        public AutomationPeer GetAutomationFocus()
        {
            // Null when no view has the focus.
            return _focusView?.GetAutomationFocus();
        }

        int _detectAutomationFocusDepth;
        AutomationPeer _automationFocusBefore;

        /// <summary>
        /// Until disposed, notes the automation focus; if it has moved by then, automation
        /// clients are told. Nested calls report once, at the outermost.
        /// </summary>
        public IDisposable EnterDetectAutomationFocusChange()
        {
            // Only the outermost call records the focus, and it skips the lookup while no peer
            // exists.
            if (_detectAutomationFocusDepth++ == 0)
                _automationFocusBefore = _automationPeer == null ? null : GetAutomationFocus();
            return new DetectAutomationFocusChange(this);
        }

        class DetectAutomationFocusChange : IDisposable
        {
            ViewHost _owner;

            public DetectAutomationFocusChange(ViewHost owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = _owner;
                // Clearing the owner makes a second Dispose of the same token a no-op, so the
                // depth isn't decremented twice.
                _owner = null;
                if (owner == null || --owner._detectAutomationFocusDepth != 0)
                    return;

                // Only worth telling if a client has asked for the window's peer
                if (owner._automationPeer == null)
                    return;

                var focus = owner.GetAutomationFocus();
                // Compared by reference, so the same peer object raises no event.
                if (!ReferenceEquals(focus, owner._automationFocusBefore))
                    owner._automationPeer.FireFocusChange(focus);
            }
        }

        class HostAutomationPeer : AutomationPeerRoot
        {
            public HostAutomationPeer(ViewHost host)
            {
                _host = host;
            }

            ViewHost _host;

            public override IEnumerable<AutomationPeer> GetChildren()
            {
                var root = _host.RootView;
                // A root visible to automation is the only child; otherwise its children are
                // lifted up to the window.
                if (root.AutomationVisibility == AutomationVisibility.Visible)
                    return new AutomationPeer[] { root.AutomationPeer };
                return root.GetAutomationChildren();
            }

            public override AutomationPeer GetParent() => _host.AutomationParent;

            protected override void OnTakeFocus() => _host.TakeFocus();
            protected override string GetClassName() => "ViewHost";
            protected override string GetName() => _host.RootView.OnGetName();
            /// <summary>
            /// The window counts as focused only while no inactive focus is held.
            /// </summary>
            protected override bool GetHasFocus() => _host.HasFocus && _host.GetInactiveFocus() == null;
            protected override bool GetCanTakeFocus() => true;
            protected override bool GetIsControl() => true;
            protected override bool GetIsContent() => true;
            protected override string GetFrameworkId() => "GuiKit";
            protected override AutomationControlType GetControlType() => AutomationControlType.Pane;

            public override UIA.Rectangle BoundingRectangle
            {
                get
                {
                    var scale = (double)_host.DpiScale;
                    // The host size is scaled by DPI to client pixels, then converted to screen
                    // coordinates.
                    var rc = Interop.GeometryUtils.ToWin32(new Rectangle(Vector.Zero, _host.Size), scale);
                    Interop.WinApi.ClientToScreen(_host.Handle, ref rc);
                    return new UIA.Rectangle(rc.Left, rc.Top, rc.Width, rc.Height);
                }
            }

            public override UIA.IRawElementProviderFragmentRoot FragmentRoot => this;

            public override UIA.IRawElementProviderSimple HostRawElementProvider => null;

            public override int[] GetRuntimeId() => null;

            public override UIA.IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
            {
                var pt = Interop.GeometryUtils.ScreenToClient(new Vector(x, y), _host.Handle);
                // Screen coordinates are brought into the client area and truncated to whole
                // pixels.
                var view = _host.RootView.HitTest(PointerKind.Mouse, new VectorI((int)pt.X, (int)pt.Y), false);
                // Falls back to the window's own peer when nothing is hit.
                return view?.HitTestAutomation(new VectorI((int)pt.X, (int)pt.Y)) ?? this;
            }

            public override UIA.IRawElementProviderFragment GetFocus()
            {
                return _host.GetAutomationFocus();
            }
        }
    }
}
