using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Automation peer for a specific view type, holding a weak reference to its owner
    /// </summary>
    public class AutomationPeerView<T> : AutomationPeerView where T : View
    {
        /// <summary>
        /// Held weakly, so an automation client holding the peer does not keep the view alive.
        /// </summary>
        WeakReference<T> _owner;

        public AutomationPeerView(T owner)
        {
            _owner = new WeakReference<T>(owner);
        }

        /// <summary>
        /// Gets the typed owner of this peer
        /// </summary>
        public new T Owner => (T)base.Owner;

        internal override void Detach()
        {
            // After Detach the owner resolves to null, so Owner throws from then on.
            _owner = null;
        }

        protected override View OnResolveOwner()
        {
            if (_owner != null && _owner.TryGetTarget(out var owner))
                return owner;
            return null;
        }

        protected override string GetClassName()
        {
            return Owner.OnGetClassName();
        }
    }
}
