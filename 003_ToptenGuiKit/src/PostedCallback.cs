using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Class used to schedule a post call to be run on the host UI thread.
    /// </summary>
    public static class PostedCallback
    {
        /// <summary>
        /// Not locked; Invoke and the timer callback assume they run on the UI thread.
        /// </summary>
        static List<System.Action> _callbacks = new List<System.Action>();
        static Timer _timer;

        static PostedCallback()
        {
            // Zero period: the callback runs at the next timer pass rather than inline in Invoke.
            _timer = new Timer(0, new System.Action<Timer>((t) =>
            {
                _timer.Stop();
                // Callbacks added while draining run in this same pass, in FIFO order.
                while (_callbacks.Count > 0)
                {
                    var cb = _callbacks[0];
                    _callbacks.RemoveAt(0);
                    // An exception here leaves later callbacks queued; the timer is restarted
                    // so they run on the next timer pass.
                    try
                    {
                        cb();
                    }
                    catch
                    {
                        if (_callbacks.Count > 0)
                            _timer.Start();
                        throw;
                    }
                }

            }));
        }

        /// <summary>
        /// Post an action to be run on the UI thread.
        /// </summary>
        /// <param name="callback">The action to run</param>
        public static void Invoke(System.Action callback)
        {
            _callbacks.Add(callback);
            // Starts the timer only on the empty-to-one transition; later posts join the pending
            // batch.
            if (_callbacks.Count == 1)
            {
                _timer.Start();
            }
        }
    }
}
