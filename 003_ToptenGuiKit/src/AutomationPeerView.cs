/*
 * Answers every automation query from the owning view, which is resolved afresh through
 * OnResolveOwner each time Owner is read. Once the owner is gone, Owner raises the
 * element-not-available error instead of returning null. Patterns are looked up first on this peer
 * and then on the collapsed peers the owner lists, so a pattern implemented by a collapsed child
 * appears on this element. Children, parent, name, help text and focus all delegate to the owner
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit.Primitives;

namespace Topten.GuiKit
{
    /// <summary>
    /// Base class for automation peers attached to a view
    /// </summary>
    public abstract class AutomationPeerView : AutomationPeerHosted
    {
        public AutomationPeerView()
        {
        }

        internal abstract void Detach();

        protected abstract View OnResolveOwner();

        /// <summary>
        /// Gets the view that owns this peer
        /// </summary>
        public View Owner
        {
            // Every member that reads Owner throws through ThrowElementNotAvailable once the view
            // has been released or detached, so automation clients see a dead element rather than
            // a null reference.
            get
            {
                var owner = OnResolveOwner();
                if (owner == null)
                    AutomationPeer.ThrowElementNotAvailable();
                return owner;
            }
        }

        public override AutomationPeer GetPattern(Type itf)
        {
            var pattern = base.GetPattern(itf);
            if (pattern != null)
                return pattern;

            // Only reached when this peer has no such pattern itself; the first collapsed peer
            // that returns a non-null pattern wins, so their order decides conflicts.
            foreach (var peer in Owner.GetCollapsedAutomationPeers())
            {
                pattern = peer.GetPattern(itf);
                if (pattern != null)
                    return pattern;
            }

            return null;
        }

        protected override void OnTakeFocus()
        {
            Owner.TakeFocus(true);
        }

        protected override ViewHost GetHost()
        {
            return Owner.Host;
        }

        protected override Rectangle GetBounds()
        {
            var owner = Owner;
            // A view with a superview has its Frame converted into host coordinates; without one,
            // the Frame is returned unchanged.
            if (owner.Superview != null)
                return owner.Superview.ToHost(owner.Frame);
            return owner.Frame;
        }

        public override IEnumerable<AutomationPeer> GetChildren()
        {
            return Owner.GetAutomationChildren();
        }

        public override AutomationPeer GetParent()
        {
            return Owner.GetAutomationParent();
        }

        protected override string GetName()
        {
            return Owner.OnGetName();
        }

        protected override bool GetCanTakeFocus()
        {
            return Owner.CanTakeFocus;
        }

        protected override bool GetIsControl()
        {
            // Views with neither a Name nor an Id are not reported as controls.
            return Owner.Name != null || Owner.Id != null;
        }

        protected override bool GetIsContent()
        {
            return false;
        }

        protected override AutomationControlType GetControlType()
        {
            return AutomationControlType.Custom;
        }

        protected override bool GetIsEnabled()
        {
            var owner = Owner;
            return owner != null && !owner.ControlState.HasFlag(ControlState.Disabled);
        }

        protected override string GetAccessKey()
        {
            return null;
        }

        protected override string GetAutomationId()
        {
            return Owner.Id;
        }

        protected override string GetHelpText()
        {
            return Owner?.OnGetHelpText();
        }

        protected override bool GetIsOffscreen()
        {
            // An element whose clipped frame in host pixels is empty, such as one scrolled fully
            // out of view, is reported as offscreen.
            return Owner.ClippedFrameInHostPixels.IsEmpty;
        }

        protected override AutomationPeer GetLabeledBy()
        {
            var owner = Owner;
            if (owner == null)
                return null;

            // The label search is limited to the owner's navigation root; there is no result with
            // no root, with no label whose AssociatedControl is this owner, or when the matching
            // label is not a View.
            var root = owner.ParentNavigationRoot;
            if (root == null)
                return null;

            // Find a label in the same navigation root that points at this view
            var label = root.AllSubViews(true)
                            .OfType<ILabel>()
                            .FirstOrDefault(x => x.AssociatedControl == owner);

            return (label as View)?.AutomationPeer;
        }
    }
}
