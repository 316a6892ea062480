/*
 * Rate-limits a callback. Fire runs it at once if the delay has passed since the last run;
 * otherwise it arms a single one-shot timer for the remaining time. While that timer is pending,
 * further Fire calls are absorbed into it.
 */
using System;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Threading;

// Runs an action at most once per delay period, deferring calls that come too soon
sealed class Debouncer : IDisposable
{
    public Debouncer(Action callback, double delaySeconds)
    {
        _callback = callback;
        _delaySeconds = delaySeconds;
        // Stamped at construction, so a Fire within the first delay period is deferred rather than
        // run at once.
        _lastInvoke = Topten.GuiKit.Timer.TimeStamp;
    }

    // Dispose
    public void Dispose()
    {
        if (_delayTimer != null)
        {
            _delayTimer.Dispose();
            _delayTimer = null;
        }
        _callback = null;
    }

    public void Fire()
    {
        if (_delayTimer != null)
            return;

        var now = Topten.GuiKit.Timer.TimeStamp;
        if (now<_lastInvoke + _delaySeconds)
        {
            // Example: with a delay of 0.5, a last run at 10.0 and a Fire at 10.2, the timer waits
            // 0.3 before running.
            _delayTimer = Topten.GuiKit.Timer.OneShot(_lastInvoke + _delaySeconds - now,()=>
            {
                _delayTimer.Dispose();
                _delayTimer = null;
                _lastInvoke = Topten.GuiKit.Timer.TimeStamp;
                _callback();
            });
        }
        else
        {
            _lastInvoke = now;
            _callback();
        }
    }

    Action _callback;
    double _delaySeconds;
    double _lastInvoke;
    Topten.GuiKit.Timer _delayTimer;
}
