/*
 * A countdown that runs from a period of whole seconds down to zero, timing itself with a
 * stopwatch through the Stopped, Running, Paused and Expired states. While running, a GUI timer
 * polls the remaining time, and period-changed listeners are told whenever the whole-second count
 * or the period changes. Expiry is found lazily: reading the remaining time moves the state to
 * Expired once the elapsed time reaches the period. Only the period is serialized, under the
 * "period" key.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Topten.JsonKit;

public sealed partial class CountdownTimerService
{
    public CountdownTimerService()
    {
        // While running, the remaining time is read again every tenth of a second, so tick
        // listeners hear of each whole second that passes.
        _remainingTimer = new Topten.GuiKit.Timer(0.1, _resetRemaining, false);
    }

    /// <summary>
    /// Reads the remaining time again and tells the tick listeners when the whole seconds changed.
    /// </summary>
    void _resetRemaining()
    {
        int remaining = GetRemainingSeconds();
        if (remaining != _remainingSeconds)
        {
            _remainingSeconds = remaining;
            _changed?.Invoke();
        }
    }

    /// <summary>
    /// The compare-exchange loop retries when another thread swapped the delegate between the read
    /// and the write, so a concurrent add is never lost.
    /// </summary>
    public void AddPeriodChangedHandler(Action handler)
    {
        var oldValue = _changed;
        Action prevValue;
        do
        {
            prevValue = oldValue;
            var newValue = (Action)Delegate.Combine(prevValue, handler);
            oldValue = Interlocked.CompareExchange(ref _changed, newValue, prevValue);
        } while (!ReferenceEquals(oldValue, prevValue));
    }

    public void RemovePeriodChangedHandler(Action handler)
    {
        var oldValue = _changed;
        Action prevValue;
        do
        {
            prevValue = oldValue;
            var newValue = (Action)Delegate.Remove(prevValue, handler);
            oldValue = Interlocked.CompareExchange(ref _changed, newValue, prevValue);
        } while (!ReferenceEquals(oldValue, prevValue));
    }

    Action _changed;



    [Json("period")]
    public int Period
    {
        get => _period;
        set
        {
            if (_period != value)
            {
                _period = value;

                // When stopped, the remaining time equals the period, so the cached count must
                // follow the new value.
                if (_state == CountdownState.Stopped)
                    _resetRemaining();

                _changed?.Invoke();
            }
        }
    }

    public int GetRemainingSeconds()
    {
        switch (_state)
        {
            case CountdownState.Stopped:
                return Period;

            case CountdownState.Running:
            case CountdownState.Paused:
            {
                // Integer division truncates: with Period 60 and 2500 ms elapsed, this gives 60 -
                // 2 = 58.
                int t = Period - (int)(_swRemaining.ElapsedMilliseconds / 1000);
                // Reading the time can change the state as a side effect, firing the state
                // listeners and stopping the polling timer.
                if (t <= 0)
                {
                    t = 0;
                    _swRemaining.Stop();
                    SetState(CountdownState.Expired);
                }

                return t;
            }

            case CountdownState.Expired:
                return 0;
        }

        return 0;
    }

    /// <summary>
    /// For example, 3725 gives "1:02:05" and 125 gives "02:05"; hours appear only from 3600 seconds
    /// up.
    /// </summary>
    public static string FormatTime(int totalSeconds)
    {
        if (totalSeconds >= 3600)
            return $"{totalSeconds/3600}:{((totalSeconds/60)%60):00}:{(totalSeconds%60):00}";
        else
            return $"{((totalSeconds/60)%60):00}:{(totalSeconds%60):00}";
    }




    public CountdownState GetState() => _state;

    public void SetState(CountdownState state)
    {
        // Setting the same state again notifies no one.
        if (state == _state)
            return;

        _state = state;

        _stateChanged?.Invoke();

        _resetRemaining();

        // Polling runs only in the Running state, so a paused count stays fixed.
        if (_state == CountdownState.Running)
            _remainingTimer.Start();
        else
            _remainingTimer.Stop();
    }



    public void AddStateChangedHandler(Action handler)
    {
        var oldValue = _stateChanged;
        Action prevValue;
        do
        {
            prevValue = oldValue;
            var newValue = (Action)Delegate.Combine(prevValue, handler);
            oldValue = Interlocked.CompareExchange(ref _stateChanged, newValue, prevValue);
        } while (!ReferenceEquals(oldValue, prevValue));
    }

    public void RemoveStateChangedHandler(Action handler)
    {
        var oldValue = _stateChanged;
        Action prevValue;
        do
        {
            prevValue = oldValue;
            var newValue = (Action)Delegate.Remove(prevValue, handler);
            oldValue = Interlocked.CompareExchange(ref _stateChanged, newValue, prevValue);
        } while (!ReferenceEquals(oldValue, prevValue));
    }

    Action _stateChanged;

    public void Start()
    {
        // Resuming from Paused keeps the elapsed time; any other start begins again from the full
        // period.
        if (_state != CountdownState.Paused)
            _swRemaining.Reset();

        SetState(CountdownState.Running);

        _swRemaining.Start();

        _resetRemaining();
    }

    public void Stop()
    {
        // The state is set before the stopwatch is reset, so the refresh inside SetState reads the
        // period rather than the stopwatch.
        SetState(CountdownState.Stopped);

        _swRemaining.Stop();
        _swRemaining.Reset();

        _resetRemaining();
    }

    public void Pause()
    {
        // Pause acts only on a running countdown.
        if (_state != CountdownState.Running)
            return;

        SetState(CountdownState.Paused);

        _swRemaining.Stop();

        _resetRemaining();
    }

    private object GetTimeStringx() => FormatTime(GetRemainingSeconds());

    AppHost _host;
    int _period;
    /// <summary>
    /// The whole-second count last reported, compared on each poll to detect a change.
    /// </summary>
    int _remainingSeconds;
    CountdownState _state;
    Stopwatch _swRemaining = new();
    Topten.GuiKit.Timer _remainingTimer;
}
