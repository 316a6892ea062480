using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// Used to coalesce duplicate actions posted via <see cref="PostedCallback"/>.
    /// </summary>
    public class CoalescedAction
    {
        System.Action _target;
        bool _pending;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="target">The target action</param>
        public CoalescedAction(System.Action target)
        {
            // Target is called with no arguments, so callers capture any state in the closure.
            _target = target;
        }

        /// <summary>
        /// Normally the baking <see cref="Handler"/> function isn't required as this object
        /// can be treated as an action directly.  Use this when the <see cref="CoalescedAction"/>
        /// must be in class scope (like in a <see cref="Topten.GuiKit.Gtl.Control"/> class) but
        /// the action must be in local scope (so can capture local parameters).
        /// </summary>
        public void Handler()
        {
            // While a post is pending, further calls are dropped, so N calls before the callback
            // runs produce one invocation.
            if (_pending)
                return;
            _pending = true;
            PostedCallback.Invoke(() =>
            {
                // Cleared before calling the target so a call from within the target posts a new
                // run rather than being lost.
                _pending = false;
                _target();
            });
        }

        /// <summary>
        /// Creates an action that coalesces calls to its target action.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static System.Action Create(System.Action target)
        {
            var obj = new CoalescedAction(target);
            // Each Create call has its own pending flag; separate results never coalesce with each
            // other.
            return obj.Handler;
        }
    }
}
