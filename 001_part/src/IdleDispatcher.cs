/*
 * Defers actions: QueueIdle appends to one shared pending list served by a single lazily created
 * zero-delay timer, while QueueDelayed starts a separate one-shot timer per action.
 */
using System;
using System.Collections.Generic;

// A mini Scheduled Action implementation
static partial class IdleDispatcher
{
    private static DispatchTimer _timer;
    private static List<Action> _pending = new List<Action>();
    /// <summary>
    /// Holds each delayed timer until it fires.
    /// </summary>
    private static HashSet<DispatchTimer> _active = new HashSet<DispatchTimer>();

    public static void QueueIdle(Action a)
    {
        // Schedule it
        if (_timer==null)
            _timer = new DispatchTimer(0, t => RunPending());
        if (!_timer.IsRunning())
            _timer.Start();

        _pending.Add(a);
    }

    public static void QueueDelayed(double DelayInSeconds, Action a)
    {
        DispatchTimer timer = null;
        // The timer is declared first so the callback can stop and release itself.
        timer = new DispatchTimer((int)(1000 * DelayInSeconds), t =>
        {
            timer.Stop();
            _active.Remove(timer);
            a();
        });
        timer.Start();
        _active.Add(timer);
    }
}
